using Microsoft.SharePoint;

namespace ElriFen.SharePoint.Calculator
{
    /// <summary>
    /// The web, list and item a condition is computed on.
    /// </summary>
    public class CalculatorContext
    {
        public SPWeb Web { get; set; }

        public SPList List { get; set; }

        public SPItem Item { get; set; }
    }
}
