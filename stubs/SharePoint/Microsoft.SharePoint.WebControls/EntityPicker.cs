// Stand-in for Microsoft.SharePoint.WebControls.EntityPicker, which no registry serves:
// picks an external content type (a BDC entity of a LOB system instance); the pick is PickedValue. An entry
// "Namespace#Name" resolves to the farm catalog's entity (with its LOB system's first instance). In place of
// SharePoint's picker dialog, a list of the farm's external content types beside the box puts the chosen one in it
// and runs AfterCallbackClientScript, as SharePoint does once the pick is resolved.
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Xml.Linq;
using Microsoft.BusinessData.Infrastructure;
using Microsoft.BusinessData.MetadataModel;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.BusinessData.SharedService;

namespace Microsoft.SharePoint.WebControls
{
    public partial class EntityPicker : EntityEditorWithPicker
    {
        private Pair<ILobSystemInstance, IEntity> pickedValue;

        public Pair<ILobSystemInstance, IEntity> PickedValue
        {
            get { return pickedValue; }
            set
            {
                pickedValue = value;
                Entities.Clear();
                if (value == null || value.Second == null)
                    return;
                PickerEntity entity = new PickerEntity();
                entity.Key = value.Second.Namespace + "#" + value.Second.Name;
                entity.DisplayText = value.Second.Name;
                entity.EntityData["Namespace"] = value.Second.Namespace;
                entity.EntityData["Name"] = value.Second.Name;
                entity.IsResolved = true;
                Entities.Add(entity);
            }
        }

        public override PickerEntity ValidateEntity(PickerEntity needsValidation)
        {
            if (pickedValue == null || pickedValue.Second == null || needsValidation.Key != pickedValue.Second.Namespace + "#" + pickedValue.Second.Name)
                pickedValue = Find(needsValidation.Key);
            needsValidation.IsResolved = pickedValue != null;
            return needsValidation;
        }

        // The catalog's entity of an entry "Namespace#Name", or null.
        private static Pair<ILobSystemInstance, IEntity> Find(string key)
        {
            int hash = key == null ? -1 : key.LastIndexOf('#');
            BdcService service = SPFarm.Local == null ? null : SPFarm.Local.Services.GetValue<BdcService>(string.Empty);
            if (hash < 0 || service == null || SPServiceContext.Current == null)
                return null;
            try
            {
                IEntity entity = service.GetDatabaseBackedMetadataCatalog(SPServiceContext.Current).GetEntity(key.Substring(0, hash), key.Substring(hash + 1));
                return new Pair<ILobSystemInstance, IEntity>(entity.GetLobSystem().GetLobSystemInstances().First().Value, entity);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            if (!Enabled || SPFarm.Local == null)
                return;
            writer.Write(" <select id=\"" + ClientID + "_choices\" onchange=\"if (this.value) { document.getElementById('" + ClientID + "_input').value = this.value; "
                + HttpUtility.HtmlAttributeEncode(AfterCallbackClientScript ?? string.Empty) + " }\"><option value=\"\"></option>");
            XElement models = SPFarm.Local.Xml.Element("BusinessData");
            foreach (XElement entity in models == null ? Enumerable.Empty<XElement>() : models.Elements("LobSystem").Elements("Entity"))
            {
                string key = (string)entity.Attribute("Namespace") + "#" + (string)entity.Attribute("Name");
                writer.Write("<option value=\"" + HttpUtility.HtmlAttributeEncode(key) + "\">" + HttpUtility.HtmlEncode((string)entity.Attribute("Name") + " (" + (string)entity.Attribute("Namespace") + ")") + "</option>");
            }
            writer.Write("</select>");
        }
    }
}
