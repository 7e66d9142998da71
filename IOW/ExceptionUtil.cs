/*
 * Builds standard exception types whose messages embed the given path and keep the given exception
 * as inner exception, so a failure can be rethrown with path context.
 */
using System;

namespace IOW
{
    public class ExceptionUtil
    {
        /// <summary>
        /// For path "a.txt", the message contains 'a.txt' in quotes, and cause becomes the
        /// InnerException.
        /// </summary>
        public static System.IO.FileNotFoundException CreateFileNotFoudException(string path, System.IO.FileNotFoundException cause)
        {
            return new System.IO.FileNotFoundException(string.Format("ファイル '{0}' が見つかりませんでした。", path), cause);
        }

        public static System.IO.DirectoryNotFoundException CreateDirectoryNotFoundException(string path, System.IO.DirectoryNotFoundException cause)
        {
            return new System.IO.DirectoryNotFoundException(string.Format("パス '{0}' の一部が見つかりませんでした。", path), cause);
        }

        public static UnauthorizedAccessException CreateUnauthorizedAccessException(string path, UnauthorizedAccessException cause)
        {
            return new UnauthorizedAccessException(string.Format("パス '{0}' へのアクセスが拒否されました。", path), cause);
        }

        /// <summary>
        /// Accepts any Exception as cause, not only an IOException.
        /// </summary>
        public static System.IO.IOException CreateIOException(string path, Exception cause)
        {
            return new System.IO.IOException(string.Format("パス '{0}' の処理で I/O エラーが発生しました。", path), cause);
        }
    }
}
