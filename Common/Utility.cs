using System;
using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// バージョン文字列やパスを扱う共通処理
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// パスの区切り文字
        /// </summary>
        private const char PATH_SEPARATOR = '\\';

        /// <summary>
        /// バージョン文字列を数値配列に変換する
        /// </summary>
        /// <remarks>
        /// 例. "1.2.3" ⇒ {1, 2, 3}。前後の空白は取り除く。区切りの数は問わない。
        /// </remarks>
        /// <param name="verStr">"." 区切りのバージョン文字列</param>
        /// <returns>バージョン数値配列</returns>
        /// <exception cref="System.ArgumentNullException">verStr が null の場合</exception>
        /// <exception cref="System.FormatException">数値でない部分がある場合（空文字列を含む）</exception>
        public static int[] convStrToVer(string verStr)
        {
            if (verStr == null)
            {
                throw new ArgumentNullException("verStr");
            }
            string[] parts = verStr.Trim().Split('.');
            int[] ver = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                ver[i] = int.Parse(parts[i].Trim());
            }
            return ver;
        }

        /// <summary>
        /// 現在のインストールバージョンと対象のバージョンを比較する
        /// </summary>
        /// <remarks>
        /// 先頭の数値から順に比較し、足りない部分は 0 とみなす（"1.2" と "1.2.0" は等しい）。
        /// current が null の場合はバージョンが未インストールであり、どのバージョンよりも古いとみなす。
        /// </remarks>
        /// <param name="current">現在のインストールバージョン。未インストールの場合は null</param>
        /// <param name="target">比較対象のバージョン</param>
        /// <returns>current が古い場合は負の値、等しい場合は 0、新しい場合は正の値</returns>
        /// <exception cref="System.ArgumentNullException">target が null の場合</exception>
        public static int Compare(int[] current, int[] target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            if (current == null)
            {
                return -1;
            }

            int length = Math.Max(current.Length, target.Length);
            for (int i = 0; i < length; i++)
            {
                int c = i < current.Length ? current[i] : 0;
                int t = i < target.Length ? target[i] : 0;
                if (c != t)
                {
                    return c < t ? -1 : 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// パスの階層一覧を取得する
        /// </summary>
        /// <remarks>
        /// 完全なパスを先頭に、親の階層を順に並べる。区切り文字は '\'。
        /// 例. "share\a\b" ⇒ ["share\a\b", "share\a", "share"]、"" ⇒ 空の一覧。
        /// 末尾の区切り文字は取り除く。
        /// </remarks>
        /// <param name="path">パス（先頭の区切り文字は呼び出し元で取り除く）</param>
        /// <returns>パス階層一覧</returns>
        /// <exception cref="System.ArgumentNullException">path が null の場合</exception>
        public static List<string> getPathHierarchyList(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            List<string> hierarchy = new List<string>();
            string current = path.TrimEnd(PATH_SEPARATOR);
            while (current.Length > 0)
            {
                hierarchy.Add(current);
                int index = current.LastIndexOf(PATH_SEPARATOR);
                if (index < 0)
                {
                    break;
                }
                current = current.Substring(0, index).TrimEnd(PATH_SEPARATOR);
            }
            return hierarchy;
        }
    }
}
