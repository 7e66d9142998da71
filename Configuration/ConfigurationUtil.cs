using System;
using System.IO;
using System.Xml;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text;
using System.Diagnostics;
using System.Collections.Generic;
using Common;

using Microsoft.Win32;
using System.Security.Cryptography.X509Certificates;

namespace Configuration
{
    /// <summary>
    /// アプリケーションの設定で共通に使われる方法を集めたクラス
    /// </summary>
    public class ConfigurationUtil
    {

        /// <summary>
        /// ログマネージャインスタンス
        /// </summary>
        private static ILogger logger = LogManager.GetLogger();

        /// <summary>
        /// サービスが存在するかのチェック
        /// </summary>
        /// <param name="name">サービス名</param>
        /// <returns>存在するかどうか</returns>
        public static bool isServiceExist(string name)
        {
            try
            {
                var controller = new ServiceController(name);

                // 参照するだけで、サービスが登録されていなければ例外が発生する。
                return controller.Status != 0;
            }
            catch (InvalidOperationException)
            {
                logger.Debug("サービス" + name + "が存在しません");
            }
            // 例外で終了する場合はそもそも存在していない場合。
            catch ( System.ComponentModel.Win32Exception e)
            {
                // サービス所有者アカウントが存在しない場合はサービス操作できず このエラーになる
                logger.ErrorFormat( "サービス存在チェックでエラー" + "　ErrorCode:{0}  NativeErrorCode:{1}",
                    e.ErrorCode,
                    e.NativeErrorCode);
                throw;
            }
            catch ( Exception e )
            {
                logger.Error("サービス存在チェックで予期しないエラー：" + name, e);
                throw;
            }
            return false;
        }

        public static void checkServiceExist(string name)
        {
            if ( isServiceExist(name))
            {
                logger.Error(name + "は既に存在します。[0100]");
                throw new InvalidOperationException(name + "は既に存在します。[0100]");
            }
        }

        /// <summary>
        /// 文字列の前後をダブルクオーテーションで囲む
        /// </summary>
        /// <param name="path">文字略</param>
        /// <returns>ファイルパス</returns>
        public static string quartStr(string path)
        {
            StringBuilder sb = new StringBuilder("\"");
            sb.Append(path.Replace("\"", "\\\"")).Append("\"");
            return sb.ToString();
        }

        /// <summary>
        /// 文字列の前後をシングルクオーテーションで囲む
        /// </summary>
        /// <param name="s">文字列</param>
        /// <returns>ファイルパス</returns>
        public static string singleQuartStr(string s)
        {
            StringBuilder sb = new StringBuilder("'");
            sb.Append(s).Append("'");
            return sb.ToString();
        }


        /// <summary>
        /// ファイルを削除する
        /// </summary>
        /// <param name="path">ファイルパス</param>
        public static void deleteFile(string path)
        {
            logger.Debug(path + " を削除します。");
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                else
                {
                    logger.Debug(path + "が見つかりませんでした");
                }
            }
            catch (Exception e)
            {
                logger.Error("ファイル" + path + "の削除に失敗しました。", e);
                throw new Exception("ファイル" + path + "の削除に失敗しました。", e);
            }
        }

        /// <summary>
        /// caclsを利用したアクセス権設定
        /// </summary>
        /// <param name="path">アクセス権設定対象のパス</param>
        /// <param name="option">caclsのオプション</param>
        /// <param name="user">ユーザー名</param>
        /// <param name="userOption">caclsのユーザー割り当てオプション</param>
        public static void setAccessAuthority(string path, string option, string user, string userOption)
        {
            StringBuilder arg = new StringBuilder();
            arg.Append(quartStr(path)).Append(" ");
            arg.Append(option).Append(" ");
            arg.Append(user);
            if (userOption != null && !userOption.Equals(""))
            {
                arg.Append(":").Append(userOption);
            }
            ApplicationLauncher l = new ApplicationLauncher("cacls.exe", arg.ToString());
            l.IsConsoleRead = true;
            l.ConsoleMessageReceived += LogWriteHandler;
            l.exec();
        }
        /// <summary>
        /// 管理者、SYSTEM、実行ユーザーにフルコントロールを設定し、継承を削除する
        /// </summary>
        /// <param name="path">パス</param>
        /// <exception cref="System.ArgumentNullException">引数がnullの場合</exception>
        /// <exception cref="System.ArgumentException">引数が空の場合</exception>
        public static void setSecureAccessAuthority(string path)
        {
            // NTFSのドライブ上のみ処理を行う
            DriveInfo d = new DriveInfo(path);
            if (d.DriveFormat.ToUpper().Equals("NTFS"))
            {
                logger.Info(path + "にアクセス権を設定し、継承を削除します");

                // フォルダーのアクセス権を取得する
                var security = System.IO.Directory.GetAccessControl(path);
                // アクセス権を追加する
                security.AddAccessRule(new FileSystemAccessRule(
                    new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null),
                    FileSystemRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow
                ));
                // アクセス権を追加する
                security.AddAccessRule(new FileSystemAccessRule(
                    new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null),
                    FileSystemRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow
                ));
                // アクセス権を追加する
                security.AddAccessRule(new FileSystemAccessRule(
                    Environment.UserName,
                    FileSystemRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow
                ));

                //アクセス権の継承を無効化する（継承されたアクセス権を削除する）
                security.SetAccessRuleProtection(true, false);

                // アクセス権を設定する
                System.IO.Directory.SetAccessControl(path, security);
            }
            else
            {
                logger.InfoFormat("{0}はNTFSではないのでアクセス権の設定を行いません。：{1}", d.Name, d.DriveFormat);
            }
        }

        /// <summary>
        /// ディレクトリにアクセス許可があるか
        /// </summary>
        /// <returns>true：アクセス権がある/false：アクセス権がない</returns>
        public static bool checkAccessAuthority(string path, IdentityReference idt)
        {
            // NTFSのドライブかどうかで判定を変える（NTFS以外はFullControlと見なす）
            DriveInfo d = new DriveInfo(path);
            if (d.DriveFormat.ToUpper().Equals("NTFS") == false)
            {
                return true;
            }


            DirectoryInfo dir = new DirectoryInfo(path);
            if (dir.Parent != null)
            {
                if (checkAccessAuthority(dir.Parent.FullName, idt) == false)
                {
                    return false;
                }
            }
            // ディレクトリまで降りて行ってから判定する。

            if (dir.Exists ==  false)
            {
                return true;
            }


            // アクセス権の取得
            AuthorizationRuleCollection rulesArray = dir.GetAccessControl().GetAccessRules(true, true, idt.GetType()); // サブフォルダのフォルダセキュリティの権限までを取得

            FileSystemRights ar = 0;
            // rulesArray の中に対象のユーザーのルールがあるかどうか
            foreach (FileSystemAccessRule ac in rulesArray)
            {
                if (ac.IdentityReference.Equals(idt) == true)
                {
                    // 拒否ルールがあったら false
                    if (ac.AccessControlType.Equals(AccessControlType.Deny) == true)
                    {
                        return false;
                    }
                    // 許可ルールのアクセス権限値だけを OR 加算する。ルールの合併は OR 加算で行われる
                    ar = ar | ac.FileSystemRights;
                }
            }
            if ((ar & FileSystemRights.FullControl) != FileSystemRights.FullControl)
            {
                return (ar & (FileSystemRights.WriteData | FileSystemRights.AppendData | FileSystemRights.ReadExtendedAttributes | FileSystemRights.WriteExtendedAttributes))
                    == (FileSystemRights.WriteData | FileSystemRights.AppendData | FileSystemRights.ReadExtendedAttributes | FileSystemRights.WriteExtendedAttributes);
            }
            return true;
        }


        /// <summary>
        /// サービスの開始を行う
        /// </summary>
        /// <param name="name">サービス名</param>
        /// <param name="arg">開始引数</param>
        public static void startService(string name, string[] arg)
        {
             ServiceController controller = new ServiceController(name);

            try
            {
                logger.DebugFormat( "{0}サービス:Status={1}",  name, controller.Status); 
                if (controller.Status.Equals(ServiceControllerStatus.Running) == true ||
                    controller.Status.Equals(ServiceControllerStatus.StartPending) == true)
                {
                    return;
                }
            }
            catch (InvalidOperationException e) 
            { 
                logger.Error(  name + "サービスが存在しません", e);
                throw new ArgumentException(  name + "サービスが存在しません"); 
            }



            TimeSpan timeout = TimeSpan.FromMinutes(2);

            try
            {
                logger.InfoFormat("{0}サービス開始中・・・", name);
                if (arg == null)
                {
                    controller.Start();
                }
                else
                {
                    controller.Start(arg);
                }
                controller.WaitForStatus(ServiceControllerStatus.Running, timeout);

                logger.InfoFormat("{0}サービスが開始しました", name);
            }
            catch (System.ServiceProcess.TimeoutException e)
            {
                logger.Error( name + "サービス開始がタイムアウトになりました", e);
                throw new Exception(name + "サービス開始がタイムアウトになりました", e);
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                logger.ErrorFormat("{2}サービス起動　ErrorCode:{0}  NativeErrorCode:{1}",
                    e.ErrorCode,
                    e.NativeErrorCode,
                    name);
                throw new Exception( name + "サービス起動でエラーが発生しました　ErrorCode:" + e.ErrorCode, e);
            }
            finally
            {
                controller.Dispose();
            }
        }


        /// <summary>
        /// サービスの停止を行う
        /// </summary>
        /// <param name="name">サービス名</param>
        public static void stopService( string name )
        {
            var controller = new ServiceController(name);
            try
            {
                if (controller.Status.Equals(ServiceControllerStatus.Stopped) == true ||
                    controller.Status.Equals(ServiceControllerStatus.StopPending) == true)
                {
                    return;
                }
            }
            catch (InvalidOperationException) 
            { 
                logger.Debug("サービス" + name + "が存在しないので無視します");
                return; 
            }

            TimeSpan timeout = TimeSpan.FromMinutes(1);

            try
            {
                logger.Info(name + "サービス停止中・・・");
                // テスト用の強制エラーの確認
                if (ErrorGenerator.GetInstance().isErrExist(EnumError.StopServiceTimeOut))
                {
                    throw new System.ServiceProcess.TimeoutException();
                }

                controller.Stop();
                controller.WaitForStatus(ServiceControllerStatus.Stopped, timeout);

                logger.Info("サービスが停止しました"+ name);
            }
            catch (System.ServiceProcess.TimeoutException e)
            {
                logger.Error("サービス停止がタイムアウトになりました", e);
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                logger.ErrorFormat("サービス停止{2}　ErrorCode:{0}  NativeErrorCode:{1}",
                    e.ErrorCode,
                    e.NativeErrorCode,
                    name);
                throw;
            }
            finally
            {
                controller.Dispose();
            }
        }

      
        private const int GENERIC_ALL = 30;
        /// <summary>
        /// 指定範囲内から利用可能なポートの番号を取得。
        /// </summary>
        /// <param name="serverName">サーバ名</param>
        /// <param name="from">範囲始め</param>
        /// <param name="to">範囲終わり</param>
        /// <param name="n">数</param>
        /// <param name="definedPortList">VVAUDITのデフォルトポートリスト</param>
        /// <returns>引数n個の、指定範囲内から利用可能なポート番号の列を取得。</returns>
        public static int[] getFreePorts(string serverName, int from, int to, int n, ref List<int> definedPortList)
        {
            int[] ret = new int[n];

            int index = 0;
            try
            {
                logger.InfoFormat("指定範囲内から利用可能なポートの番号を取得します。範囲：{0} - {1}", from, to);

                for (int p = from; p <= to; p++)
                {
                    // デフォルトポートリストとの比較を追加
                    if (-1 < definedPortList.IndexOf(p))
                    {
                        // リストに存在していれば次へ
                        continue;
                    }
                    // OS上のすべてのTCP接続をチェックする。
                    if (NetworkUtil.checkPortFree(serverName, p) == false)
                    {
                        continue;
                    }

                    // 利用予定のポートに証明書が登録されていないか確認
                    if (CertUtil.getPortCertInf(p) != null)
                    {
                        continue;
                    }

                    // デフォルトポートリストに追加
                    definedPortList.Add(p);

                    ret[index++] = p;               // 利用可能ポートを配列へ格納
                    if (index == n)                  // 引数で記されていたポート数を満たしたらループを抜ける
                    {
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("ポートのチェック中にエラーがありました。[INS0101]", e);
                throw new Exception("ポートのチェック中にエラーがありました。[INS0101]");
            }

            try
            {
                // ポートが見つからないエラー
                ErrorGenerator.GetInstance().riseError(EnumError.GetFreePorts);

                if (index != n)
                {
                    throw new InvalidOperationException();
                }
            }
            catch (Exception e)
            {
                String logErr = "使用できるポートがありませんでした。[INS0102]見付けた数：" + index;
                logger.Error(logErr, e);
                throw new InvalidOperationException(logErr);
            }


            return ret;
        }

        /// <summary>
        /// サービスの表示名を更新する
        /// </summary>
        /// <param name="serviceName">更新するサービス名</param>
        /// <param name="displayName">変更後の表示名</param>
        public static void updateServiceDisplayName(string serviceName, string displayName)
        {
            RegistryKey regKey = null;
            string regKeyPath = "System\\CurrentControlSet\\Services\\";

            try
            {
                regKey = Registry.LocalMachine.OpenSubKey(regKeyPath + serviceName, true);
                if (regKey == null)
                {
                    logger.ErrorFormat("レジストリキーが見つかりませんでした。：{0}", serviceName);
                    throw new Exception("レジストリキーが見つかりませんでした。");
                }

                regKey.SetValue("DisplayName", displayName);
            }
            finally
            {
                if (regKey != null)
                {
                    regKey.Close();
                }
            }
        }

        /// <summary>
        /// サービスが指定のステータスかを判定する
        /// </summary>
        public static bool checkServiceStatus(string serviceName, ServiceControllerStatus status)
        {
            var ret = false;
            try
            {
                ServiceController controller = new ServiceController(serviceName);
                if (controller.Status == status)
                {
                    ret = true;
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
                throw;
            }

            return ret;
        }

        /// <summary>
        /// log4net.config のパスを変更する
        /// </summary>
        /// <param name="doc">ログ設定ドキュメント</param>
        /// <param name="installPath">インストール先フォルダパス</param>
        /// <param name="rootTagName">configのタグ名</param>
        /// <param name="serviceName">サービス名</param>
        public static void UpdateLog4netSetting(XmlDocument doc, string installPath, string rootTagName, string serviceName)
        {
            // 全部のアペンダー要素
            string selectAppendersPath = string.Format("/{0}/log4net/appender", rootTagName);
            foreach (XmlNode appenders in doc.SelectNodes(selectAppendersPath))
            {
                // アペンダー要素の Name 属性値をとる
                string appenderName = appenders.Attributes["name"].Value;

                // オプションからサービス名をキーにして、そのアペンダーのフォルダパスをとる
                string selectOptionPath = string.Format(@"/{0}/log4net/option[@name='{1}']/param[@name='{2}']", rootTagName, serviceName, appenderName);
                XmlNode logDirParam = doc.SelectSingleNode(selectOptionPath);

                // インストールパスで書き換える
                string newLogPath = Path.Combine(Path.Combine(installPath, logDirParam.Attributes["value"].Value), appenderName + ".log");
                (appenders.SelectSingleNode("param[@name='File']")).Attributes["value"].Value = newLogPath;

            }
        }

        /// <summary>
        /// log4j.config のパスを変更する
        /// </summary>
        /// <param name="log4jPath">ログ設定ドキュメント</param>
        /// <param name="outputPath">インストール先フォルダパス</param>
        public static void UpdateLog4jSetting(string log4jPath, String outputPath)
        {
            // XMLドキュメントインスタンスを生成する
            XmlDocument doc = new XmlDocument();

            // 読み込み対象XMLファイルを指定する
            doc.Load(log4jPath);

            // ドキュメントから<document>要素値を取得する
            XmlElement root = doc.DocumentElement;

            // ドキュメントの<document>要素の名前が "log4j:configuration" かどうかで、このファイルが log4j 設定ファイルかどうかをチェックする
            if (root.Name.Equals("log4j:configuration") == false)
            {
                throw new ApplicationException(string.Format("このファイルは log4j の設定ファイルではありません。path : {0}", log4jPath));
            }

            // 置換対象のパス区切り文字
            string replacePattern = new string(new char[] { Path.DirectorySeparatorChar });

            // それぞれの appender に対して、指定した path を正しく書き換える
            foreach (XmlNode appenders in doc.SelectNodes("//appender"))
            {
                // name 属性を取得する
                string appenderName = appenders.Attributes["name"].Value;

                // 書き換える対象のノードを取得する
                XmlNode fileTargetNode = appenders.SelectSingleNode("param[@name='File']");


                // ログファイルパスを作成する
                string newOutputPath = Path.Combine(outputPath, appenderName + ".log");

                // このファイルは Properties ではなく Config で記述されているため、
                // Java のパス指定が正しく行えるようにパスの書式を変更する。
                // 例. MyProgrm\VVAULTAUDIT\logs\Agent\WatchFile.log ⇒ MyProgrm\\VVAULTAUDIT\\logs\\Agent\\WatchFile.log
                newOutputPath = newOutputPath.Replace(replacePattern, replacePattern + replacePattern); //      for log4j

                // 属性値に新しいパスを設定する
                fileTargetNode.Attributes["value"].Value = newOutputPath;
            }

            // log4j 設定ファイルを更新する
            doc.Save(log4jPath);
        }

        /// <summary>
        /// 指定のdllのレジストリ登録を行う
        /// </summary>
        /// <param name="dllpath">dllファイルパス</param>
        public static void RegistDll(string dllpath)
        {
            StringBuilder command = new StringBuilder("");
            String argument = "";

            command.Append("/s \"").Append(dllpath);
            command.Append("\"");


            if (Environment.Is64BitOperatingSystem)
            {
                argument = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "sysnative\\regsvr32.exe");
            }
            else
            {
                argument = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "regsvr32.exe");
            }

            logger.Info("DLLの登録を実行します。");
            logger.Info(argument + " " + command.ToString());
            ApplicationLauncher la = new ApplicationLauncher(argument, command.ToString());
            la.IsConsoleRead = true;
            la.ConsoleMessageReceived += LogWriteHandler;
            la.exec();
        }
         /// <summary>
        /// 各コンソール実行時のログイベントハンドラ
        /// </summary>
        /// <param name="stdout">標準出力</param>
        public static void LogWriteHandler(object proc_obj, string stdout , bool iserror)
        {
            if (iserror)
            {
                //標準エラー出力
                logger.Error("stderr::" + stdout);
            }
            else
            {
                //標準出力
                logger.Info("stdout::" + stdout);
            }
        }
    }
}
