/*
 * Wraps Win32 file calls behind static helpers that take .NET-style arguments and return
 * FileStream or SafeFileHandle objects. Every path first goes through Win32API.GetLongPath before
 * reaching the native call. The FileMode-based Open converts the mode, access and share values
 * into the Win32 enums declared here, then hands off to the handle-level Open, which calls
 * CreateFile. Failed native calls in Open and Delete are turned into exceptions from the last
 * Win32 error.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;

namespace IOW.Win32
{
    // CreateFileで使うenum
    // http://pinvoke.net/default.aspx/kernel32.createfile
    [Flags]
    enum DesiredAccess : uint
    {
        // File Security and Access Rights
        // http://msdn.microsoft.com/en-us/library/windows/desktop/aa364399(v=vs.85).aspx

        FILE_READ_DATA = 0x0001,
        FILE_WRITE_DATA = 0x0002,
        FILE_APPEND_DATA = 0x0004,
        FILE_READ_EA = 0x0008,
        FILE_WRITE_EA = 0x0010,
        FILE_EXECUTE = 0x0020,
        DIR_DELETE_CHILD = 0x0040,
        FILE_READ_ATTRIBUTES = 0x0080,
        FILE_WRITE_ATTRIBUTES = 0x0100,
        FILE_GENERIC_READ = 0x00120089,
        FILE_GENERIC_WRITE = 0x00120116,
        FILE_GENERIC_EXECUTE = 0x001200A0,
        FILE_ALL_ACCESS = 0x001f01FF,

        DELETE = 0x00010000,
        READ_CONTROL = 0x00020000,
        WRITE_DAC = 0x00040000,
        WRITE_OWNER = 0x00080000,
        SYNCHRONIZE = 0x00100000,

        STANDARD_RIGHTS_READ = READ_CONTROL,
        STANDARD_RIGHTS_WRITE = READ_CONTROL,
        STANDARD_RIGHTS_EXECUTE = READ_CONTROL,
        STANDARD_RIGHTS_REQUIRED = 0x000f0000,
        STANDARD_RIGHTS_ALL = 0x001f0000,

        ACCESS_SYSTEM_SECURITY = 0x00800000,// ACCESS_SYSTEM_SECURITY does not indicate a file I/O access right.
        MAXIMUM_ALLOWED = 0x01000000,
        GENERIC_ALL = 0x10000000,
        GENERIC_READ = 0x80000000,
        GENERIC_WRITE = 0x40000000,
        GENERIC_EXECUTE = 0x20000000,
    }

    /// <summary>
    /// Values 1, 2 and 4 match FileShare.Read, Write and Delete, so the FileMode-based Open can
    /// cast a FileShare straight to this enum.
    /// </summary>
    [Flags]
    enum ShareMode : uint
    {
        FILE_SHARE_NONE = 0x00000000,
        FILE_SHARE_READ = 0x00000001,
        FILE_SHARE_WRITE = 0x00000002,
        FILE_SHARE_DELETE = 0x00000004,
    }

    /// <summary>
    /// Values 1 to 5 line up with FileMode CreateNew, Create, Open, OpenOrCreate and Truncate,
    /// which lets Open cast a FileMode directly; FileMode.Append (6) has no match here.
    /// </summary>
    enum CreationDisposition : uint
    {
        CREATE_NEW = 1,
        CREATE_ALWAYS = 2,
        OPEN_EXISTING = 3,
        OPEN_ALWAYS = 4,
        TRUNCATE_EXSTING = 5
    }

    [Flags]
    enum FlagsAndAttributes : uint
    {
        FILE_ATTRIBUTE_ENCRYPTED = 0x00004000,
        FILE_FLAG_WRITE_THROUGH = 0x80000000,
        FILE_FLAG_DELETE_ON = 0x04000000,
        FILE_FLAG_SEQUENTIAL_SCAN = 0x08000000,
        FILE_FLAG_RANDOM_ACCESS = 0x10000000,
        FILE_FLAG_OVERLAPPED = 0x40000000
    }

    public class Win32APIFile
    {
        /// <summary>
        ///  ファイルが存在するかどうか返す
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool Exists(string path)
        {
            Win32API.WIN32_FILE_ATTRIBUTE_DATA fileAttributeData;

            // A false result, such as a missing path, means no file, so the method returns false
            // rather than throwing.
            bool ret = Win32API.GetFileAttributesExW(Win32API.GetLongPath(path), 0, out fileAttributeData);

            if (!ret)
            {
                return false;
            }

            // A directory at the path counts as not existing, so true comes back only for
            // non-directory entries.
            if (Win32API.IsExistDirectory(fileAttributeData.fileAttributes))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// CREATE_ALWAYS with no sharing means an existing file is overwritten and no other handle
        /// can open it while the stream is alive.
        /// </summary>
        public static System.IO.FileStream Create(String path)
        {
            // CreateFileでファイルストリーム取得
            SafeFileHandle handle = Open(path, DesiredAccess.GENERIC_READ | DesiredAccess.GENERIC_WRITE,
                ShareMode.FILE_SHARE_NONE,
                CreationDisposition.CREATE_ALWAYS,
                0);

            return new System.IO.FileStream(handle, System.IO.FileAccess.ReadWrite);
        }

        /// <summary>
        /// FileStreamのインスタンスを返す。
        /// </summary>
        internal static System.IO.FileStream Open(String path, System.IO.FileMode mode,
            System.IO.FileAccess access, System.IO.FileShare share)
        {
            // Inheritable is a flag outside the Win32 share bits, so it is rejected before the
            // cast to ShareMode.
            if (share == System.IO.FileShare.Inheritable)
            {
                throw new System.ArgumentException("FileShare.Inheritableはサポートしていません");
            }

            bool append = false;

            // Append has no CreationDisposition counterpart, so it opens or creates the file and
            // the stream is moved to the end afterwards.
            if (mode == System.IO.FileMode.Append)
            {
                mode = System.IO.FileMode.OpenOrCreate;
                append = true;
            }

            DesiredAccess desiredAccess = 0;

            // Each access bit is tested separately; FileAccess.ReadWrite (3) sets both, giving
            // GENERIC_READ | GENERIC_WRITE.
            if ((access & System.IO.FileAccess.Read) != 0)
            {
                desiredAccess |= DesiredAccess.GENERIC_READ;
            }

            if ((access & System.IO.FileAccess.Write) != 0)
            {
                desiredAccess |= DesiredAccess.GENERIC_WRITE;
            }

            // The casts rely on the numeric match noted on ShareMode and CreationDisposition.
            SafeFileHandle handle = Open(path, desiredAccess, (ShareMode)share,
                (CreationDisposition)mode,
                0);

            System.IO.FileStream fs = new System.IO.FileStream(handle, access);

            // ファイル末尾へシーク
            if (append)
            {
                // Seeking only after the FileStream exists puts the first write at the current end
                // of the file.
                fs.Seek(0, System.IO.SeekOrigin.End);
            }

            return fs;
        }

        /// <summary>
        /// FileAccessをDesiredAccessに変換。
        /// </summary>
        internal static DesiredAccess ToDesiredAccess(System.IO.FileAccess access)
        {
            if (access == System.IO.FileAccess.Read)
            {
                return DesiredAccess.GENERIC_READ;
            }
            else if (access == System.IO.FileAccess.Write)
            {
                return DesiredAccess.GENERIC_WRITE;
            }

            // Any value other than exactly Read or Write, including ReadWrite, falls through to
            // both rights.
            return DesiredAccess.GENERIC_READ | DesiredAccess.GENERIC_WRITE;
        }

        /// <summary>
        /// SafeFileHandleを返す。
        /// </summary>
        internal static SafeFileHandle Open(String path,
            DesiredAccess fDesiredAccess,
            ShareMode fShareMode,
            CreationDisposition fCreationDisposition,
            FlagsAndAttributes fFlagsAndAttributes)
        {
            // Security attributes and template file are both passed as IntPtr.Zero.
            SafeFileHandle handle = Win32API.CreateFile(Win32API.GetLongPath(path),
                fDesiredAccess,
                fShareMode,
                IntPtr.Zero,
                fCreationDisposition,
                fFlagsAndAttributes,
                IntPtr.Zero);

            // An invalid handle is never returned; the caller gets an exception instead.
            if (handle.IsInvalid)
            {
                ThrowLastWin32Err();
            }

            return handle;
        }

        /// <summary>
        /// ファイル削除。
        /// </summary>
        /// <param name="path">ファイルパス。</param>
        public static void Delete(String path)
        {
            // On failure the exception comes from the last Win32 error.
            bool bRet = Win32API.DeleteFile(Win32API.GetLongPath(path));

            if (!bRet)
            {
                ThrowLastWin32Err();
            }
        }

        /// <summary>
        /// 最後のWin32エラーからExceptionをthrowする。
        /// </summary>
        private static void ThrowLastWin32Err()
        {
            // This must run right after the failing native call, before any other call can replace
            // the last error code.
            Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
        }
    }
}
