/*
 * Supplies file and folder icons as bitmaps, building each file icon once per upper-cased
 * extension. Folder icons come from two shared static bitmaps, and the size fixed at construction
 * applies to every file icon.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows;
using Common;

namespace Client.UI
{
    //アイコンをキャッシュしたもの

    public class IconCache : IDisposable {
        public static BitmapSource FolderSmall = IconUtil.GetBitmapSource(false, "フォルダ", true);
        public static BitmapSource FolderBig = IconUtil.GetBitmapSource(false, "フォルダ", false);

        private Dictionary<string, BitmapSource> cache;
        private bool isSmall;

        public IconCache(bool isSmall) {
            cache = new Dictionary<string, BitmapSource>();
            this.isSmall = isSmall;
        }

        public BitmapSource getIcon(bool isFolder, string name) {
            if (isFolder) {
                if (!isSmall)
                    return FolderBig;
                else
                    return FolderSmall;
            }
            // Upper-casing makes "a.TXT" and "b.txt" share one entry under ".TXT".
            string ext = Path.GetExtension(name).ToUpper();
            if (!cache.ContainsKey(ext)) {
                // The first name seen for an extension decides the icon cached for all later names
                // with it.
                cache.Add(ext, IconUtil.GetBitmapSource(true, name, isSmall));
            }
            return cache[ext];
        }

        public void Dispose() {
            this.cache.Clear();
        }
    }
}
