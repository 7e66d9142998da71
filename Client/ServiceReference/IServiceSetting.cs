namespace Client.ServiceReference
{
	/// <summary>
	/// サーバアクセス時に使用する設定項目
	/// </summary>
	public interface IServiceSetting
	{
		/// <summary>
		/// アクセスポイント
		/// </summary>
		string AccessPoint { get; set; }
		/// <summary>
		/// ドメイン
		/// </summary>
		string Domain { get; set; }
		/// <summary>
		/// 社外使用
		/// </summary>
		bool IsUseProxy { get; set; }
		/// <summary>
		/// IEの設定を使用する
		/// </summary>
		bool IsUseIEsetting { get; set; }
		/// <summary>
		/// プロキシアドレス
		/// </summary>
		string ProxyAddress { get; set; }
		/// <summary>
		/// プロキシ認証ユーザ
		/// </summary>
		bool IsUseProxyUser { get; set; }
		/// <summary>
		/// プロキシユーザ名
		/// </summary>
		string ProxyUser { get; set; }
		/// <summary>
		/// プロキシユーザパスワード
		/// </summary>
		string ProxyPass { get; set; }
	}
}
