namespace ElriFen.ListManagement.Ribbon
{
    /// <summary>
    /// The ribbon controls' short name for the Basic common texts (CustomSetting reads Common.ActionDocumentSettings_Title
    /// and Common.RibbonGroupSettingDescription): the resource class SPB_ElriFen_ListManagement_Basic_Common, whose
    /// static texts a derived class reaches under its own name.
    /// </summary>
    internal class Common : Basic.Resource.SPB_ElriFen_ListManagement_Basic_Common
    {
    }
}
