/*
 * Decides whether a TCP port is free on a given machine, using one of two methods. checkPortFree
 * first asks isLocalServer whether the name refers to this machine. If it does, the port is
 * checked against the OS listener and connection tables. Otherwise the code tries a TCP connection
 * and waits up to one second. No state is kept between calls.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Common
{
    /// <summary>
    /// ネットワークに関する共通処理
    /// </summary>
    public static class NetworkUtil
    {
        /// <summary>
        /// リモートのポートへの接続を待つ時間（ミリ秒）
        /// </summary>
        private const int CONNECT_TIMEOUT = 1000;

        /// <summary>
        /// 指定のマシンで TCP ポートが使われていないかを判定する
        /// </summary>
        /// <remarks>
        /// 自マシン（空、"."、"localhost"、マシン名、ループバックまたは自マシンのアドレス）の場合は、
        /// 待ち受け中のポートと接続中のローカルポートを OS から取得して判定する。
        /// それ以外のマシンの場合は TCP 接続を試み、接続できたら使用中とする。
        /// 接続を拒否された場合、またはタイムアウトした場合は使われていないとみなす。
        /// </remarks>
        /// <param name="server">サーバ名</param>
        /// <param name="port">ポート番号</param>
        /// <returns>ポートが使われていなければ true</returns>
        /// <exception cref="System.Net.Sockets.SocketException">サーバ名を解決できない場合など</exception>
        public static bool checkPortFree(string server, int port)
        {
            if (isLocalServer(server))
            {
                IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
                if (properties.GetActiveTcpListeners().Any(ep => ep.Port == port))
                {
                    return false;
                }
                // A port that is only the local end of a connection also counts as used; for
                // example, an outgoing client connection from local port 50123 makes 50123 not
                // free.
                return !properties.GetActiveTcpConnections().Any(c => c.LocalEndPoint.Port == port);
            }

            using (TcpClient client = new TcpClient())
            {
                try
                {
                    IAsyncResult result = client.BeginConnect(server, port, null, null);
                    // WaitOne returns false when CONNECT_TIMEOUT (1000 ms) passes without the
                    // connect finishing; the port is then reported free, and leaving the using
                    // block disposes the client and its socket.
                    if (!result.AsyncWaitHandle.WaitOne(CONNECT_TIMEOUT))
                    {
                        return true;
                    }
                    // EndConnect rethrows the connect attempt's SocketException if it failed,
                    // which the catch below handles; reaching the return means something accepted
                    // the connection.
                    client.EndConnect(result);
                    return false;
                }
                catch (SocketException e)
                {
                    // Refused or timed-out connections mean nothing is listening there; any other
                    // socket error, such as a host name that cannot be resolved, propagates to the
                    // caller.
                    if (e.SocketErrorCode == SocketError.ConnectionRefused || e.SocketErrorCode == SocketError.TimedOut)
                    {
                        return true;
                    }
                    throw;
                }
            }
        }

        /// <summary>
        /// サーバ名が自マシンを指すかを判定する
        /// </summary>
        private static bool isLocalServer(string server)
        {
            // Null, empty or whitespace-only names are treated as this machine, so the OS tables
            // are used.
            if (string.IsNullOrWhiteSpace(server))
            {
                return true;
            }
            string name = server.Trim();
            if (name.Equals(".") ||
                name.Equals("localhost", StringComparison.OrdinalIgnoreCase) ||
                name.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase) ||
                name.Equals(Dns.GetHostName(), StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            IPAddress address;
            if (!IPAddress.TryParse(name, out address))
            {
                // A host name that is not this machine's name and is not an IP literal is always
                // treated as remote; it is never resolved here.
                return false;
            }
            if (IPAddress.IsLoopback(address) || address.Equals(IPAddress.Any) || address.Equals(IPAddress.IPv6Any))
            {
                return true;
            }
            // Any other literal address is local only if some network interface on this machine
            // has it as a unicast address.
            return NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(nic => nic.GetIPProperties().UnicastAddresses)
                .Any(unicast => unicast.Address.Equals(address));
        }
    }
}
