using Client.ServiceReference;
using Common;
using System;
using System.Xml.Serialization;

namespace Client.UI.Logon
{
	public class LogonSettingDialogModel : ModelBase, IManagedSetting, XMLFile, IServiceSetting
	{
		private string accessPoint = "";

		private string domain = "";

		private bool isUseIEsetting = true;

		private string proxyAddress = "";

		private bool isUseProxy;

		private bool isUseProxyUser;

		private string proxyUser = "";

		private string proxyPass_view = "";

		public string CryptedProxyPass = "";

		public string AccessPoint
		{
			get
			{
				return accessPoint;
			}
			set
			{
				accessPoint = value;
				OnPropertyChanged("AccessPoint");
				// AccessPoint_IP is derived from AccessPoint, so bound views of both must refresh.
				OnPropertyChanged("AccessPoint_IP");
			}
		}

		[XmlIgnore]
		public string AccessPoint_IP
		{
			get
			{
				if (AccessPoint == null)
				{
					return "";
				}
				return AccessPoint.Replace("https://", "");
			}
			set
			{
				if (value.IndexOf("https://") != 0)
				{
					AccessPoint = "https://" + value;
				}
				else
				{
					AccessPoint = value;
				}
				OnPropertyChanged("AccessPoint_IP");
			}
		}

		public string Domain
		{
			get
			{
				return domain;
			}
			set
			{
				domain = value;
				OnPropertyChanged("Domain");
			}
		}

		public bool IsUseIEsetting
		{
			get
			{
				return isUseIEsetting;
			}
			set
			{
				isUseIEsetting = value;
				OnPropertyChanged("IsUseIEsetting");
			}
		}

		public bool IsUseProxy
		{
			get
			{
				return isUseProxy;
			}
			set
			{
				isUseProxy = value;
				OnPropertyChanged("IsUseProxy");
			}
		}

		public string ProxyAddress
		{
			get
			{
				return proxyAddress;
			}
			set
			{
				proxyAddress = value;
				OnPropertyChanged("ProxyAddress");
			}
		}

		public bool IsUseProxyUser
		{
			get
			{
				return isUseProxyUser;
			}
			set
			{
				isUseProxyUser = value;
				OnPropertyChanged("IsUseProxyUser");
			}
		}

		public string ProxyUser
		{
			get
			{
				return proxyUser;
			}
			set
			{
				proxyUser = value;
				OnPropertyChanged("ProxyUser");
			}
		}

		[XmlIgnore]
		public string ProxyPass
		{
			get
			{
				if (string.IsNullOrEmpty(CryptedProxyPass))
				{
					// An empty ciphertext reads as null, not as an empty string.
					return null;
				}
				if (string.IsNullOrEmpty(ProxyUser))
				{
					throw new InvalidProgramException("プロキシユーザ名が設定されていません");
				}
				// Decryption uses the current ProxyUser, so renaming the user after a password was
				// stored changes what this call receives.
				return CryptUtil.decryptString(CryptedProxyPass, ProxyUser);
			}
			set
			{
				// Null or empty input is ignored and any earlier ciphertext stays; to erase it,
				// callers clear CryptedProxyPass directly.
				if (!string.IsNullOrEmpty(value))
				{
					if (string.IsNullOrEmpty(ProxyUser))
					{
						throw new InvalidProgramException("プロキシユーザ名を先に指定してください");
					}
					CryptedProxyPass = CryptUtil.encryptString(value, ProxyUser);
					OnPropertyChanged("ProxyPass");
				}
			}
		}

		[XmlIgnore]
		public string ProxyPass_view
		{
			get
			{
				return proxyPass_view;
			}
			set
			{
				proxyPass_view = value;
				OnPropertyChanged("ProxyPass_view");
			}
		}

		public bool CanLogon
		{
			get
			{
				return !string.IsNullOrEmpty(AccessPoint);
			}
		}

		public object copyObj()
		{
			// Shallow copy of every field, including CryptedProxyPass.
			return MemberwiseClone();
		}

		public bool IsCommonSettingNotFound()
		{
			return string.IsNullOrWhiteSpace(AccessPoint);
		}

		public void setCommonSetting(IServiceSetting setting)
		{
			AccessPoint = setting.AccessPoint;
			Domain = setting.Domain;
			IsUseProxy = setting.IsUseProxy;
			IsUseIEsetting = setting.IsUseIEsetting;
			ProxyAddress = setting.ProxyAddress;
			IsUseProxyUser = setting.IsUseProxyUser;
			ProxyUser = setting.ProxyUser;
			// ProxyUser is assigned first because the ProxyPass setter throws on a non-empty
			// password while ProxyUser is empty.
			ProxyPass = setting.ProxyPass;
		}
	}
}
