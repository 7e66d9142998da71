using System;
using System.IO;

namespace IOW
{
    /// <summary>
    /// Pathの拡張クラス
    /// </summary>
    public class PathW
    {
        /// <summary>
        /// ファイルのディレクトリ情報を返します
        /// </summary>
        /// <param name="path">ディレクトリ情報を取得するパス</param>
        /// <returns>指定されたパスのディレクトリ情報、または <c>null</c></returns>
        /// <exception cref="System.ArgumentException">パス、ファイル、\, / がディレクトリ、ファイル名に存在します</exception>
        public static string GetDirectoryName(string path)
        {
            // Only an empty path is checked here. A null path fails on the Equals call, before
            // AlphaFS is reached.
            if (path.Equals(""))
            {
                throw new ArgumentException("パスを空にすることはできません。", "path");
            }

            try
            {
                // The catch only rethrows ArgumentException; every other exception from AlphaFS
                // also propagates unchanged.
                return Alphaleonis.Win32.Filesystem.Path.GetDirectoryName(path);
            }
            catch (ArgumentException)
            {
                throw;
            }
        }

        /// <summary>
        /// 2 つのパスを結合します
        /// </summary>
        /// <param name="path1">1 つ目のパス</param>
        /// <param name="path2">2 つ目のパス</param>
        /// <returns>結合したパス。path2 が絶対パスなら path2</returns>
        /// <exception cref="System.ArgumentNullException">パスが <c>null</c> です</exception>
        public static string Combine(string path1, string path2)
        {
            return Alphaleonis.Win32.Filesystem.Path.Combine(path1, path2);
        }

        /// <summary>
        /// 指定した完全パスのルートを取得します
        /// </summary>
        /// <param name="path">パスの情報</param>
        /// <returns>path パラメータのルート項目、または空</returns>
        /// <exception cref="System.ArgumentException">パスが空です</exception>
        public static string GetPathRoot(string path)
        {
            try
            {
                // Unlike GetDirectoryName, there is no empty check here, so every input goes
                // straight to AlphaFS.
                return Alphaleonis.Win32.Filesystem.Path.GetPathRoot(path);
            }
            catch (ArgumentException)
            {
                throw;
            }
        }

        /// <summary>
        /// 指定したパスの絶対パスを返します
        /// </summary>
        /// <param name="path">ディレクトリ情報を取得するパス</param>
        /// <returns>指定されたパスの完全なパス</returns>
        /// <exception cref="System.ArgumentNullException">パスが <c>null</c> です</exception>
        /// <exception cref="System.ArgumentException">指定したパスには無効な文字が含まれています</exception>
        /// <exception cref="System.Security.SecurityException">アクセス許可がありません</exception>
        /// <exception cref="System.NotSupportedException">パスが :: または <c>Empty</c> を含む場合にスローされます。</exception>
        public static string GetFullPath(string path)
        {
            try
            {
                // The listed types are only rethrown; other exceptions also pass unwrapped, since
                // this method has no catch-all.
                return Alphaleonis.Win32.Filesystem.Path.GetFullPath(path);
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (ArgumentException)
            {
                throw;
            }
            catch (System.Security.SecurityException)
            {
                throw;
            }
            catch (NotSupportedException)
            {
                throw;
            }
        }
    }
}
