/*
 * Holds, for one audio format, the source register value of every input channel pair and keeps
 * those values in step with the device. The constructor fills an observable collection with one
 * InputSource per ChannelPairs value, in enum order from L_R to USER_DEFINED, and seeds each one
 * from a default table chosen by format; SetInputType later rewrites the same values from those
 * tables. The Set methods change single pairs by using the pair's integer value as the collection
 * index. ExchangeDeviceParams sends or queries every pair over the auditorium's connection, so
 * AssignAuditorium has to be called before any exchange.
 */
using System;
using System.Collections.ObjectModel;
using JSD100MALib;
using JSD100MALib.Properties;

namespace JSD100MALib.Model
{
	public class InputSourceChnlPairs
	{
		/// <summary>
		/// Set only by AssignAuditorium. ExchangeDeviceParams dereferences it for its Connection,
		/// so an exchange before that call throws a NullReferenceException.
		/// </summary>
		private Auditorium _auditorium;
		/// <summary>
		/// Fixed at construction. It picks the default table and is the format number written into
		/// every report line and device command, even after SetInputType has applied another
		/// format's defaults.
		/// </summary>
		private Format.Formats _format;
		/// <summary>
		/// The constructor adds pairs in enum order, so a pair's position matches its enum order.
		/// SetChnlSource and SetInputType use the cast pair value as the index, which finds the
		/// right item only while L_R is zero and the values up to USER_DEFINED have no gaps.
		/// </summary>
		private ObservableCollection<InputSource> _inputSources;

		/// <summary>
		/// Returns the field itself, so bindings see item changes and callers reach each
		/// InputSource directly.
		/// </summary>
		public ObservableCollection<InputSource> InputSources
		{
			get { return _inputSources; }
		}

		/// <summary>
		/// Digital formats 1 and 2 share the coax table, and analog formats 2 and 3 share the
		/// analog2 table. A format outside the switch leaves the collection empty. After that, any
		/// Set call that indexes the collection throws ArgumentOutOfRangeException.
		/// </summary>
		public InputSourceChnlPairs(Format.Formats fmt)
		{
			_format = fmt;
			_inputSources = new ObservableCollection<InputSource>();
			switch (fmt)
			{
				case Format.Formats.FormatDig1:
				case Format.Formats.FormatDig2:
					// Create the collection of inputsources channel pairs and assign initial coax and tos link register setting values
					for (InputSource.ChannelPairs i = InputSource.ChannelPairs.L_R; i <= InputSource.ChannelPairs.USER_DEFINED; i++)
					{
						int defVal = DefaultCoaxRegisterSetting(i);
						InputSource inSrc = new InputSource(fmt, i, defVal);
						_inputSources.Add(inSrc);
					}
					break;
				case Format.Formats.FormatDig3:
					// Create the collection of inputsources channel pairs and assign initial tos link register setting values
					for (InputSource.ChannelPairs i = InputSource.ChannelPairs.L_R; i <= InputSource.ChannelPairs.USER_DEFINED; i++)
					{
						int defVal = DefaultTosLinkRegisterSetting(i);
						InputSource inSrc = new InputSource(fmt, i, defVal);
						_inputSources.Add(inSrc);
					}
					break;
				case Format.Formats.FormatDig4:
					// Create the collection of inputsources channel pairs and assign initial digital register setting values
					for (InputSource.ChannelPairs i = InputSource.ChannelPairs.L_R; i <= InputSource.ChannelPairs.USER_DEFINED; i++)
					{
						int defVal = DefaultDigitalRegisterSetting(i);
						InputSource inSrc = new InputSource(fmt, i, defVal);
						_inputSources.Add(inSrc);
					}
					break;
				case Format.Formats.FormatUser1:
					// Create the collection of inputsources channel pairs and assign initial user1 register setting values
					for (InputSource.ChannelPairs i = InputSource.ChannelPairs.L_R; i <= InputSource.ChannelPairs.USER_DEFINED; i++)
					{
						int defVal = DefaultUser1RegisterSetting(i);
						InputSource inSrc = new InputSource(fmt, i, defVal);
						_inputSources.Add(inSrc);
					}
					break;
				case Format.Formats.FormatUser2:
					// Create the collection of inputsources channel pairs and assign initial user2 register setting values
					for (InputSource.ChannelPairs i = InputSource.ChannelPairs.L_R; i <= InputSource.ChannelPairs.USER_DEFINED; i++)
					{
						int defVal = DefaultUser2RegisterSetting(i);
						InputSource inSrc = new InputSource(fmt, i, defVal);
						_inputSources.Add(inSrc);
					}
					break;
				case Format.Formats.FormatAnalog1:
					// Create the collection of inputsources channel pairs and assign initial analog8 register setting values
					for (InputSource.ChannelPairs i = InputSource.ChannelPairs.L_R; i <= InputSource.ChannelPairs.USER_DEFINED; i++)
					{
						int defVal = DefaultAnalog8RegisterSetting(i);
						InputSource inSrc = new InputSource(fmt, i, defVal);
						_inputSources.Add(inSrc);
					}
					break;
				case Format.Formats.FormatAnalog2:
				case Format.Formats.FormatAnalog3:
					// Create the collection of inputsources channel pairs and assign initial analog2 register setting values
					for (InputSource.ChannelPairs i = InputSource.ChannelPairs.L_R; i <= InputSource.ChannelPairs.USER_DEFINED; i++)
					{
						int defVal = DefaultAnalog2RegisterSetting(i);
						InputSource inSrc = new InputSource(fmt, i, defVal);
						_inputSources.Add(inSrc);
					}
					break;
				case Format.Formats.FormatAnalog4:
					// Create the collection of inputsources channel pairs and assign initial mic register setting values
					for (InputSource.ChannelPairs i = InputSource.ChannelPairs.L_R; i <= InputSource.ChannelPairs.USER_DEFINED; i++)
					{
						int defVal = DefaultMicRegisterSetting(i);
						InputSource inSrc = new InputSource(fmt, i, defVal);
						_inputSources.Add(inSrc);
					}
					break;
			}
		}

		/// <summary>
		/// Every table method starts from 15 and overwrites it only for the pairs it lists.
		/// USER_DEFINED breaks without assigning, so it and any pair not named keep 15. For
		/// example, the coax table gives L_R 2, C_SW 8, LS_RS 10 and LC_RC 15.
		/// </summary>
		private int DefaultCoaxRegisterSetting(InputSource.ChannelPairs src)
		{
			int regVal = 15;
			switch (src)
			{
				case InputSource.ChannelPairs.L_R:
					regVal = 2;
					break;
				case InputSource.ChannelPairs.C_SW:
					regVal = 8;
					break;
				case InputSource.ChannelPairs.LC_RC:
					regVal = 15;
					break;
				case InputSource.ChannelPairs.C15_C16:
					regVal = 15;
					break;
				case InputSource.ChannelPairs.LS_RS:
					regVal = 10;
					break;
				case InputSource.ChannelPairs.BSL_BSR:
					regVal = 8;
					break;
				case InputSource.ChannelPairs.C9_C10:
					regVal = 15;
					break;
				case InputSource.ChannelPairs.C13_14:
					regVal = 15;
					break;
				case InputSource.ChannelPairs.HI_VN:
					regVal = 8;
					break;
				case InputSource.ChannelPairs.USER_DEFINED:
					break;
			}
			return regVal;
		}

		/// <summary>
		/// Yields exactly the coax table's value for every pair, so a Dig3 list starts out
		/// identical to a Dig1 or Dig2 list.
		/// </summary>
		private int DefaultTosLinkRegisterSetting(InputSource.ChannelPairs src)
		{
			int regVal = 15;
			switch (src)
			{
				case InputSource.ChannelPairs.L_R:
					regVal = 2;
					break;
				case InputSource.ChannelPairs.C_SW:
					regVal = 8;
					break;
				case InputSource.ChannelPairs.LC_RC:
					regVal = 15;
					break;
				case InputSource.ChannelPairs.C15_C16:
					regVal = 15;
					break;
				case InputSource.ChannelPairs.LS_RS:
					regVal = 10;
					break;
				case InputSource.ChannelPairs.BSL_BSR:
					regVal = 8;
					break;
				case InputSource.ChannelPairs.C9_C10:
					regVal = 15;
					break;
				case InputSource.ChannelPairs.C13_14:
					regVal = 15;
					break;
				case InputSource.ChannelPairs.HI_VN:
					regVal = 8;
					break;
				case InputSource.ChannelPairs.USER_DEFINED:
					break;
			}
			return regVal;
		}

		/// <summary>
		/// Unlike the other tables, this one gives LC_RC, C15_C16, C9_C10 and C13_14 values other
		/// than 15: 2, 4, 3 and 5. Both L_R and LS_RS get 0, and HI_VN gets 10 rather than 8.
		/// </summary>
		private int DefaultDigitalRegisterSetting(InputSource.ChannelPairs src)
		{
			int regVal = 15;
			switch (src)
			{
				case InputSource.ChannelPairs.L_R:
					regVal = 0;
					break;
				case InputSource.ChannelPairs.C_SW:
					regVal = 1;
					break;
				case InputSource.ChannelPairs.LC_RC:
					regVal = 2;
					break;
				case InputSource.ChannelPairs.C15_C16:
					regVal = 4;
					break;
				case InputSource.ChannelPairs.LS_RS:
					regVal = 0;
					break;
				case InputSource.ChannelPairs.BSL_BSR:
					regVal = 4;
					break;
				case InputSource.ChannelPairs.C9_C10:
					regVal = 3;
					break;
				case InputSource.ChannelPairs.C13_14:
					regVal = 5;
					break;
				case InputSource.ChannelPairs.HI_VN:
					regVal = 10;
					break;
				case InputSource.ChannelPairs.USER_DEFINED:
					break;
			}
			return regVal;
		}

		/// <summary>
		/// The User1, User2 and Analog8 tables agree on every pair except BSL_BSR, which is 0 here.
		/// </summary>
		private int DefaultUser1RegisterSetting(InputSource.ChannelPairs src)
		{
			int regVal = 15;
			switch (src)
			{
				case InputSource.ChannelPairs.L_R:
					regVal = 0;
					break;
				case InputSource.ChannelPairs.C_SW:
					regVal = 1;
					break;
				case InputSource.ChannelPairs.LC_RC:
					regVal = 15;
					break;
				case InputSource.ChannelPairs.C15_C16:
					regVal = 15;
					break;
				case InputSource.ChannelPairs.LS_RS:
					regVal = 0;
					break;
				case InputSource.ChannelPairs.BSL_BSR:
					regVal = 0;
					break;
				case InputSource.ChannelPairs.C9_C10:
					regVal = 15;
					break;
				case InputSource.ChannelPairs.C13_14:
					regVal = 15;
					break;
				case InputSource.ChannelPairs.HI_VN:
					regVal = 8;
					break;
				case InputSource.ChannelPairs.USER_DEFINED:
					break;
			}
			return regVal;
		}

		/// <summary>
		/// Matches User1 except BSL_BSR, which is 4.
		/// </summary>
		private int DefaultUser2RegisterSetting(InputSource.ChannelPairs src)
		{
			int regVal = 15;
			switch (src)
			{
				case InputSource.ChannelPairs.L_R:
					regVal = 0;
					break;
				case InputSource.ChannelPairs.C_SW:
					regVal = 1;
					break;
				case InputSource.ChannelPairs.LC_RC:
					regVal = 15;
					break;
				case InputSource.ChannelPairs.C15_C16:
					regVal = 15;
					break;
				case InputSource.ChannelPairs.LS_RS:
					regVal = 0;
					break;
				case InputSource.ChannelPairs.BSL_BSR:
					regVal = 4;
					break;
				case InputSource.ChannelPairs.C9_C10:
					regVal = 15;
					break;
				case InputSource.ChannelPairs.C13_14:
					regVal = 15;
					break;
				case InputSource.ChannelPairs.HI_VN:
					regVal = 8;
					break;
				case InputSource.ChannelPairs.USER_DEFINED:
					break;
			}
			return regVal;
		}

		/// <summary>
		/// Matches User1 except BSL_BSR, which is 2.
		/// </summary>
		private int DefaultAnalog8RegisterSetting(InputSource.ChannelPairs src)
		{
			int regVal = 15;
			switch (src)
			{
				case InputSource.ChannelPairs.L_R:
					regVal = 0;
					break;
				case InputSource.ChannelPairs.C_SW:
					regVal = 1;
					break;
				case InputSource.ChannelPairs.LC_RC:
					regVal = 15;
					break;
				case InputSource.ChannelPairs.C15_C16:
					regVal = 15;
					break;
				case InputSource.ChannelPairs.LS_RS:
					regVal = 0;
					break;
				case InputSource.ChannelPairs.BSL_BSR:
					regVal = 2;
					break;
				case InputSource.ChannelPairs.C9_C10:
					regVal = 15;
					break;
				case InputSource.ChannelPairs.C13_14:
					regVal = 15;
					break;
				case InputSource.ChannelPairs.HI_VN:
					regVal = 8;
					break;
				case InputSource.ChannelPairs.USER_DEFINED:
					break;
			}
			return regVal;
		}

		/// <summary>
		/// Differs from the coax table only at L_R, which is 3 instead of 2, and LS_RS, which is 9
		/// instead of 10.
		/// </summary>
		private int DefaultAnalog2RegisterSetting(InputSource.ChannelPairs src)
		{
			int regVal = 15;
			switch (src)
			{
				case InputSource.ChannelPairs.L_R:
					regVal = 3;
					break;
				case InputSource.ChannelPairs.C_SW:
					regVal = 8;
					break;
				case InputSource.ChannelPairs.LC_RC:
					regVal = 15;
					break;
				case InputSource.ChannelPairs.C15_C16:
					regVal = 15;
					break;
				case InputSource.ChannelPairs.LS_RS:
					regVal = 9;
					break;
				case InputSource.ChannelPairs.BSL_BSR:
					regVal = 8;
					break;
				case InputSource.ChannelPairs.C9_C10:
					regVal = 15;
					break;
				case InputSource.ChannelPairs.C13_14:
					regVal = 15;
					break;
				case InputSource.ChannelPairs.HI_VN:
					regVal = 8;
					break;
				case InputSource.ChannelPairs.USER_DEFINED:
					break;
			}
			return regVal;
		}

		/// <summary>
		/// Matches the analog2 table except that LS_RS and BSL_BSR fall back to 15.
		/// </summary>
		private int DefaultMicRegisterSetting(InputSource.ChannelPairs src)
		{
			int regVal = 15;
			switch (src)
			{
				case InputSource.ChannelPairs.L_R:
					regVal = 3;
					break;
				case InputSource.ChannelPairs.C_SW:
					regVal = 8;
					break;
				case InputSource.ChannelPairs.LC_RC:
					regVal = 15;
					break;
				case InputSource.ChannelPairs.C15_C16:
					regVal = 15;
					break;
				case InputSource.ChannelPairs.LS_RS:
					regVal = 15;
					break;
				case InputSource.ChannelPairs.BSL_BSR:
					regVal = 15;
					break;
				case InputSource.ChannelPairs.C9_C10:
					regVal = 15;
					break;
				case InputSource.ChannelPairs.C13_14:
					regVal = 15;
					break;
				case InputSource.ChannelPairs.HI_VN:
					regVal = 8;
					break;
				case InputSource.ChannelPairs.USER_DEFINED:
					break;
			}
			return regVal;
		}

		/// <summary>
		/// Stores the auditorium and hands it to each InputSource now in the collection; it must
		/// run before ExchangeDeviceParams.
		/// </summary>
		internal void AssignAuditorium(Auditorium auditorium)
		{
			_auditorium = auditorium;
			foreach (InputSource s in _inputSources)
			{
				s.AssignAuditorium(_auditorium);
			}
		}

		/// <summary>
		/// Writes a header comment line naming the format, then one tab-separated line per pair:
		/// the format number, the pair's integer value and its current Source, each ending in CRLF.
		/// For a pair with value 1 and Source 8, the line ends in tab 1 tab 8. The pair is written
		/// as a number here, whereas ExchangeDeviceParams sends its ToInputSourceString form.
		/// </summary>
		public string ReportFormatConfiguration()
		{
			string strSettings = String.Format("# Input Channel Pairs (Sources) for Format {0}.\r\n", _format.ToFormatName());
			foreach (InputSource src in _inputSources)
			{
				strSettings += String.Format("jsd100.sys.format_channel_pair_source\t{0}\t{1}\t{2}\r\n", (int) _format, (int) src.ChannelPair, src.Source);
			}
			return strSettings;
		}

		/// <summary>
		/// With send false the command carries no value and acts as a query, and the device's
		/// reply overwrites the local Source once it has come. A send waits for the unit's reply too.
		/// </summary>
		public void ExchangeDeviceParams(bool send)
		{
			foreach (InputSource s in _inputSources)
			{
				// The command is the key, the format number and the pair's string form, separated
				// by tabs. When sending, the current Source is appended as a fourth field.
				string command = "jsd100.sys.format_channel_pair_source\t" + ((int) _format) + "\t" + s.ChannelPair.ToInputSourceString();
				if (send)
				{
					command += "\t" + s.Source;
				}
				// Each pair's command is dispatched and its reply awaited before the next pair's
				// command is built, so pairs reach the device one at a time in collection order.
				// If WaitForResponse returns false on a query, that pair's Source stays as it was.
				JSDCommand cmd = new JSDCommand(_auditorium.Connection, command);
				JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
				if (cmd.WaitForResponse() && !send)
					GetInputSourceResp(cmd, s);
			}
		}

		/// <summary>
		/// An empty result leaves Source unchanged.
		/// </summary>
		private void GetInputSourceResp(JSDCommand cmd, InputSource inSrc)
		{
			// Only the first result field is read; any further fields are ignored.
			if (cmd.Result.Count >= 1)
			{
				inSrc.Source = cmd.Result[0].FromIntString();
			}
		}

		/// <summary>
		/// Takes a raw register value. The callers below use this overload for values such as 8, 9
		/// and 10, which they pass as plain numbers rather than Sources members. A pair whose value
		/// lies beyond the collection throws.
		/// </summary>
		public void SetChnlSource(InputSource.ChannelPairs chnl, int src)
		{
			int ndx = (int) chnl;
			_inputSources[ndx].Source = src;
		}

		/// <summary>
		/// Stores the member's integer value; for example, SILENT is stored as (int)
		/// InputSource.Sources.SILENT.
		/// </summary>
		public void SetChnlSource(InputSource.ChannelPairs chnl, InputSource.Sources src)
		{
			int ndx = (int) chnl;
			_inputSources[ndx].Source = (int) src;
		}

		/// <summary>
		/// Only LC_RC changes. A value not listed leaves it as it was, since there is no default
		/// branch.
		/// </summary>
		public void SetLcRcSource(Format.LcRcSources src)
		{
			switch (src)
			{
				case Format.LcRcSources.CH_7_8:
					SetChnlSource(InputSource.ChannelPairs.LC_RC, InputSource.Sources.AXR02);
					break;
				case Format.LcRcSources.L_R_C:
					SetChnlSource(InputSource.ChannelPairs.LC_RC, 8);
					break;
				case Format.LcRcSources.Silent:
					SetChnlSource(InputSource.ChannelPairs.LC_RC, InputSource.Sources.SILENT);
					break;
			}
		}

		/// <summary>
		/// Changes only BSL_BSR, and values outside the four cases leave it unchanged. Note that
		/// the LS_RS choice routes BSL_BSR to AXR00.
		/// </summary>
		public void SetBSSource(Format.BSSources src)
		{
			switch (src)
			{
				case Format.BSSources.EX:
					SetChnlSource(InputSource.ChannelPairs.BSL_BSR, 9);
					break;
				case Format.BSSources.CH_7_8:
					SetChnlSource(InputSource.ChannelPairs.BSL_BSR, InputSource.Sources.AXR02);
					break;
				case Format.BSSources.AES_11_12:
					SetChnlSource(InputSource.ChannelPairs.BSL_BSR, InputSource.Sources.AXR04);
					break;
				case Format.BSSources.LS_RS:
					SetChnlSource(InputSource.ChannelPairs.BSL_BSR, InputSource.Sources.AXR00);
					break;
			}
		}

		/// <summary>
		/// Unlike SetLcRcSource and SetBSSource, an unlisted value still writes HI_VN. It falls
		/// back to 8, the same register value that LRC_R and LRC_CH_8 choose.
		/// </summary>
		public void SetHiVnSource(Format.HIVISources src)
		{
			switch (src)
			{
				case Format.HIVISources.LRC_R:
				case Format.HIVISources.LRC_CH_8:
					SetChnlSource(InputSource.ChannelPairs.HI_VN, 8);
					break;
				case Format.HIVISources.CH_7_8:
					SetChnlSource(InputSource.ChannelPairs.HI_VN, InputSource.Sources.AXR02);
					break;
				case Format.HIVISources.LRC_AES_16:
					SetChnlSource(InputSource.ChannelPairs.HI_VN, 9);
					break;
				case Format.HIVISources.AES_15_16:
					SetChnlSource(InputSource.ChannelPairs.HI_VN, InputSource.Sources.AXR04);
					break;
				case Format.HIVISources.LRC_LFE:
					SetChnlSource(InputSource.ChannelPairs.HI_VN, 10);
					break;
				default:
					SetChnlSource(InputSource.ChannelPairs.HI_VN, 8);
					break;
			}
		}

		/// <summary>
		/// Only L_R, C_SW, LS_RS and BSL_BSR are written, and L_R gets AXR03 in every branch. All
		/// other pairs keep their current values.
		/// </summary>
		public void SetMicChannel(Format.MicChannels micChnl)
		{
			switch (micChnl)
			{
				case Format.MicChannels.Stage:
					SetChnlSource(InputSource.ChannelPairs.L_R, InputSource.Sources.AXR03);
					SetChnlSource(InputSource.ChannelPairs.C_SW, 8);
					SetChnlSource(InputSource.ChannelPairs.LS_RS, InputSource.Sources.SILENT);
					SetChnlSource(InputSource.ChannelPairs.BSL_BSR, InputSource.Sources.SILENT);
					break;
				case Format.MicChannels.Surrounds:
					SetChnlSource(InputSource.ChannelPairs.L_R, InputSource.Sources.AXR03);
					SetChnlSource(InputSource.ChannelPairs.C_SW, InputSource.Sources.SILENT);
					SetChnlSource(InputSource.ChannelPairs.LS_RS, 10);
					SetChnlSource(InputSource.ChannelPairs.BSL_BSR, 8);
					break;
				// Both routes the stage and the surround pairs as each mode alone does.
				case Format.MicChannels.Both:
					SetChnlSource(InputSource.ChannelPairs.L_R, InputSource.Sources.AXR03);
					SetChnlSource(InputSource.ChannelPairs.C_SW, 8);
					SetChnlSource(InputSource.ChannelPairs.LS_RS, 10);
					SetChnlSource(InputSource.ChannelPairs.BSL_BSR, 8);
					break;
				// Any unknown value produces the same routing as Stage.
				default:
					SetChnlSource(InputSource.ChannelPairs.L_R, InputSource.Sources.AXR03);
					SetChnlSource(InputSource.ChannelPairs.C_SW, 8);
					SetChnlSource(InputSource.ChannelPairs.LS_RS, InputSource.Sources.SILENT);
					SetChnlSource(InputSource.ChannelPairs.BSL_BSR, InputSource.Sources.SILENT);
					break;
			}
		}

		/// <summary>
		/// inputType is tested on its own and need not match the format this list was built for.
		/// Dig1, Dig2 and Dig3 count as coax and route L_R to AXR02; every other format routes it
		/// to AXR03. Each decode branch writes eight pairs and leaves HI_VN and USER_DEFINED alone.
		/// A decode that is not listed changes nothing.
		/// </summary>
		public void SetChannelMix(Format.AudioDecodes decode, Format.Formats inputType)
		{
			bool bCoaxInput = false;
			if (inputType == Format.Formats.FormatDig1 || inputType == Format.Formats.FormatDig2 || inputType == Format.Formats.FormatDig3)
			{
				bCoaxInput = true;
			}

			switch (decode)
			{
				// Only L_R carries a source; all seven other written pairs become SILENT.
				case Format.AudioDecodes.L_R:
					if (bCoaxInput)
					{
						SetChnlSource(InputSource.ChannelPairs.L_R, InputSource.Sources.AXR02);
					}
					else
					{
						SetChnlSource(InputSource.ChannelPairs.L_R, InputSource.Sources.AXR03);
					}
					SetChnlSource(InputSource.ChannelPairs.C_SW, InputSource.Sources.SILENT);
					SetChnlSource(InputSource.ChannelPairs.LC_RC, InputSource.Sources.SILENT);
					SetChnlSource(InputSource.ChannelPairs.C15_C16, InputSource.Sources.SILENT);
					SetChnlSource(InputSource.ChannelPairs.LS_RS, InputSource.Sources.SILENT);
					SetChnlSource(InputSource.ChannelPairs.BSL_BSR, InputSource.Sources.SILENT);
					SetChnlSource(InputSource.ChannelPairs.C9_C10, InputSource.Sources.SILENT);
					SetChnlSource(InputSource.ChannelPairs.C13_14, InputSource.Sources.SILENT);
					break;
				// Same as the L_R decode, except that C_SW takes register value 8.
				case Format.AudioDecodes.L_C_R:
					if (bCoaxInput)
					{
						SetChnlSource(InputSource.ChannelPairs.L_R, InputSource.Sources.AXR02);
					}
					else
					{
						SetChnlSource(InputSource.ChannelPairs.L_R, InputSource.Sources.AXR03);
					}
					SetChnlSource(InputSource.ChannelPairs.C_SW, 8);
					SetChnlSource(InputSource.ChannelPairs.LC_RC, InputSource.Sources.SILENT);
					SetChnlSource(InputSource.ChannelPairs.C15_C16, InputSource.Sources.SILENT);
					SetChnlSource(InputSource.ChannelPairs.LS_RS, InputSource.Sources.SILENT);
					SetChnlSource(InputSource.ChannelPairs.BSL_BSR, InputSource.Sources.SILENT);
					SetChnlSource(InputSource.ChannelPairs.C9_C10, InputSource.Sources.SILENT);
					SetChnlSource(InputSource.ChannelPairs.C13_14, InputSource.Sources.SILENT);
					break;
				// LS_RS also depends on the input: 10 with coax input, 9 otherwise. For example,
				// FormatAnalog2 gives L_R AXR03 and LS_RS 9, while C_SW and BSL_BSR get 8 either
				// way.
				case Format.AudioDecodes.SIMPLE_MATRIX:
					if (bCoaxInput)
					{
						SetChnlSource(InputSource.ChannelPairs.L_R, InputSource.Sources.AXR02);
						SetChnlSource(InputSource.ChannelPairs.LS_RS, 10);
					}
					else
					{
						SetChnlSource(InputSource.ChannelPairs.L_R, InputSource.Sources.AXR03);
						SetChnlSource(InputSource.ChannelPairs.LS_RS, 9);
					}
					SetChnlSource(InputSource.ChannelPairs.C_SW, 8);
					SetChnlSource(InputSource.ChannelPairs.LC_RC, InputSource.Sources.SILENT);
					SetChnlSource(InputSource.ChannelPairs.C15_C16, InputSource.Sources.SILENT);
					SetChnlSource(InputSource.ChannelPairs.BSL_BSR, 8);
					SetChnlSource(InputSource.ChannelPairs.C9_C10, InputSource.Sources.SILENT);
					SetChnlSource(InputSource.ChannelPairs.C13_14, InputSource.Sources.SILENT);
					break;
				// Ignores the input type. L_R and LS_RS both take AXR00, C_SW takes AXR01 and
				// BSL_BSR takes register value 9.
				case Format.AudioDecodes.ACTIVE_MATRIX:
					SetChnlSource(InputSource.ChannelPairs.L_R, InputSource.Sources.AXR00);
					SetChnlSource(InputSource.ChannelPairs.C_SW, InputSource.Sources.AXR01);
					SetChnlSource(InputSource.ChannelPairs.LC_RC, InputSource.Sources.SILENT);
					SetChnlSource(InputSource.ChannelPairs.C15_C16, InputSource.Sources.SILENT);
					SetChnlSource(InputSource.ChannelPairs.LS_RS, InputSource.Sources.AXR00);
					SetChnlSource(InputSource.ChannelPairs.BSL_BSR, 9);
					SetChnlSource(InputSource.ChannelPairs.C9_C10, InputSource.Sources.SILENT);
					SetChnlSource(InputSource.ChannelPairs.C13_14, InputSource.Sources.SILENT);
					break;
			}
		}

		/// <summary>
		/// Overwrites every pair's Source with the chosen format's defaults, using the same table
		/// per format as the constructor, but leaves _format as it was. An input outside the switch
		/// changes nothing. For example, FormatAnalog4 sets L_R to 3, LS_RS to 15 and HI_VN to 8.
		/// </summary>
		public void SetInputType(Format.Formats input)
		{
			switch (input)
			{
				case Format.Formats.FormatDig1:
				case Format.Formats.FormatDig2:
					for (InputSource.ChannelPairs i = InputSource.ChannelPairs.L_R; i <= InputSource.ChannelPairs.USER_DEFINED; i++)
					{
						int defVal = DefaultCoaxRegisterSetting(i);
						_inputSources[(int) i].Source = defVal;
					}
					break;
				case Format.Formats.FormatDig3:
					for (InputSource.ChannelPairs i = InputSource.ChannelPairs.L_R; i <= InputSource.ChannelPairs.USER_DEFINED; i++)
					{
						int defVal = DefaultTosLinkRegisterSetting(i);
						_inputSources[(int) i].Source = defVal;
					}
					break;
				case Format.Formats.FormatDig4:
					for (InputSource.ChannelPairs i = InputSource.ChannelPairs.L_R; i <= InputSource.ChannelPairs.USER_DEFINED; i++)
					{
						int defVal = DefaultDigitalRegisterSetting(i);
						_inputSources[(int) i].Source = defVal;
					}
					break;
				case Format.Formats.FormatUser1:
					for (InputSource.ChannelPairs i = InputSource.ChannelPairs.L_R; i <= InputSource.ChannelPairs.USER_DEFINED; i++)
					{
						int defVal = DefaultUser1RegisterSetting(i);
						_inputSources[(int) i].Source = defVal;
					}
					break;
				case Format.Formats.FormatUser2:
					for (InputSource.ChannelPairs i = InputSource.ChannelPairs.L_R; i <= InputSource.ChannelPairs.USER_DEFINED; i++)
					{
						int defVal = DefaultUser2RegisterSetting(i);
						_inputSources[(int) i].Source = defVal;
					}
					break;
				case Format.Formats.FormatAnalog1:
					for (InputSource.ChannelPairs i = InputSource.ChannelPairs.L_R; i <= InputSource.ChannelPairs.USER_DEFINED; i++)
					{
						int defVal = DefaultAnalog8RegisterSetting(i);
						_inputSources[(int) i].Source = defVal;
					}
					break;
				case Format.Formats.FormatAnalog2:
				case Format.Formats.FormatAnalog3:
					for (InputSource.ChannelPairs i = InputSource.ChannelPairs.L_R; i <= InputSource.ChannelPairs.USER_DEFINED; i++)
					{
						int defVal = DefaultAnalog2RegisterSetting(i);
						_inputSources[(int) i].Source = defVal;
					}
					break;
				case Format.Formats.FormatAnalog4:
					for (InputSource.ChannelPairs i = InputSource.ChannelPairs.L_R; i <= InputSource.ChannelPairs.USER_DEFINED; i++)
					{
						int defVal = DefaultMicRegisterSetting(i);
						_inputSources[(int) i].Source = defVal;
					}
					break;
			}
		}
	}
}
