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
    public class StringTable {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal StringTable() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Garnovo.IwbNetworkChecker.Properties.StringTable", typeof(StringTable).Assembly);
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
        
        public static string STR_BTN_00_001 {
            get {
                return ResourceManager.GetString("STR_BTN_00_001", resourceCulture);
            }
        }
        
        public static string STR_BTN_00_002 {
            get {
                return ResourceManager.GetString("STR_BTN_00_002", resourceCulture);
            }
        }
        
        public static string STR_BTN_00_003 {
            get {
                return ResourceManager.GetString("STR_BTN_00_003", resourceCulture);
            }
        }
        
        public static string STR_BTN_00_004 {
            get {
                return ResourceManager.GetString("STR_BTN_00_004", resourceCulture);
            }
        }
        
        public static string STR_BTN_00_005 {
            get {
                return ResourceManager.GetString("STR_BTN_00_005", resourceCulture);
            }
        }
        
        public static string STR_BTN_00_006 {
            get {
                return ResourceManager.GetString("STR_BTN_00_006", resourceCulture);
            }
        }
        
        public static string STR_BTN_04_001 {
            get {
                return ResourceManager.GetString("STR_BTN_04_001", resourceCulture);
            }
        }
        
        public static string STR_BTN_07_001 {
            get {
                return ResourceManager.GetString("STR_BTN_07_001", resourceCulture);
            }
        }
        
        public static string STR_BTN_NT_001 {
            get {
                return ResourceManager.GetString("STR_BTN_NT_001", resourceCulture);
            }
        }
        
        public static string STR_BTN_NT_002 {
            get {
                return ResourceManager.GetString("STR_BTN_NT_002", resourceCulture);
            }
        }
        
        public static string STR_BTN_NT_003 {
            get {
                return ResourceManager.GetString("STR_BTN_NT_003", resourceCulture);
            }
        }
        
        public static string STR_BTN_NT_004 {
            get {
                return ResourceManager.GetString("STR_BTN_NT_004", resourceCulture);
            }
        }
        
        public static string STR_ERR_00_001 {
            get {
                return ResourceManager.GetString("STR_ERR_00_001", resourceCulture);
            }
        }
        
        public static string STR_ERR_00_100 {
            get {
                return ResourceManager.GetString("STR_ERR_00_100", resourceCulture);
            }
        }
        
        public static string STR_GBT_NT_001 {
            get {
                return ResourceManager.GetString("STR_GBT_NT_001", resourceCulture);
            }
        }
        
        public static string STR_LBL_00_000 {
            get {
                return ResourceManager.GetString("STR_LBL_00_000", resourceCulture);
            }
        }
        
        public static string STR_LBL_00_001 {
            get {
                return ResourceManager.GetString("STR_LBL_00_001", resourceCulture);
            }
        }
        
        public static string STR_LBL_00_002 {
            get {
                return ResourceManager.GetString("STR_LBL_00_002", resourceCulture);
            }
        }
        
        public static string STR_LBL_00_003 {
            get {
                return ResourceManager.GetString("STR_LBL_00_003", resourceCulture);
            }
        }
        
        public static string STR_LBL_00_004 {
            get {
                return ResourceManager.GetString("STR_LBL_00_004", resourceCulture);
            }
        }
        
        public static string STR_LBL_00_005 {
            get {
                return ResourceManager.GetString("STR_LBL_00_005", resourceCulture);
            }
        }
        
        public static string STR_LBL_00_006 {
            get {
                return ResourceManager.GetString("STR_LBL_00_006", resourceCulture);
            }
        }
        
        public static string STR_LBL_00_007 {
            get {
                return ResourceManager.GetString("STR_LBL_00_007", resourceCulture);
            }
        }
        
        public static string STR_LBL_00_008 {
            get {
                return ResourceManager.GetString("STR_LBL_00_008", resourceCulture);
            }
        }
        
        public static string STR_LBL_00_009 {
            get {
                return ResourceManager.GetString("STR_LBL_00_009", resourceCulture);
            }
        }
        
        public static string STR_LBL_00_100 {
            get {
                return ResourceManager.GetString("STR_LBL_00_100", resourceCulture);
            }
        }
        
        public static string STR_LBL_00_101 {
            get {
                return ResourceManager.GetString("STR_LBL_00_101", resourceCulture);
            }
        }
        
        public static string STR_LBL_00_102 {
            get {
                return ResourceManager.GetString("STR_LBL_00_102", resourceCulture);
            }
        }
        
        public static string STR_LBL_00_103 {
            get {
                return ResourceManager.GetString("STR_LBL_00_103", resourceCulture);
            }
        }
        
        public static string STR_LBL_01_001 {
            get {
                return ResourceManager.GetString("STR_LBL_01_001", resourceCulture);
            }
        }
        
        public static string STR_LBL_01_002 {
            get {
                return ResourceManager.GetString("STR_LBL_01_002", resourceCulture);
            }
        }
        
        public static string STR_LBL_01_003 {
            get {
                return ResourceManager.GetString("STR_LBL_01_003", resourceCulture);
            }
        }
        
        public static string STR_LBL_01_010 {
            get {
                return ResourceManager.GetString("STR_LBL_01_010", resourceCulture);
            }
        }
        
        public static string STR_LBL_01_011 {
            get {
                return ResourceManager.GetString("STR_LBL_01_011", resourceCulture);
            }
        }
        
        public static string STR_LBL_01_012 {
            get {
                return ResourceManager.GetString("STR_LBL_01_012", resourceCulture);
            }
        }
        
        public static string STR_LBL_02_001 {
            get {
                return ResourceManager.GetString("STR_LBL_02_001", resourceCulture);
            }
        }
        
        public static string STR_LBL_03_001 {
            get {
                return ResourceManager.GetString("STR_LBL_03_001", resourceCulture);
            }
        }
        
        public static string STR_LBL_03_004 {
            get {
                return ResourceManager.GetString("STR_LBL_03_004", resourceCulture);
            }
        }
        
        public static string STR_LBL_04_001 {
            get {
                return ResourceManager.GetString("STR_LBL_04_001", resourceCulture);
            }
        }
        
        public static string STR_LBL_05_001 {
            get {
                return ResourceManager.GetString("STR_LBL_05_001", resourceCulture);
            }
        }
        
        public static string STR_LBL_06_001 {
            get {
                return ResourceManager.GetString("STR_LBL_06_001", resourceCulture);
            }
        }
        
        public static string STR_LBL_06_002 {
            get {
                return ResourceManager.GetString("STR_LBL_06_002", resourceCulture);
            }
        }
        
        public static string STR_LBL_06_010 {
            get {
                return ResourceManager.GetString("STR_LBL_06_010", resourceCulture);
            }
        }
        
        public static string STR_LBL_06_011 {
            get {
                return ResourceManager.GetString("STR_LBL_06_011", resourceCulture);
            }
        }
        
        public static string STR_LBL_06_012 {
            get {
                return ResourceManager.GetString("STR_LBL_06_012", resourceCulture);
            }
        }
        
        public static string STR_LBL_06_013 {
            get {
                return ResourceManager.GetString("STR_LBL_06_013", resourceCulture);
            }
        }
        
        public static string STR_LBL_07_001 {
            get {
                return ResourceManager.GetString("STR_LBL_07_001", resourceCulture);
            }
        }
        
        public static string STR_LBL_07_002 {
            get {
                return ResourceManager.GetString("STR_LBL_07_002", resourceCulture);
            }
        }
        
        public static string STR_LBL_07_101 {
            get {
                return ResourceManager.GetString("STR_LBL_07_101", resourceCulture);
            }
        }
        
        public static string STR_LBL_07_102 {
            get {
                return ResourceManager.GetString("STR_LBL_07_102", resourceCulture);
            }
        }
        
        public static string STR_LBL_07_103 {
            get {
                return ResourceManager.GetString("STR_LBL_07_103", resourceCulture);
            }
        }
        
        public static string STR_LBL_07_104 {
            get {
                return ResourceManager.GetString("STR_LBL_07_104", resourceCulture);
            }
        }
        
        public static string STR_LBL_07_105 {
            get {
                return ResourceManager.GetString("STR_LBL_07_105", resourceCulture);
            }
        }
        
        public static string STR_LBL_07_106 {
            get {
                return ResourceManager.GetString("STR_LBL_07_106", resourceCulture);
            }
        }
        
        public static string STR_LBL_07_107 {
            get {
                return ResourceManager.GetString("STR_LBL_07_107", resourceCulture);
            }
        }
        
        public static string STR_LBL_07_108 {
            get {
                return ResourceManager.GetString("STR_LBL_07_108", resourceCulture);
            }
        }
        
        public static string STR_LBL_07_200 {
            get {
                return ResourceManager.GetString("STR_LBL_07_200", resourceCulture);
            }
        }
        
        public static string STR_LBL_07_201 {
            get {
                return ResourceManager.GetString("STR_LBL_07_201", resourceCulture);
            }
        }
        
        public static string STR_LBL_07_202 {
            get {
                return ResourceManager.GetString("STR_LBL_07_202", resourceCulture);
            }
        }
        
        public static string STR_LBL_10_100 {
            get {
                return ResourceManager.GetString("STR_LBL_10_100", resourceCulture);
            }
        }
        
        public static string STR_LBL_10_200 {
            get {
                return ResourceManager.GetString("STR_LBL_10_200", resourceCulture);
            }
        }
        
        public static string STR_LBL_10_201 {
            get {
                return ResourceManager.GetString("STR_LBL_10_201", resourceCulture);
            }
        }
        
        public static string STR_LBL_10_300 {
            get {
                return ResourceManager.GetString("STR_LBL_10_300", resourceCulture);
            }
        }
        
        public static string STR_LBL_10_900 {
            get {
                return ResourceManager.GetString("STR_LBL_10_900", resourceCulture);
            }
        }
        
        public static string STR_LBL_10_901 {
            get {
                return ResourceManager.GetString("STR_LBL_10_901", resourceCulture);
            }
        }
        
        public static string STR_LBL_10_902 {
            get {
                return ResourceManager.GetString("STR_LBL_10_902", resourceCulture);
            }
        }
        
        public static string STR_LBL_10_903 {
            get {
                return ResourceManager.GetString("STR_LBL_10_903", resourceCulture);
            }
        }
        
        public static string STR_LBL_10_904 {
            get {
                return ResourceManager.GetString("STR_LBL_10_904", resourceCulture);
            }
        }
        
        public static string STR_LBL_10_905 {
            get {
                return ResourceManager.GetString("STR_LBL_10_905", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_001 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_001", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_002 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_002", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_003 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_003", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_004 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_004", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_005 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_005", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_006 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_006", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_007 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_007", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_008 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_008", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_009 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_009", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_010 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_010", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_011 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_011", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_012 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_012", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_013 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_013", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_014 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_014", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_015 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_015", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_016 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_016", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_017 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_017", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_018 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_018", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_019 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_019", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_020 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_020", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_021 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_021", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_022 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_022", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_023 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_023", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_024 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_024", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_025 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_025", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_026 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_026", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_027 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_027", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_028 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_028", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_029 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_029", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_030 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_030", resourceCulture);
            }
        }
        
        public static string STR_MSG_NT_031 {
            get {
                return ResourceManager.GetString("STR_MSG_NT_031", resourceCulture);
            }
        }
        
        public static string STR_TTL_NT_001 {
            get {
                return ResourceManager.GetString("STR_TTL_NT_001", resourceCulture);
            }
        }
        
        public static string STR_TTL_NT_002 {
            get {
                return ResourceManager.GetString("STR_TTL_NT_002", resourceCulture);
            }
        }
        
        public static string STR_TTL_NT_003 {
            get {
                return ResourceManager.GetString("STR_TTL_NT_003", resourceCulture);
            }
        }
    }
}
