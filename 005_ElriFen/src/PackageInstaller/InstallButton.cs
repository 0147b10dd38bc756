/*
 * Provides a Panel-based push button whose caption sits in a child Label docked to fill it, so
 * mouse input lands on the label first. The label's handlers pass each event on to this panel's
 * own overrides, which pick a background image from the current ButtonSize and pressed state. A
 * pressed flag is set on left mouse-down and cleared on left mouse-up; while set, hover cannot
 * overwrite the pressed image. The label's Click is raised again as the panel's Click, which is
 * what outside subscribers receive. Reset changes caption and size together.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
namespace ElriFen.PackageInstaller
{
    public class InstallButton : Panel
    {
        private bool buttonPressDown = false;
        private Label ButtonTextLabel;

        /// <summary>
        /// The enum's integer value is also used by Reset as the width in pixels, and it selects
        /// which image set the mouse handlers apply.
        /// </summary>
        private ImageButtonSize buttonSize;
        public ImageButtonSize ButtonSize
        {
            get { return buttonSize; }
            set { buttonSize = value; }
        }

        /// <summary>
        /// The button starts as Large with the large image. Setting ButtonSize afterwards does not
        /// change the image until the next mouse event or Reset.
        /// </summary>
        public InstallButton()
        {

            ButtonTextLabel = new Label();
            ButtonTextLabel.Font = new System.Drawing.Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            ButtonTextLabel.TextAlign = ContentAlignment.MiddleCenter;
            ButtonTextLabel.AutoSize = false;
            ButtonTextLabel.Dock = DockStyle.Fill;
            ButtonTextLabel.MouseDown += new MouseEventHandler(ButtonTextLabel_MouseDown);
            ButtonTextLabel.MouseUp += new MouseEventHandler(ButtonTextLabel_MouseUp);
            ButtonTextLabel.MouseLeave += new EventHandler(ButtonTextLabel_MouseLeave);
            ButtonTextLabel.MouseHover += new EventHandler(ButtonTextLabel_MouseHover);
            ButtonTextLabel.Click += new EventHandler(ButtonTextLabel_Click);
            this.Controls.Add(ButtonTextLabel);

            this.ButtonSize = ImageButtonSize.Large;

            this.BackgroundImage = Properties.Resources.largebutton;
            this.BackgroundImageLayout = ImageLayout.Stretch;

            this.SetStyle(ControlStyles.DoubleBuffer, true);
        }

        /// <summary>
        /// Calls base.OnClick with the label's own event arguments to raise this panel's Click. For
        /// a mouse click those arguments carry the mouse button, so a subscriber's left-button
        /// check can pass.
        /// </summary>
        private void ButtonTextLabel_Click(object sender, EventArgs e)
        {
            base.OnClick(e);
        }

        private void ButtonTextLabel_MouseHover(object sender, EventArgs e)
        {
            OnMouseHover(e);
        }

        private void ButtonTextLabel_MouseLeave(object sender, EventArgs e)
        {
            OnMouseLeave(e);
        }

        private void ButtonTextLabel_MouseUp(object sender, MouseEventArgs e)
        {
            OnMouseUp(e);
        }

        private void ButtonTextLabel_MouseDown(object sender, MouseEventArgs e)
        {
            OnMouseDown(e);
        }

        /// <summary>
        /// Moves the control left by the new enum value minus the old one, while Width becomes the
        /// new value, so the right edge stays put when Width matched the old size. For example, a
        /// new value 60 larger lowers X by 60 and widens the button by 60. A negative difference
        /// moves it right. Medium sets no background image.
        /// </summary>
        public void Reset(string text, ImageButtonSize size)
        {
            ImageButtonSize oldSize = this.ButtonSize;
            int sizeDif = (int)size - (int)oldSize;// dif between old and new size.

            this.ButtonTextLabel.Text = text;
            this.ButtonSize = size;

            this.Location = new Point(this.Location.X - sizeDif, this.Location.Y);

            switch (this.ButtonSize)
            {
                case ImageButtonSize.Small:
                    this.Width = (int)ImageButtonSize.Small;
                    this.BackgroundImage = Properties.Resources.smallbutton;
                    break;
                case ImageButtonSize.Medium:
                    this.Width = (int)ImageButtonSize.Medium;
                    this.BackgroundImage = null;
                    break;
                case ImageButtonSize.Large:
                    this.Width = (int)ImageButtonSize.Large;
                    this.BackgroundImage = Properties.Resources.largebutton;
                    break;
            }
        }

        /// <summary>
        /// A left release shows the hover image rather than the normal one, because the pointer is
        /// still over the button. Other buttons only reach the base handler.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if (IsLeftButton(e))
            {
                switch (ButtonSize)
                {
                    case ImageButtonSize.Small:
                        this.BackgroundImage = Properties.Resources.smallbuttonhover;
                        break;
                    case ImageButtonSize.Medium:
                        this.BackgroundImage = null;
                        break;
                    case ImageButtonSize.Large:
                        this.BackgroundImage = Properties.Resources.largebuttonhover;
                        break;
                }

                buttonPressDown = false;
            }
        }

        /// <summary>
        /// Non-left presses are dropped here, so the base MouseDown event is never raised for them.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (IsLeftButton(e))
            {
                buttonPressDown = true;

                base.OnMouseDown(e);
                switch (ButtonSize)
                {
                    case ImageButtonSize.Small:
                        this.BackgroundImage = Properties.Resources.smallbuttonpressdown;
                        break;
                    case ImageButtonSize.Medium:
                        this.BackgroundImage = null;
                        break;
                    case ImageButtonSize.Large:
                        this.BackgroundImage = Properties.Resources.largebuttonpressdown;
                        break;
                }
            }

        }

        /// <summary>
        /// Leaving always restores the normal image, but it does not clear the pressed flag.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            switch (ButtonSize)
            {
                case ImageButtonSize.Small:
                    this.BackgroundImage = Properties.Resources.smallbutton;
                    break;
                case ImageButtonSize.Medium:
                    this.BackgroundImage = null;
                    break;
                case ImageButtonSize.Large:
                    this.BackgroundImage = Properties.Resources.largebutton;
                    break;
            }
        }

        /// <summary>
        /// Hover is ignored while the left button is held, so the pressed image stays visible.
        /// </summary>
        protected override void OnMouseHover(EventArgs e)
        {
            base.OnMouseHover(e);
            if (!buttonPressDown)
            {
                switch (ButtonSize)
                {
                    case ImageButtonSize.Small:
                        this.BackgroundImage = Properties.Resources.smallbuttonhover;
                        break;
                    case ImageButtonSize.Medium:
                        this.BackgroundImage = null;
                        break;
                    case ImageButtonSize.Large:
                        this.BackgroundImage = Properties.Resources.largebuttonhover;
                        break;
                }
            }
        }

        private bool IsLeftButton(EventArgs e)
        {
            MouseEventArgs me = e as MouseEventArgs;

            return me != null && me.Button == MouseButtons.Left;
        }
    }
}
