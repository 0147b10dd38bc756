using System;

namespace ElriFen.License
{
    /// <summary>
    /// Names the product an assembly belongs to; RedirectControl puts the name in the licence centre's URL.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    public sealed class ProductInfoAttribute : Attribute
    {
        public ProductInfoAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
