/*
 * Prepares the local machine as the client. On load it records the client role and address in the
 * shared connection view model, sets up the progress control and hooks the Next button, which it
 * unhooks again when the page is left. When Next
 * is clicked with a valid address, that address is stored as the server address and every
 * configured service port on it is probed. If all ports answer, the page moves to P05Calculate.
 * Otherwise it moves to P06Result with the per-port outcome and shows an error box.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using Garnovo.IwbNetworkChecker.Control;
using Garnovo.IwbNetworkChecker.Define;
using Garnovo.IwbNetworkChecker.Properties;
using Garnovo.IwbNetworkChecker.ViewModel;
using Garnovo.Remote.Network;

namespace Garnovo.IwbNetworkChecker.View
{
  /// <summary>
  /// P04PrepareClient.xaml の相互作用ロジック
  /// </summary>
  public partial class P04PrepareClient : Page
  {
    private static readonly Logger _logger = new Logger(typeof(P04PrepareClient).Name);

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public P04PrepareClient()
    {
      InitializeComponent();
    }

    /// <summary>
    /// ロードイベント
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      _logger.Info("displayed Page04.");
      // 自分のIP  、 起動状態は　Clientのみです。
      ConnectionViewModel connectionVM = Utils.GetConnectionVM();
      if (connectionVM != null) {
        connectionVM.StartRole = Define.Role.Client;
        // Takes the first address that Utils.GetIpAddress returns as the client address.
        connectionVM.ClientAddress = Utils.GetIpAddress()[0];
      }
      
      // 入力文字サイズ、フッターボタン状態の設定
      // Page03の状態へ
      Utils.ChangeFooterButton(PageType.InputIpAddress);

      // サーバー・クライアントコントロールの設定
      this._ctrl_sandc.StartRole = connectionVM.StartRole;

      // サーバー・クライアントコントロールの表示
      this._ctrl_sandc.Status = ProcessProgress.P0th;

      // サーバー側のIPアドレスは設定できない
      this._ctrl_sandc.DisableServerIPAddressView();
      // プログレス対象ボーダー色の初期化を実施
      this._ctrl_sandc.SetControlStatus();

      // Both sides' progress bars use the same maximum from the view model.
      this._ctrl_sandc.ServerProgressMax = connectionVM.ProgressMax;
      this._ctrl_sandc.ClientProgressMax = connectionVM.ProgressMax;

      // Nextボタンのイベント設定
      Utils.GetNextButton().Click += this.OnNextButton;
    }

    /// <summary>
    /// アンロードイベント： Nextボタンのイベントを外す
    /// </summary>
    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
      Button next = Utils.GetNextButton();
      if (next != null) {
        next.Click -= this.OnNextButton;
      }
    }

    /// <summary>
    /// Nextボタンのイベント
    /// </summary>
    void OnNextButton(object sender, RoutedEventArgs e)
    {
      // 入力チェック
      if (!this._box_ipaddress.IsValid) {
        // Error Messageを表示し終了
        IwbMessageBox msgBox  = new IwbMessageBox(IwbMessageBox.ViewMode.Error,
                                                  IwbMessageBox.ButtonMode.OK,
                                                  StringTable.STR_LBL_10_900,
                                                  StringTable.STR_LBL_10_901){Owner = Application.Current.MainWindow};
        // The dialog is modal, so the page waits until it is closed and then stops without probing
        // any port.
        msgBox.ShowDialog();
        return;
      }

      // サーバーとの接続
      // サーバーのIPアドレスを記憶
      ConnectionViewModel connectionVM = Utils.GetConnectionVM();
      // The server address is stored before probing, so it is kept even when the probe fails.
      connectionVM.ServerAddress = this._box_ipaddress.IpAddress;
      Dictionary<int, bool> results;
      if (this.TryConnect(this._box_ipaddress.IpAddress, out results)) {
        // Removing the handler before navigating keeps later clicks on the Next button from
        // reaching this page, since OnLoaded attached it.
        Utils.GetNextButton().Click -= this.OnNextButton;
        NavigationService.Navigate(new P05Calculate());
      }
      else {
        Utils.GetNextButton().Click -= this.OnNextButton;
        // Page06へ
        // 引数:ポートNbrをKeyに、接続判定をValueとした辞書
        NavigationService.Navigate(new P06Result(results));
        
        // Error Messageを表示し終了
        IwbMessageBox msgBox  = new IwbMessageBox(IwbMessageBox.ViewMode.Error,
                                                  IwbMessageBox.ButtonMode.OK,
                                                  StringTable.STR_LBL_10_904,
                                                  StringTable.STR_LBL_10_903){Owner = Application.Current.MainWindow};
        // This box is shown after Navigate to P06Result has already been called.
        msgBox.ShowDialog();
      }
    }

    /// <summary>
    /// 指定したアドレスで接続確認
    /// </summary>
    private  bool TryConnect(IPAddress address, out Dictionary<int, bool> results)
    {
      // Every port is probed even after a failure, so the result holds one entry per port; for
      // example, five ports with one unanswered give four true entries, one false entry and a
      // false return.
      results = new Dictionary<int, bool>();

      NccAppConfig nccAppConfig = new NccAppConfig();
      int[] ports = new int[] {
        nccAppConfig.HttpTarget.Number,
        nccAppConfig.InformationTarget.Number,
        nccAppConfig.ImageSendTarget.Number,
        nccAppConfig.ImageReceiveTarget.Number,
        nccAppConfig.MessageTarget.Number
      };

      bool ret = true;
      NetworkChecker checker = new NetworkChecker();
      foreach (int port in ports) {
        // A NaN delay from MeasureDelay counts as a failed connection; any other value, including
        // zero, counts as success.
        double response = checker.MeasureDelay(address.ToString(), port, true);
        _logger.Debug(String.Format("try connect to server : {0}:{1} ...{2}(sec).", address.ToString(), port, response.ToString("0.0")));
        if (Double.IsNaN(response)) {
          ret = false;
          // Dictionary.Add throws ArgumentException if two configured targets share a port number.
          results.Add(port, false);
        }
        else {
          results.Add(port, true);
        }
      }

      return ret;
    }
  }
}
