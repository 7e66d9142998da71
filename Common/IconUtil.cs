/*
 * Obtains the shell's icon for a file or folder name as a frozen WPF image. SHGetFileInfo is asked
 * for an icon handle by attributes only, the handle is turned into a BitmapSource, and the handle
 * is then destroyed.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Common
{
    /// <summary>
    /// シェル（エクスプローラー）のアイコンを取得する
    /// </summary>
    public static class IconUtil
    {
        private const uint SHGFI_ICON = 0x000000100;
        private const uint SHGFI_LARGEICON = 0x000000000;
        private const uint SHGFI_SMALLICON = 0x000000001;
        private const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;

        private const uint FILE_ATTRIBUTE_DIRECTORY = 0x00000010;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;

        /// <summary>
        /// The layout and the fixed string lengths of 260 and 80 characters match the native
        /// structure, whose size is passed to SHGetFileInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// 名前（拡張子）に対応するシェルのアイコンを取得する。ファイルの実在は問わない
        /// </summary>
        /// <param name="isFile">ファイルなら true、フォルダなら false</param>
        /// <param name="name">ファイル名またはフォルダ名</param>
        /// <param name="isSmall">小さいアイコンなら true、大きいアイコンなら false</param>
        /// <returns>アイコン画像（凍結済み）。取得できない場合は null</returns>
        public static BitmapSource GetBitmapSource(bool isFile, string name, bool isSmall)
        {
            var info = new SHFILEINFO();
            uint attributes = isFile ? FILE_ATTRIBUTE_NORMAL : FILE_ATTRIBUTE_DIRECTORY;
            // SHGFI_USEFILEATTRIBUTES makes the shell pick the icon from the name's extension and
            // the attribute given, so the path need not exist; SHGFI_LARGEICON is zero, so large
            // is the default when no size flag is set.
            uint flags = SHGFI_USEFILEATTRIBUTES | SHGFI_ICON | (isSmall ? SHGFI_SMALLICON : SHGFI_LARGEICON);
            IntPtr result = SHGetFileInfo(name ?? string.Empty, attributes, ref info, (uint)Marshal.SizeOf(info), flags);
            // Either a failed call or a missing handle returns null before anything needs freeing.
            if (result == IntPtr.Zero || info.hIcon == IntPtr.Zero)
            {
                return null;
            }
            try
            {
                BitmapSource source = Imaging.CreateBitmapSourceFromHIcon(info.hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                // Freezing lets the image be used from threads other than the one that created it.
                source.Freeze();
                return source;
            }
            finally
            {
                // The icon handle belongs to the caller, so it is destroyed here whether or not
                // the conversion succeeded.
                DestroyIcon(info.hIcon);
            }
        }
    }
}
