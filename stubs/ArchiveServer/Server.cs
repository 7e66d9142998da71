// Part of the stand-in of the archive server (for tests and trying the explorer client on this machine).
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace ArchiveServer
{
    /// <summary>
    /// サービスのホスト。Tests call Start in-process and dispose the result to stop.
    /// </summary>
    public static class Server
    {
        public const string LoginPath = "ExplorerLoginService";

        public const string TimeMachinePath = "ExplorerTimeMachineService";

        /// <summary>
        /// https://localhost:port/ExplorerLoginService と .../ExplorerTimeMachineService で待ち受けを始める。
        /// The HttpListener certificate for the port must exist (make-cert.sh).
        /// </summary>
        public static IDisposable Start(int port, string archiveDir, IDictionary<string, string> accounts)
        {
            if (archiveDir == null)
            {
                throw new ArgumentNullException(nameof(archiveDir));
            }
            var service = new ArchiveService(archiveDir, accounts);
            var hosts = new List<ServiceHost>();
            try
            {
                // 1 サービス 1 ホスト、バインディングも別々に (on Mono, two endpoints sharing one
                // BasicHttpBinding object: the second answers 400 Bad Request)
                hosts.Add(Open(service, typeof(IExplorerLoginService), LoginAddress(port)));
                hosts.Add(Open(service, typeof(IExplorerTimeMachineService), TimeMachineAddress(port)));
            }
            catch
            {
                foreach (var host in hosts)
                {
                    host.Abort();
                }
                throw;
            }
            return new HostHandle(hosts);
        }

        private static ServiceHost Open(ArchiveService service, Type contract, string address)
        {
            var host = new ServiceHost(service);
            try
            {
                var debug = host.Description.Behaviors.Find<ServiceDebugBehavior>();
                if (debug == null)
                {
                    debug = new ServiceDebugBehavior();
                    host.Description.Behaviors.Add(debug);
                }
                debug.IncludeExceptionDetailInFaults = false;
                host.AddServiceEndpoint(contract, CreateBinding(), address);
                host.Open();
            }
            catch
            {
                host.Abort();
                throw;
            }
            return host;
        }

        public static string LoginAddress(int port)
        {
            return "https://localhost:" + port + "/" + LoginPath;
        }

        public static string TimeMachineAddress(int port)
        {
            return "https://localhost:" + port + "/" + TimeMachinePath;
        }

        /// <summary>
        /// クライアントと同じ設定のバインディング (https, large messages)
        /// </summary>
        public static BasicHttpBinding CreateBinding()
        {
            var binding = new BasicHttpBinding(BasicHttpSecurityMode.Transport);
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.MaxBufferSize = int.MaxValue;
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            return binding;
        }

        private sealed class HostHandle : IDisposable
        {
            private List<ServiceHost> hosts;

            public HostHandle(List<ServiceHost> hosts)
            {
                this.hosts = hosts;
            }

            public void Dispose()
            {
                var list = hosts;
                hosts = null;
                if (list == null)
                {
                    return;
                }
                foreach (var host in list)
                {
                    try
                    {
                        host.Close();
                    }
                    catch
                    {
                        host.Abort();
                    }
                }
            }
        }
    }
}
