namespace ElriFen.PermissionBoost {
    using System;
    
    
    /// <summary>
    ///   用於查詢當地語系化字串等的強類型資源類別。
    /// </summary>
    // 這個類別是自動產生的，利用 StronglyTypedResourceBuilder
    // 類別透過工具，例如 ResGen 或 Visual Studio。
    // 若要加入或移除成員，請編輯您的 .ResX 檔，然後重新執行 ResGen
    // (利用 /str 選項)，或重建 VS 專案。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ConditionControlRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ConditionControlRes() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ElriFen.PermissionBoost.ConditionControlRes", typeof(ConditionControlRes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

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
        ///   查詢類似 AddDays 的当地语系化字串。
        /// </summary>
        internal static string AddDays {
            get {
                return ResourceManager.GetString("AddDays", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 AddHours 的当地语系化字串。
        /// </summary>
        internal static string AddHours {
            get {
                return ResourceManager.GetString("AddHours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Addition 的当地语系化字串。
        /// </summary>
        internal static string Addition {
            get {
                return ResourceManager.GetString("Addition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 AddMonths 的当地语系化字串。
        /// </summary>
        internal static string AddMonths {
            get {
                return ResourceManager.GetString("AddMonths", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 And 的当地语系化字串。
        /// </summary>
        internal static string And {
            get {
                return ResourceManager.GetString("And", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Bitwise And 的当地语系化字串。
        /// </summary>
        internal static string Bitwise_And {
            get {
                return ResourceManager.GetString("Bitwise_And", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Bitwise Complement 的当地语系化字串。
        /// </summary>
        internal static string Bitwise_Complement {
            get {
                return ResourceManager.GetString("Bitwise_Complement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Bitwise Or 的当地语系化字串。
        /// </summary>
        internal static string Bitwise_Or {
            get {
                return ResourceManager.GetString("Bitwise_Or", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Bitwise Xor 的当地语系化字串。
        /// </summary>
        internal static string Bitwise_Xor {
            get {
                return ResourceManager.GetString("Bitwise_Xor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Bitwise And 的当地语系化字串。
        /// </summary>
        internal static string BitwiseAnd {
            get {
                return ResourceManager.GetString("BitwiseAnd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Bitwise Complement 的当地语系化字串。
        /// </summary>
        internal static string BitwiseComplement {
            get {
                return ResourceManager.GetString("BitwiseComplement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Bitwise Exclusive Or 的当地语系化字串。
        /// </summary>
        internal static string BitwiseExclusiveOr {
            get {
                return ResourceManager.GetString("BitwiseExclusiveOr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Bitwise Left  Shift 的当地语系化字串。
        /// </summary>
        internal static string BitwiseLeftShift {
            get {
                return ResourceManager.GetString("BitwiseLeftShift", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Bitwise Or 的当地语系化字串。
        /// </summary>
        internal static string BitwiseOr {
            get {
                return ResourceManager.GetString("BitwiseOr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Bitwise Right Shift 的当地语系化字串。
        /// </summary>
        internal static string BitwiseRightShift {
            get {
                return ResourceManager.GetString("BitwiseRightShift", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Bitwise Shift Left 的当地语系化字串。
        /// </summary>
        internal static string BitwiseShiftLeft {
            get {
                return ResourceManager.GetString("BitwiseShiftLeft", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Bitwise Shift Right 的当地语系化字串。
        /// </summary>
        internal static string BitwiseShiftRight {
            get {
                return ResourceManager.GetString("BitwiseShiftRight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 無法辨別運算子： {0}。 的当地语系化字串。
        /// </summary>
        internal static string CanNotIdentifyMark {
            get {
                return ResourceManager.GetString("CanNotIdentifyMark", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 day 的当地语系化字串。
        /// </summary>
        internal static string Day {
            get {
                return ResourceManager.GetString("Day", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 輸入的字串即為運算式，請參考以下功能項目： 的当地语系化字串。
        /// </summary>
        internal static string DefaultHelp {
            get {
                return ResourceManager.GetString("DefaultHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 DiffDays 的当地语系化字串。
        /// </summary>
        internal static string DiffDays {
            get {
                return ResourceManager.GetString("DiffDays", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 DiffHours 的当地语系化字串。
        /// </summary>
        internal static string DiffHours {
            get {
                return ResourceManager.GetString("DiffHours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 除以 的当地语系化字串。
        /// </summary>
        internal static string DividedBy {
            get {
                return ResourceManager.GetString("DividedBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Division 的当地语系化字串。
        /// </summary>
        internal static string Division {
            get {
                return ResourceManager.GetString("Division", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 等於 的当地语系化字串。
        /// </summary>
        internal static string EqualTo {
            get {
                return ResourceManager.GetString("EqualTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 {0} 的运算式延伸需要特定运算元数目。 的当地语系化字串。
        /// </summary>
        internal static string ExpressionError {
            get {
                return ResourceManager.GetString("ExpressionError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 * 运算式档有误。  * Description of the error is optional; same for the Validation Details. 的当地语系化字串。
        /// </summary>
        internal static string ExpressionValidator_ErrorMessage {
            get {
                return ResourceManager.GetString("ExpressionValidator_ErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 功能列表： {0}  在運算式中表示欄位，左邊加{1} ，右邊加{2}，以和一般字串做區隔。 的当地语系化字串。
        /// </summary>
        internal static string FeildHelp {
            get {
                return ResourceManager.GetString("FeildHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 { 的当地语系化字串。
        /// </summary>
        internal static string FeildHelpLeftStr {
            get {
                return ResourceManager.GetString("FeildHelpLeftStr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 } 的当地语系化字串。
        /// </summary>
        internal static string FeildHelpRightStr {
            get {
                return ResourceManager.GetString("FeildHelpRightStr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 功能列表： {0}  {1}，左邊重點目標右邊原物。{2}，代表原物。左代原物右。{3}們一同，{4}，對於符合左邊己反官。 的当地语系化字串。
        /// </summary>
        internal static string FunctionHelp {
            get {
                return ResourceManager.GetString("FunctionHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 現在日期 的当地语系化字串。
        /// </summary>
        internal static string GetDate {
            get {
                return ResourceManager.GetString("GetDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 現在時間 的当地语系化字串。
        /// </summary>
        internal static string GetTime {
            get {
                return ResourceManager.GetString("GetTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 大於 的当地语系化字串。
        /// </summary>
        internal static string GreaterThan {
            get {
                return ResourceManager.GetString("GreaterThan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 大於或等於 的当地语系化字串。
        /// </summary>
        internal static string GreaterThanOrEqualTo {
            get {
                return ResourceManager.GetString("GreaterThanOrEqualTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 hour 的当地语系化字串。
        /// </summary>
        internal static string Hour {
            get {
                return ResourceManager.GetString("Hour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 若 的当地语系化字串。
        /// </summary>
        internal static string If {
            get {
                return ResourceManager.GetString("If", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 中 的当地语系化字串。
        /// </summary>
        internal static string In {
            get {
                return ResourceManager.GetString("In", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 IndexOf 的当地语系化字串。
        /// </summary>
        internal static string IndexOf {
            get {
                return ResourceManager.GetString("IndexOf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 插入欄位 的当地语系化字串。
        /// </summary>
        internal static string InsertColumn {
            get {
                return ResourceManager.GetString("InsertColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 插入功能 的当地语系化字串。
        /// </summary>
        internal static string InsertFunction {
            get {
                return ResourceManager.GetString("InsertFunction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 插入運算子 的当地语系化字串。
        /// </summary>
        internal static string InsertOperator {
            get {
                return ResourceManager.GetString("InsertOperator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 為 的当地语系化字串。
        /// </summary>
        internal static string IsAPartOf {
            get {
                return ResourceManager.GetString("IsAPartOf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 IsChanged 的当地语系化字串。
        /// </summary>
        internal static string IsChanged {
            get {
                return ResourceManager.GetString("IsChanged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 等於 的当地语系化字串。
        /// </summary>
        internal static string IsEqualTo {
            get {
                return ResourceManager.GetString("IsEqualTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 大於 的当地语系化字串。
        /// </summary>
        internal static string IsGreaterThan {
            get {
                return ResourceManager.GetString("IsGreaterThan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 大於或等於 的当地语系化字串。
        /// </summary>
        internal static string IsGreaterThanOrEqualTo {
            get {
                return ResourceManager.GetString("IsGreaterThanOrEqualTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 小於 的当地语系化字串。
        /// </summary>
        internal static string IsLessThan {
            get {
                return ResourceManager.GetString("IsLessThan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 小於或等於 的当地语系化字串。
        /// </summary>
        internal static string IsLessThanOrEqualTo {
            get {
                return ResourceManager.GetString("IsLessThanOrEqualTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 不 的当地语系化字串。
        /// </summary>
        internal static string IsNot {
            get {
                return ResourceManager.GetString("IsNot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 不等於 的当地语系化字串。
        /// </summary>
        internal static string IsNotEqualTo {
            get {
                return ResourceManager.GetString("IsNotEqualTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 小於 的当地语系化字串。
        /// </summary>
        internal static string LessThan {
            get {
                return ResourceManager.GetString("LessThan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 小於或等於 的当地语系化字串。
        /// </summary>
        internal static string LessThanOrEqualTo {
            get {
                return ResourceManager.GetString("LessThanOrEqualTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 {0} 欄位個數與 {1} 欄位個數不相符。 的当地语系化字串。
        /// </summary>
        internal static string ListNotMatch {
            get {
                return ResourceManager.GetString("ListNotMatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 LogicalAnd 的当地语系化字串。
        /// </summary>
        internal static string LogicalAnd {
            get {
                return ResourceManager.GetString("LogicalAnd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 LogicalNegation 的当地语系化字串。
        /// </summary>
        internal static string LogicalNegation {
            get {
                return ResourceManager.GetString("LogicalNegation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 LogicalOr 的当地语系化字串。
        /// </summary>
        internal static string LogicalOr {
            get {
                return ResourceManager.GetString("LogicalOr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 減 的当地语系化字串。
        /// </summary>
        internal static string Minus {
            get {
                return ResourceManager.GetString("Minus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Modulus 的当地语系化字串。
        /// </summary>
        internal static string Modulus {
            get {
                return ResourceManager.GetString("Modulus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 month 的当地语系化字串。
        /// </summary>
        internal static string Month {
            get {
                return ResourceManager.GetString("Month", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 還有 的当地语系化字串。
        /// </summary>
        internal static string MoreNode {
            get {
                return ResourceManager.GetString("MoreNode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 乘於 的当地语系化字串。
        /// </summary>
        internal static string MultipledBy {
            get {
                return ResourceManager.GetString("MultipledBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Multiplication 的当地语系化字串。
        /// </summary>
        internal static string Multiplication {
            get {
                return ResourceManager.GetString("Multiplication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 不等於 的当地语系化字串。
        /// </summary>
        internal static string NotEqualTo {
            get {
                return ResourceManager.GetString("NotEqualTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 {0} 欄位於本清單中不存在。 的当地语系化字串。
        /// </summary>
        internal static string NotExistColumn {
            get {
                return ResourceManager.GetString("NotExistColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Null 的当地语系化字串。
        /// </summary>
        internal static string NullParameter {
            get {
                return ResourceManager.GetString("NullParameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 運算元無法比較。 的当地语系化字串。
        /// </summary>
        internal static string OperandTypeNotMatch {
            get {
                return ResourceManager.GetString("OperandTypeNotMatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 功能列表： {0}  運算子取決於其運算元。 的当地语系化字串。
        /// </summary>
        internal static string OperatorHelp {
            get {
                return ResourceManager.GetString("OperatorHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 {0} 需要更多運算元。 的当地语系化字串。
        /// </summary>
        internal static string OperatorNeedMoreOperand {
            get {
                return ResourceManager.GetString("OperatorNeedMoreOperand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 或 的当地语系化字串。
        /// </summary>
        internal static string Or {
            get {
                return ResourceManager.GetString("Or", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 {0} 函數參數個數有誤，應該有 {1} 個參數。 的当地语系化字串。
        /// </summary>
        internal static string ParameterCountNotMatch {
            get {
                return ResourceManager.GetString("ParameterCountNotMatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 {0} 函數參數類型錯誤，不為 {1} 類型。 的当地语系化字串。
        /// </summary>
        internal static string ParameterTypeNotMatch {
            get {
                return ResourceManager.GetString("ParameterTypeNotMatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 加 的当地语系化字串。
        /// </summary>
        internal static string Plus {
            get {
                return ResourceManager.GetString("Plus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 Remainder 的当地语系化字串。
        /// </summary>
        internal static string Remainder {
            get {
                return ResourceManager.GetString("Remainder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 運算結果類型非 Boolean。 的当地语系化字串。
        /// </summary>
        internal static string ResultNotBoolean {
            get {
                return ResourceManager.GetString("ResultNotBoolean", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 符號不相符，應該為“{0}”。 的当地语系化字串。
        /// </summary>
        internal static string SignNotMatch {
            get {
                return ResourceManager.GetString("SignNotMatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 SubString 的当地语系化字串。
        /// </summary>
        internal static string SubString {
            get {
                return ResourceManager.GetString("SubString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 減 的当地语系化字串。
        /// </summary>
        internal static string Subtraction {
            get {
                return ResourceManager.GetString("Subtraction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 成功 的当地语系化字串。
        /// </summary>
        internal static string Sussceeful {
            get {
                return ResourceManager.GetString("Sussceeful", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 測試條件 的当地语系化字串。
        /// </summary>
        internal static string TestCondition {
            get {
                return ResourceManager.GetString("TestCondition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 ToDateTime 的当地语系化字串。
        /// </summary>
        internal static string ToDateTime {
            get {
                return ResourceManager.GetString("ToDateTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 ToPeople 的当地语系化字串。
        /// </summary>
        internal static string ToPeople {
            get {
                return ResourceManager.GetString("ToPeople", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 運算式錯誤無法執行計算，請修正表達式： 的当地语系化字串。
        /// </summary>
        internal static string UnableCalculation {
            get {
                return ResourceManager.GetString("UnableCalculation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 無法產生出該條件，請確定條件字串正確並符合 DataView Filter 的格式。 的当地语系化字串。
        /// </summary>
        internal static string UnableMakeCAML {
            get {
                return ResourceManager.GetString("UnableMakeCAML", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 weekday 的当地语系化字串。
        /// </summary>
        internal static string Weekday {
            get {
                return ResourceManager.GetString("Weekday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查詢類似 year 的当地语系化字串。
        /// </summary>
        internal static string Year {
            get {
                return ResourceManager.GetString("Year", resourceCulture);
            }
        }
    }
}
