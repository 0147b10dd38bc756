namespace ElriFen.PermissionBoost {
	
	
	/// <summary>
	/// RedirectPageForm class.
	/// </summary>
	/// <remarks>
	/// Auto-generated class.
	/// </remarks>
	public partial class RedirectPageForm {
		
		/// <summary>
		/// ViewPermissionLabel control.
		/// </summary>
		/// <remarks>
		/// Auto-generated field.
		/// To modify move field declaration from designer file to code-behind file.
		/// </remarks>
		protected global::System.Web.UI.WebControls.Label ViewPermissionLabel;
		
		/// <summary>
		/// NextAvailableViewLink control.
		/// </summary>
		/// <remarks>
		/// Auto-generated field.
		/// To modify move field declaration from designer file to code-behind file.
		/// </remarks>
		protected global::System.Web.UI.WebControls.HyperLink NextAvailableViewLink;
		
		/// <summary>
		/// BackToSiteLink control.
		/// </summary>
		/// <remarks>
		/// Auto-generated field.
		/// To modify move field declaration from designer file to code-behind file.
		/// </remarks>
		protected global::System.Web.UI.WebControls.HyperLink BackToSiteLink;
	}
}
