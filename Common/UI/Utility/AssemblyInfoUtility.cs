/*
 * Builds display strings from the name and version of the entry assembly, or of the assembly
 * containing this code when there is no entry assembly.
 */
using System;
using System.Reflection;

namespace Common.UI.Utility
{
    /// <summary>
    /// 実行中のプログラムの名前・バージョン情報を取得する
    /// </summary>
    public static class AssemblyInfoUtility
    {
        /// <summary>
        /// ウィンドウタイトル用の名前とバージョンを取得する
        /// </summary>
        /// <returns>例. "名前 Ver.1.2.3"（バージョンはメジャー.マイナー.ビルド）</returns>
        public static string GetVvaultExplorerVersionInfo()
        {
            Assembly assembly = getAssembly();
            string name = null;
            var title = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyTitleAttribute));
            // The name is taken from AssemblyTitle, then AssemblyProduct, then the assembly's
            // simple name, using the first one that is non-empty.
            if (title != null && !string.IsNullOrEmpty(title.Title))
            {
                name = title.Title;
            }
            else
            {
                var product = (AssemblyProductAttribute)Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute));
                if (product != null && !string.IsNullOrEmpty(product.Product))
                {
                    name = product.Product;
                }
                else
                {
                    name = assembly.GetName().Name;
                }
            }
            return name + " Ver." + assembly.GetName().Version.ToString(3);
        }

        /// <summary>
        /// ログオン画面に表示するバージョン情報を取得する
        /// </summary>
        /// <returns>例. "Version 1.2.3.4"</returns>
        public static string GetVersionInfo()
        {
            // All four version parts are shown here, unlike the window title string.
            return "Version " + getAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// 実行中のプログラムのアセンブリを取得する
        /// </summary>
        private static Assembly getAssembly()
        {
            // GetEntryAssembly can return null, for example when the runtime is hosted by
            // unmanaged code or in some test runners; the fallback is the assembly containing this
            // code.
            return Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
        }
    }
}
