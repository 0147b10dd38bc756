using System;
using System.Collections.Generic;
using ElriFen.SharePoint.ExpressionParser;

namespace ElriFen.Core.Calculator
{
    /// <summary>
    /// What a condition may use, for the Calculator API over 029's expression parser: the bracketed names
    /// that are keywords rather than columns ([Me], [Now] ...), and the functions it may call.
    /// </summary>
    public class AnalizerConfiguration
    {
        private readonly List<string> keyWords = new List<string>();
        private readonly HashSet<string> functions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public void RegistKeyWords(string[] names)
        {
            foreach (string name in names)
            {
                if (!keyWords.Contains(name))
                {
                    keyWords.Add(name);
                }
            }
        }

        public void RegistFunctions(IEnumerable<string> names)
        {
            foreach (string name in names)
            {
                functions.Add(name);
            }
        }

        public bool IsFunctionRegisted(string name)
        {
            return functions.Contains(name);
        }

        /// <summary>
        /// The keywords as the column formatters take them.
        /// </summary>
        public ElriFen.SharePoint.ExpressionParser.KeyWords KeyWords
        {
            get { return new ElriFen.SharePoint.ExpressionParser.KeyWords(new string[0], keyWords.ToArray()); }
        }
    }

    /// <summary>
    /// Configurations of the Calculator API.
    /// </summary>
    public static class ConfigurationManager
    {
        /// <summary>
        /// No keywords yet, and every function of the parser but the user functions (see TypeUser).
        /// </summary>
        public static AnalizerConfiguration CreateDefaultConfiguration()
        {
            AnalizerConfiguration configuration = new AnalizerConfiguration();
            List<string> names = new List<string>();
            foreach (string name in FunctionNode.AllFunctionNames)
            {
                if (!ElriFen.SharePoint.Calculator.Type.TypeUser.RelatedFunctions.Contains(name))
                {
                    names.Add(name);
                }
            }
            configuration.RegistFunctions(names);
            return configuration;
        }
    }

    /// <summary>
    /// Escaping of list and column names inside a condition's brackets.
    /// </summary>
    public class KeyWords : ElriFen.SharePoint.ExpressionParser.KeyWords
    {
        public KeyWords(string[] preNodeKeyWords, string[] columnKeyWords)
            : base(preNodeKeyWords, columnKeyWords)
        {
        }

        public static string Escape(string text)
        {
            return SpecialCharsEncode(text);
        }
    }
}
