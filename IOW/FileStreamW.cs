using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

using IOW.Win32;
using System.Security.AccessControl;

namespace IOW
{
    /// <summary>
    /// ファイルに対する Stream。
    /// FileStream の代用品。
    /// ついでにエラー処理を実装している。
    /// </summary>
    public class FileStreamW : Stream
    {
        /// <summary>
        /// Holds the handle that open() created. It stays null if construction fails before the
        /// FileStream is built.
        /// </summary>
        System.IO.FileStream _stream;
        private string _path;
        private FileMode _mode;
        FileAccess _access;
        /// <summary>
        /// Nonzero only when the FileSystemRights constructor was used. In that case CanRead and
        /// CanWrite answer from these rights instead of from _stream.
        /// </summary>
        FileSystemRights _rights;
        FileShare _share;
        private int _bufferSize;
        private FileOptions _options;
        /// <summary>
        /// Set by Dispose. Read and Write check it first, so they throw ObjectDisposedException
        /// rather than failing inside the closed stream.
        /// </summary>
        private bool _closed;

        /// <summary>
        /// FileStreamW クラスの新しいインスタンスを初期化します
        /// </summary>
        /// <param name="path">現在の FileStream オブジェクトにカプセル化するファイルへの相対パスまたは絶対パス</param>
        /// <param name="mode">ファイルを開く方法を指定する定数</param>
        /// <param name="access">ファイルにアクセスする方法を指定する定数</param>
        /// <exception cref="System.Security.SecurityException">要求された <paramref name="mode"/> が <paramref name="access"/> と共存できない場合</exception>
        /// <exception cref="System.IO.FileLoadException">ファイルの開始中に別のエラーが発生した場合</exception>
        /// <exception cref="System.Security.SecurityException">呼び出し元がアクセス許可を持っていない場合</exception>
        /// <exception cref="System.IO.IOException">ファイルが開いている、きちんと閉じられていない、または指定パスに無効なファイル名または記号が含まれているとき。ファイルを他のスレッドにより開くことができないとき</exception>
        /// <exception cref="System.IO.FileNotFoundException">ファイルが見つからない場合、または <paramref name="mode"/> が <see cref="System.IO.FileMode.Truncate"/> もしくは <see cref="System.IO.FileMode.Open"/> で、かつファイルが存在しない場合</exception>
        /// <exception cref="System.UnauthorizedAccessException"><paramref name="access"/> が <see cref="System.IO.FileAccess.Write"/> の場合、かつ指定パスの親ディレクトリが読み取り専用とマークされている場合。指定されたファイルが開いていない場合、かつ呼び出し元に必要なアクセス許可がない場合</exception>
        /// <exception cref="System.IO.DirectoryNotFoundException">指定したパスが無効である場合（マッピングされていないドライブ上であるとき）</exception>
        /// <exception cref="System.ArgumentNullException">path が <c>null</c> である場合</exception>
        /// <exception cref="System.ArgumentException">このインスタンスが配置されたパスの形式が正しくない場合</exception>
        public FileStreamW(string path, FileMode mode, FileAccess access)
            : this(path, mode, access, FileShare.Read, 0)
        {
        }

        /// <summary>
        /// FileStreamW クラスの新しいインスタンスを初期化します
        /// </summary>
        /// <param name="path">現在の FileStream オブジェクトにカプセル化するファイルへの相対パスまたは絶対パス</param>
        /// <param name="mode">ファイルを開く方法を指定する定数</param>
        /// <param name="access">ファイルにアクセスする方法を指定する定数</param>
        /// <param name="share">他の FileStream で、同じファイルのアクセスが可能かどうかを指定する定数</param>
        /// <exception cref="System.Security.SecurityException">要求された <paramref name="mode"/> が <paramref name="access"/> と共存できない場合</exception>
        /// <exception cref="System.IO.FileLoadException">ファイルの開始中に別のエラーが発生した場合</exception>
        /// <exception cref="System.Security.SecurityException">呼び出し元がアクセス許可を持っていない場合</exception>
        /// <exception cref="System.IO.IOException">ファイルが開いている、きちんと閉じられていない、または指定パスに無効なファイル名または記号が含まれているとき。ファイルを他のスレッドにより開くことができないとき</exception>
        /// <exception cref="System.IO.FileNotFoundException">ファイルが見つからない場合、または <paramref name="mode"/> が <see cref="System.IO.FileMode.Truncate"/> もしくは <see cref="System.IO.FileMode.Open"/> で、かつファイルが存在しない場合</exception>
        /// <exception cref="System.UnauthorizedAccessException"><paramref name="access"/> が <see cref="System.IO.FileAccess.Write"/> の場合、かつ指定パスの親ディレクトリが読み取り専用とマークされている場合。指定されたファイルが開いていない場合、かつ呼び出し元に必要なアクセス許可がない場合</exception>
        /// <exception cref="System.IO.DirectoryNotFoundException">指定したパスが無効である場合（マッピングされていないドライブ上であるとき）</exception>
        /// <exception cref="System.ArgumentNullException">path が <c>null</c> である場合</exception>
        /// <exception cref="System.ArgumentException">このインスタンスが配置されたパスの形式が正しくない場合</exception>
        public FileStreamW(string path, FileMode mode, FileAccess access, FileShare share)
            : this(path, mode, access, share, 0)
        {
        }

        /// <summary>
        /// FileStreamW クラスの新しいインスタンスを初期化します
        /// </summary>
        /// <param name="path">現在の FileStream オブジェクトにカプセル化するファイルへの相対パスまたは絶対パス</param>
        /// <param name="mode">ファイルを開く方法を指定する定数</param>
        /// <param name="access">ファイルにアクセスする方法を指定する定数</param>
        /// <param name="share">他の FileStream で、同じファイルのアクセスが可能かどうかを指定する定数</param>
        /// <param name="bufferSize">バッファする際の、デフォルトのバッファー サイズ 8192 バイト</param>
        /// <exception cref="System.Security.SecurityException">要求された <paramref name="mode"/> が <paramref name="access"/> と共存できない場合</exception>
        /// <exception cref="System.IO.FileLoadException">ファイルの開始中に別のエラーが発生した場合</exception>
        /// <exception cref="System.Security.SecurityException">呼び出し元がアクセス許可を持っていない場合</exception>
        /// <exception cref="System.IO.IOException">ファイルが開いている、きちんと閉じられていない、または指定パスに無効なファイル名または記号が含まれているとき。ファイルを他のスレッドにより開くことができないとき</exception>
        /// <exception cref="System.IO.FileNotFoundException">ファイルが見つからない場合、または <paramref name="mode"/> が <see cref="System.IO.FileMode.Truncate"/> もしくは <see cref="System.IO.FileMode.Open"/> で、かつファイルが存在しない場合</exception>
        /// <exception cref="System.UnauthorizedAccessException"><paramref name="access"/> が <see cref="System.IO.FileAccess.Write"/> の場合、かつ指定パスの親ディレクトリが読み取り専用とマークされている場合。指定されたファイルが開いていない場合、かつ呼び出し元に必要なアクセス許可がない場合</exception>
        /// <exception cref="System.IO.DirectoryNotFoundException">指定したパスが無効である場合（マッピングされていないドライブ上であるとき）</exception>
        /// <exception cref="System.ArgumentNullException">path が <c>null</c> である場合</exception>
        /// <exception cref="System.ArgumentException">このインスタンスが配置されたパスの形式が正しくない場合、またはインスタンスが <paramref name="share"/> に <c>System.IO.FileShare.Inheritable</c> で配置されている場合
        ///     <p>インスタンスが配置されているパスの形式が正しくない場合、またはインスタンスが <paramref name="share"/> に <c>System.IO.FileShare.Inheritable</c> の値で設定されている場合にスローされます。</p>
        /// </exception>
        public FileStreamW(string path, FileMode mode, FileAccess access, FileShare share, int bufferSize)
            : this(path, mode, access, share, bufferSize, FileOptions.None)
        {

        }

        /// <summary>
        /// FileStreamW クラスの新しいインスタンスを初期化します
        /// </summary>
        /// <param name="path">現在の FileStream オブジェクトにカプセル化するファイルへの相対パスまたは絶対パス</param>
        /// <param name="mode">ファイルを開く方法を指定する定数</param>
        /// <param name="access">ファイルにアクセスする方法を指定する定数</param>
        /// <param name="share">他の FileStream で、同じファイルのアクセスが可能かどうかを指定する定数</param>
        /// <param name="bufferSize">デフォルトのバッファー サイズ 8192 バイト</param>
        /// <param name="options">追加のファイル オプションを指定する定数</param>
        /// <exception cref="System.Security.SecurityException">要求された <paramref name="mode"/> が <paramref name="access"/> と共存できない場合</exception>
        /// <exception cref="System.IO.FileLoadException">ファイルの開始中に別のエラーが発生した場合</exception>
        /// <exception cref="System.Security.SecurityException">呼び出し元がアクセス許可を持っていない場合</exception>
        /// <exception cref="System.IO.IOException">ファイルが開いている、きちんと閉じられていない、または指定パスに無効なファイル名または記号が含まれているとき。ファイルを他のスレッドにより開くことができないとき</exception>
        /// <exception cref="System.IO.FileNotFoundException">ファイルが見つからない場合、または <paramref name="mode"/> が <see cref="System.IO.FileMode.Truncate"/> もしくは <see cref="System.IO.FileMode.Open"/> で、かつファイルが存在しない場合</exception>
        /// <exception cref="System.UnauthorizedAccessException"><paramref name="access"/> が <see cref="System.IO.FileAccess.Write"/> の場合、かつ指定パスの親ディレクトリが読み取り専用とマークされている場合。指定されたファイルが開いていない場合、かつ呼び出し元に必要なアクセス許可がない場合</exception>
        /// <exception cref="System.IO.DirectoryNotFoundException">指定したパスが無効である場合（マッピングされていないドライブ上であるとき）</exception>
        /// <exception cref="System.ArgumentNullException">path が <c>null</c> である場合</exception>
        /// <exception cref="System.ArgumentException">このインスタンスが配置されたパスの形式が正しくない場合、またはインスタンスが <paramref name="share"/> に <c>System.IO.FileShare.Inheritable</c> で配置されている場合</exception>
        public FileStreamW(string path, FileMode mode, FileAccess access, FileShare share, int bufferSize, FileOptions options)
        {
            Init(path, mode, access, share, bufferSize, options);
        }

        /// <summary>
        /// FileStreamW クラスの新しいインスタンスを初期化します
        /// </summary>
        /// <param name="path">現在の FileStream オブジェクトにカプセル化するファイルへの相対パスまたは絶対パス</param>
        /// <param name="mode">ファイルを開く方法を指定する定数</param>
        /// <param name="rights">ファイルにアクセスする方法を指定する定数</param>
        /// <param name="share">他の FileStream で、つ同じファイルのアクセスが可能かどうかを指定する定数</param>
        /// <param name="bufferSize">デフォルトのバッファー サイズ 8192 バイト</param>
        /// <param name="options">他のファイル オプションを指定する定数</param>
        /// <exception cref="System.Security.SecurityException">要求された <paramref name="mode"/> が <paramref name="rights"/> と共存できない場合</exception>
        public FileStreamW(string path, FileMode mode, FileSystemRights rights, FileShare share, int bufferSize, FileOptions options)
        {
            // The FileAccess is derived from the rights: WriteData or AppendData gives Write, and
            // ReadData gives Read. For example, AppendData alone gives FileAccess.Write, and
            // ReadData plus WriteData gives ReadWrite.
            this._rights = rights;
            FileAccess access = 0;
            if ((rights & FileSystemRights.WriteData) != 0 ||
                (rights & FileSystemRights.AppendData) != 0)
                access |= FileAccess.Write;
            if ((rights & FileSystemRights.ReadData) != 0)
                access |= FileAccess.Read;

            // Rights with none of those three bits still open the file for reading, because
            // FileAccess must not be zero.
            if (access == 0)
                access = FileAccess.Read;

            Init(path, mode, access, share, bufferSize, options);
        }

        private void Init(string path, FileMode mode, FileAccess access, FileShare share,
            int bufferSize, FileOptions options)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path", "ファイル名を Null にすることはできません。");
            }
            // A whitespace-only path is rejected here too, for example "   ".
            if (path.Equals("") || path.Trim().Equals(""))
            {
                throw new ArgumentException("パス名を空にすることはできません。", "path");
            }

            // Only the exact value Inheritable is rejected. Combinations such as Read |
            // Inheritable pass this check, and _init strips the bit.
            if (share == FileShare.Inheritable)
            {
                throw new ArgumentException("FileShare.Inheritableはサポートしていません");
            }

            // The catch order is significant. FileNotFoundException, DirectoryNotFoundException
            // and FileLoadException all derive from IOException, so they must come before the
            // IOException clause or they would lose their specific handling. Each is rebuilt by
            // ExceptionUtil with the path, except SecurityException, which is passed through as
            // is.
            try
            {
                _init(path, mode, access, share, bufferSize, options);
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                //現状ERROR_NOT_READY(21)の時だけここに来るが、
                //原因が書いてないので推測するしかない… -> とりあえずIOExceptionを返しとく
                throw ExceptionUtil.CreateIOException(path, e);
            }
            catch (System.IO.FileLoadException e)
            {
                //ロード中に発生するほぼ全てのエラー（推測）
                //name==null || name.Length == 0
                //8192 < name.Length
                //name is not null and unmapped drive
                //name == directoryPath
                //For synchronous file streams, the file path is specified in path.
                //The Name is set to path after canonicalization.
                //-> とりあえずIOExceptionを返しとく
                throw ExceptionUtil.CreateIOException(path, e);
            }
            catch (System.Security.SecurityException)
            {
                throw;
            }
            catch (System.IO.FileNotFoundException e)
            {
                throw ExceptionUtil.CreateFileNotFoudException(path, e);
            }
            catch (System.UnauthorizedAccessException e)
            {
                throw ExceptionUtil.CreateUnauthorizedAccessException(path, e);
            }
            catch (System.IO.DirectoryNotFoundException e)
            {
                throw ExceptionUtil.CreateDirectoryNotFoundException(path, e);
            }
            catch (System.IO.IOException e)
            {
                throw ExceptionUtil.CreateIOException(path, e);
            }
            catch (System.Exception e)
            {
                throw ExceptionUtil.CreateIOException(path, e);
            }
        }

        private void _init(string path, FileMode mode, FileAccess access, FileShare share,
            int bufferSize, FileOptions options)
        {
            this._path = path;
            bool append = false;
            // CreateFile has no append disposition, and FileMode.Append (6) has no matching
            // CreationDisposition. Append is therefore opened as OpenOrCreate (4), and the stream
            // is seeked to the end afterwards.
            if (mode == FileMode.Append)
            {
                this._mode = FileMode.OpenOrCreate;
                append = true;
            }
            else
            {
                this._mode = mode;
            }
            this._access = access;
            // Removes the Inheritable bit from combined values, since the handle is requested
            // without inheritable security attributes.
            this._share = share & ~(FileShare.Inheritable);
            this._bufferSize = bufferSize;
            this._options = options;

            // Bit 31 is cleared before the cast, and WriteThrough is then re-added as
            // FILE_FLAG_WRITE_THROUGH. The other FileOptions bits carry straight over as
            // CreateFile flags.
            FlagsAndAttributes flag = (FlagsAndAttributes)((uint)options & 0x7FFFFFFFu);
            if ((options & FileOptions.WriteThrough) != 0)
            {
                flag |= FlagsAndAttributes.FILE_FLAG_WRITE_THROUGH;
            }

            //CreateFileする
            //NOTE:DesiredAccessはReadData, WriteDataではサポートしていないので、変換する
            DesiredAccess desiredAccess = Win32APIFile.ToDesiredAccess(this._access);
            // AppendData without WriteData asks for FILE_APPEND_DATA instead of GENERIC_WRITE, so the
            // handle can only add to the end of the file, and the stream starts there.
            if ((_rights & FileSystemRights.AppendData) != 0 && (_rights & FileSystemRights.WriteData) == 0)
            {
                desiredAccess = (desiredAccess & ~DesiredAccess.GENERIC_WRITE) | DesiredAccess.FILE_APPEND_DATA;
                append = true;
            }
            Microsoft.Win32.SafeHandles.SafeFileHandle sfh = open(Win32API.GetLongPath(this._path),
                desiredAccess,
                (ShareMode)_share,
                (CreationDisposition)_mode, flag);

            try
            {
                // A bufferSize of 0 or less selects the FileStream default buffer instead of being
                // passed on. The shorter constructors pass 0.
                if (bufferSize > 0)
                {
                    _stream = new System.IO.FileStream(sfh, this._access, this._bufferSize);
                }
                else
                {
                    _stream = new System.IO.FileStream(sfh, this._access);
                }
            }
            catch (System.Exception)
            {
                // The handle does not yet belong to a FileStream here, so it has to be closed by
                // hand, or it would leak and the file would stay locked.
                sfh.Close();
                throw;
            }

            if (append)
            {
                try
                {
                    _stream.Seek(0, System.IO.SeekOrigin.End);
                }
                catch (System.Exception)
                {
                    // From this point _stream owns the handle, so closing the stream also releases
                    // the file.
                    _stream.Close();
                    throw;
                }
            }
        }

        /// <summary>
        /// 現在のストリームの位置を取得または設定します
        /// </summary>
        public override long Position
        {
            get { return _stream.Position; }
            set { _stream.Position = value; }
        }

        /// <summary>
        /// ストリームの長さを取得します（バイト単位）。 
        /// </summary>
        public override long Length
        {
            get { return _stream.Length; }
        }

        /// <summary>
        /// 現在のストリームの長さを設定します
        /// </summary>
        /// <param name="value">現在の Stream プロパティ値</param>
        public override void SetLength(long value)
        {
            _stream.SetLength(value);
        }

        /// <summary>
        /// 現在のストリーム内の位置を設定します
        /// </summary>
        /// <param name="offset">使用されている <paramref name="origin"/> に関連したバイト オフセット</param>
        /// <param name="origin"><see cref="System.IO.SeekOrigin"/> 型の値。オフセットの基準になります。</param>
        /// <returns>新しいストリーム内の現在の位置を返します</returns>
        public override long Seek(long offset, SeekOrigin origin)
        {
            return _stream.Seek(offset, origin);
        }

        /// <summary>
        /// 現在のストリームが読み取りをサポートしているかどうかを示す値を取得します
        /// </summary>
        public override bool CanRead
        {
            get
            {
                // After Dispose this answers false without touching _stream.
                if (_closed)
                {
                    return false;
                }
                else if (_rights > 0)
                {
                    // When rights were given, the answer reflects those rights even if the handle
                    // was opened with broader access. For example, rights of ReadData | WriteData
                    // would give ReadWrite.
                    return ((_rights & FileSystemRights.ReadData) != 0);
                }
                else
                {
                    return _stream.CanRead;
                }
            }
        }

        /// <summary>
        /// 現在のストリームがシークをサポートいているかどうかを示す値を取得します
        /// </summary>
        public override bool CanSeek
        {
            get
            {
                // _stream can be null when construction failed, so this guard avoids a
                // NullReferenceException.
                if (_stream != null)
                {
                    return _stream.CanSeek;
                }
                else
                {
                    return false;
                }

            }
        }

        /// <summary>
        /// 現在のストリームが書き込みをサポートしているかどうかを示す値を取得します
        /// </summary>
        public override bool CanWrite
        {
            get
            {
                if (_closed)
                {
                    return false;
                }
                else if (_rights > 0)
                {
                    // AppendData alone also counts as writable, matching how the constructor
                    // derived the access.
                    return ((_rights & FileSystemRights.WriteData) != 0)
                        || ((_rights & FileSystemRights.AppendData) != 0);
                }
                else
                {
                    return _stream.CanWrite;
                }
            }
        }


        /// <summary>
        /// ファイルストリームからバイトの読み取りを行い、読み取った際にストリームの位置を進めます
        /// </summary>
        /// <param name="array">指定したローカル バイト配列にバイトを書き込み可能な領域</param>
        /// <param name="offset">現在のストリームからデータの読み取りを開始する、<paramref name="array"/> の位置のバイト オフセット</param>
        /// <param name="count">現在のソースから読み取る最大バイト数</param>
        /// <returns><c>読み取りでバッファ内に読み取られた合計のバイト数。 
        /// 使用できるバイト数が現在少なくなっている場合は、このバイト数を要求されたバイト数以下にすることができます。
        /// ストリームの終わりに到達している場合は、読み取り対象のデータがない場合は 0 (ゼロ) にすることができます</c></returns>
        public override int Read(byte[] array, int offset, int count)
        {
            if (_closed)
            {
                throw new ObjectDisposedException("閉じているファイルにはアクセスできません。");
            }
            // With rights set, this check goes by _rights, not by the access the handle actually
            // has.
            if (!CanRead)
            {
                throw new NotSupportedException("ストリームでは読み取りはサポートされていません。");
            }

            return _stream.Read(array, offset, count);
        }

        /// <summary>
        /// バイトの配列を現在のストリームに現在のストリーム位置で書き込み、2 つの位置がアドバンスする順序で
        /// </summary>
        /// <param name="array">現在のストリームにバイトを書き込むバッファ</param>
        /// <param name="offset">現在のストリームにバイトのコピーを開始する、バイトの配列上で、0 から始まるバイト オフセット</param>
        /// <param name="count">現在のストリームに書き込むバイト数</param>
        public override void Write(byte[] array, int offset, int count)
        {
            if (_closed)
            {
                throw new ObjectDisposedException("閉じているファイルにはアクセスできません。");
            }
            if (!CanWrite)
            {
                throw new NotSupportedException("ストリームでは書き込みはサポートされていません。");
            }

            _stream.Write(array, offset, count);
        }


        /// <summary>
        /// 中間バッファーからストリームへ現在のストリーム バッファーの、すべてのデータをフラッシュします
        /// </summary>
        public override void Flush()
        {
            _stream.Flush();
        }

        /// <summary>
        /// Stream の現在のインスタンスによって使用されているすべてのリソースを解放します
        /// </summary>
        /// <param name="disposing">マネージおよびアンマネージ リソースの両方を解放する場合は <c>true</c>。アンマネージ リソースだけを解放する場合は <c>false</c></param>
        protected override void Dispose(bool disposing)
        {
            // This may run more than once. Closing an already closed FileStream does nothing, and
            // _closed simply stays true.
            if (_stream != null)
            {
                _stream.Close();
            }
            
            _closed = true;

            base.Dispose(disposing);
        }

        /// <summary>
        /// CreateFile
        /// </summary>
        /// <param name="path"></param>
        /// <param name="da"></param>
        /// <param name="sm"></param>
        /// <param name="cd"></param>
        /// <param name="faa"></param>
        /// <returns></returns>
        private SafeFileHandle open(string path, DesiredAccess da, ShareMode sm, CreationDisposition cd,
            FlagsAndAttributes faa)
        {
            SafeFileHandle handle = Win32API.CreateFile(path, da, sm, IntPtr.Zero, cd, faa, IntPtr.Zero);

            // CreateFile reports failure through an invalid handle and the thread's last Win32
            // error. Nothing else may run between these two steps, or the error code could be
            // overwritten.
            if (handle.IsInvalid)
            {
                ThrowLastWin32Err();
            }

            return handle;
        }

        private void ThrowLastWin32Err()
        {
            // The Win32 error is converted to an HRESULT, so common codes map to their managed
            // types, such as FileNotFoundException or UnauthorizedAccessException. Init then
            // rewraps them with the path.
            Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
        }
    }
}
