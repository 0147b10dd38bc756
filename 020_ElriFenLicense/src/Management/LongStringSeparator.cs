/*
 * Breaks long strings for display by inserting a separator after every fixed number of characters,
 * and strips the separator again on decode. The shared Instance uses the default of "<br/>" every
 * 41 characters, while the second constructor lets callers choose both values.
 */
using System;
using System.Text;

namespace ElriFen.License.Management
{
    /// <summary>
    /// 长字符分隔工具
    /// </summary>
    public class LongStringSeparator
    {
        #region 内部静态（共享）属性
        /// <summary>
        /// 单例实例。
        /// </summary>
        private static LongStringSeparator instance;
        #endregion

        #region 私有字段

        private string separator;
        private int maxChar;

        #endregion

        #region 构造

        internal LongStringSeparator()
        {
            this.separator = "<br/>";
            this.maxChar = 41;
        }

        /// <summary>
        /// maxCharCount must be greater than zero, because LongStringEncode takes the running count
        /// modulo it.
        /// </summary>
        internal LongStringSeparator(int maxCharCount, string separator)
        {
            this.separator = separator;
            this.maxChar = maxCharCount;
        }

        #endregion

        #region 内部静态（共享）属性

        /// <summary>
        /// Created on first use with the default settings; the lock on synObj and the second null
        /// check ensure that concurrent first calls construct only one instance.
        /// </summary>
        internal static LongStringSeparator Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (synObj)
                    {
                        if (instance == null)
                        {
                            instance = new LongStringSeparator();
                        }
                    }
                }

                return instance;
            }
        }
        #endregion

        internal string LongStringEncode(string longString)
        {
            if (string.IsNullOrEmpty(longString))
            {
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            char[] chars = longString.ToCharArray();

            int count = 0;
            foreach (var c in chars)
            {
                sb.Append(c);
                count++;
                // No separator follows the final character. A 90-character input gets separators
                // after characters 41 and 82, while an input of exactly 82 characters gets one
                // only after 41.
                if (count % this.maxChar == 0 && count < chars.Length)
                {
                    sb.Append(this.separator);
                }

            }

            return sb.ToString();
        }

        internal string LongStringDecode(string longString)
        {
            if (string.IsNullOrEmpty(longString))
            {
                return string.Empty;
            }

            // Every occurrence is removed, so the result matches the original only if the original
            // itself contained no separator text.
            return longString.Replace(this.separator, "");
        }


        #region 私有静态（共享）字段
        private static object synObj = new object();
        #endregion
    }
}
