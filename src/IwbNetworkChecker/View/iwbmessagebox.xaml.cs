using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using System.Windows.Navigation;
using System.Diagnostics;

namespace Garnovo.IwbNetworkChecker.View
{
	/// <summary>
	/// iwbmessagebox.xaml の相互作用ロジック
	/// </summary>
	public partial class IwbMessageBox:Window
	{
		/// <summary>
		/// ウィンドウの表示
		///		Information     ：情報表示
		///		Error           ：エラー表示
		/// </summary>
		public enum ViewMode:uint
		{
			Information,
			Error,
		};

		/// <summary>
		/// 表示するボタン
		/// </summary>
		public enum ButtonMode:uint
		{
			Nil,
			OK,
			Cancel,
			OkCancel,
		};

		/// <summary>
		/// ウィンドウ表示モード
		/// </summary>
		public ViewMode ViewStatus { get; set; }

		/// <summary>
		/// ボタン表示モード
		/// </summary>
		public ButtonMode ButtonStatus { get; set; }

		/// <summary>
		/// ボタン押下モード
		/// </summary>
		public ButtonMode ResultStatus { get; set; }

		/// <summary>
		/// ファイアウォール設定リンクの表示有無
		/// </summary>
		private bool _show_firewall_setting;

		/// <summary>
		/// ウィンドウ表示タイトル
		/// </summary>
		public string MessageTitle
		{
			get {
				return (this._title.Text);
			}
			set {
				this._title.Text = value;
			}
		}

		/// <summary>
		/// ウィンドウ表示メッセージ
		/// </summary>
		public string Message
		{
			get {
				return (this._message.Text);
			}
			set {
				this._message.Text = value;
			}
		}

		/// <summary>
		/// ファイアウォール設定リンクの表示設定
		/// </summary>
		public bool IsShowWindowsFireWallSetting
		{
			set {
				this._show_firewall_setting = value;
				this._link_text.Visibility = _show_firewall_setting ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
			}
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public IwbMessageBox()
		{
			InitializeComponent();

			ViewStatus = ViewMode.Information;
			ResultStatus = ButtonMode.Nil;
			this.IsShowWindowsFireWallSetting = false;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="view_mode">Information or Error</param>
		/// <param name="button_mode">OK or Cancel</param>
		public IwbMessageBox(ViewMode view_mode, ButtonMode button_mode) :
			this()
		{
			this.ViewStatus = view_mode;
			this.ButtonStatus = button_mode;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="view_mode">Information or Error</param>
		/// <param name="button_mode">OK or Cancel</param>
		/// <param name="title">タイトル</param>
		/// <param name="message">メッセージ</param>
		public IwbMessageBox(ViewMode view_mode, ButtonMode button_mode, string title, string message) :
			this(view_mode, button_mode)
		{
			this.MessageTitle = title;
			this.Message = message;
		}

		/// <summary>
		/// ウィンドウ表示時の動作
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			switch (this.ViewStatus) {
				case ViewMode.Information:
					this._bmp_header.Source = new BitmapImage(new Uri("/IwbNetworkChecker;component/Images/img_031.png", UriKind.Relative));
					break;
				case ViewMode.Error:
					this._bmp_header.Source = new BitmapImage(new Uri("/IwbNetworkChecker;component/Images/img_032.png", UriKind.Relative));
					break;
			}
			switch (this.ButtonStatus) {
				case ButtonMode.OK:
					this._btn_ok.Margin = this._btn_cancel.Margin;
					this._btn_cancel.Visibility = Visibility.Hidden;
					break;
				case ButtonMode.Cancel:
					this._btn_ok.Visibility = Visibility.Hidden;
					break;
			}
		}

		/// <summary>
		/// OKボタンを押したときの動作
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnOkClick(object sender, RoutedEventArgs e)
		{
			this.ResultStatus = ButtonMode.OK;
			this.Close();
		}

		/// <summary>
		/// キャンセルボタンを押したときの動作
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnCancelClick(object sender, RoutedEventArgs e)
		{
			this.ResultStatus = ButtonMode.Cancel;
			this.Close();
		}

		/// <summary>
		/// ファイアウォール設定画面を開く
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnRequestOpenFirewall(object sender, RequestNavigateEventArgs e)
		{
			String url = "explorer";
			String param = "::{26EE0668-A00A-44D7-9371-BEB064C98683}\\0\\::{4026492F-2F69-46B8-B9BF-5654FC07E423}";
			Process.Start(url, param);
		}
	}
}
