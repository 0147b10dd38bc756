namespace ElriFen.PermissionBoost {
    
    
    public partial class PeopleRecipientControl {
        
        /// <summary>
        /// PeopleEditor 控件。
        /// </summary>
        /// <remarks>
        /// 自动生成的字段。
        /// 若要进行修改，请将字段声明从设计器文件移到代码隐藏文件。
        /// </remarks>
        protected global::Microsoft.SharePoint.WebControls.PeopleEditor PeopleEditor;
    }
}
