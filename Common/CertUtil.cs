using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;

namespace Common
{
    /// <summary>
    /// 証明書に関する共通処理
    /// </summary>
    public static class CertUtil
    {
        /// <summary>
        /// netsh の出力から証明書ハッシュ（40 桁の 16 進数）の行を取り出す正規表現
        /// </summary>
        /// <remarks>
        /// 例. "    Certificate Hash             : 91a0f91037ef0a275cdd548046adad50e3b8eaea"
        /// 項目名は OS の言語で変わるため、値の形で判別する。
        /// </remarks>
        private static readonly Regex CERT_HASH_LINE = new Regex(@"^[^:]+:\s*([0-9a-fA-F]{40})\s*$");

        /// <summary>
        /// 指定のポートに登録されている SSL 証明書を取得する
        /// </summary>
        /// <remarks>
        /// http.sys の SSL バインド（netsh http show sslcert ipport=0.0.0.0:ポート）から証明書ハッシュを読み、
        /// ローカルコンピュータの個人ストア（LocalMachine\My）から探す。
        /// </remarks>
        /// <param name="port">ポート番号</param>
        /// <returns>登録されている証明書。バインドがない、またはストアに見つからない場合は null</returns>
        /// <exception cref="System.ComponentModel.Win32Exception">netsh を起動できない場合</exception>
        public static X509Certificate2 getPortCertInf(int port)
        {
            List<string> lines = new List<string>();
            ApplicationLauncher netsh = new ApplicationLauncher("netsh", "http show sslcert ipport=0.0.0.0:" + port);
            netsh.IsConsoleRead = true;
            netsh.ConsoleMessageReceived += (sender, line, isError) =>
            {
                lock (lines)
                {
                    lines.Add(line);
                }
            };
            // バインドがない場合 netsh は 0 以外で終了し、ハッシュの行を出力しない
            netsh.exec();

            string hash = null;
            foreach (string line in lines)
            {
                Match match = CERT_HASH_LINE.Match(line);
                if (match.Success)
                {
                    hash = match.Groups[1].Value;
                    break;
                }
            }
            if (hash == null)
            {
                return null;
            }

            using (X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine))
            {
                store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                X509Certificate2Collection found = store.Certificates.Find(X509FindType.FindByThumbprint, hash, false);
                return found.Count > 0 ? found[0] : null;
            }
        }
    }
}
