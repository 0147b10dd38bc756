/*
 * Shows a fixed-size close glyph as a Label that swaps between normal, hover and pressed images,
 * and ends the whole application on a left click. A pressed flag is set on left mouse-down and
 * cleared on left mouse-up. While it is set, a hover event cannot replace the pressed image.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElriFen.PackageInstaller
{
    public class CloseButton : Label
    {
        private const int WIDTH = 37;
        private const int HEIGHT = 28;

        private bool buttonPressDown = false;

        public CloseButton()
        {
            Image = Properties.Resources.close;
            this.BackColor = Color.Transparent;
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.UserPaint, true);
        }

        /// <summary>
        /// Size and text are set again on every paint, so any width, height, AutoSize or Text set
        /// by a designer or caller goes back to 37×28 with no text before the image is drawn.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            this.AutoSize = false;
            this.Width = WIDTH;
            this.Height = HEIGHT;
            this.Text = string.Empty;

            base.OnPaint(e);
        }

        /// <summary>
        /// Application.Exit closes every form of the application, not only the form that hosts this
        /// button.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (IsLeftButton(e))
            {
                Application.Exit();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (IsLeftButton(e))
            {
                buttonPressDown = false;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (IsLeftButton(e))
            {
                buttonPressDown = true;
                this.Image = Properties.Resources.closepressdown;
            }
        }

        protected override void OnMouseHover(EventArgs e)
        {
            base.OnMouseHover(e);
            if (!buttonPressDown)
            {
                this.Image = Properties.Resources.closehover;
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            this.Image = Properties.Resources.close;
        }

        /// <summary>
        /// Arguments that are not MouseEventArgs return false, so only the left mouse button
        /// counts.
        /// </summary>
        private bool IsLeftButton(EventArgs e)
        {
            MouseEventArgs me = e as MouseEventArgs;

            return me != null && me.Button == MouseButtons.Left;
        }
    }
}
