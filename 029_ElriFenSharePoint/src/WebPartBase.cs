/*
 * Base web part that runs code blocks through TryCatch and, once a block has failed, renders the
 * recorded exception in place of its normal output.
 */
using System;
using ElriFen.Common;

namespace ElriFen.SharePoint
{
    public class WebPartBase : Microsoft.SharePoint.WebPartPages.WebPart
    {
        private bool errorThrowed = false;
        private bool ErrorThrowed
        {
            get
            {
                return errorThrowed;
            }
        }

        private Exception error;

        public void TryCatch(ElriFen.Common.TryCatch.CodeToRun code)
        {
            // After the first error, later blocks are skipped and the first exception stays
            // recorded.
            if (!this.ErrorThrowed)
            {
                ElriFen.Common.TryCatch.Run(code, ex =>
                {
                    errorThrowed = true;
                    error = ex;
                });
            }
        }

        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            // ErrorWriter with ErrorStyle.Detailed formats the error; base.Render runs only when
            // nothing has failed.
            if (ErrorThrowed && error != null)
            {
                ErrorWriter ew = new ErrorWriter(ErrorStyle.Detailed);
                ew.Write(error);
                writer.Write(ew.ToString());
            }
            else
            {
                base.Render(writer);
            }
        }
    }
}
