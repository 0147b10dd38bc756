using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.WebControls;

namespace ElriFen.SharePoint.WebControls
{
    /// <summary>
    /// This class is an assitance class for creating a web from grid with the Microsoft-DateTimeControl.
    /// </summary>
    public class DatePicker : DateTimeControl
    {
		/// <summary>
		/// Gets or sets the IsCallback property.
		/// </summary>
		/// <value>true if the container is in a IsCallback state; otherwise false. The default value is true.</value>
		public virtual bool ContainerIsCallback
		{
			get
			{
				return this.containerIsCallback;
			}
			set
			{
				this.containerIsCallback = value;
			}
		}
		private bool containerIsCallback = true;


		/// <summary>
		/// This function tells the webcontrol to render its own HTML.
		/// </summary>
		/// <param name="writer">A HtmlTextWriter object. </param>
		protected override void Render(HtmlTextWriter writer)
		{
			// When ContainerIsCallback is false nothing is rendered. OnPreRender is invoked
			// directly so that its preparation always happens just before the date control writes
			// its markup.
			if (this.ContainerIsCallback)
			{
				this.OnPreRender(new EventArgs());
				base.Render(writer);
			}
		}
    }
}
