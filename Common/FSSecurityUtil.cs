/*
 * Connects the current process to a Windows network share with optional credentials, without
 * mapping a drive letter. driveConnect reduces the given path to its \\server\share root, fills a
 * NETRESOURCE and calls WNetAddConnection2W. A non-zero result is logged and thrown as a
 * Win32Exception carrying that code.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Common
{
    /// <summary>
    /// ファイルシステムへのアクセスに関する共通処理
    /// </summary>
    public static class FSSecurityUtil
    {
        /// <summary>
        /// ログマネージャインスタンス
        /// </summary>
        private static ILogger logger = LogManager.GetLogger();

        /// <summary> リソースの種類：ディスク </summary>
        private const int RESOURCETYPE_DISK = 0x00000001;

        /// <summary>
        /// WNetAddConnection2 に渡すネットワークリソース
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class NETRESOURCE
        {
            /// <summary>
            /// Fields follow the native NETRESOURCE order, which sequential layout relies on;
            /// reordering them breaks the call.
            /// </summary>
            public int dwScope;
            public int dwType;
            public int dwDisplayType;
            public int dwUsage;
            public string lpLocalName;
            public string lpRemoteName;
            public string lpComment;
            public string lpProvider;
        }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode, EntryPoint = "WNetAddConnection2W")]
        private static extern int WNetAddConnection2(NETRESOURCE lpNetResource, string lpPassword, string lpUsername, int dwFlags);

        /// <summary>
        /// ネットワーク上の共有フォルダへ接続する
        /// </summary>
        /// <remarks>
        /// ドライブ文字は割り当てない。path が共有フォルダより下のフォルダを指す場合は、
        /// "\\サーバ\共有名" の部分に接続する。
        /// </remarks>
        /// <param name="path">共有フォルダのパス（例. \\server\share\dir）</param>
        /// <param name="user">ユーザー名。null の場合は現在のユーザー</param>
        /// <param name="password">パスワード。null の場合は既定のパスワード</param>
        /// <exception cref="System.ArgumentNullException">path が null の場合</exception>
        /// <exception cref="System.ComponentModel.Win32Exception">接続に失敗した場合</exception>
        public static void driveConnect(string path, string user, string password)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            NETRESOURCE resource = new NETRESOURCE();
            resource.dwType = RESOURCETYPE_DISK;
            // A null local name asks for a connection without a drive letter.
            resource.lpLocalName = null;
            resource.lpRemoteName = getShareRoot(path);

            // Null user or password are passed through unchanged; flags 0 means the connection is
            // not remembered for later logons.
            int result = WNetAddConnection2(resource, password, user, 0);
            if (result != 0)
            {
                Win32Exception e = new Win32Exception(result);
                logger.ErrorFormat("{0} への接続に失敗しました。ErrorCode:{1} {2}", resource.lpRemoteName, result, e.Message);
                throw e;
            }
        }

        /// <summary>
        /// UNC パスから "\\サーバ\共有名" の部分を取り出す。UNC パスでない場合は末尾の区切り文字を除いてそのまま返す
        /// </summary>
        private static string getShareRoot(string path)
        {
            // Trailing separators are removed first, so "\\srv\share\" and "\\srv\share" give the
            // same result.
            string trimmed = path.TrimEnd('\\');
            if (!trimmed.StartsWith(@"\\"))
            {
                return trimmed;
            }
            string[] parts = trimmed.Substring(2).Split('\\');
            // With at most server and share, the trimmed path is already the root;
            // "\\srv\share\dir" splits into srv, share and dir and returns "\\srv\share".
            if (parts.Length <= 2)
            {
                return trimmed;
            }
            return @"\\" + parts[0] + "\\" + parts[1];
        }
    }
}
