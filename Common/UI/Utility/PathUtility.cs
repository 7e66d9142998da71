using System;

namespace Common.UI.Utility
{
    /// <summary>
    /// 画面で扱うパスの変換処理
    /// </summary>
    public static class PathUtility
    {
        /// <summary>
        /// パスの区切り文字
        /// </summary>
        private const char PATH_SEPARATOR = '\\';

        /// <summary>
        /// パス階層の項目から共有ポイント以下の相対パスを取得する
        /// </summary>
        /// <remarks>
        /// パス階層の項目は共有ポイント名と共有ポイント以下のパスを結合したもの。
        /// 最初の階層（共有ポイント名）を取り除いて返す。
        /// 例. "share\a\b" ⇒ "a\b"、"share" ⇒ ""。先頭の区切り文字は無視する。
        /// </remarks>
        /// <param name="pathBarEntry">パス階層の項目</param>
        /// <returns>共有ポイント以下の相対パス。共有ポイントそのものの場合は空文字列</returns>
        /// <exception cref="System.ArgumentNullException">pathBarEntry が null の場合</exception>
        public static string getRelativePath(string pathBarEntry)
        {
            if (pathBarEntry == null)
            {
                throw new ArgumentNullException("pathBarEntry");
            }

            string path = pathBarEntry.TrimStart(PATH_SEPARATOR);
            int index = path.IndexOf(PATH_SEPARATOR);
            if (index < 0)
            {
                return "";
            }
            return path.Substring(index + 1);
        }
    }
}
