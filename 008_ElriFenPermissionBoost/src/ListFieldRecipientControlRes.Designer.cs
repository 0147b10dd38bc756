namespace ElriFen.PermissionBoost {
    /// <summary>
    ///   ローカル化された文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスは ResGen
    // または Visual Studi のようなツールを使用して自動生成されました。
    // メンバーを追加または除去するには、.ResX ファイルを編集して、ResGen を
    // 実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ListFieldRecipientControlRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ListFieldRecipientControlRes() {
        }
        
        /// <summary>
        ///   このクラスが使用するキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ElriFen.PermissionBoost.ListFieldRecipientControlRes", typeof(ListFieldRecipientControlRes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、
        ///   すべての検索リソースの現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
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
        ///   「アイテムの条件を細かく指定する」に類似した型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string EnableConditionCheckBox_Text {
            get {
                return ResourceManager.GetString("EnableConditionCheckBox_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   指定した Web に一覧がないというメッセージに類似した型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string ErrorMessage_NoList {
            get {
                return ResourceManager.GetString("ErrorMessage_NoList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ユーザー フィールド」に類似した型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string SelectFieldLabel_Text {
            get {
                return ResourceManager.GetString("SelectFieldLabel_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「アイテムを選ぶ」に類似した型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string SelectItemsLabel_Text {
            get {
                return ResourceManager.GetString("SelectItemsLabel_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「一覧」に類似した型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string SelectListLabel_Text {
            get {
                return ResourceManager.GetString("SelectListLabel_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「サイト」に類似した型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string SelectWebLabel_Text {
            get {
                return ResourceManager.GetString("SelectWebLabel_Text", resourceCulture);
            }
        }
    }
}
