namespace ElriFen.PermissionBoost {
	
	
	/// <summary>
	/// RedirectPageSettingControl control.
	/// </summary>
	public partial class RedirectPageSettingControl {
		
		/// <summary>
		/// RedirectPageSettingLabel control.
		/// </summary>
		/// <remarks>
		/// Auto-generated field.
		/// To modify move field declaration from designer file to code-behind file.
		/// </remarks>
		protected global::System.Web.UI.WebControls.Label RedirectPageSettingLabel;
		
		/// <summary>
		/// EnableRedirectPageCheckBox control.
		/// </summary>
		/// <remarks>
		/// Auto-generated field.
		/// To modify move field declaration from designer file to code-behind file.
		/// </remarks>
		protected global::System.Web.UI.WebControls.CheckBox EnableRedirectPageCheckBox;

		/// <summary>
		/// ViewUnavailableMsgLabel control.
		/// </summary>
		/// <remarks>
		/// Auto-generated field.
		/// To modify move field declaration from designer file to code-behind file.
		/// </remarks>
		protected global::System.Web.UI.WebControls.Label ViewUnavailableMsgLabel;
		
		/// <summary>
		/// ViewUnavailableMsgTextBox control.
		/// </summary>
		/// <remarks>
		/// Auto-generated field.
		/// To modify move field declaration from designer file to code-behind file.
		/// </remarks>
		protected global::System.Web.UI.WebControls.TextBox ViewUnavailableMsgTextBox;
		
		/// <summary>
		/// AllViewUnavailableMsgLabel control.
		/// </summary>
		/// <remarks>
		/// Auto-generated field.
		/// To modify move field declaration from designer file to code-behind file.
		/// </remarks>
		protected global::System.Web.UI.WebControls.Label AllViewUnavailableMsgLabel;
		
		/// <summary>
		/// AllViewUnavailableMsgTextBox control.
		/// </summary>
		/// <remarks>
		/// Auto-generated field.
		/// To modify move field declaration from designer file to code-behind file.
		/// </remarks>
		protected global::System.Web.UI.WebControls.TextBox AllViewUnavailableMsgTextBox;
		
		/// <summary>
		/// NextViewButtonMsgLabel control.
		/// </summary>
		/// <remarks>
		/// Auto-generated field.
		/// To modify move field declaration from designer file to code-behind file.
		/// </remarks>
		protected global::System.Web.UI.WebControls.Label NextViewButtonMsgLabel;
		
		/// <summary>
		/// NextViewButtonMsgTextBox control.
		/// </summary>
		/// <remarks>
		/// Auto-generated field.
		/// To modify move field declaration from designer file to code-behind file.
		/// </remarks>
		protected global::System.Web.UI.WebControls.TextBox NextViewButtonMsgTextBox;
		
		/// <summary>
		/// HomePageButtonMsgLabel control.
		/// </summary>
		/// <remarks>
		/// Auto-generated field.
		/// To modify move field declaration from designer file to code-behind file.
		/// </remarks>
		protected global::System.Web.UI.WebControls.Label HomePageButtonMsgLabel;
		
		/// <summary>
		/// HomePageButtonMsgTextBox control.
		/// </summary>
		/// <remarks>
		/// Auto-generated field.
		/// To modify move field declaration from designer file to code-behind file.
		/// </remarks>
		protected global::System.Web.UI.WebControls.TextBox HomePageButtonMsgTextBox;
	}
}
