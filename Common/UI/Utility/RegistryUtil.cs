using Microsoft.Win32;

namespace Common.UI.Utility
{
    /// <summary>
    /// レジストリからエクスプローラーの表示設定を読み取る
    /// </summary>
    public static class RegistryUtil
    {
        /// <summary>
        /// エクスプローラーの詳細設定のキー（HKEY_CURRENT_USER 以下）
        /// </summary>
        private const string EXPLORER_ADVANCED_KEY = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced";

        /// <summary>
        /// 隠しファイルを表示する設定か
        /// </summary>
        /// <returns>「隠しファイル、隠しフォルダー、および隠しドライブを表示する」設定なら true</returns>
        public static bool IsShowHidden()
        {
            return isValueOne("Hidden");
        }

        /// <summary>
        /// 保護されたオペレーティング システム ファイルを表示する設定か
        /// </summary>
        /// <returns>「保護されたオペレーティング システム ファイルを表示しない」が外されていれば true</returns>
        public static bool IsShowSuperHidden()
        {
            return isValueOne("ShowSuperHidden");
        }

        /// <summary>
        /// 詳細設定の値が 1 かを調べる。キーや値が無い場合は false
        /// </summary>
        private static bool isValueOne(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(EXPLORER_ADVANCED_KEY))
            {
                if (key == null)
                {
                    return false;
                }
                object value = key.GetValue(name);
                return value is int && (int)value == 1;
            }
        }
    }
}
