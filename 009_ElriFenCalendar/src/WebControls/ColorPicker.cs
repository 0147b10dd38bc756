using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Reflection;
using System.Drawing;

namespace ElriFen.Calendar.WebControls
{
    [ToolboxData("<{0}:ColorPicker runat=server></{0}:ColorPicker>")]
    public class ColorPicker : DropDownList
    {
        /// <summary>
        /// This is the value written into the first list item. It is hex, like every other item
        /// value.
        /// </summary>
        static readonly string DefaultColor = "#DBFAD0";

        public string SelectedColor
        {
            get { return this.SelectedValue; }
            set { this.SelectedValue = value; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The list is built in OnInit, before view state and posted data are applied, so an
            // incoming SelectedValue can match an item.
            InitColorList();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Item values are hex strings, so the browser can recolour the box directly without a
            // postback.
            this.Attributes["onchange"] = "this.style.backgroundColor = this.options[this.selectedIndex].value;";
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // The background is set at render time so the box shows the selected colour on first
            // load and after every postback.
            this.Style[HtmlTextWriterStyle.BackgroundColor] = this.SelectedValue;
            base.Render(writer);
        }

        ///<summary> 
        /// Load the colors (as Hex) and add them to the DropDownList (ignoring the non-colors) 
        /// </summary> 
        private void InitColorList()
        {
            int previous = 0;

            //get an array of all colors held in 'KnownColors' enumeration 
            string[] colorNames = Enum.GetNames(typeof(KnownColor));

            //we also need to be able to skip the non-colors in the enum, so we get all colors from 'SystemColors' 
            string[] systemColors = new string[typeof(SystemColors).GetProperties().Length];
            // The system colour names are collected so the loop below can exclude them, leaving
            // only named web colours.
            foreach (PropertyInfo p in typeof(SystemColors).GetProperties())
                systemColors[previous++] = p.Name;

            foreach (string colorName in colorNames)
            {
                //now we only want to add colors that aren't in 'SystemColors'
                if (Array.IndexOf(systemColors, colorName) < 0 && !colorName.Equals("Transparent"))
                {
                    string contrastColor;
                    // Text is empty on purpose, so each item is identified only by its background
                    // colour.
                    ListItem li = new ListItem(string.Empty, colorName);

                    //get the RGB color from known color's name 
                    System.Drawing.Color color = System.Drawing.Color.FromName(li.Value);
                    // The weights are the standard luma formula and 127.5 is half of 255. Pure
                    // blue (0,0,255) gives 29.07, so it gets white text, while yellow (255,255,0)
                    // gives 225.9 and gets black.
                    contrastColor = 0.299 * color.R + 0.587 * color.G + 0.114 * color.B < 127.5 ? "white" : "black";

                    //set color of the drop-down items to the color they represent and set contrasting text color
                    string css = string.Format("background-color:{0}; color:{1};", li.Value, contrastColor);
                    li.Attributes.Add("style", css);

                    //translate the colors name to its OLE equivalent value 
                    int oleColor = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromName(li.Value));

                    //convert the color to its Hex representation 
                    li.Value = string.Format("#{0}", Convert.ToString(System.Drawing.Color.FromName(li.Value).ToArgb(), 16).PadLeft(8, '0').Substring(2, 6).ToUpper());

                    //add the item 
                    this.Items.Add(li);
                }
            }

            // The first listed colour's value is replaced by the default. The list is never empty
            // in practice, but an empty list would make this index throw.
            this.Items[0].Value = DefaultColor;
        }
    }
}
