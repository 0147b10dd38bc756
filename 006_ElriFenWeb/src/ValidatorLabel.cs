using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ElriFen.Web
{
	/// <summary>
	/// Label used for validator display.
	/// </summary>
	public class ValidatorLabel : Label
	{
		/// <summary>
		/// Starts empty so the label renders hidden until a message is set.
		/// </summary>
		private string errorMessage = string.Empty;

		public ValidatorLabel()
		{
			this.ForeColor = System.Drawing.Color.Red;
		}

		/// <summary>
		/// Error message exposed via ToolTip.
		/// </summary>
		public string ErrorMessage
		{
			get { return errorMessage; }
			set { errorMessage = value; }
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// Show message only when not empty, otherwise hide the label
			if (!string.IsNullOrEmpty(errorMessage))
			{
				this.ToolTip = errorMessage; // Expose error message via ToolTip.
				// The label stays in the markup and is hidden with CSS, so removing the display
				// style makes it visible again on a later postback.
				this.Style.Remove("display");
			}
			else this.Style["display"] = "none";
		}
	}
}
