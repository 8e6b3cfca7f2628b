/*
 * Keeps a device's host name and network addresses as bindable string properties, and each setter
 * raises a change notification only when given a different value. ExchangeDeviceParams fills the
 * properties by querying the device over the auditorium's connection, so AssignAuditorium must
 * come first. ReportNetworkConfiguration turns the values into comment lines.
 */
using System;
using JSD100MALib;
using JSD100MALib.Properties;
namespace JSD100MALib.Model
{
	public class NetworkInfo : BindableObject
	{
		/// <summary>
		/// NonSerialized keeps the auditorium out of this object's serialized form. It only
		/// supplies the connection for ExchangeDeviceParams.
		/// </summary>
		[NonSerialized] private Auditorium _auditorium;

		/// <summary>
		/// Every field starts as an empty string, so a report made before any exchange shows blank
		/// values.
		/// </summary>
		private string _hostName = "";
		public string HostName
		{
			get { return _hostName; }
			set
			{
				if (value != _hostName)
				{
					_hostName = value;
					RaisePropertyChanged("HostName");
				}
			}
		}

		private string _ipAddress = "";
		public string IPAddress
		{
			get { return _ipAddress; }
			set
			{
				if (value != _ipAddress)
				{
					_ipAddress = value;
					RaisePropertyChanged("IPAddress");
				}
			}
		}

		private string _subnet = "";
		public string Subnet
		{
			get { return _subnet; }
			set
			{
				if (value != _subnet)
				{
					_subnet = value;
					RaisePropertyChanged("Subnet");
				}
			}
		}

		private string _gateway = "";
		public string Gateway
		{
			get { return _gateway; }
			set
			{
				if (value != _gateway)
				{
					_gateway = value;
					RaisePropertyChanged("Gateway");
				}
			}
		}

		private string _dns1 = "";
		public string Dns1
		{
			get { return _dns1; }
			set
			{
				if (value != _dns1)
				{
					_dns1 = value;
					RaisePropertyChanged("Dns1");
				}
			}
		}

		private string _dns2 = "";
		public string Dns2
		{
			get { return _dns2; }
			set
			{
				if (value != _dns2)
				{
					_dns2 = value;
					RaisePropertyChanged("Dns2");
				}
			}
		}

		/// <summary>
		/// Neither ExchangeDeviceParams nor ReportNetworkConfiguration touches this value.
		/// </summary>
		private string _ntp = "";
		public string Ntp
		{
			get { return _ntp; }
			set
			{
				if (value != _ntp)
				{
					_ntp = value;
					RaisePropertyChanged("Ntp");
				}
			}
		}

		public NetworkInfo()
		{
		}

		internal void AssignAuditorium(Auditorium auditorium)
		{
			_auditorium = auditorium;
		}

		public string ReportNetworkConfiguration()
		{
			string strSettings = "# Network Configuration Settings\r\n";
			strSettings += String.Format("#  Host Name: {0}\r\n", _hostName);
			strSettings += String.Format("#         IP: {0}\r\n", _ipAddress);
			strSettings += String.Format("#   Net Mask: {0}\r\n", _subnet);
			strSettings += String.Format("#    Gateway: {0}\r\n", _gateway);
			strSettings += String.Format("#      DNS 1: {0}\r\n", _dns1);
			strSettings += String.Format("#      DNS 2: {0}\r\n", _dns2);
			return strSettings;
		}

		/// <summary>
		/// All three commands go out without values, so with either value of send the method only
		/// reads from the device. Each reply is awaited before the next command goes out. Values
		/// are assigned through the properties, so bindings are notified of changes.
		/// </summary>
		public void ExchangeDeviceParams(bool send)
		{
			// hostname
			JSDCommand cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.netname");
			JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
			if (cmd.WaitForResponse())
			{
				HostName = cmd.Result[0].Trim();
			}

			// ip, subnet, gateway
			cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.ip");
			JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
			// The fields are taken as IP, mask and gateway in that order. With fewer than three
			// fields, all three keep their old values.
			if (cmd.WaitForResponse() && cmd.Result.Count >= 3)
			{
				IPAddress = cmd.Result[0].Trim();
				Subnet = cmd.Result[1].Trim();
				Gateway = cmd.Result[2].Trim();
				// Validate the ip address
				if (Uri.CheckHostName(_ipAddress) != UriHostNameType.IPv4)
				{
					JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.IPAddressNotValid, _ipAddress));
				}
				if (Uri.CheckHostName(_subnet) != UriHostNameType.IPv4)
				{
					JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.SubnetMaskNotValid, _subnet));
				}
				if (Uri.CheckHostName(_gateway) != UriHostNameType.IPv4)
				{
					JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.GatewayAddressNotValid, _gateway));
				}
			}

			// dns1, dns2
			cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.dns");
			JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
			// With fewer than two fields, both DNS values stay unchanged. Both are checked against
			// the same message text.
			if (cmd.WaitForResponse() && cmd.Result.Count >= 2)
			{
				Dns1 = cmd.Result[0].Trim();
				Dns2 = cmd.Result[1].Trim();
				// Validate the dns addresses
				if (Uri.CheckHostName(_dns1) != UriHostNameType.IPv4)
				{
					JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.DnsAddressNotValid, _dns1));
				}
				if (Uri.CheckHostName(_dns2) != UriHostNameType.IPv4)
				{
					JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.DnsAddressNotValid, _dns2));
				}
			}
		}
	}
}
