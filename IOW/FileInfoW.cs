/*
 * Wraps an AlphaFS FileInfo so that a file's metadata, timestamps, ACLs, replace, move and delete
 * can be used through the IFileSystemInfoW interface, while the library handles long paths. Every
 * member forwards to the single wrapped finfo object, and the wrapper adds only argument checks
 * and exception translation. Most wrapped calls rethrow a short list of expected exception types
 * unchanged and turn anything else into an IOException that keeps the original as InnerException.
 * Members without a try block, such as Name, Exists and the UTC timestamps, let library exceptions
 * reach the caller unchanged.
 */
using System;
using System.IO;
using System.Security.AccessControl;

namespace IOW
{
    /// <summary>
    /// FileInfoを拡張したクラス
    /// エラー処理、長いパスのサポートを実装
    /// </summary>
    public class FileInfoW : IFileSystemInfoW
    {
        /// <summary>
        /// The wrapped library object. A constructor sets it once and every member dereferences it,
        /// so a FileInfoW built with a null value fails on first use.
        /// </summary>
        Alphaleonis.Win32.Filesystem.FileInfo finfo;

        /// <summary>
        /// FileInfoW クラスの新しいインスタンスを初期化します
        /// </summary>
        /// <param name="path">ファイルの完全なパス</param>
        /// <exception cref="System.Security.SecurityException">呼び出し元に必要なアクセス許可がありません。</exception>
        /// <exception cref="System.IO.IOException">パスが存在しない場合または入出力エラーが発生した場合</exception>
        /// <exception cref="System.UnauthorizedAccessException">呼び出し元に必要なアクセス許可がありません。</exception>
        /// <exception cref="System.ArgumentNullException"><c>path</c> は<c>null</c>です</exception>
        /// <exception cref="System.ArgumentException">パス、ファイル名、またはその両方に、OSで定義された無効な文字またはファイル名が含まれています</exception>
        public FileInfoW(string path)
        {
            // This check runs before the library is called, so a null path always gives this
            // ArgumentNullException with the parameter name "path".
            if (path == null)
            {
                throw new ArgumentNullException("path", "パスを Null にすることはできません。");
            }

            // Catch clauses are tried in order, and C# rejects a base type placed above its
            // derived type. ArgumentNullException must therefore stay above ArgumentException, and
            // any more specific IO type must sit above IOException.
            try
            {
                finfo = new Alphaleonis.Win32.Filesystem.FileInfo(path);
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
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (IOException)
            {
                throw;
            }
            catch (Exception e)
            {
                // This clause is last, so it catches every type not listed above. A new
                // pass-through type must get its own clause above this one, or it will be wrapped
                // too.
                throw new IOException("I/O エラーが発生しました。", e);
            }
        }

        /// <summary>
        /// 使用しないでください！
        /// </summary>
        /// <param name="finfo"></param>
        internal FileInfoW(Alphaleonis.Win32.Filesystem.FileInfo finfo)
        {
            // Stores an already built library object without checking it. Replace uses this to
            // hand back the library's result as a FileInfoW.
            this.finfo = finfo;
        }

        #region IFileSystemInfo メンバ
        /// <summary>
        /// ファイルが存在する場合は<c>true</c>、それ以外の場合は<c>false</c>です
        /// </summary>
        /// <remarks>存在するかどうかを確認するだけで、開くことはありません</remarks>
        public Boolean Exists
        {
            get
            {
                // There is no try block here, so any exception from the library reaches the caller
                // unwrapped.
                return finfo.Exists;
            }
        }

        /// <summary>
        /// ファイルの属性を取得または設定します
        /// </summary>
        public FileAttributes Attributes
        {
            get
            {
                // The getter passes through ArgumentException, SecurityException and IOException,
                // including IOException subclasses such as FileNotFoundException.
                // UnauthorizedAccessException is not listed, so on read it arrives wrapped in an
                // IOException, while the setter rethrows it as is.
                try
                {
                    return finfo.Attributes;
                }
                catch (ArgumentException)
                {
                    throw;
                }
                catch (System.Security.SecurityException)
                {
                    throw;
                }
                catch (IOException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new IOException("I/O エラーが発生しました。", e);
                }
            }
            set
            {
                try
                {
                    // FileAttributes is a flags enum and the whole value is written. To add one
                    // flag, read Attributes, OR in the flag and assign the combined value.
                    finfo.Attributes = value;
                }
                catch (ArgumentException)
                {
                    throw;
                }
                catch (UnauthorizedAccessException)
                {
                    throw;
                }
                catch (System.Security.SecurityException)
                {
                    throw;
                }
                catch (IOException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new IOException("I/O エラーが発生しました。", e);
                }
            }
        }

        /// <summary>
        /// 現在のファイルシステムエントリの作成時刻をローカル時間で取得または設定します
        /// </summary>
        public DateTime CreationTime
        {
            get
            {
                try
                {
                    // The library's value is in local time. CreationTimeUtc gives the same instant
                    // without time-zone conversion, but it has no exception wrapping.
                    return finfo.CreationTime;
                }
                catch (PlatformNotSupportedException)
                {
                    throw;
                }
                catch (IOException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    // On read, only PlatformNotSupportedException and IOException pass through. An
                    // UnauthorizedAccessException from the getter therefore arrives wrapped,
                    // whereas the setter below rethrows it unchanged.
                    throw new IOException("I/O エラーが発生しました。", e);
                }
            }
            set
            {
                try
                {
                    finfo.CreationTime = value;
                }
                catch (UnauthorizedAccessException)
                {
                    throw;
                }
                catch (PlatformNotSupportedException)
                {
                    throw;
                }
                catch (IOException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new IOException("I/O エラーが発生しました。", e);
                }
            }
        }

        /// <summary>
        /// 親ディレクトリのフルパスを取得します
        /// </summary>
        public string DirectoryName
        {
            get
            {
                // Path-only properties such as this one, FullName and Name return the library's
                // value with no exception translation.
                return finfo.DirectoryName;
            }
        }

        /// <summary>
        /// ファイル、ディレクトリ、または共有の完全なパスを取得します
        /// </summary>
        public string FullName
        {
            get
            {
                return finfo.FullName;
            }
        }

        /// <summary>
        /// ファイルまたはディレクトリがアクセスされた最終日時をローカル時間で取得または設定します
        /// </summary>
        public DateTime LastAccessTime
        {
            get
            {
                try
                {
                    // This uses the same exception policy as CreationTime: on read, everything
                    // except PlatformNotSupportedException and IOException is wrapped in an
                    // IOException.
                    return finfo.LastAccessTime;
                }
                catch (PlatformNotSupportedException)
                {
                    throw;
                }
                catch (IOException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new IOException("I/O エラーが発生しました。", e);
                }
            }
            set
            {
                try
                {
                    finfo.LastAccessTime = value;
                }
                catch (UnauthorizedAccessException)
                {
                    throw;
                }
                catch (PlatformNotSupportedException)
                {
                    throw;
                }
                catch (IOException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new IOException("I/O エラーが発生しました。", e);
                }
            }
        }

        /// <summary>
        /// ファイルまたはディレクトリが最後に書き込まれた日時をローカル時間で取得または設定します
        /// </summary>
        public DateTime LastWriteTime
        {
            get
            {
                try
                {
                    return finfo.LastWriteTime;
                }
                catch (PlatformNotSupportedException)
                {
                    throw;
                }
                catch (IOException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new IOException("I/O エラーが発生しました。", e);
                }
            }
            set
            {
                try
                {
                    // Writing the timestamp can hit permission errors, so the setter also passes
                    // UnauthorizedAccessException through, unlike the getter.
                    finfo.LastWriteTime = value;
                }
                catch (UnauthorizedAccessException)
                {
                    throw;
                }
                catch (PlatformNotSupportedException)
                {
                    throw;
                }
                catch (IOException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new IOException("I/O エラーが発生しました。", e);
                }
            }
        }

        /// <summary>
        /// 現在のファイルのサイズをバイト単位で取得します
        /// </summary>
        public Int64 Length
        {
            get
            {
                try
                {
                    // Only IOException and its subclasses pass through. Any other failure becomes
                    // an IOException, so a single catch covers every failure of Length.
                    return finfo.Length;
                }
                catch (IOException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new IOException("I/O エラーが発生しました。", e);
                }

            }
        }

        /// <summary>
        /// ファイルの名前を取得します
        /// </summary>
        public string Name
        {
            get
            {
                return finfo.Name;
            }
        }
        #endregion

        /// <summary>
        /// ファイルの読み書きが可能かどうかを取得または設定します
        /// </summary>
        public Boolean IsReadOnly
        {
            get
            {
                try
                {
                    // Both accessors pass UnauthorizedAccessException and IOException through
                    // unchanged and wrap every other exception.
                    return finfo.IsReadOnly;
                }
                catch (UnauthorizedAccessException)
                {
                    throw;
                }
                catch (IOException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new IOException("I/O エラーが発生しました。", e);
                }
            }
            set
            {
                try
                {
                    finfo.IsReadOnly = value;
                }
                catch (UnauthorizedAccessException)
                {
                    throw;
                }
                catch (IOException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new IOException("I/O エラーが発生しました。", e);
                }
            }
        }

        /// <summary>
        /// ファイルを作成する
        /// </summary>
        /// <returns></returns>
        public FileStream Create()
        {
            try
            {
                // The returned FileStream is open, and the caller owns it and must dispose it.
                // Only UnauthorizedAccessException is rethrown as is. Even an IOException from the
                // library lands in the general clause and arrives nested inside a new IOException.
                return finfo.Create();
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new IOException("I/O エラーが発生しました。", e);
            }
        }

        /// <summary>
        /// ファイルのアクセス制御リスト (ACL) エントリを取得する
        /// </summary>
        /// <returns></returns>
        public FileSecurity GetAccessControl()
        {
            try
            {
                // PrivilegeNotHeldException derives from UnauthorizedAccessException, so its
                // clause must come first for the block to compile.
                return finfo.GetAccessControl();
            }
            catch (System.Security.AccessControl.PrivilegeNotHeldException)
            {
                throw;
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (PlatformNotSupportedException)
            {
                throw;
            }
            catch (IOException)
            {
                throw;
            }
            catch (SystemException)
            {
                // Most runtime exceptions derive from SystemException, so this clause passes them
                // through unchanged. Only exceptions outside that hierarchy reach the wrapping
                // clause below.
                throw;
            }
            catch (Exception e)
            {
                throw new IOException("I/O エラーが発生しました。", e);
            }
        }

        /// <summary>
        /// 現在のオブジェクトによって表されるファイルの、指定されたセクションのアクセス制御リスト (ACL) エントリを取得する
        /// </summary>
        /// <param name="sections">取得する説明セクションを記述する、<see cref="System.Security.AccessControl.AccessControlSections"/> 値の 1 つ。</param>
        /// <returns></returns>
        public FileSecurity GetAccessControl(AccessControlSections sections)
        {
            try
            {
                // This overload reads only the requested sections. Asking for Audit needs a
                // privilege the caller may not hold, which is reported as
                // PrivilegeNotHeldException.
                return finfo.GetAccessControl(sections);
            }
            catch (System.Security.AccessControl.PrivilegeNotHeldException)
            {
                throw;
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (PlatformNotSupportedException)
            {
                throw;
            }
            catch (IOException)
            {
                throw;
            }
            catch (SystemException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new IOException("I/O エラーが発生しました。", e);
            }
        }

        /// <summary>
        /// 置換対象ファイルを代替ファイルで置換し、置換対象ファイルのバックアップを作成します
        /// </summary>
        /// <param name="destFileName">置換されるファイルの名前</param>
        /// <param name="destinationBackupFileName">置換対象バックアップとして残されるファイルの名前</param>
        /// <returns></returns>
        public FileInfoW Replace(string destFileName, string destinationBackupFileName)
        {
            // Both names are checked for null and then for empty before the disk is touched, so a
            // rejected call leaves the file system unchanged. Whitespace-only names are not
            // rejected here and are left to the library.
            if (destFileName == null)
            {
                throw new ArgumentNullException("destFileName", "ファイル名を Null にすることはできません。");
            }
            if (destinationBackupFileName == null)
            {
                throw new ArgumentNullException("destinationBackupFileName", "ファイル名を Null にすることはできません。");
            }

            if (destFileName.Equals(""))
            {
                throw new ArgumentException("パス名を空にすることはできません。", "destFileName");
            }
            if (destinationBackupFileName.Equals(""))
            {
                throw new ArgumentException("パス名を空にすることはできません。", "destinationBackupFileName");
            }

            try
            {
                // The library returns the info for the file that was replaced, and the internal
                // constructor wraps it in a new FileInfoW. This instance keeps wrapping its own
                // finfo.
                return new FileInfoW(finfo.Replace(destFileName, destinationBackupFileName));
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (ArgumentException)
            {
                throw;
            }
            catch (PlatformNotSupportedException)
            {
                throw;
            }
            catch (IOException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new IOException("I/O エラーが発生しました。", e);
            }
        }

        /// <summary>
        /// 指定したファイル名にこのファイルを移動します
        /// </summary>
        /// <param name="destFileName">このファイルの新しいパス</param>
        public void MoveTo(string destFileName)
        {
            if (destFileName == null)
            {
                throw new ArgumentNullException("destFileName", "ファイル名を Null にすることはできません。");
            }

            // Null is tested first because calling Equals on a null string would throw
            // NullReferenceException. Only the exact empty string is rejected.
            if (destFileName.Equals(""))
            {
                throw new ArgumentException("パス名を空にすることはできません。", "destFileName");
            }

            try
            {
                // The move itself, including what happens when the destination already exists, is
                // decided by the library.
                finfo.MoveTo(destFileName);
            }
            catch (ArgumentNullException)
            {
                throw;
            }
            catch (ArgumentException)
            {
                throw;
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (System.Security.SecurityException)
            {
                throw;
            }
            catch (IOException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new IOException("I/O エラーが発生しました。", e);
            }
        }

        /// <summary>
        /// ファイルを削除します
        /// </summary>
        public void Delete()
        {
            try
            {
                // Delete takes no argument to check. UnauthorizedAccessException,
                // SecurityException and IOException keep their types, and the rest are wrapped.
                finfo.Delete();
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (System.Security.SecurityException)
            {
                throw;
            }
            catch (IOException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new IOException("I/O エラーが発生しました。", e);
            }
        }

        #region IFileSystemInfo メンバ
        /// <summary>
        /// 現在のファイルシステムエントリの作成時刻を GMT で取得または設定します
        /// </summary>
        public DateTime CreationTimeUtc
        {
            get
            {
                // The UTC accessors forward without try blocks, so their exceptions reach the
                // caller as the library raised them, unlike the local-time variants.
                return finfo.CreationTimeUtc;
            }
            set
            {
                finfo.CreationTimeUtc = value;
            }

        }

        /// <summary>
        /// それを呼び出したオブジェクトのファイル名拡張子を表す文字列を取得します
        /// </summary>
        public string Extension
        {
            get
            {
                // This is read straight from the library object, with no exception translation.
                return finfo.Extension;
            }
        }

        /// <summary>
        /// ファイルまたはディレクトリがアクセスされた最終日時を GMT で取得または設定します
        /// </summary>
        public DateTime LastAccessTimeUtc
        {
            get
            {
                return finfo.LastAccessTimeUtc;
            }
            set
            {
                finfo.LastAccessTimeUtc = value;
            }
        }

        /// <summary>
        /// ファイルまたはディレクトリが最後に書き込まれた日時を GMT で取得または設定します
        /// </summary>
        public DateTime LastWriteTimeUtc
        {
            get
            {
                return finfo.LastWriteTimeUtc;
            }
            set
            {
                finfo.LastWriteTimeUtc = value;
            }
        }

        /// <summary>
        /// ファイル、ディレクトリ、または共有のプロパティと属性を更新します
        /// </summary>
        public void Refresh()
        {
            // Re-reads the entry's state into the wrapped object. Call it after the file changes
            // on disk and before relying on Exists, Length or the timestamps.
            finfo.Refresh();
        }
        #endregion
    }
}
