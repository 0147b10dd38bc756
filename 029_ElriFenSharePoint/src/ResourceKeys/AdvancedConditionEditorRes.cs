/*
 * Exposes localized strings for the advanced condition editor as static properties, each reading
 * one key from the resource set named AdvancedConditionEditorRes. Every getter goes through
 * Reader, which asks InternalResourceManager.Manager for that reader again on each access. The
 * class caches nothing, so whatever the manager returns is seen on the next read. Each key is a
 * string literal that matches its property name as spelled. Renaming a property therefore leaves
 * its lookup unchanged, while editing a literal needs a resource entry with the new key.
 */
namespace ElriFen.SharePoint.ResourceKeys
{
    public class AdvancedConditionEditorRes
    {
        /// <summary>
        /// Names the set that every getter here reads from. The other resource classes follow the
        /// same pattern with their own names, so equal key strings in different classes read
        /// different entries.
        /// </summary>
        private static readonly string resourceFileName = "AdvancedConditionEditorRes";

        /// <summary>
        /// Private, so callers reach texts only through the named properties. This class does
        /// nothing about a missing set or a missing key; what happens then is decided by
        /// GetResourceReader and GetText.
        /// </summary>
        private static PRIBENIXResourceReader Reader
        {
            get { return InternalResourceManager.Manager.GetResourceReader(resourceFileName); }
        }

        /// <summary>
        /// The function names Abs, AddDays, AddHours, AddMonths and AddYears are each a separate
        /// key. Nothing in this class ties them to the function nodes the parser builds.
        /// </summary>
        public static string Abs
        {
            get
            {
                return Reader.GetText("Abs");
            }
        }
        public static string AddDays
        {
            get
            {
                return Reader.GetText("AddDays");
            }
        }
        public static string AddHours
        {
            get
            {
                return Reader.GetText("AddHours");
            }
        }
        /// <summary>
        /// Addition and Plus are two distinct keys, as are Subtraction and Minus, Division and
        /// DividedBy, and Multiplication and MultipledBy. Changing one text leaves its look-alike
        /// as it was.
        /// </summary>
        public static string Addition
        {
            get
            {
                return Reader.GetText("Addition");
            }
        }
        public static string AddMonths
        {
            get
            {
                return Reader.GetText("AddMonths");
            }
        }
        public static string AddYears
        {
            get
            {
                return Reader.GetText("AddYears");
            }
        }
        /// <summary>
        /// The advanced and basic type descriptions both live in this set, so the basic editor's
        /// own resource class is not where BasicConditionTypeDescText is read.
        /// </summary>
        public static string AdvancedConditionTypeDescText
        {
            get
            {
                return Reader.GetText("AdvancedConditionTypeDescText");
            }
        }
        public static string AlertConditionHelp
        {
            get
            {
                return Reader.GetText("AlertConditionHelp");
            }
        }
        /// <summary>
        /// And and Or are separate from the LogicalAnd and LogicalOr keys further down; each
        /// property returns only its own key's text.
        /// </summary>
        public static string And
        {
            get
            {
                return Reader.GetText("And");
            }
        }
        public static string BasicConditionTypeDescText
        {
            get
            {
                return Reader.GetText("BasicConditionTypeDescText");
            }
        }
        /// <summary>
        /// Two families of bitwise keys exist side by side: BitwiseAnd, BitwiseOr and their
        /// relatives, and the underscored Bitwise_And, Bitwise_Or, Bitwise_Xor and
        /// Bitwise_Complement. Each property reads a different key.
        /// </summary>
        public static string BitwiseAnd
        {
            get
            {
                return Reader.GetText("BitwiseAnd");
            }
        }
        public static string BitwiseComplement
        {
            get
            {
                return Reader.GetText("BitwiseComplement");
            }
        }
        public static string BitwiseExclusiveOr
        {
            get
            {
                return Reader.GetText("BitwiseExclusiveOr");
            }
        }
        /// <summary>
        /// BitwiseLeftShift and BitwiseShiftLeft are different keys, and the same holds for the
        /// right-shift pair. Editing one wording leaves the other untouched.
        /// </summary>
        public static string BitwiseLeftShift
        {
            get
            {
                return Reader.GetText("BitwiseLeftShift");
            }
        }
        public static string BitwiseOr
        {
            get
            {
                return Reader.GetText("BitwiseOr");
            }
        }
        public static string BitwiseRightShift
        {
            get
            {
                return Reader.GetText("BitwiseRightShift");
            }
        }
        public static string BitwiseShiftLeft
        {
            get
            {
                return Reader.GetText("BitwiseShiftLeft");
            }
        }
        /// <summary>
        /// The trailing 1 is part of the key string, so BitwiseShiftLeft1 and BitwiseShiftLeft are
        /// looked up independently. The same applies to BitwiseShiftRight1 and CanNotIdentifyMark1.
        /// </summary>
        public static string BitwiseShiftLeft1
        {
            get
            {
                return Reader.GetText("BitwiseShiftLeft1");
            }
        }
        public static string BitwiseShiftRight
        {
            get
            {
                return Reader.GetText("BitwiseShiftRight");
            }
        }
        public static string BitwiseShiftRight1
        {
            get
            {
                return Reader.GetText("BitwiseShiftRight1");
            }
        }
        public static string Bitwise_And
        {
            get
            {
                return Reader.GetText("Bitwise_And");
            }
        }
        public static string Bitwise_Complement
        {
            get
            {
                return Reader.GetText("Bitwise_Complement");
            }
        }
        public static string Bitwise_Or
        {
            get
            {
                return Reader.GetText("Bitwise_Or");
            }
        }
        public static string Bitwise_Xor
        {
            get
            {
                return Reader.GetText("Bitwise_Xor");
            }
        }
        /// <summary>
        /// Returned exactly as stored. GetText receives only the key, so if this text holds a
        /// placeholder for the unrecognised mark, the caller must fill it.
        /// </summary>
        public static string CanNotIdentifyMark
        {
            get
            {
                return Reader.GetText("CanNotIdentifyMark");
            }
        }
        public static string CanNotIdentifyMark1
        {
            get
            {
                return Reader.GetText("CanNotIdentifyMark1");
            }
        }
        /// <summary>
        /// The ConditionCategory texts cover the all, custom and list view categories plus a title
        /// label. They are plain strings with no link to the ConditionCategory values a Condition
        /// holds.
        /// </summary>
        public static string ConditionCategoryAllDescText
        {
            get
            {
                return Reader.GetText("ConditionCategoryAllDescText");
            }
        }
        public static string ConditionCategoryCustomDescText
        {
            get
            {
                return Reader.GetText("ConditionCategoryCustomDescText");
            }
        }
        public static string ConditionCategoryListViewDescText
        {
            get
            {
                return Reader.GetText("ConditionCategoryListViewDescText");
            }
        }
        public static string ConditionCategoryTitleLabelText
        {
            get
            {
                return Reader.GetText("ConditionCategoryTitleLabelText");
            }
        }
        /// <summary>
        /// Help texts and their link captions come in pairs: FeildHelp with FeildHelpLinkText,
        /// FunctionHelp with FunctionHelpLinkText and OperatorHelp with OperatorHelpLinkText. Each
        /// pair is two separate lookups.
        /// </summary>
        public static string ConditionHelpLinkText
        {
            get
            {
                return Reader.GetText("ConditionHelpLinkText");
            }
        }
        public static string ConditionTypeTitleLabelText
        {
            get
            {
                return Reader.GetText("ConditionTypeTitleLabelText");
            }
        }
        /// <summary>
        /// The date-part names Day, Hour, Month, Weekday and Year are spread alphabetically through
        /// the class, and each is an independent key.
        /// </summary>
        public static string Day
        {
            get
            {
                return Reader.GetText("Day");
            }
        }
        public static string DefaultHelp
        {
            get
            {
                return Reader.GetText("DefaultHelp");
            }
        }
        /// <summary>
        /// DiffDays and DiffHours, like GetDate, GetTime and the To conversions below, are display
        /// names only; each getter returns text and performs no date or type work.
        /// </summary>
        public static string DiffDays
        {
            get
            {
                return Reader.GetText("DiffDays");
            }
        }
        public static string DiffHours
        {
            get
            {
                return Reader.GetText("DiffHours");
            }
        }
        public static string DividedBy
        {
            get
            {
                return Reader.GetText("DividedBy");
            }
        }
        public static string Division
        {
            get
            {
                return Reader.GetText("Division");
            }
        }
        /// <summary>
        /// EqualTo here and IsEqualTo further down are distinct keys. So are NotEqualTo and
        /// IsNotEqualTo, and the GreaterThan and LessThan forms with and without Is, so each
        /// wording can differ.
        /// </summary>
        public static string EqualTo
        {
            get
            {
                return Reader.GetText("EqualTo");
            }
        }
        /// <summary>
        /// Error texts such as ExpressionError, OperandTypeNotMatch, ParameterCountNotMatch and
        /// ParameterTypeNotMatch are returned as stored. Any placeholder in them is left for the
        /// caller.
        /// </summary>
        public static string ExpressionError
        {
            get
            {
                return Reader.GetText("ExpressionError");
            }
        }
        public static string ExpressionValidator_ErrorMessage
        {
            get
            {
                return Reader.GetText("ExpressionValidator_ErrorMessage");
            }
        }
        /// <summary>
        /// The key is spelled FeildHelp exactly, as are FeildHelpLeftStr, FeildHelpLinkText and
        /// FeildHelpRightStr. A resource entry under any other spelling would not be found by these
        /// getters.
        /// </summary>
        public static string FeildHelp
        {
            get
            {
                return Reader.GetText("FeildHelp");
            }
        }
        /// <summary>
        /// LeftStr and RightStr are fetched separately. How they are joined around the link caption
        /// is up to the caller.
        /// </summary>
        public static string FeildHelpLeftStr
        {
            get
            {
                return Reader.GetText("FeildHelpLeftStr");
            }
        }
        public static string FeildHelpLinkText
        {
            get
            {
                return Reader.GetText("FeildHelpLinkText");
            }
        }
        public static string FeildHelpRightStr
        {
            get
            {
                return Reader.GetText("FeildHelpRightStr");
            }
        }
        public static string FunctionHelp
        {
            get
            {
                return Reader.GetText("FunctionHelp");
            }
        }
        public static string FunctionHelpLinkText
        {
            get
            {
                return Reader.GetText("FunctionHelpLinkText");
            }
        }
        public static string GetDate
        {
            get
            {
                return Reader.GetText("GetDate");
            }
        }
        public static string GetTime
        {
            get
            {
                return Reader.GetText("GetTime");
            }
        }
        public static string GreaterThan
        {
            get
            {
                return Reader.GetText("GreaterThan");
            }
        }
        public static string GreaterThanOrEqualTo
        {
            get
            {
                return Reader.GetText("GreaterThanOrEqualTo");
            }
        }
        public static string Hour
        {
            get
            {
                return Reader.GetText("Hour");
            }
        }
        public static string If
        {
            get
            {
                return Reader.GetText("If");
            }
        }
        public static string In
        {
            get
            {
                return Reader.GetText("In");
            }
        }
        public static string IndexOf
        {
            get
            {
                return Reader.GetText("IndexOf");
            }
        }
        /// <summary>
        /// InsertColumn and InsertOperator here read from this set. OperatorPickerRes has its own
        /// InsertOperator key read from a different set, and ColumnPickerRes uses
        /// InsertColumnSelectionText.
        /// </summary>
        public static string InsertColumn
        {
            get
            {
                return Reader.GetText("InsertColumn");
            }
        }
        public static string InsertFunction
        {
            get
            {
                return Reader.GetText("InsertFunction");
            }
        }
        public static string InsertOperator
        {
            get
            {
                return Reader.GetText("InsertOperator");
            }
        }
        /// <summary>
        /// IsAPartOf, IsChanged and IsNot sit among the comparison keys but are separate entries
        /// with their own texts.
        /// </summary>
        public static string IsAPartOf
        {
            get
            {
                return Reader.GetText("IsAPartOf");
            }
        }
        public static string IsChanged
        {
            get
            {
                return Reader.GetText("IsChanged");
            }
        }
        public static string IsEqualTo
        {
            get
            {
                return Reader.GetText("IsEqualTo");
            }
        }
        public static string IsGreaterThan
        {
            get
            {
                return Reader.GetText("IsGreaterThan");
            }
        }
        public static string IsGreaterThanOrEqualTo
        {
            get
            {
                return Reader.GetText("IsGreaterThanOrEqualTo");
            }
        }
        public static string IsLessThan
        {
            get
            {
                return Reader.GetText("IsLessThan");
            }
        }
        public static string IsLessThanOrEqualTo
        {
            get
            {
                return Reader.GetText("IsLessThanOrEqualTo");
            }
        }
        public static string IsNot
        {
            get
            {
                return Reader.GetText("IsNot");
            }
        }
        public static string IsNotEqualTo
        {
            get
            {
                return Reader.GetText("IsNotEqualTo");
            }
        }
        /// <summary>
        /// IsNotListColumnErrorText and NotExistColumn are two different keys, so the two column
        /// errors can be worded independently.
        /// </summary>
        public static string IsNotListColumnErrorText
        {
            get
            {
                return Reader.GetText("IsNotListColumnErrorText");
            }
        }
        public static string LessThan
        {
            get
            {
                return Reader.GetText("LessThan");
            }
        }
        public static string LessThanOrEqualTo
        {
            get
            {
                return Reader.GetText("LessThanOrEqualTo");
            }
        }
        public static string ListViewLabelText
        {
            get
            {
                return Reader.GetText("ListViewLabelText");
            }
        }
        public static string LogicalAnd
        {
            get
            {
                return Reader.GetText("LogicalAnd");
            }
        }
        public static string LogicalNegation
        {
            get
            {
                return Reader.GetText("LogicalNegation");
            }
        }
        public static string LogicalOr
        {
            get
            {
                return Reader.GetText("LogicalOr");
            }
        }
        public static string Minus
        {
            get
            {
                return Reader.GetText("Minus");
            }
        }
        public static string Modulus
        {
            get
            {
                return Reader.GetText("Modulus");
            }
        }
        public static string Month
        {
            get
            {
                return Reader.GetText("Month");
            }
        }
        /// <summary>
        /// MoreNode, NullParameter and OperatorNeedMoreOperand are further message keys returned as
        /// stored, with nothing filled in by this class.
        /// </summary>
        public static string MoreNode
        {
            get
            {
                return Reader.GetText("MoreNode");
            }
        }
        public static string MultipledBy
        {
            get
            {
                return Reader.GetText("MultipledBy");
            }
        }
        public static string Multiplication
        {
            get
            {
                return Reader.GetText("Multiplication");
            }
        }
        public static string NotEqualTo
        {
            get
            {
                return Reader.GetText("NotEqualTo");
            }
        }
        public static string NotExistColumn
        {
            get
            {
                return Reader.GetText("NotExistColumn");
            }
        }
        public static string NullParameter
        {
            get
            {
                return Reader.GetText("NullParameter");
            }
        }
        public static string OperandTypeNotMatch
        {
            get
            {
                return Reader.GetText("OperandTypeNotMatch");
            }
        }
        public static string OperatorHelp
        {
            get
            {
                return Reader.GetText("OperatorHelp");
            }
        }
        public static string OperatorHelpLinkText
        {
            get
            {
                return Reader.GetText("OperatorHelpLinkText");
            }
        }
        public static string OperatorNeedMoreOperand
        {
            get
            {
                return Reader.GetText("OperatorNeedMoreOperand");
            }
        }
        public static string Or
        {
            get
            {
                return Reader.GetText("Or");
            }
        }
        public static string ParameterCountNotMatch
        {
            get
            {
                return Reader.GetText("ParameterCountNotMatch");
            }
        }
        public static string ParameterTypeNotMatch
        {
            get
            {
                return Reader.GetText("ParameterTypeNotMatch");
            }
        }
        public static string Plus
        {
            get
            {
                return Reader.GetText("Plus");
            }
        }
        /// <summary>
        /// Remainder and Modulus are distinct keys, as are SignNotMatch and the other mismatch
        /// messages.
        /// </summary>
        public static string Remainder
        {
            get
            {
                return Reader.GetText("Remainder");
            }
        }
        public static string SignNotMatch
        {
            get
            {
                return Reader.GetText("SignNotMatch");
            }
        }
        public static string SubString
        {
            get
            {
                return Reader.GetText("SubString");
            }
        }
        public static string Subtraction
        {
            get
            {
                return Reader.GetText("Subtraction");
            }
        }
        /// <summary>
        /// The key is spelled Sussceeful as it stands, and the resource entry must use that same
        /// spelling for this getter to find it.
        /// </summary>
        public static string Sussceeful
        {
            get
            {
                return Reader.GetText("Sussceeful");
            }
        }
        /// <summary>
        /// TestCondition and TestConditionButtonText are two keys, so a heading and a button
        /// caption can differ.
        /// </summary>
        public static string TestCondition
        {
            get
            {
                return Reader.GetText("TestCondition");
            }
        }
        public static string TestConditionButtonText
        {
            get
            {
                return Reader.GetText("TestConditionButtonText");
            }
        }
        public static string ToDateTime
        {
            get
            {
                return Reader.GetText("ToDateTime");
            }
        }
        public static string ToInt
        {
            get
            {
                return Reader.GetText("ToInt");
            }
        }
        public static string ToLower
        {
            get
            {
                return Reader.GetText("ToLower");
            }
        }
        public static string ToNumber
        {
            get
            {
                return Reader.GetText("ToNumber");
            }
        }
        public static string ToPeople
        {
            get
            {
                return Reader.GetText("ToPeople");
            }
        }
        public static string ToUpper
        {
            get
            {
                return Reader.GetText("ToUpper");
            }
        }
        public static string Weekday
        {
            get
            {
                return Reader.GetText("Weekday");
            }
        }
        public static string Year
        {
            get
            {
                return Reader.GetText("Year");
            }
        }
        /// <summary>
        /// HelpTip and IsNull come after Year out of alphabetical order; where a property sits has
        /// no effect on its lookup.
        /// </summary>
        public static string HelpTip
        {
            get
            {
                return Reader.GetText("HelpTip");
            }
        }
        /// <summary>
        /// This key matches the name IsNullFunction gives its node through
        /// ExpressionFunction.IsNull only in spelling. The getter returns the localized text, not a
        /// node name.
        /// </summary>
        public static string IsNull
        {
            get
            {
                return Reader.GetText("IsNull");
            }
        }
    }
}
