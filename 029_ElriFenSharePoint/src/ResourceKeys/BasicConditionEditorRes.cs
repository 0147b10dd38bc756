/*
 * Exposes the basic condition editor's localized strings as static properties, each passing its
 * key to a reader for the resource set named BasicConditionEditorRes. The class is internal, so
 * these texts are reachable only from inside this assembly. The private Reader at the end fetches
 * the reader from InternalResourceManager.Manager on every property read, and nothing is cached
 * here. Each key is a literal matching its property name.
 */
namespace ElriFen.SharePoint.ResourceKeys
{
    internal class BasicConditionEditorRes
    {
        /// <summary>
        /// Set name shared by every getter below. Changing it moves every lookup in this class to
        /// another set at once.
        /// </summary>
        private static readonly string resourceFileName = "BasicConditionEditorRes";

        public static string AddCondition
        {
            get
            {
                return Reader.GetText("AddCondition");
            }
        }

        public static string AddGroup
        {
            get
            {
                return Reader.GetText("AddGroup");
            }
        }

        /// <summary>
        /// BeginsWith and Contains, like the comparison keys Eq, Neq, Gt, Geq, Lt and Leq below,
        /// are read from this set. They are separate from the comparison texts in
        /// AdvancedConditionEditorRes.
        /// </summary>
        public static string BeginsWith
        {
            get
            {
                return Reader.GetText("BeginsWith");
            }
        }

        public static string ClearAll
        {
            get
            {
                return Reader.GetText("ClearAll");
            }
        }

        public static string Contains
        {
            get
            {
                return Reader.GetText("Contains");
            }
        }

        /// <summary>
        /// CustomValue and CustomValueGroup are separate keys, so an entry and its group heading
        /// can be worded differently.
        /// </summary>
        public static string CustomValue
        {
            get
            {
                return Reader.GetText("CustomValue");
            }
        }

        public static string CustomValueGroup
        {
            get
            {
                return Reader.GetText("CustomValueGroup");
            }
        }

        public static string DeleteTip
        {
            get
            {
                return Reader.GetText("DeleteTip");
            }
        }

        public static string EmptyText
        {
            get
            {
                return Reader.GetText("EmptyText");
            }
        }

        public static string Eq
        {
            get
            {
                return Reader.GetText("Eq");
            }
        }

        public static string Geq
        {
            get
            {
                return Reader.GetText("Geq");
            }
        }

        public static string Gt
        {
            get
            {
                return Reader.GetText("Gt");
            }
        }

        public static string InitialText
        {
            get
            {
                return Reader.GetText("InitialText");
            }
        }

        /// <summary>
        /// InvalidateMsg and the Invalid keys that follow are returned as stored. GetText receives
        /// only the key, so any placeholder in these texts must be filled by the caller.
        /// </summary>
        public static string InvalidateMsg
        {
            get
            {
                return Reader.GetText("InvalidateMsg");
            }
        }

        public static string InvalidBoolean
        {
            get
            {
                return Reader.GetText("InvalidBoolean");
            }
        }

        public static string InvalidDateFormat
        {
            get
            {
                return Reader.GetText("InvalidDateFormat");
            }
        }

        public static string InvalidField
        {
            get
            {
                return Reader.GetText("InvalidField");
            }
        }

        public static string InvalidNumber
        {
            get
            {
                return Reader.GetText("InvalidNumber");
            }
        }

        public static string InvalidUser
        {
            get
            {
                return Reader.GetText("InvalidUser");
            }
        }

        public static string Leq
        {
            get
            {
                return Reader.GetText("Leq");
            }
        }

        public static string Lt
        {
            get
            {
                return Reader.GetText("Lt");
            }
        }

        /// <summary>
        /// MsgDelete and DeleteTip are two independent keys; changing one leaves the other as it
        /// was.
        /// </summary>
        public static string MsgDelete
        {
            get
            {
                return Reader.GetText("MsgDelete");
            }
        }

        public static string Neq
        {
            get
            {
                return Reader.GetText("Neq");
            }
        }

        public static string NoneText
        {
            get
            {
                return Reader.GetText("NoneText");
            }
        }

        /// <summary>
        /// SelectDate, SelectPeople and Today are plain captions; each getter returns text only and
        /// does no date or user lookup.
        /// </summary>
        public static string SelectDate
        {
            get
            {
                return Reader.GetText("SelectDate");
            }
        }

        public static string SelectPeople
        {
            get
            {
                return Reader.GetText("SelectPeople");
            }
        }

        public static string Today
        {
            get
            {
                return Reader.GetText("Today");
            }
        }

        public static string Ok
        {
            get
            {
                return Reader.GetText("Ok");
            }
        }
        public static string Cancel
        {
            get
            {
                return Reader.GetText("Cancel");
            }
        }


        /// <summary>
        /// Sits last but is used by every getter above. The static resourceFileName field is
        /// initialised before any static member of the class runs, so placement does not matter.
        /// </summary>
        private static PRIBENIXResourceReader Reader
        {
            get { return InternalResourceManager.Manager.GetResourceReader(resourceFileName); }
        }
    }
}
