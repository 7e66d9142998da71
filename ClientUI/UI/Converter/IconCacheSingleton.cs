/*
 * Serves icon bitmaps for files and folders from one shared instance holding two IconCache
 * objects: small requests go to the one built with true, large requests to the one built with
 * false.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Client.UI.Converter;

namespace Client.UI.Converter
{
    public class IconCacheSingleton
    {
        /// <summary>
        /// Created during type initialization, so GetInstance needs no lock and returns this same
        /// object on every call.
        /// </summary>
        static IconCacheSingleton instance = new IconCacheSingleton();
        private IconCache SmallIcon = new IconCache(true);
        private IconCache LargeIcon = new IconCache(false);

        private IconCacheSingleton() { }

        public static IconCacheSingleton GetInstance()
        {
            return instance;
        }

        public BitmapSource GetIconImage(bool isFolder, string name, bool isSmall)
        {
            if (isSmall)
            {
                return SmallIcon.getIcon(isFolder, name);
            }
            else
            {
                return LargeIcon.getIcon(isFolder, name);
            }
        }
    }
}
