using System;
using System.Windows.Data;
using JSD100MALib.Model;
using JSD100MALib.Properties;
using Sonic.Net;

namespace JSD100MALib.Model
{
	/// <summary>
	/// Represents a collection of Auditoriums.
	/// </summary>
	public class AuditoriumCollection : System.Collections.ObjectModel.ObservableCollection<Auditorium>, ICloneable
	{
		/// <summary>
		/// A ListCollectionView that can represent the contents of this collection.
		/// </summary>
		[NonSerialized]
		private ListCollectionView _defaultView;

		#region CreateDefault

		/// <summary>
		/// Constructor.
		/// </summary>
		public AuditoriumCollection()
		{
			// The WPF default view is cached so bindings share one view of this collection.
			this._defaultView = CollectionViewSource.GetDefaultView(this) as ListCollectionView;
		}

		/// <summary>
		/// Creates the default AudiutoriumCollection.
		/// </summary>
		/// <param name="overviewGroup">The Group that serves as the overview in ConfigureView.</param>
		public void CreateDefault(Group overviewGroup)
		{
			// The overview entry is always first, followed by one default screen.
			this.Add(Auditorium.CreateOverview(overviewGroup));
			this.Add(new Auditorium("Screen 1", null));
		}
		#endregion

		#region ICloneable Members

		/// <summary>
		/// Creates a deep copy of this object.
		/// </summary>
		/// <returns>A new object that is a copy of this object.</returns>
		public object Clone()
		{
			AuditoriumCollection target = new AuditoriumCollection();
			foreach (Auditorium unit in this)
			{
				target.Add(unit.Clone() as Auditorium);
			}
			// The clone keeps its own view, built over the cloned items.
			target.DefaultView = CollectionViewSource.GetDefaultView(target) as ListCollectionView;
			return target;
		}

		#endregion

		/// <summary>
		/// Gets the collection for this instance for an external consumer.
		/// </summary>
		public ListCollectionView DefaultView
		{
			get
			{
				return this._defaultView;
			}
			internal set
			{
				if (value != this._defaultView)
				{
					this._defaultView = value;
				}
			}
		}
	}

	/// <summary>
	/// Routing of one channel pair for one playback format. Changing Source sends the routing to
	/// the unit straight away.
	/// </summary>
	public class InputSource
	{
		private Auditorium _auditorium;

		private Format.Formats _format;
		public enum ChannelPairs
		{
			L_R,
			C_SW,
			LC_RC,
			C15_C16,
			LS_RS,
			BSL_BSR,
			C9_C10,
			C13_14,
			HI_VN,
			USER_DEFINED
		}

		private ChannelPairs _channelPair;
		/// <summary>
		/// SILENT is 15, so values 6 to 14 are not named.
		/// </summary>
		public enum Sources { AXR00, AXR01, AXR02, AXR03, AXR04, AXR05, SILENT = 15 }
		private int _source;

		public InputSource(Format.Formats fmt, ChannelPairs channelPair, int source)
		{
			this._format = fmt;
			this._channelPair = channelPair;
			this._source = source;
		}

		internal void AssignAuditorium(Auditorium auditorium)
		{
			_auditorium = auditorium;
		}

		public ChannelPairs ChannelPair
		{
			get { return _channelPair;  }
			set
			{
				if (value != _channelPair)
				{
					_channelPair = value;
				}
			}
		}

		public int Source
		{
			get { return _source; }
			set
			{
				if (value != _source)
				{
					_source = value;
					// AssignAuditorium must be called before setting Source, or this line throws.
					// When updates are deferred or the unit is offline, only the stored value
					// changes.
					if (_auditorium.Config.DeferUnitUpdate == false && _auditorium.Connection.Connected)
					{
						// Tab-separated arguments: format, channel pair and source as integers.
						string sCmdStr = string.Format("jsd100.sys.format_channel_pair_source\t{0}\t{1}\t{2}", (int)_format, (int)_channelPair, _source);
						JSDCommand cmd = new JSDCommand(_auditorium.Connection, sCmdStr);
						JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
					}
				}
			}
		}
	}
}
