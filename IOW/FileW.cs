/*
 * Static helpers for one-shot operations on a file named by path: existence test, delete, create,
 * move, ACL read and replace. Most methods check their string arguments themselves, then make a
 * single call, to the AlphaFS File class or, for Create, to FileStreamW. Listed exception types
 * are rethrown unchanged, and other types become an IOException that carries the original as
 * InnerException. No state is kept between calls, so the methods can be called in any order.
 */
using System;
using System.IO;
using System.Security.AccessControl;

namespace IOW
{
    /// <summary>
    /// Fileの拡張クラス
    /// </summary>
    public class FileW
    {
        /// <summary>
        /// 指定したファイルが存在するかどうかを判断します
        /// </summary>
        /// <param name="path">確認するファイル</param>
        /// <returns><paramref name="path"/> パラメータによって確認されるファイル名が存在する場合は<c>true</c>。
        /// ファイルが存在しない場合、またはファイルの存在確認で例外が発生した場合は<c>false</c>。</returns>
        public static bool Exists(string path)
        {
            // The PathFormat.FullPath argument selects how the library interprets the path. Unlike
            // the other methods here, nothing is checked or caught, so any library exception
            // reaches the caller unchanged.
            return Alphaleonis.Win32.Filesystem.File.Exists(path, Alphaleonis.Win32.Filesystem.PathFormat.FullPath);
        }

        /// <summary>
        ///　指定したファイルを削除します。
        ///　使い方はFile.Deleteメソッドと全く同じです。
        /// </summary>
        /// <param name="path">削除するファイルの名前</param>
        /// <exception cref="System.UnauthorizedAccessException">呼び出し元が要求されたアクセス許可をもっていません。</exception>
        /// <exception cref="System.ArgumentNullException">パスが <c>null</c> です</exception>
        /// <exception cref="System.ArgumentException">path は空です。</exception>
        /// <exception cref="System.IO.IOException">ファイルが他のプロセスによって現在使用されているため、ファイルが削除されませんでした</exception>
        public static void Delete(string path)
        {
            // Null is tested before empty because calling Equals on a null string would throw
            // NullReferenceException. Both checks finish before the library is called.
            if (path == null)
            {
                throw new ArgumentNullException("path", "パスを Null にすることはできません。");
            }
            // Only the exact empty string is rejected. A whitespace-only path such as "  " goes on
            // to the library.
            if (path.Equals(""))
            {
                throw new ArgumentException("パスを空にすることはできません。", "path");
            }

            try
            {
                Alphaleonis.Win32.Filesystem.File.Delete(path);
            }
            catch (ArgumentNullException)
            {
                // ArgumentNullException must stay above ArgumentException, its base type, or the
                // block does not compile.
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
            catch (IOException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Types not listed above, for example a SecurityException, which is not an
                // IOException, are wrapped here with the original kept as InnerException.
                throw new IOException("I/O エラーが発生しました。", e);
            }
        }

        /// <summary>
        /// 指定したパスの、ファイルを作成します
        /// </summary>
        /// <param name="path">指定したファイルに対する相対または絶対パスです</param>
        /// <returns>指定したパスのファイルで上書きされる、読み取り/書き込み可能な、最初からファイル ストリーム</returns>
        public static Stream Create(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path", "パスを Null にすることはできません。");
            }
            // FileStreamW.Init also rejects whitespace-only paths. "  " passes this check, fails
            // there with an ArgumentException, and the catch below rethrows it unchanged.
            if (path.Equals(""))
            {
                throw new ArgumentException("パスを空にすることはできません。", "path");
            }

            try
            {
                // FileMode.Create makes a new file or truncates an existing one to zero length.
                // ReadWrite allows both directions, and FileShare.None keeps other handles out
                // until the returned stream is disposed by its owner, the caller.
                return new FileStreamW(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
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
            catch (IOException)
            {
                throw;
            }
            catch (Exception e)
            {
                // A SecurityException, which FileStreamW.Init rethrows as is, is not an
                // IOException, so it ends up wrapped here.
                throw new IOException("I/O エラーが発生しました。", e);
            }
        }

        /// <summary>
        /// 指定したファイルを、別のパスに移動します
        /// </summary>
        /// <param name="path">移動するファイルの名前</param>
        /// <param name="destinationFileName">ファイルの新しいパスと名前</param>
        /// <exception cref="System.ArgumentNullException"> <c>null</c> は Path または destFileName のいずれかです</exception>
        /// <exception cref="System.Security.SecurityException">呼び出し元に、必要なアクセス許可がありません</exception>
        /// <exception cref="System.ArgumentException">sourceFileName または destFileName が空です。空白文字を除きます</exception>
        /// <exception cref="System.UnauthorizedAccessException">destFileName がディレクトリです</exception>
        /// <exception cref="System.IO.IOException">送り先にファイルが存在します、path が見つかりませんでした、送り先と初期位置が異ならないドライブです</exception>
        public static void Move(string path, string destinationFileName)
        {
            // Both arguments are checked for null before either is checked for empty. Move(null,
            // "") therefore reports the null source, not the empty destination.
            if (path == null)
            {
                throw new ArgumentNullException("sourceFileName", "ファイル名を Null にすることはできません。");
            }
            if (destinationFileName == null)
            {
                throw new ArgumentNullException("destFileName", "ファイル名を Null にすることはできません。");
            }

            if (path.Equals(""))
            {
                throw new ArgumentException("パスを空にすることはできません。", "path");
            }
            if (destinationFileName.Equals(""))
            {
                throw new ArgumentException("パスを空にすることはできません。", "destinationFileName");
            }

            try
            {
                // Overwrite and cross-volume behavior are decided by the library, not here.
                Alphaleonis.Win32.Filesystem.File.Move(path, destinationFileName);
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
        /// 指定したファイルのアクセス制御リスト (ACL) エントリを取得します
        /// </summary>
        /// <param name="path">ファイルの ACL 情報を取得する相対パスまたは絶対パス</param>
        /// <returns>指定したファイルの ACL エントリ</returns>
        /// <exception cref="System.UnauthorizedAccessException">ファイルへのアクセス権がありません</exception>
        /// <exception cref="System.IO.IOException">ファイルが数の上限を満たしています　パスのフォーム不正</exception>
        /// <exception cref="System.SystemException">ファイルが見つかりません</exception>
        /// <exception cref="System.ArgumentNullException">パスが <c>null</c> です</exception>
        public static FileSecurity GetAccessControl(string path)
        {
            // Only null is rejected. An empty path is passed to the library as is.
            if (path == null)
            {
                throw new ArgumentNullException("path", "パスを Null にすることはできません。");
            }

            try
            {
                return Alphaleonis.Win32.Filesystem.File.GetAccessControl(path);
            }
            catch (UnauthorizedAccessException)
            {
                throw;
            }
            catch (IOException)
            {
                throw;
            }
            catch (SystemException)
            {
                // UnauthorizedAccessException and IOException also derive from SystemException.
                // With this clause, every SystemException, including an ArgumentException for a
                // malformed path, reaches the caller unwrapped, and only other exception types are
                // wrapped below.
                throw;
            }
            catch (Exception e)
            {
                throw new IOException("I/O エラーが発生しました。", e);
            }
        }

        /// <summary>
        /// 指定したファイルの、指定したセクションからアクセス制御リスト (ACL) エントリを取得します
        /// </summary>
        /// <param name="path">ファイルの ACL エントリを取得する、相対パスまたは絶対パス</param>
        /// <param name="sections">取得する説明セクションを記述する、<see cref="System.Security.AccessControl.AccessControlSections"/> 値の 1 つ。</param>
        /// <returns>ファイルの ACL エントリ</returns>
        /// <exception cref="System.UnauthorizedAccessException">ファイルへのアクセス権がありません</exception>
        /// <exception cref="System.IO.IOException">ファイルが数の上限を満たしています　パスのフォーム不正</exception>
        /// <exception cref="System.SystemException">ファイルが見つかりません</exception>
        /// <exception cref="System.ArgumentNullException">パスが <c>null</c> です</exception>
        public static FileSecurity GetAccessControl(string path, System.Security.AccessControl.AccessControlSections sections)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path", "パスを Null にすることはできません。");
            }

            try
            {
                // Same policy as the overload above. sections limits which parts of the security
                // descriptor are read.
                return Alphaleonis.Win32.Filesystem.File.GetAccessControl(path, sections);
            }
            catch (UnauthorizedAccessException)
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
        /// <param name="path">代替ファイルに置き換えるファイルの名前</param>
        /// <param name="destinationFileName">path を見立てるファイル</param>
        /// <param name="destinationBackupFileName">path のバックアップ名、または <c>null</c></param>
        /// <exception cref="System.UnauthorizedAccessException">呼び出し元に必要な権限がありません</exception>
        /// <exception cref="System.PlatformNotSupportedException">このメソッドは Windows 98 に Me をインストールしていないと、オペレーティングシステム上でサポートされません</exception>
        /// <exception cref="System.IO.IOException">Path または destFileName が見つからなかったとき　destFileName は送信先のドライブにありませんでした</exception>
        /// <exception cref="System.ArgumentNullException">Path または、destFileName のいずれかは null</exception>
        public static void Replace(string path, string destinationFileName, string destinationBackupFileName)
        {
            // The destination must be neither null nor empty. The backup name may be null, but an
            // empty backup name is rejected.
            if (destinationFileName == null)
            {
                throw new ArgumentNullException("destinationFileName", "ファイル名を Null にすることはできません。");
            }

            if (destinationFileName.Equals(""))
            {
                throw new ArgumentException("パス名を空にすることはできません。", "destinationFileName");
            }
            // Null is allowed for the backup, so null must be tested before emptiness: null passes
            // and "" throws.
            if (destinationBackupFileName != null && destinationBackupFileName.Equals(""))
            {
                throw new ArgumentException("パス名を空にすることはできません。", "destinationBackupFileName");
            }
            try
            {
                Alphaleonis.Win32.Filesystem.File.Replace(path, destinationFileName, destinationBackupFileName);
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
                // Only UnauthorizedAccessException, PlatformNotSupportedException and IOException
                // pass through. Unlike in Delete and Move, an ArgumentException from the library
                // arrives here wrapped in an IOException.
                throw new IOException("I/O エラーが発生しました。", e);
            }
        }
    }
}
