namespace ElriFen.PermissionBoost {


    /// <summary>
    ///   リソースの Designer Classs
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが
    // ResGen または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class HideActionMenuControlRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal HideActionMenuControlRes() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ElriFen.PermissionBoost.HideActionMenuControlRes", typeof(HideActionMenuControlRes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースに対
        ///   する現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   内部化された文字列値の検索
        /// </summary>
        internal static string ActionMenuSettingLabel_Text {
            get {
                return ResourceManager.GetString("ActionMenuSettingLabel_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   まとめて表示 に類似した値の内部化された文字列値の検索
        /// </summary>
        internal static string AllVisibleState {
            get {
                return ResourceManager.GetString("AllVisibleState", resourceCulture);
            }
        }
        
        /// <summary>
        ///   スプレッドシートにエクスポート に類似した値の内部化された文字列値の検索
        /// </summary>
        internal static string ExportToSpreadsheetMenuItem {
            get {
                return ResourceManager.GetString("ExportToSpreadsheetMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   アクション メニュー非表示 に類似した値の内部化された文字列値の検索
        /// </summary>
        internal static string HideActionMenu {
            get {
                return ResourceManager.GetString("HideActionMenu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   警告 非表示 に類似した値の内部化された文字列値の検索
        /// </summary>
        internal static string HideAlertMeMenuItem {
            get {
                return ResourceManager.GetString("HideAlertMeMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   データシートで編集 非表示 に類似した値の内部化された文字列値の検索
        /// </summary>
        internal static string HideEditInDataSheetMenuItem {
            get {
                return ResourceManager.GetString("HideEditInDataSheetMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Access で開く 非表示 に類似した値の内部化された文字列値の検索
        /// </summary>
        internal static string HideOpenWithAccessMenuItem {
            get {
                return ResourceManager.GetString("HideOpenWithAccessMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   エクスプローラで開く 非表示 に類似した値の内部化された文字列値の検索
        /// </summary>
        internal static string HideOpenWithExplorerMenuItem {
            get {
                return ResourceManager.GetString("HideOpenWithExplorerMenuItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   RSS フィードの表示 非表示 に類似した値の内部化された文字列値の検索
        /// </summary>
        internal static string HideViewRssFeedMenuItem {
            get {
                return ResourceManager.GetString("HideViewRssFeedMenuItem", resourceCulture);
            }
        }
    }
}
