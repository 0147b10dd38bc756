/*
 * Wires up a multi-value picker whose parts are declared elsewhere in the same naming container
 * and found by ID rather than created here. The parts are a search box, candidate and result
 * lists, add and remove buttons and a container. CreateChildControls locates them, adds two hidden
 * inputs to the container for option data and the selected value, and registers the picker script;
 * OnInit and OnLoad force this early. OnPreRender sets the lists' titles and records every part's
 * client ID on the container. Render writes nothing, since the parts render where they are
 * declared.
 */
using System;
using System.Linq;
using System.Text;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using System.Web;
using Microsoft.SharePoint;
using ElriFen.CrossSiteLookup.Resource;
using ElriFen.CrossSiteLookup.Utilities;

namespace ElriFen.CrossSiteLookup.WebControls
{
    public class MultiItemPicker : LookupValueSelectControl
    {
        protected static string SEARCH_CONTROL = "SearchControl";
        protected static string MULTI_LOOKUP_PICKER_CONTROL = "MultiLookupPickerControl";
        protected static string DATA_CONTROL = "DataControl";
        protected static string INITIAL_CONTROL = "InitialControl";
        protected static string CANDIDATE_CONTROL = "CandidateControl";
        protected static string ADD_CONTROL = "AddControl";
        protected static string REMOVE_CONTROL = "RemoveControl";
        protected static string RESULT_CONTROL = "ResultControl";        
        private string m_addButtonId;
        /// <summary>
        /// The ID setters reject null. The IDs must be set before Init, when CreateChildControls
        /// searches for them.
        /// </summary>
        public string AddButtonId
        {
            get { return m_addButtonId; }
            set
            {
                if (null == value)
                {
                    throw new ArgumentNullException("value");
                }

                m_addButtonId = value;
            }
        }
        /// <summary>
        /// Always reports true; assignments are ignored.
        /// </summary>
        public bool AlwaysAllowRemove
        {
            get { return true; }
            set { }
        }
        private string m_candidateControlId;
        public string CandidateControlId
        {
            get { return m_candidateControlId; }
            set
            {
                if (null == value)
                {
                    throw new ArgumentNullException("value");
                }

                m_candidateControlId = value;
            }
        }

        private string m_removeButtonId;
        public string RemoveButtonId
        {
            get { return m_removeButtonId; }
            set
            {
                if (null == value)
                {
                    throw new ArgumentNullException("value");
                }

                m_removeButtonId = value;
            }
        }

        private string m_resultControlId;
        public string ResultControlId
        {
            get { return m_resultControlId; }
            set
            {
                if (null == value)
                {
                    throw new ArgumentNullException("value");
                }

                m_resultControlId = value;
            }
        }

        private string m_searchTextBoxId;
        public string SearchTextBoxId
        {
            get { return m_searchTextBoxId; }
            set
            {
                if (null == value)
                {
                    throw new ArgumentNullException("value");
                }

                m_searchTextBoxId = value;
            }
        }

        private static string Ticks = DateTime.Now.Ticks.ToString();
        private string m_containerId;
        /// <summary>
        /// Unlike the other IDs it accepts null. CreateChildControls adds the hidden inputs to the
        /// found container, so this must name an HtmlGenericControl that exists.
        /// </summary>
        public string ContainerId
        {
            get { return m_containerId; }
            set
            {
                m_containerId = value;
            }
        }

        protected TextBox SearchControl;
        protected HtmlGenericControl CandidateControl;
        protected HtmlGenericControl ResultControl;
        protected HtmlButton AddControl;
        protected HtmlButton RemoveControl;
        protected HtmlInputHidden DataControl;
        protected HtmlInputHidden InitialControl;
        protected HtmlGenericControl Container;

        /// <summary>
        /// The selected value lives in the InitialControl hidden input, which keeps view state and
        /// reads posted data.
        /// </summary>
        public override string SelectValue
        {
            get
            {
                return InitialControl.Value;
            }
            set
            {
                InitialControl.Value = value;
            }
        }

        /// <summary>
        /// Write-only. Option data go to a hidden input with view state turned off, so they are not
        /// kept in view state.
        /// </summary>
        public override string OptionResources
        {
            set
            {
                DataControl.Value = value;
            }
        }
        private string m_fieldTitle;

        public string FieldTitle { get => m_fieldTitle; set => m_fieldTitle = value; }

        /// <summary>
        /// ClientID reports the container's ID, so anything addressing this control reaches the
        /// element that carries all the part IDs.
        /// </summary>
        public override string ClientID
        {
            get
            {
                return Container.ClientID;
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.EnsureChildControls();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.EnsureChildControls();
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // FindControlRecursivly searches depth-first and returns the first match. A part that
            // is not found leaves its field null.
            var root = NamingContainer;
            this.AddControl = root.FindControlRecursivly(p => p.ID == AddButtonId) as HtmlButton;
            this.SearchControl = root.FindControlRecursivly(p => p.ID == SearchTextBoxId) as TextBox;
            this.CandidateControl = root.FindControlRecursivly(p => p.ID == CandidateControlId) as HtmlGenericControl;
            this.ResultControl = root.FindControlRecursivly(p => p.ID == ResultControlId) as HtmlGenericControl;
            this.RemoveControl = root.FindControlRecursivly(p => p.ID == RemoveButtonId) as HtmlButton;   
            this.Container = root.FindControlRecursivly(p=>p.ID==ContainerId) as HtmlGenericControl;

            this.DataControl = new HtmlInputHidden() { ID = "DataControl", EnableViewState = false };
            this.InitialControl = new HtmlInputHidden() { ID = "InitialControl" };

            Container.Controls.Add(DataControl);
            Container.Controls.Add(InitialControl);
            // The script URL is looked up in the assembly of the runtime type and included once
            // per page under a fixed key.
            var script= this.Page.ClientScript.GetWebResourceUrl(this.GetType(), "ElriFen.CrossSiteLookup.EmbeddedJS.MultiLookupPicker.js");
            if (!string.IsNullOrEmpty(script))
            {
                this.Page.ClientScript.RegisterClientScriptInclude(this.Page.GetType(), "SPB_MultiLookupPickerJS", script);
            }
            // Setting the flag marks the children as built, so the later EnsureChildControls in
            // OnLoad does not search again or add the hidden inputs a second time.
            ChildControlsCreated = true;            
            // The tooltip is set only when a search box was found.
            if (SearchControl != null)
            {
                SearchControl.ToolTip = DisplayFieldPickerControlRes.InputText_Search;
            }
        }      

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The SharePoint resource strings are formatted with FieldTitle, so FieldTitle should
            // be set before PreRender for the titles to name the field.
            CandidateControl.Attributes.Add("title", Microsoft.SharePoint.SPResource.GetString("MvlPossibleValuesTitle", new object[] { FieldTitle }));
            ResultControl.Attributes.Add("title", Microsoft.SharePoint.SPResource.GetString("MvlSelectedValuesTitle", new object[] { FieldTitle }));

            //将下面这些ID设置到根节点以提供给Client使用
            Container.Attributes.Add(CANDIDATE_CONTROL, CandidateControl.ClientID);
            // Each attribute pairs a role constant with a part's client ID. Reading each ClientID
            // requires that part to have been found.
            Container.Attributes.Add(RESULT_CONTROL, ResultControl.ClientID);
            Container.Attributes.Add(ADD_CONTROL, AddControl.ClientID);
            Container.Attributes.Add(REMOVE_CONTROL, RemoveControl.ClientID);
            Container.Attributes.Add(DATA_CONTROL, DataControl.ClientID);
            Container.Attributes.Add(INITIAL_CONTROL, InitialControl.ClientID);
            Container.Attributes.Add(SEARCH_CONTROL, SearchControl.ClientID);

            // This uses the same key and text as DropdownControl, so one object serves both
            // controls on a page.
            if (!Page.ClientScript.IsClientScriptBlockRegistered("spbLookupSelectControlResource"))
            {
                StringBuilder resourceScript = new StringBuilder();
                resourceScript.Append("var spbLookupSelectControlResource={");
                // Single quotes in each text are escaped so it stays inside its script literal.
                resourceScript.AppendFormat("'{0}':'{1}' ,", "ShowMore", LookupSelectControlRes.ShowMore.Replace("'", "\\'"));
                resourceScript.AppendFormat("'{0}':'{1}' ,", "NoMatch", LookupSelectControlRes.NoMatch.Replace("'", "\\'"));
                // The doubled brace emits a single '}' that closes the object literal.
                resourceScript.AppendFormat("'{0}':'{1}'}};", "None", LookupSelectControlRes.None.Replace("'", "\\'"));
                Page.ClientScript.RegisterClientScriptBlock(this.Page.GetType(), "spbLookupSelectControlResource", resourceScript.ToString(), true);
            }
        }

        /// <summary>
        /// Nothing is written for the control itself; the located parts, and the container with its
        /// hidden inputs, render in their own places.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
        }
    }
}
