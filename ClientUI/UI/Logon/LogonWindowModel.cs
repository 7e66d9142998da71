/*
 * Holds the login user name and password for the logon window. The password is kept only as
 * CryptedAccessPass, produced by CryptUtil with AccessUser, so AccessUser must be set before
 * AccessPass. VersionInfo is display-only and left out of XML.
 */
using Common;
using System;
using System.Xml.Serialization;

namespace Client.UI.Logon
{
	public class LogonWindowModel : ModelBase, IManagedSetting, XMLFile
	{
		[XmlIgnore]
		private string versionInfo = "";

		private string accessUser = "";

		public string CryptedAccessPass = "";

		[XmlIgnore]
		public string VersionInfo
		{
			get
			{
				return versionInfo;
			}
			set
			{
				versionInfo = value;
				OnPropertyChanged("VersionInfo");
			}
		}

		public string AccessUser
		{
			get
			{
				return accessUser;
			}
			set
			{
				accessUser = value;
				OnPropertyChanged("AccessUser");
			}
		}

		[XmlIgnore]
		public string AccessPass
		{
			get
			{
				if (string.IsNullOrEmpty(CryptedAccessPass))
				{
					// An empty ciphertext reads as null.
					return null;
				}
				if (string.IsNullOrEmpty(AccessUser))
				{
					throw new InvalidProgramException("ログインユーザ名が設定されていません");
				}
				return CryptUtil.decryptString(CryptedAccessPass, AccessUser);
			}
			set
			{
				// Null or empty input is ignored, keeping any earlier ciphertext.
				if (!string.IsNullOrEmpty(value))
				{
					if (string.IsNullOrEmpty(AccessUser))
					{
						throw new InvalidProgramException("ログインユーザ名を先に指定してください");
					}
					CryptedAccessPass = CryptUtil.encryptString(value, AccessUser);
					OnPropertyChanged("AccessPass");
				}
			}
		}

		public bool CanLogon
		{
			get
			{
				// Checks only the user name; a stored password is not required.
				return !string.IsNullOrEmpty(AccessUser);
			}
		}

		public object copyObj()
		{
			return MemberwiseClone();
		}
	}
}
