namespace ElriFen.PermissionBoost {
    
    
    public partial class ItemPermissionControl {
        
        /// <summary>
        /// ItemPermissionValidator control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.CustomValidator ItemPermissionValidator;
        
        /// <summary>
        /// ItemRoleTitleLabel control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.Label ItemRoleTitleLabel;
        
        /// <summary>
        /// ItemRoleList control.
        /// </summary>
        /// <remarks>
        /// Auto-generated field.
        /// To modify move field declaration from designer file to code-behind file.
        /// </remarks>
        protected global::System.Web.UI.WebControls.CheckBoxList ItemRoleList;
    }
}
