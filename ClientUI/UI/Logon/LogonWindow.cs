using Client.ServiceReference;
using Client.ServiceReference.TMSSys;
using Client.Setting;
using Client.UI.Browse;
using Client.UI.Help;
using Common;
using Common.UI.Controls;
using Common.UI.Utility;
using Common.UI.Windows;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Shell;

namespace Client.UI.Logon
{
	public class LogonWindow : WindowBase, IComponentConnector
	{
		private static ILogger logger = LogManager.GetLogger();

		internal Button SettingHelpButton;

		internal Button SettingButton;

		internal PasswordBox UserPassword;

		internal Button LogonButton;

		private bool _contentLoaded;

		public LogonWindow()
			: this(isAutoLogon: true)
		{
		}

		public LogonWindow(bool isAutoLogon)
		{
			InitializeComponent();
			Loaded += GetLoaded;
			Title = AssemblyInfoUtility.GetVvaultExplorerVersionInfo();
			setVersion();
			if (isAutoLogon)
			{
				ContentRendered += delegate
				{
					UserSetting setting = SettingManager.getInstance().getSetting<UserSetting>();
					if (setting.Login.CanLogon && setting.LoginConnection.CanLogon && string.IsNullOrEmpty(checkLogonSettings(setting.LoginConnection)))
					{
						Logon(setting.LoginConnection, setting.Login);
					}
				};
			}
		}

		private void GetLoaded(object sender, RoutedEventArgs e)
		{
			LoadWindowSize();
		}

		public void setVersion()
		{
			((LogonWindowModel)DataContext).VersionInfo = AssemblyInfoUtility.GetVersionInfo();
		}

		private void LogonButton_Click(object sender, RoutedEventArgs e)
		{
			LogonWindowModel logonWindowModel = (LogonWindowModel)DataContext;
			UserSetting setting = SettingManager.getInstance().getSetting<UserSetting>();
			LogonSettingDialogModel loginConnection = setting.LoginConnection;
			string message = checkLogonSettings(loginConnection);
			if (string.IsNullOrEmpty(logonWindowModel.AccessUser))
			{
				message += Messages.AccountIdNotInput;
			}
			if (string.IsNullOrEmpty(UserPassword.Password))
			{
				message += Messages.PasswordInput;
			}
			if (string.IsNullOrEmpty(message))
			{
				logonWindowModel.AccessPass = UserPassword.Password;
				Logon(loginConnection, logonWindowModel);
			}
			else
			{
				WindowUtility.ShowCautionMessageBox("注意", message);
			}
		}

		private string checkLogonSettings(LogonSettingDialogModel model)
		{
			string message = "";
			if (string.IsNullOrEmpty(model.AccessPoint))
			{
				message += "接続先が設定されていません。 \n";
			}
			else
			{
				string[] parts = model.AccessPoint_IP.Split(':');
				if (parts.Length != 2 || !int.TryParse(parts[1], out var _) || model.AccessPoint_IP.IndexOf(" ") != -1 || model.AccessPoint_IP.IndexOf("　") != -1)
				{
					message += "接続先に入力されたフォーマットが不正です。\n";
					message += "以下のフォーマットで入力してください。\n\n";
					message += "サーバー名（またはIPアドレス）:ポート番号\n\n";
				}
				else
				{
					model.AccessPoint_IP = model.AccessPoint_IP;
				}
			}
			return message;
		}

		private void Logon(LogonSettingDialogModel LoginConnection, LogonWindowModel lwm)
		{
			string userName = (string.IsNullOrEmpty(LoginConnection.Domain) ? lwm.AccessUser : string.Format("{0}@{1}", lwm.AccessUser, LoginConnection.Domain));
			ClientException.Init();
			Action<CancellableTask<ExplorerLoginServiceClient>, ExplorerLoginServiceClient> onCompleteDelegate = delegate(CancellableTask<ExplorerLoginServiceClient> _sender, ExplorerLoginServiceClient param)
			{
				Dispatcher.Invoke(delegate
				{
					try
					{
						SettingManager settingManager = SettingManager.getInstance();
						UserSetting userSetting = settingManager.getSetting<UserSetting>();
						userSetting.Login = lwm;
						userSetting.LoginConnection = LoginConnection;
						GetWindowSize(userSetting);
						settingManager.saveSettingFile(userSetting);
					}
					catch (Exception ex)
					{
						logger.Warn("ログイン設定の保存に失敗しました", ex);
					}
					try
					{
						BrowseWindow b_win = new BrowseWindow((string)_sender.Container);
						ClientException.ExecAfterShowMessage += delegate(string code)
						{
							if ((b_win.IsActive && code.StartsWith(ErrorCode.ERROR_CODE_CONNECTION)) || code.Equals(ErrorCode.USR_AuthenticationFailure.Code))
							{
								logger.DebugFormat("Code:{0} のエラーにより強制ログアウトします", code);
								b_win.Logout();
							}
						};
						b_win.Show();
					}
					catch (Exception ex)
					{
						new ClientException(ErrorCode.APP_UNKNOWN, ex).ShowMessage();
						logger.Warn("メインウィンドウの表示時にエラーが発生しました", ex);
					}
					Close();
				});
			};
			CancellableTask<ExplorerLoginServiceClient> cancellableTask = SessionManager.getInstance().CreateOpenTask(LoginConnection, userName, lwm.AccessPass);
			cancellableTask.OnComplete += onCompleteDelegate;
			cancellableTask.OnError += delegate(CancellableTask<ExplorerLoginServiceClient> _sender, ExplorerLoginServiceClient param, IList<Exception> exceptions)
			{
				ClientException ex = ClientException.Convert(exceptions[0]);
				logger.Error("ログイン失敗", ex);
				ex.ShowMessage();
				Dispatcher.Invoke(delegate
				{
					UserPassword.Focus();
					UserPassword.SelectAll();
				});
			};
			new ProgressWindow().ExecProcess(cancellableTask, this);
		}

		private void CallSettingDialog(object sender, RoutedEventArgs e)
		{
			LogonSettingDialog win = new LogonSettingDialog();
			WindowUtility.ShowSubWindow(this, win);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			try
			{
				SaveWindowSize();
			}
			catch (Exception ex)
			{
				logger.Warn("ウィンドウ設定の保存に失敗しました", ex);
			}
		}

		private void LoadWindowSize()
		{
			UserSetting setting = SettingManager.getInstance().getSetting<UserSetting>();
			if (setting.WindowLeft >= 0.0 && setting.WindowTop >= 0.0)
			{
				Left = setting.WindowLeft;
				Top = setting.WindowTop;
				Width = setting.WindowWidth;
				Height = setting.WindowHeight;
			}
			if (setting.WindowState != WindowState.Minimized)
			{
				WindowState = setting.WindowState;
			}
			else
			{
				WindowState = WindowState.Normal;
			}
		}

		private void GetWindowSize(UserSetting us)
		{
			us.WindowLeft = Left;
			us.WindowTop = Top;
			us.WindowWidth = Width;
			us.WindowHeight = Height;
			us.WindowState = WindowState;
		}

		private void SaveWindowSize()
		{
			SettingManager settingManager = SettingManager.getInstance();
			UserSetting setting = settingManager.getSetting<UserSetting>();
			GetWindowSize(setting);
			settingManager.saveSettingFile(setting);
		}

		private void WindowMinimize(object sender, RoutedEventArgs e)
		{
			SystemCommands.MinimizeWindow(this);
		}

		private void WindowRestore(object sender, RoutedEventArgs e)
		{
			SystemCommands.RestoreWindow(this);
		}

		private void WindowMaximize(object sender, RoutedEventArgs e)
		{
			SystemCommands.MaximizeWindow(this);
		}

		private void WindowClose(object sender, RoutedEventArgs e)
		{
			SystemCommands.CloseWindow(this);
		}

		private void ShowMenu(object sender, ExecutedRoutedEventArgs e)
		{
			WindowChrome windowChrome = WindowChrome.GetWindowChrome(this);
			SystemCommands.ShowSystemMenu(this, new Point(Left, Top + windowChrome.CaptionHeight));
		}

		private void CallHelpWindow(object sender, RoutedEventArgs e)
		{
			HelpWindow helpWindow = new HelpWindow();
			WindowUtility.SetSubWindow(this, helpWindow);
			helpWindow.Show();
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (!_contentLoaded)
			{
				_contentLoaded = true;
				Uri resourceLocator = new Uri("/VVAULTExplorer;component/ui/logon/logonwindow.xaml", UriKind.Relative);
				Application.LoadComponent(this, resourceLocator);
			}
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		internal Delegate _CreateDelegate(Type delegateType, string handler)
		{
			return Delegate.CreateDelegate(delegateType, this, handler);
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
			case 1:
				((CommandBinding)target).Executed += WindowMinimize;
				break;
			case 2:
				((CommandBinding)target).Executed += WindowMaximize;
				break;
			case 3:
				((CommandBinding)target).Executed += WindowRestore;
				break;
			case 4:
				((CommandBinding)target).Executed += WindowClose;
				break;
			case 5:
				((CommandBinding)target).Executed += ShowMenu;
				break;
			case 6:
				SettingHelpButton = (Button)target;
				SettingHelpButton.Click += CallHelpWindow;
				break;
			case 7:
				SettingButton = (Button)target;
				SettingButton.Click += CallSettingDialog;
				break;
			case 8:
				UserPassword = (PasswordBox)target;
				break;
			case 9:
				LogonButton = (Button)target;
				LogonButton.Click += LogonButton_Click;
				break;
			default:
				_contentLoaded = true;
				break;
			}
		}
	}
}
