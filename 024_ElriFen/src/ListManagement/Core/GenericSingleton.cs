using System;

namespace ElriFen.ListManagement.Core
{
    /// <summary>
    /// One shared instance of T per application domain, made on first use of Current.
    /// </summary>
    public class GenericSingleton<T> where T : new()
    {
        private static readonly Lazy<T> instance = new Lazy<T>(() => new T());

        protected GenericSingleton()
        {
        }

        public static T Current
        {
            get { return instance.Value; }
        }
    }
}
