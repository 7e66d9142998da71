/*
 * P/Invoke declarations for kernel32 wide-character file functions, plus helpers that prepare
 * their inputs and read their outputs. GetLongPath rewrites a path into the \\?\ form so
 * CreateFile, CreateDirectory, DeleteFile and GetFileAttributesExW accept paths longer than
 * MAX_PATH. IsExistDirectory tests the attribute bits that GetFileAttributesExW returns in
 * WIN32_FILE_ATTRIBUTE_DATA.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;

namespace IOW.Win32
{
    /// <summary>
    /// kernel32 のファイル API 宣言
    /// </summary>
    internal static class Win32API
    {
        /// <summary>
        /// The directory bit of the Win32 file attribute mask.
        /// </summary>
        private const uint FILE_ATTRIBUTE_DIRECTORY = 0x10;

        /// <summary>
        /// 長いパスの接頭辞
        /// </summary>
        private const string LONG_PATH_PREFIX = @"\\?\";
        private const string LONG_UNC_PATH_PREFIX = @"\\?\UNC\";

        /// <summary>
        /// Declared as a class so it is passed as the pointer CreateDirectory expects; passing null
        /// gives the default security descriptor, and a non-null instance needs nLength set to
        /// Marshal.SizeOf of this type.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class SECURITY_ATTRIBUTES
        {
            public int nLength;
            public IntPtr lpSecurityDescriptor;
            public bool bInheritHandle;
        }

        /// <summary>
        /// Field order follows the Win32 WIN32_FILE_ATTRIBUTE_DATA layout, which
        /// GetFileAttributesExW fills when fInfoLevelId is GetFileExInfoStandard (0).
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct WIN32_FILE_ATTRIBUTE_DATA
        {
            public uint fileAttributes;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftCreationTime;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftLastAccessTime;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftLastWriteTime;
            /// <summary>
            /// The file size is split into two 32-bit halves: size = ((ulong)nFileSizeHigh &lt;&lt;
            /// 32) | nFileSizeLow, so high 1 and low 16 give 4294967312 bytes.
            /// </summary>
            public uint nFileSizeHigh;
            public uint nFileSizeLow;
        }

        /// <summary>
        /// Failure is signalled by an invalid SafeFileHandle, not an exception; with SetLastError,
        /// callers read the cause with Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "CreateFileW")]
        internal static extern SafeFileHandle CreateFile(string lpFileName, DesiredAccess dwDesiredAccess,
            ShareMode dwShareMode, IntPtr lpSecurityAttributes, CreationDisposition dwCreationDisposition,
            FlagsAndAttributes dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "CreateDirectoryW")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool CreateDirectory(string lpPathName, SECURITY_ATTRIBUTES lpSecurityAttributes);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "DeleteFileW")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool DeleteFile(string lpFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool GetFileAttributesExW(string lpFileName, int fInfoLevelId, out WIN32_FILE_ATTRIBUTE_DATA fileData);

        /// <summary>
        /// MAX_PATH を超えるパスを扱えるよう \\?\ 形式にする
        /// </summary>
        internal static string GetLongPath(string path)
        {
            // Paths that already have the prefix are returned unchanged, so calling this twice
            // does no harm.
            if (path.StartsWith(LONG_PATH_PREFIX))
            {
                return path;
            }
            if (path.StartsWith(@"\\"))
            {
                // A UNC path \\server\share\x becomes \\?\UNC\server\share\x; it is not passed
                // through PathW.GetFullPath, so relative segments are kept as they are.
                return LONG_UNC_PATH_PREFIX + path.Substring(2);
            }
            // Other paths are passed through PathW.GetFullPath first, because the \\?\ form
            // requires a full path; for example, C:\a\b becomes \\?\C:\a\b.
            return LONG_PATH_PREFIX + PathW.GetFullPath(path);
        }

        /// <summary>
        /// 属性がディレクトリを示すか
        /// </summary>
        internal static bool IsExistDirectory(uint fileAttributes)
        {
            // Only the directory bit is tested, so attributes 0x12 (directory plus hidden) give
            // true and 0x20 (archive only) gives false.
            return (fileAttributes & FILE_ATTRIBUTE_DIRECTORY) != 0;
        }
    }
}
