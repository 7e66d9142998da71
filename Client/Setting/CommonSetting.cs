/*
 * Holds the client-wide server access settings and exposes them through IServiceSetting. The proxy
 * password is stored only in encrypted form, in the public field CryptedProxyPass, which XML
 * serialization writes in place of the ignored ProxyPass. ProxyPass converts on each access using
 * ProxyUser, so ProxyUser must be set before the password.
 */
using Client.ServiceReference;
using Common;
using System;
using System.Xml.Serialization;

namespace Client.Setting
{
	/// <summary>
	/// クライアント全体で使用する設定データ
	/// </summary>
	public class CommonSetting : IManagedSetting, XMLFile, IServiceSetting
	{
		/// <summary>
		/// アクセスポイント
		/// </summary>
		public string AccessPoint { get; set; }
		/// <summary>
		/// ドメイン
		/// </summary>
		public string Domain { get; set; }
		/// <summary>
		/// 社外使用
		/// </summary>
		public bool IsUseProxy { get; set; }
		/// <summary>
		/// IEの設定を使用する
		/// </summary>
		public bool IsUseIEsetting { get; set; }
		/// <summary>
		/// プロキシアドレス
		/// </summary>
		public string ProxyAddress { get; set; }
		/// <summary>
		/// プロキシ認証ユーザ
		/// </summary>
		public bool IsUseProxyUser { get; set; }
		/// <summary>
		/// プロキシユーザ名
		/// </summary>
		public string ProxyUser { get; set; }
		/// <summary>
		/// プロキシユーザパスワード
		/// </summary>
		[XmlIgnore]
		public string ProxyPass {
			get {
				// An empty stored value reads as null, and in that case ProxyUser is not needed.
				if (string.IsNullOrEmpty(CryptedProxyPass))
					return null;
				if (string.IsNullOrEmpty(ProxyUser))
					throw new InvalidProgramException("ユーザ名が設定されていません");
				else
					return CryptUtil.decryptString(CryptedProxyPass, ProxyUser);
			}
			set {
				// An empty or null value leaves the stored encrypted password unchanged, so this
				// setter cannot clear it.
				if (string.IsNullOrEmpty(value)) return;
				if (string.IsNullOrEmpty(ProxyUser))
					throw new InvalidProgramException("ユーザ名を先に指定してください");
				// ProxyUser is passed to the encryption, and the getter passes the current
				// ProxyUser, so changing ProxyUser afterwards changes what decryption is given.
				CryptedProxyPass = CryptUtil.encryptString(value, ProxyUser);
			}
		}

		public string CryptedProxyPass = "";

        public CommonSetting()
        {
            // XmlSerializer runs this parameterless constructor before filling elements, so a file
            // without IsUseIEsetting loads as true.
            this.IsUseIEsetting = true;
        }
		/// <summary>
		/// 自身を複製する
		/// </summary>
		/// <returns></returns>
		public object copyObj()
		{
			// Every field is a string or bool, and strings are immutable, so this shallow copy
			// shares no mutable state with the original.
			return this.MemberwiseClone();
		}

		/// <summary>
		/// Prints the encrypted password field, never the decrypted ProxyPass.
		/// </summary>
		public override string ToString() => $"AccessPoint={AccessPoint}, Domain={Domain}, IsUseProxy={IsUseProxy}, IsUseIEsetting={IsUseIEsetting}, ProxyAddress={ProxyAddress}, IsUseProxyUser={IsUseProxyUser}, ProxyUser={ProxyUser}, CryptedProxyPass={CryptedProxyPass}";
	}
}
