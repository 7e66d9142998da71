using Client.Setting;
using Common;
using Common.UI.Utility;
using System.Windows;
using System.Windows.Shell;
using WinForms = System.Windows.Forms;

namespace Client.UI.Browse
{
	/// <summary>
	/// DownloadSettingDialog.xaml の相互作用ロジック
	/// </summary>
	public partial class DownloadSettingDialog : WindowBase
	{
		public DownloadSettingDialog()
		{
			InitializeComponent();
			Title = "ダウンロード設定 - " + AssemblyInfoUtility.GetVvaultExplorerVersionInfo();
		}

		/// <summary>
		/// ダウンロード設定が適正な物かをチェックします
		/// </summary>
		/// <param name="model"></param>
		/// <returns></returns>
		private bool Check_DownloadSetting(DownloadSettingDialogModel model)
		{
			// Only existence is checked; a folder that exists but cannot be written to is still
			// accepted.
			if (!System.IO.Directory.Exists(model.Path))
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// 設定を保存します
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SubmitBtn_Click(object sender, RoutedEventArgs e)
		{
			var model = (DownloadSettingDialogModel)DataContext;

			if (Check_DownloadSetting(model))
			{
				var manager = SettingManager.getInstance();
				//設定保存
				UserSetting us = manager.getSetting<UserSetting>();
				// The dialog edits a copy of the stored setting; OK makes that copy the stored one.
				us.download = model;
				// The dialog stays open until a valid folder is saved; Cancel closes without
				// touching the stored setting.
				manager.saveSettingFile(us);

				Close();
			}
			else
			{
				WindowUtility.ShowCautionMessageBox("注意", "ダウンロード保存先フォルダが見つかりません。フォルダを作成して下さい。");
			}
		}

		/// <summary>
		/// 変更を破棄して設定ウインドウを閉じます
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CancelBtn_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
		private void DirBtn_Click(object sender, RoutedEventArgs e)
		{
			var model = (DownloadSettingDialogModel)DataContext;
			//フォルダ参照ダイアログ
			var dialog = new WinForms.FolderBrowserDialog();
			// An empty stored path reads back as the Desktop, so the browser opens there.
			dialog.SelectedPath = model.Path;
			//「新しいフォルダーを作成する」ボタンを表示するか
			dialog.ShowNewFolderButton = true;

			//ダイアログを表示
			if (dialog.ShowDialog() == WinForms.DialogResult.OK)
			{
				//OKボタンがクリックされたとき
				model.Path = dialog.SelectedPath;
			}

		}


		private void WindowMinimize(object sender, RoutedEventArgs e)
		{
			SystemCommands.MinimizeWindow(this);
		}
		/// <summary>
		/// ウィンドウ元に戻します。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void WindowRestore(object sender, RoutedEventArgs e)
		{
			SystemCommands.RestoreWindow(this);
		}

		/// <summary>
		/// ウインドウ最大化します。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void WindowMaximize(object sender, RoutedEventArgs e)
		{
			SystemCommands.MaximizeWindow(this);
		}

		/// <summary>
		/// ウィンドウを閉じます。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void WindowClose(object sender, RoutedEventArgs e)
		{
			SystemCommands.CloseWindow(this);
		}

		/// <summary>
		/// ウィンドウシステムメニューを表示する
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ShowMenu(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			WindowChrome winChrome = WindowChrome.GetWindowChrome(this);
			// The menu is placed below the caption bar at the window's left edge.
			SystemCommands.ShowSystemMenu(this, new System.Windows.Point(Left, Top + winChrome.CaptionHeight));
		}
	}

	public class DownloadSettingDialogModel : ModelBase, IManagedSetting, XMLFile
	{
		private string path = "";
		/// <summary>
		/// An empty or whitespace path is never returned; the Desktop folder is used instead, so a
		/// saved blank value always means Desktop.
		/// </summary>
		public string Path
		{
			get
			{
				//ダウンロードパスが空白の場合は、デスクトップを参照する
				if (string.IsNullOrWhiteSpace(path))
				{
					return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
				}
				else
				{
					return path;
				}
			}
			set
			{
				path = value;
				OnPropertyChanged("Path");
			}
		}
		private bool isAddDir;
		public bool IsAddDir { get { return isAddDir; } set { isAddDir = value; OnPropertyChanged("IsAddDir"); } }

		public object copyObj()
		{
			// A shallow copy; the path string and flag are the only state and both copy by value
			// semantics.
			return this.MemberwiseClone();
		}
	}
}
