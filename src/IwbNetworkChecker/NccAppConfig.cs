/*
 * Defines the application settings and reads or writes them as XML under a fixed root element. The
 * constructor sets a default for every setting. NccAppConfigHelper always serializes or
 * deserializes a whole NccAppConfig to or from a file with XmlSerializer. XmlSerializer calls the
 * parameterless constructor before it applies the elements it finds, so a setting missing from a
 * loaded file keeps its default.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Garnovo.IwbNetworkChecker
{
    /// <summary>
    /// アプリケーションの設定情報
    /// </summary>
    [Serializable, XmlRoot("ralvirix.iwb_network_connection_check_tool.garnovo.configuration")]
    public class NccAppConfig
    {
        /// <summary>
        /// ポート設定
        /// </summary>
        public class CheckTarget
        {
            // プロトコル
            public String Protocol { get; set; }
            // ポート番号
            public Int32 Number { get; set; }
        }
        
        // Httpポート
        public CheckTarget HttpTarget { get; set; }
        // Information Channelポート
        public CheckTarget InformationTarget { get; set; }
        // 送信画像Channelポート
        public CheckTarget ImageSendTarget { get; set; }
        // 受信画像Channelポート
        public CheckTarget ImageReceiveTarget { get; set; }
        // Messageポート
        public CheckTarget MessageTarget { get; set; }

        // 接続通知タイムアウト時間
        public UInt32 ServerTimeout { get; set; }
        // クライアントタイムアウト時間
        public UInt32 ClientTimeout { get; set; }
        // 落ちた時再スタートのON/OFF
        public Boolean IsDebug { get; set; }
        // 会議時間
        public UInt32 MeetingTime { get; set; }

        // コンストラクター
        public NccAppConfig()
        {
            // 基本値で初期化
            HttpTarget =         new CheckTarget() { Protocol = "Http",  Number = 80 };
            InformationTarget =  new CheckTarget() { Protocol = "Tcp",   Number = 50000 };
            ImageSendTarget =    new CheckTarget() { Protocol = "Tcp",   Number = 50001 };
            ImageReceiveTarget = new CheckTarget() { Protocol = "Tcp",   Number = 50002 };
            MessageTarget =      new CheckTarget() { Protocol = "Tcp",   Number = 61616 };
            ClientTimeout = 30;
            // Derived from ClientTimeout, so it must come after that assignment. With the default
            // of 30 it gives 30 * 5 + 90 = 240. Placed before ClientTimeout is set, it would read
            // 0 and give 90.
            ServerTimeout = this.ClientTimeout * 5 + 90;
            IsDebug = true; // デバッグ用ボタン表示(リトライ・デバッグ用強制用)
            MeetingTime = 60;
        }
    }

    /// <summary>
    /// アプリケーションの設定情報のコンバーター
    /// </summary>
    public class NccAppConfigHelper
    {
        /// <summary>
        /// 設定情報のロード
        /// </summary>
        /// <param name="fname">設定情報が保存されているファイル</param>
        /// <returns></returns>
        public static NccAppConfig LoadConfiguration(String fname)
        {
            NccAppConfig conf = null;
            var ser = new XmlSerializer(typeof(NccAppConfig));
            // FileMode.Open throws when the file does not exist. There is no fallback to defaults
            // here, so the exception reaches the caller.
            using (var st = new FileStream(fname, FileMode.Open))
            {
                // The cast holds because the serializer was built for NccAppConfig. A root element
                // that does not match the XmlRoot name makes Deserialize throw instead.
                conf = (NccAppConfig)ser.Deserialize(st);
            }
            return conf;
        }

        /// <summary>
        /// 設定情報をファイルに保存
        /// </summary>
        /// <param name="fname">設定情報保存先ファイル</param>
        /// <param name="obj">設定情報</param>
        public static void SaveConfiguration(String fname, NccAppConfig obj)
        {
            var ser = new XmlSerializer(typeof(NccAppConfig));
            // FileMode.Create makes a new file or truncates an existing one, so the file holds
            // only this serialization afterwards.
            using (var st = new FileStream(fname, FileMode.Create))
            {
                ser.Serialize(st, obj);
            }
        }
    }
}
