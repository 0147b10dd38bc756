namespace ElriFen.EnterpriseSolution.Resources
{
    /// <summary>
    /// The site's interface texts under the namespace the site's code imports; the texts are those of Resources.UIResource
    /// (App_GlobalResources/UIResource.resx).
    /// </summary>
    internal class UIResource : global::Resources.UIResource
    {
    }
}
