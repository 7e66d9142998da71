using Client.Setting;
using Common;
using Common.UI.Controls;
using Common.UI.Utility;
using System;
using System.CodeDom.Compiler;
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
	public class LogonSettingDialog : WindowBase, IComponentConnector
	{
		internal RadioButton NotIEsetting;

		internal PasswordBox UserPassword;

		internal CheckBox IsPasswordVisible;

		private bool _contentLoaded;

		public LogonSettingDialog()
		{
			this.InitializeComponent();
			this.LoadLogonSetting();
		}

		private void AdjustPasswordInpputArea(object sender, RoutedEventArgs routedEvent)
		{
			try
			{
				LogonSettingDialogModel dataContext = (LogonSettingDialogModel)DataContext;
				if (this.UserPassword.Visibility == Visibility.Visible)
				{
					dataContext.ProxyPass_view = this.UserPassword.Password;
				}
				else
				{
					this.UserPassword.Password = dataContext.ProxyPass_view;
				}
			}
			catch (Exception)
			{
			}
		}

		private void LoadLogonSetting()
		{
			LogonSettingDialogModel dataContext = (LogonSettingDialogModel)DataContext;
			UserSetting setting = SettingManager.getInstance().getSetting<UserSetting>();
			dataContext.setCommonSetting(setting.LoginConnection);
			if (!string.IsNullOrEmpty(dataContext.ProxyUser))
			{
				dataContext.ProxyPass_view = dataContext.ProxyPass;
				this.UserPassword.Password = dataContext.ProxyPass_view;
			}
			this.RadioButtonChanged(null, null);
		}

		private void SaveLogonSetting(object sender, RoutedEventArgs e)
		{
			try
			{
				LogonSettingDialogModel logonSettingDialogModel = (LogonSettingDialogModel)DataContext;
				string password = "";
				if (this.UserPassword.Visibility == Visibility.Visible)
				{
					password = this.UserPassword.Password;
				}
				else
				{
					password = logonSettingDialogModel.ProxyPass_view;
				}
				string message = this.checkLogonSettings(logonSettingDialogModel, password);
				if (string.IsNullOrEmpty(message))
				{
					if (logonSettingDialogModel.IsUseProxyUser && !string.IsNullOrEmpty(logonSettingDialogModel.ProxyUser))
					{
						logonSettingDialogModel.CryptedProxyPass = "";
						logonSettingDialogModel.ProxyPass = password;
					}
					else
					{
						logonSettingDialogModel.ProxyUser = "";
						logonSettingDialogModel.CryptedProxyPass = "";
					}
					SettingManager settingManager = SettingManager.getInstance();
					UserSetting userSetting = settingManager.getSetting<UserSetting>();
					userSetting.LoginConnection = new LogonSettingDialogModel
					{
						AccessPoint = logonSettingDialogModel.AccessPoint,
						Domain = logonSettingDialogModel.Domain,
						IsUseProxy = logonSettingDialogModel.IsUseProxy,
						IsUseIEsetting = logonSettingDialogModel.IsUseIEsetting,
						ProxyAddress = logonSettingDialogModel.ProxyAddress,
						IsUseProxyUser = logonSettingDialogModel.IsUseProxyUser,
						ProxyUser = logonSettingDialogModel.ProxyUser,
						ProxyPass = logonSettingDialogModel.ProxyPass
					};
					settingManager.saveSettingFile(ClientEnvironment.USER_SETTING_FILE_PATH, userSetting);
					this.Close();
				}
				else
				{
					WindowUtility.ShowCautionMessageBox("注意", message);
				}
			}
			catch (Exception ex)
			{
				ClientException.Convert(ex).ShowMessage();
			}
		}

		private string checkLogonSettings(LogonSettingDialogModel model, string userPass)
		{
			string message = "";
			if (string.IsNullOrEmpty(model.AccessPoint_IP))
			{
				message += "接続先が設定されていません。 \n";
			}
			else
			{
				string[] parts = model.AccessPoint_IP.Split(':');
				if (parts.Length != 2 || !int.TryParse(parts[1], out var _) || model.AccessPoint_IP.IndexOf(" ") != -1 || model.AccessPoint_IP.IndexOf("　") != -1)
				{
					message += "接続先に入力されたフォーマットが不正です。\n";
					message += "以下のフォーマットで入力してください。\n";
					message += "サーバー名（またはIPアドレス）:ポート番号\n\n";
				}
				else
				{
					try
					{
						new Uri(model.AccessPoint);
					}
					catch (UriFormatException ex)
					{
						message += "接続先に入力されたフォーマットが不正です。\n";
						message = message + ex.Message + "\n";
					}
				}
			}
			if (model.IsUseProxy && !model.IsUseIEsetting)
			{
				if (string.IsNullOrEmpty(model.ProxyAddress))
				{
					message += "プロキシサーバーの接続先が設定されていません。 \n";
				}
				else
				{
					string[] parts = model.ProxyAddress.Split(':');
					if (parts.Length != 2 || !int.TryParse(parts[1], out var _) || model.ProxyAddress.IndexOf(" ") != -1 || model.ProxyAddress.IndexOf("　") != -1)
					{
						message += "プロキシサーバーの接続先に入力されたフォーマットが不正です。\n";
						message += "以下のフォーマットで入力してください。\n";
						message += "サーバー名（またはIPアドレス）:ポート番号\n\n";
					}
				}
				if (model.IsUseProxyUser && (!string.IsNullOrEmpty(model.ProxyUser) || !string.IsNullOrEmpty(userPass)))
				{
					if (string.IsNullOrEmpty(model.ProxyUser))
					{
						message += "ユーザー名を入力してください。 \n";
					}
					if (string.IsNullOrEmpty(userPass))
					{
						message += "パスワードを入力してください。 \n";
					}
				}
			}
			return message;
		}

		private void CancelLogonSetting(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void RestoreDefaultValue(object sender, RoutedEventArgs e)
		{
			if (WindowUtility.ShowMessageBox(this, "注意", "デフォルト設定に戻してもよろしいですか") == MessageBoxResult.Yes)
			{
				LogonSettingDialogModel logonSettingDialogModel = new LogonSettingDialogModel();
				SettingManager settingManager = SettingManager.getInstance();
				UserSetting setting = settingManager.getSetting<UserSetting>();
				try
				{
					CommonSetting commonSetting = settingManager.loadSettingFile<CommonSetting>(ClientEnvironment.COMMON_SETTING_FILE_PATH);
					logonSettingDialogModel.setCommonSetting(commonSetting);
					setting.LoginConnection = logonSettingDialogModel;
					settingManager.saveSettingFile(ClientEnvironment.USER_SETTING_FILE_PATH, setting);
					this.Close();
				}
				catch (Exception ex)
				{
					ClientException.Convert(ex).ShowMessage();
				}
			}
		}

		private void DeleteUserInfo(object sender, RoutedEventArgs e)
		{
			try
			{
				LogonSettingDialogModel dataContext = (LogonSettingDialogModel)DataContext;
				dataContext.ProxyUser = "";
				dataContext.ProxyPass_view = "";
				this.UserPassword.Password = "";
			}
			catch (Exception)
			{
			}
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

		private void RadioButtonChanged(object sender, RoutedEventArgs e)
		{
			LogonSettingDialogModel logonSettingDialogModel = (LogonSettingDialogModel)DataContext;
			if (NotIEsetting != null)
			{
				NotIEsetting.IsChecked = !logonSettingDialogModel.IsUseIEsetting;
			}
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (!_contentLoaded)
			{
				_contentLoaded = true;
				Uri resourceLocator = new Uri("/VVAULTExplorer;component/ui/logon/logonsettingdialog.xaml", UriKind.Relative);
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
				((RadioButton)target).Checked += RadioButtonChanged;
				((RadioButton)target).Unchecked += RadioButtonChanged;
				break;
			case 7:
				NotIEsetting = (RadioButton)target;
				break;
			case 8:
				((CheckBox)target).Unchecked += DeleteUserInfo;
				break;
			case 9:
				UserPassword = (PasswordBox)target;
				break;
			case 10:
				IsPasswordVisible = (CheckBox)target;
				IsPasswordVisible.Checked += AdjustPasswordInpputArea;
				IsPasswordVisible.Unchecked += AdjustPasswordInpputArea;
				break;
			case 11:
				((Button)target).Click += SaveLogonSetting;
				break;
			case 12:
				((Button)target).Click += CancelLogonSetting;
				break;
			case 13:
				((Button)target).Click += RestoreDefaultValue;
				break;
			default:
				_contentLoaded = true;
				break;
			}
		}
	}
}
