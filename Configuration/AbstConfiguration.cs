using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Text;
using Client.Setting;
using Common;

namespace Configuration
{
    /// <summary>
    /// メインロジッククラス
    /// </summary>
    public abstract class AbstConfiguration
    {
        /// <summary>
        /// ログマネージャインスタンス
        /// </summary>
        private static ILogger logger = LogManager.GetLogger();

        /// <summary>
        /// インストール先フォルダパス
        /// </summary>
        protected string installPath { get; private set; }

        /// <summary>
        /// デバッグモードかどうか
        /// </summary>
        protected bool Debug_Mode;

        /// <summary>
        /// インスタンスの作成
        /// </summary>
        protected AbstConfiguration()
        {
        }

        /// <summary>
        /// ログ出力先パスを取得する
        /// </summary>
        public string LogPath
        {
            // Requires setInstallPath first, because Path.Combine throws on a null path.
            get { return Path.Combine(installPath, "logs"); }
        }

        /// <summary>
        /// VVAULT AUDITインストールフォルダの設定
        /// </summary>
        /// <param name="installPath">インストールパス</param>
        public void setInstallPath(string installPath)
        {
            // Every path property below is built on this folder, so it must be set before any of
            // them is read.
            this.installPath = installPath;
        }

        /// <summary>
        /// スタートメニューにプログラムフォルダパス
        /// </summary>
        protected string FolderPrograms { get; private set; }

        /// <summary>
        /// プログラムフォルダパスの設定
        /// </summary>
        /// <param name="path">スタートメニュー内プログラムフォルダパス</param>
        public void setFolderPrograms(String path)
        {
            this.FolderPrograms = path;
        }

        /// <summary>
        /// 起動対象機能
        /// </summary>
        private string currentFeatureType = "";

        /// <summary>
        /// 起動対象機能
        /// </summary>
        public string CurrentFeatureType
        {
            get
            {
                return this.currentFeatureType;
            }
            set
            {
                this.currentFeatureType = value;
                // The field is assigned before parsing. A value that is not a member name of
                // EnumFeature (case-sensitive) keeps the new string while Enum.Parse throws.
                EnumFeature type = (EnumFeature)Enum.Parse(Type.GetType("Configuration.EnumFeature"), value);
                ErrorGenerator errGenerator = ErrorGenerator.GetInstance();
                // Keeps the feature known to ErrorGenerator the same as this one.
                errGenerator.CurrentFeatureType = type;
            }
        }

        /// <summary>
        /// 現在のインストールバージョンを数値配列で取得する
        /// </summary>
        /// <returns>バージョン数値配列。バージョンが未設定の場合は null</returns>
        protected int[] getCurrentVersionNum()
        {
            // Trim throws if CurrentVersion has been set to null. The field starts as an empty
            // string.
            logger.DebugFormat("現在のバージョンは{0}です", CurrentVersion.Trim());
            // A blank or whitespace-only version means no version is installed.
            if (CurrentVersion.Trim().Equals(""))
            {
                return null;
            }
            return convStrToVer(CurrentVersion);
        }

        /// <summary>
        /// バージョン文字列を数値配列に変換する
        /// </summary>
        /// <param name="verStr">バージョン文字列</param>
        /// <returns>バージョン数値配列</returns>
        protected int[] convStrToVer(string verStr)
        {
            return Utility.convStrToVer(verStr);
        }

        /// <summary>
        /// 現在のインストールバージョンと指定のバージョンを比較する
        /// </summary>
        /// <param name="verStr">比較対象のバージョン文字列</param>
        /// <returns>比較結果</returns>
        public int CompareCurrentVer(string verStr)
        {
            // The left side is null when no version is installed.
            return Utility.Compare(getCurrentVersionNum(), convStrToVer(verStr));
        }

        /// <summary>
        /// PostgreSQLフォルダパス
        /// </summary>
        protected string pg_Path
        {
            get
            {
                return Path.Combine(installPath, "pgsql");
            }
        }

        /// <summary>
        /// ＤＢコントロールファイルパス
        /// </summary>
        protected string pg_ctrlPath
        {
            get
            {
                // Gives installPath\pgsql\bin\pg_ctl.exe.
                return Path.Combine(pg_Path, "bin\\pg_ctl.exe");
            }
        }


         /// <summary> AGENT SERVICE EXEファイル名 </summary>
        protected const string AGENTSERVICE_EXE_FILENAME = "VVAULTAUDITAgent.exe";
        /// <summary> AGENT SERVICE configファイル名 </summary>
        protected const string AGENTSERVICE_CONFIG_FILENAME = "VVAULTAUDITAgent.config";


        /// <summary>
        /// AgentService.exeフルパス
        /// </summary>
        protected string AgentService_exePath
        {
            get
            {
                return Path.Combine(installPath, AGENTSERVICE_EXE_FILENAME);
            }
        }

        /// <summary>
        /// AgentService configファイルフルパス
        /// </summary>
        protected string AgentService_exeConfigPath
        {
            get
            {
                return Path.Combine(installPath, AGENTSERVICE_CONFIG_FILENAME);
            }
        }
        /// <summary>
        /// 設定情報の一覧を取得する。
        /// </summary>
        /// <returns>設定の一覧ArrayList</returns>
        public ArrayList getConfigList()
        {
            // The list order is the file layout: index 0 is Version, and setConfigList reads the
            // same index.
            ArrayList instList = new ArrayList()
            {
                // 製品バージョン
                Version,
            };
            return instList;
        }

        /// <summary>
        /// 設定ファイルのリストから設定を取得し、項目に設定する。
        /// </summary>
        /// <param name="list">設定リスト</param>
        public void setConfigList(ArrayList list)
        {
            // An empty list is reported as ArgumentNullException, the same as a null one.
            if (list == null || list.Count == 0)
            {
                throw new ArgumentNullException("list");
            }

            // A non-string entry leaves Version null.
            Version = list[0] as String;

        }

        /// <summary>
        /// 現在のインストールバージョンを示す文字列
        /// </summary>
        public String CurrentVersion = "";

        /// <summary>
        /// 設定バージョンを示す文字列
        /// </summary>
        public String Version = "";

        /// <summary>
        /// インストーラユーティリティのフルパスを取得する。
        /// </summary>
        protected string dotnet_instutilPath
        {
            get
            {
                // This is the running process's runtime folder. For 64-bit,
                // ...\Framework\v4.0.30319\ becomes ...\Framework64\v4.0.30319\.
                string instutilPath = RuntimeEnvironment.GetRuntimeDirectory();
                if (is64bit)
                {
                    instutilPath = instutilPath.Replace("Framework", "Framework64");
                }
                return Path.Combine(instutilPath, "installutil.exe");
            }
        }

        /// <summary>
        /// Must be called before dotnet_instutilPath is read, because the path depends on it.
        /// </summary>
        public void set64bit(bool is64bit)
        {
            this.is64bit = is64bit;
        }

        protected bool is64bit { get; private set; }


        /// <summary>
        /// コマンドラインのパラメータを展開する。
        /// </summary>
        /// <remarks>
        /// 主に -f で始まるパラメータを展開するのに使われる。
        /// </remarks>
        /// <param name="command"></param>
        public void setCmdLine(String command)
        {
            if (string.IsNullOrWhiteSpace(command))
            {
                return;
            }
            ConsoleParamList argument = new ConsoleParamList();
            // Split without arguments splits on any whitespace, so a value containing spaces
            // becomes several parameters.
            argument.AddAll(command.Split());

            String errModes = "";

            foreach (ConsoleParam param in argument)
            {
                // Parameters with a key go to the derived class through setParam.
                if (param.Key != null)
                {
                    // キー=値指定コマンド
                    setParam(param);
                    continue;
                }
                else if ( param.Value[0] != '/')
                {
                    // その他指定コマンド
                    if ( param.Value.ToLower().Contains("_debug"))
                    {
                        // Any keyless value containing "_debug" in any letter case turns debug
                        // mode on.
                        this.Debug_Mode = true;
                    }
                    else
                    {
                        // Other keyless values are collected separated by spaces. For example, a
                        // and b give " a b", with a leading space.
                        errModes = errModes + " " + param.Value;
                    }
                    continue;
                }
            }

            // setErrorMode runs once, and only if something was collected. Values starting with
            // '/' are ignored.
            if (!string.IsNullOrWhiteSpace(errModes))
            {
                this.setErrorMode(errModes);
            }
        }

        /// <summary>
        /// パラメータ毎の処理
        /// </summary>
        /// <param name="param"></param>
        protected virtual void setParam(ConsoleParam param)
        {}


        /// <summary>
        /// ログフォルダのパス名の保持 ( インストール先のlogフォルダではなく、引数で渡された name のフォルダ )
        /// </summary>
        protected string LogDirPath { get; private set; }

        /// <summary>
        /// ログの設定を行う。
        /// </summary>
        /// <param name="filepath">ログ出力ファイルパス</param>
        public void setLogger(string filepath)
        {
            // Debug_Mode must already be set, normally by setCmdLine, because the log level is
            // fixed here.
            Common.LogManager.setFile(Debug_Mode, filepath);
            // This folder comes from the given file and can differ from LogPath.
            this.LogDirPath = Path.GetDirectoryName(filepath);
        }

        /// <summary>
        /// ログに開始情報を記録する
        /// </summary>
        public void startLog()
        {
            string feature = FeatureUtil.GetName(CurrentFeatureType);
            logger.InfoFormat("{0}の{1}を開始します", feature, this.getConfigName());
            logger.InfoFormat("製品バージョン:{0}", this.Version);
            if (this.Debug_Mode)
            {
                logger.Info("デバッグモード");
            }
        }        

        public void completeLog()
        {
            string feature = FeatureUtil.GetName(CurrentFeatureType);
            logger.InfoFormat("{0}の{1}を完了しました", feature, this.getConfigName());
        }

        public void compErrLog()
        {
            string feature = FeatureUtil.GetName(CurrentFeatureType);
            logger.InfoFormat("{0}の{1}に失敗しました", feature, this.getConfigName());
        }


        protected abstract void setErrorMode(string name);
        protected abstract string getConfigName();

        /// <summary>
        /// サービスを登録する
        /// </summary>
        /// <param name="exeFileName">exeファイル名</param>
        /// <param name="serviceName">サービス名</param>
        /// <param name="displayName">サービス表示名</param>
        public void InstallApplication(string exeFileName, string serviceName, string displayName)
        {
            StringBuilder command = new StringBuilder("");
            // An empty /LogFile keeps installutil from writing its own log file. Its console
            // output goes to this log through LogWriteHandler instead.
            command.Append("/LogFile=\"\" ");
            command.Append("/DisplayName=\"").Append(displayName);
            command.Append("\" ");
            command.Append("/ServiceName=\"").Append(serviceName);
            command.Append("\" ");
            // The exe path is quoted so a path with spaces stays one argument. It comes after the
            // switches.
            command.Append("\"" + exeFileName + "\"");

            logger.Info("サービス登録を実行します。");
            logger.Info(dotnet_instutilPath + " " + command.ToString());
            ApplicationLauncher la = new ApplicationLauncher(dotnet_instutilPath, command.ToString());
            // The handler is attached before exec so no console output is missed.
            la.ConsoleMessageReceived += ConfigurationUtil.LogWriteHandler;
            la.IsConsoleRead = true;
            la.exec();
        }

        /// <summary>
        /// サービスを削除する
        /// </summary>
        /// <param name="exeFileName">exeファイル名</param>
        /// <param name="serviceName">サービス名</param>
        public void UninstallApplication(string exeFileName, string serviceName)
        {
            StringBuilder command = new StringBuilder("");
            // /u makes installutil uninstall. The service name must match the one used when
            // installing.
            command.Append("/u ");
            command.Append("/LogFile=\"\" ");
            command.Append("/ServiceName=\"").Append(serviceName);
            command.Append("\" ");
            command.Append("\"" + exeFileName + "\"");

            logger.Info("サービス削除を実行します。");
            logger.Info(dotnet_instutilPath + " " + command.ToString());
            ApplicationLauncher la = new ApplicationLauncher(dotnet_instutilPath, command.ToString());
            la.IsConsoleRead = true;
            la.ConsoleMessageReceived += ConfigurationUtil.LogWriteHandler;
            la.exec();
        }

        public bool isServiceExist(string name)
        {
            return ConfigurationUtil.isServiceExist(name);
        }

        /// <summary>
        /// 設定内容の一覧を表示する。
        /// </summary>
        public void printoutSettings()
        {
            logger.Info("--------------- 各種設定の一覧を表示します。 ---------------");
            // The derived class's lines appear between the header and footer lines.
            printout();
            logger.Info("--------------- 各種設定の一覧表示を終了します。 ---------------");
        }

        /// <summary>
        /// 派生クラス用の一覧表示メソッド
        /// </summary>
        protected virtual void printout()
        {
            // At this level, only the debug mode is reported.
            if (this.Debug_Mode)
            {
                logger.Info("デバックモード");
            }
        }


        /// <summary>
        /// スタートメニューにショートカットがあるなら削除する
        /// </summary>
        /// <param name="fileName">ファイル名。パスは含まない</param>
        internal void deleteShortcut(string fileName)
        {
            // Builds FolderPrograms\VVAULT AUDIT\fileName, so setFolderPrograms must have been
            // called first.
            string targetLinkPath = Path.Combine(FolderPrograms, "VVAULT AUDIT", fileName);
            logger.Info("ショートカット削除 " + targetLinkPath);
            ConfigurationUtil.deleteFile(targetLinkPath);
        }

        /// <summary>
        /// スタートメニュー フォルダが存在しないと throw する。
        /// </summary>
        internal DirectoryInfo getShortcutDir()
        {
            string targetLinkPath = Path.Combine(FolderPrograms, "VVAULT AUDIT");
            var dir = new DirectoryInfo(targetLinkPath);
            // Throws rather than creating the folder.
            if (dir.Exists == false)
            {
                throw new InvalidOperationException("スタートメニューのフォルダが見つかりません：" + targetLinkPath);
            }
            return dir;
        }

        /// <summary>
        /// OSSディレクトリを削除する
        /// </summary>
        /// <param name="dirName">ディレクトリ名</param>
        internal void deleteOssDir(string dirName)
        {
            // For example, installPath C:\App and dirName "lib" give
            // C:\App\about\includes_oss\lib.
            string targetDir = Path.Combine(installPath, "about\\includes_oss", dirName);
            logger.Info("OSSディレクトリ削除 " + targetDir);
            if (Directory.Exists(targetDir))
            {
                try
                {
                    // Deletes recursively. A failure is logged and rethrown wrapped in a new
                    // exception.
                    Directory.Delete(targetDir, true);
                }
                catch (Exception e)
                {
                    logger.Error("OSSディレクトリの削除に失敗しました。", e);
                    throw new Exception("OSSディレクトリの削除に失敗しました。", e);
                }
            }
            else
            {
                // A missing folder is only logged and does not throw, so the caller continues.
                logger.Error(targetDir + "が見つかりませんでした");
            }
        }

        /// <summary>
        /// リソースへの接続を行う
        /// </summary>
        public void ConnectDir(String path, String userName, String passWd)
        {
            FSSecurityUtil.driveConnect(path, userName, passWd);
        }

        #region "IDisposable メンバー"

        /// <summary>
        /// Does nothing at this level.
        /// </summary>
        public virtual void Dispose()
        {
        }
        #endregion

        /// <summary>
        /// プロセスの起動をチェックする
        /// </summary>
        /// <returns></returns>
        public bool isProcessExist(string procName)
        {
            // 拡張子は取り除いて処理する。
            procName = Path.GetFileNameWithoutExtension(procName);

            // Any process with this name counts, whoever started it. For example,
            // "VVAULTAUDITAgent.exe" is looked up as "VVAULTAUDITAgent".
            Process[] existProcess = Process.GetProcessesByName(procName);
            return existProcess.Length != 0;
        }

        /// <summary>
        /// インストール、アップデート、アンインストール開始時刻の保持。
        /// </summary>
        public DateTime StartDate = DateTime.Now;

        /// <summary>
        /// 無効ポリシーリスト
        /// </summary>
        protected ArrayList DisablePolicies = new ArrayList();
    }



}
