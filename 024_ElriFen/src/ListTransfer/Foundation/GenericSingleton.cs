namespace ElriFen.ListTransfer.Foundation
{
    /// <summary>ElriFen.ListManagement.Core.GenericSingleton under the name that 007 reaches; Current is the same instance.</summary>
    public class GenericSingleton<T> : global::ElriFen.ListManagement.Core.GenericSingleton<T> where T : new()
    {
        protected GenericSingleton()
        {
        }
    }
}
