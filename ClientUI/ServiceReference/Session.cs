/*
 * Builds WCF clients for one server connection from a single setting object. CreateClient derives
 * the service name from the client type, appends it to the access point, and passes a binding from
 * CreateBinding to the client's constructor. When the proxy needs a user, it also fills the
 * client's user name credentials. CreateClientTask wraps such a client in a CancellableTask with
 * the work to run. The setting is read on every call, so each new client reflects the setting's
 * current values.
 */
using Common;
using System;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace Client.ServiceReference
{
    /// <summary>
    /// サーバーとのセッション。接続設定からサービスクライアントを作る
    /// </summary>
    public class Session
    {
        /// <summary>
        /// 接続設定
        /// </summary>
        private readonly IServiceSetting setting;

        public Session(IServiceSetting setting)
        {
            this.setting = setting;
        }

        /// <summary>
        /// サービスクライアントを作成する。接続先は「アクセスポイント/サービス名」
        /// </summary>
        /// <typeparam name="T">サービスクライアントの型（サービス名 + Client）</typeparam>
        public T CreateClient<T>() where T : ICommunicationObject
        {
            // Cuts the last six characters, whether or not they spell Client, so
            // ExplorerLoginServiceClient gives ExplorerLoginService; a type name shorter than six
            // characters makes Substring throw.
            string serviceName = typeof(T).Name.Substring(0, typeof(T).Name.Length - "Client".Length);
            // TrimEnd leaves exactly one slash, so access points "a" and "a/" both give
            // "a/ExplorerLoginService".
            var address = new EndpointAddress(setting.AccessPoint.TrimEnd('/') + "/" + serviceName);
            // Reflection reaches the generated (Binding, EndpointAddress) constructor, which the
            // generic constraint cannot express.
            T client = (T)Activator.CreateInstance(typeof(T), CreateBinding(), address);
            if (setting.IsUseProxy && !setting.IsUseIEsetting && setting.IsUseProxyUser)
            {
                // ICommunicationObject has no ClientCredentials, so it is fetched by reflection;
                // the pair matches the Basic proxy credential type set in CreateBinding.
                var credentials = (ClientCredentials)typeof(T).GetProperty("ClientCredentials").GetValue(client);
                credentials.UserName.UserName = setting.ProxyUser;
                credentials.UserName.Password = setting.ProxyPass;
            }
            return client;
        }

        /// <summary>
        /// サービスクライアントを使う処理のタスクを作成する。クライアントは処理の終了時に閉じる
        /// </summary>
        public CancellableTask<T> CreateClientTask<T>(Action<CancellableTask<T>, T> work) where T : ICommunicationObject
        {
            return new CancellableTask<T>(work, CreateClient<T>());
        }

        /// <summary>
        /// 接続設定（https、プロキシ）からバインディングを作成する
        /// </summary>
        private BasicHttpBinding CreateBinding()
        {
            // Transport security requires an https access point; with the IE setting, the system
            // default proxy is used instead of an explicit address.
            var binding = new BasicHttpBinding(BasicHttpSecurityMode.Transport)
            {
                MaxReceivedMessageSize = int.MaxValue,
                MaxBufferSize = int.MaxValue,
                UseDefaultWebProxy = setting.IsUseProxy && setting.IsUseIEsetting
            };
            // The reader quotas are raised along with the message sizes, so large listings and
            // file pieces are not rejected by quota limits.
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            if (setting.IsUseProxy && !setting.IsUseIEsetting)
            {
                binding.ProxyAddress = new Uri("http://" + setting.ProxyAddress);
                if (setting.IsUseProxyUser)
                {
                    binding.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.Basic;
                }
            }
            return binding;
        }
    }
}
