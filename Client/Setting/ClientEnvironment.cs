/*
 * Builds the fixed folder and file paths where the client keeps per-user and machine-wide settings
 * and job records. Both folders sit under a company-name and product-name pair of subfolders. The
 * user folder is below the roaming application data folder, and the common folder is below the
 * all-users application data folder. The job paths hang off the user folder. The completion-list
 * members recompute on every read, so they follow the current date and whatever files are on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IOW;

namespace Client.Setting {
    /// <summary>
    /// VVaultの呼ばれている環境の静的情報を提供するデータ
    /// </summary>
    public static class ClientEnvironment {
        /// <summary>
        /// Static readonly fields are initialized in text order, so these names must stay above the
        /// path fields that combine them, or those paths would be built from null.
        /// </summary>
        public static readonly string COMPANY_NAME = "BRAVOLIA";
        public static readonly string PRODUCT_NAME = "VVAULT Explorer";
        private static readonly string SETTING_FILE_NAME = "VVAULTExplorer.config";
        public static readonly string LOG_SETTING_FILE_NAME = "VVAULTExplorerLog.config";

        /// <summary>
        /// ユーザー別設定ファイル格納ディレクトリ
        /// </summary>
        public static readonly string USER_FOLDER_PATH =
            PathW.Combine(
                PathW.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), COMPANY_NAME),
                PRODUCT_NAME);

        /// <summary>
        /// ユーザー別設定ファイルパス
        /// </summary>
        public static readonly string USER_SETTING_FILE_PATH =
            PathW.Combine(USER_FOLDER_PATH, SETTING_FILE_NAME);

        /// <summary>
        /// 共通設定ファイル格納ディレクトリ
        /// </summary>
        public static readonly string COMMON_FOLDER_PATH =
            PathW.Combine(
                PathW.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), COMPANY_NAME),
                PRODUCT_NAME);

        /// <summary>
        /// 共通設定ファイルパス
        /// </summary>
        public static readonly string COMMON_SETTING_FILE_PATH =
            PathW.Combine(COMMON_FOLDER_PATH, SETTING_FILE_NAME);

        /// <summary>
        /// JOB_COMPLETE_NAME is a format string: its {0} gets a date stamp for one file, or "*" for
        /// the search pattern "complete*.csv".
        /// </summary>
        private static readonly string JOB_DIR_NAME = "jobs";
        private static readonly string JOB_ALIVE_NAME = "alive.xml";
        private static readonly string JOB_COMPLETE_NAME = "complete{0}.csv";

        public static readonly string USER_JOB_SETTING_DIR_PATH = PathW.Combine(USER_FOLDER_PATH, JOB_DIR_NAME);
        public static readonly string USER_JOB_ALIVE_LIST_PATH = PathW.Combine(USER_JOB_SETTING_DIR_PATH, JOB_ALIVE_NAME);
        /// <summary>
        /// Evaluated on each get, so the path moves to a new daily file once the local date
        /// changes, for example complete plus an eight-digit yyyyMMdd stamp plus ".csv".
        /// </summary>
        public static string USER_JOB_COMPLETE_LIST_PATH
        {
            get
            {
                return PathW.Combine(USER_JOB_SETTING_DIR_PATH,
                        String.Format(JOB_COMPLETE_NAME, DateTime.Now.ToString("yyyyMMdd")));
            }
        }

        public static IEnumerable<FileInfo> USER_JOB_COMPLETE_LIST_FILES
        {
            get
            {
                // GetFiles throws DirectoryNotFoundException if the jobs folder does not exist
                // yet; nothing here creates it.
                DirectoryInfo di = new DirectoryInfo(USER_JOB_SETTING_DIR_PATH);
                FileInfo[] fis = di.GetFiles(
                            String.Format(JOB_COMPLETE_NAME, "*")
                            , System.IO.SearchOption.TopDirectoryOnly);
                // The stamps are fixed-width yyyyMMdd, so a descending name sort yields the newest
                // daily list first.
                return fis.OrderByDescending(file => file.Name);
            }
        }

    }
}
