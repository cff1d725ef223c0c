namespace Garnovo.IwbNetworkChecker.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、型付けされたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class DataTitle {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal DataTitle() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Garnovo.IwbNetworkChecker.Properties.DataTitle", typeof(DataTitle).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   すべてについて、現在のスレッドの CurrentUICulture プロパティをオーバーライドします
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string STR_VERSION {
            get {
                return ResourceManager.GetString("STR_VERSION", resourceCulture);
            }
        }
        
        public static string STR_INFORMATION {
            get {
                return ResourceManager.GetString("STR_INFORMATION", resourceCulture);
            }
        }
        
        public static string STR_IMG_SEND {
            get {
                return ResourceManager.GetString("STR_IMG_SEND", resourceCulture);
            }
        }
        
        public static string STR_IMG_RECEIVE {
            get {
                return ResourceManager.GetString("STR_IMG_RECEIVE", resourceCulture);
            }
        }
        
        public static string STR_MESSAGE {
            get {
                return ResourceManager.GetString("STR_MESSAGE", resourceCulture);
            }
        }
    }
}
