/*
 * A SharePoint user control for choosing a site and one of its lists within the current site
 * collection, then configuring user-field recipients and an optional CAML condition for that list.
 * InitializeControl must run first: it stores the site, list, content type and part type, and
 * fills the site drop-down. SetData then selects the stored site and list, rebuilds the list
 * drop-down, and feeds the resolved list to UserFieldRecipientControl and ConditionControl.
 * CollectData reads all of this back into a ListFieldsUnit. The working state lives in
 * currentListFieldsUnit and is round-tripped as XML in the DataField hidden field. Changing the
 * site or list on the client raises an ASP.NET callback: RaiseCallbackEvent records which kind it
 * is, and GetCallbackResult rebuilds everything and returns JSON with the new options, panel HTML,
 * scripts and serialized state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Workflow;
using Microsoft.SharePoint.WebPartPages;

using System.Workflow.Activities.Rules;
using System.Workflow.Activities;

using ElriFen.Util.Xml;
using ElriFen.Web;

namespace ElriFen.PermissionBoost
{
    public partial class ListFieldRecipientControl : UserControl, ICallbackEventHandler, IStartupScriptControl
    {
        /// <summary>
        /// 画面を初期化する
        /// </summary>
        /// <param name="list">現在のリスト</param>
        /// <param name="site">現在のサイト</param>
        /// <param name="permissionType">アクセス権の種類</param>
        public void InitializeControl(SPSite site, SPList list, SPContentType contentType, PermissionSettingType partType, string workflowAssociationName)
        {
            // These fields are read later by the drop-down builders and by ConditionControl, so
            // they must be set before SetData or any callback runs.
            currentSite = site;
            currentList = list;
            currentContentType = contentType;

            this.partType = partType;

            this.workflowAssociationName = workflowAssociationName;

            // The site drop-down is filled here, before SetData, because SetSelectWebDropDown
            // selects a value among these items.
            InitializeSelectWebDropDown();
        }

        #region ElriFen.Common.UI.DataForm.Control Members

        /// <summary>
        /// 現在のデータを表示する
        /// </summary>
        /// <param name="listFieldsUnit"></param>
        public void SetData(ListFieldsUnit listFieldsUnit)
        {
            // On a postback that carries a non-empty DataField, the posted XML replaces the
            // argument. The client rewrites that field from DataFieldValue after each callback, so
            // site or list changes made through callbacks survive the post.
            if (IsControlPostBack == true)
            {
                currentListFieldsUnit = XmlSerializerT<ListFieldsUnit>.Deserialize(Request.Form[DataField.UniqueID]);
            }
            else
            {
                currentListFieldsUnit = listFieldsUnit;
            }

            // This may rewrite WebID and ListID when the stored ones are not in the drop-downs,
            // which is why serialization follows it.
            SetSelectWebDropDown(currentListFieldsUnit);

            DataField.Value = XmlSerializerT<ListFieldsUnit>.Serialize(currentListFieldsUnit);
        }

        /// <summary>
        /// データを取得する
        /// </summary>
        /// <param name="listFieldsUnit">[OUT]データ</param>
        /// <returns>すべてのデータを正しく取得したかどうか</returns>
        public bool CollectData(ListFieldsUnit listFieldsUnit)
        {
            // Passes needCheck as true so ConditionControl validates the condition; the callback
            // path passes false instead.
            return CollectData(listFieldsUnit, true);
        }

        /// <summary>
        /// データを取得する
        /// </summary>
        /// <param name="listFieldsUnit">[OUT]データ</param>
        /// <param name="needCheck">チェック状態</param>
        /// <returns>すべてのデータを正しく取得したかどうか</returns>
        public bool CollectData(ListFieldsUnit listFieldsUnit, bool needCheck)
        {
            // Each later step runs only while result is still true, so a failure leaves the
            // remaining properties of listFieldsUnit untouched.
            bool result = true;

            // Web ID と リスト ID を取得する
            try
            {
                listFieldsUnit.SiteID = currentSite.ID;

                // An empty selection makes new Guid("") throw a FormatException, which is rethrown
                // to the caller rather than turned into a false result.
                listFieldsUnit.WebID = new Guid(SelectWebList.SelectedValue);
                listFieldsUnit.ListID = new Guid(SelectListList.SelectedValue);
            }
            catch (Exception)
            {
                result = false;

                throw;
            }

            // 「ユーザー フィールドによる受信者」を取得する
            if (result)
            {
                // A false result here skips the EnableCondition and Condition steps below.
                result = UserFieldRecipientControl.CollectData(listFieldsUnit.UserFieldRecipientSetting);
            }

            // 「条件付け」を取得する
            // 「条件付け CAML」を取得する
            if (result)
            {
                listFieldsUnit.EnableCondition = EnableConditionCheckBox.Checked;
            }
            if (result)
            {
                string condition = string.Empty;
                // Condition is assigned only when ConditionControl reports success, so a failed
                // check keeps the unit's previous condition.
                result = ConditionControl.CollectCAMLConditionData(out condition, needCheck);

                if (result)
                {
                    listFieldsUnit.Condition = condition;
                }
            }

            return result;
        }

        #endregion

        public bool IsHidden
        {
            get
            {
                // A missing field gives null, which Convert.ToInt32 turns into 0, so IsHidden is
                // false. "1" gives true, and text that is not numeric throws a FormatException.
                string input = Request.Form[HideThisField.UniqueID];

                return Convert.ToBoolean(Convert.ToInt32(input));
            }
        }

        #region 内部メンバ

        private bool IsControlPostBack
        {
            get
            {
                // Both parts are required, so a postback that does not carry this control's hidden
                // field still uses the data passed to SetData.
                return (Page.IsPostBack == true && !string.IsNullOrEmpty(Request.Form[DataField.UniqueID]));
            }
        }

        #endregion

        #region Web フォーム デザイナで生成されたコード

        protected SPSite currentSite;
        protected SPList currentList;
        protected SPContentType currentContentType;

        /// <summary>
        /// The working state shared by SetData, both change handlers and OnLoad, each of which
        /// reserializes it into DataField.
        /// </summary>
        protected ListFieldsUnit currentListFieldsUnit;

        private string workflowAssociationName = string.Empty;

        /// <summary>
        /// Decides which ConditionType is passed to ConditionControl; see
        /// GetConditionTypeBasisOfPermissionPartType.
        /// </summary>
        private PermissionSettingType partType;

        #endregion

        #region Web フォーム デザイナで生成されたコード

        /// <summary>
        /// The member names travel as strings: RegisterCallBack formats them into client script,
        /// and RaiseCallbackEvent parses them back with Enum.Parse.
        /// </summary>
        enum CallbackType
        {
            ChangeWeb,
            ChangeList
        }

        /// <summary>
        /// Set by RaiseCallbackEvent and read by GetCallbackResult. ASP.NET calls these two in that
        /// order within the same callback request.
        /// </summary>
        private CallbackType callbackType;

        /// <summary>
        /// A text/value pair for one list drop-down option, sent to the client inside the callback
        /// JSON.
        /// </summary>
        [Serializable]
        private class ItemTextValue
        {
            public string Text
            {
                get { return text; }

                set { text = value; }
            }
            public string Value
            {
                get { return value; }

                set { this.value = value; }
            }

            private string text = string.Empty;
            private string value = string.Empty;

            public ItemTextValue(String text, String value)
            {
                this.text = text;
                this.value = value;
            }
        }

        /// <summary>
        /// The callback's JSON payload. Each ...ID property holds the client ID of an element, and
        /// its matching value or result property holds the new content for it. Success is false,
        /// with ErrorMessage and WebDropDownListID filled instead, when the chosen site has no
        /// viewable lists.
        /// </summary>
        [Serializable]
        private class CallBackChangeData
        {
            public string DataFieldID
            {
                get { return dataFieldID; }
                set { dataFieldID = value; }
            }

            public string DataFieldValue
            {
                get { return dataFieldValue; }
                set { dataFieldValue = value; }
            }

            public string WebDropDownListID
            {
                get { return webDropDownListID; }
                set { webDropDownListID = value; }
            }

            public string SelectWebWarningLabelID
            {
                get { return selectWebWarningLabelID; }
                set { selectWebWarningLabelID = value; }
            }

            public string ListListID
            {
                get { return listListID; }
                set { listListID = value; }
            }

            public ItemTextValue[] ListOptionsResult
            {
                get { return listOptionsResult; }

                set { listOptionsResult = value; }
            }

            public string UserFieldPanelID
            {
                get { return userFieldPanelID; }
                set { userFieldPanelID = value; }
            }

            public string UserFieldPanelResult
            {
                get { return userFieldPanelResult; }
                set { userFieldPanelResult = value; }
            }

            public string ConditionPanelID
            {
                get { return conditionPanelID; }
                set { conditionPanelID = value; }
            }

            public string ConditionPanelResult
            {
                get { return conditionPanelResult; }
                set { conditionPanelResult = value; }
            }

            public string ScriptFileUrl
            {
                get { return scriptFileUrl; }

                set { scriptFileUrl = value; }
            }

            public string[] ChildrenStartUpScripts
            {
                get { return childrenStartUpScripts; }

                set { childrenStartUpScripts = value; }
            }

            public bool Success
            {
                get { return success; }

                set { success = value; }
            }

            public string ErrorMessage
            {
                get { return errorMessage; }

                set { errorMessage = value; }
            }

            private string dataFieldID = string.Empty;
            private string dataFieldValue = string.Empty;
            private string webDropDownListID = string.Empty;
            private string selectWebWarningLabelID = string.Empty;
            private string listListID = string.Empty;
            private ItemTextValue[] listOptionsResult;
            private string userFieldPanelID = string.Empty;
            private string userFieldPanelResult = string.Empty;
            private string conditionPanelID = string.Empty;
            private string conditionPanelResult = string.Empty;
            private string scriptFileUrl = string.Empty;
            private string[] childrenStartUpScripts;
            private string errorMessage = string.Empty;

            private bool success = false;
        }

        /// <summary>
        /// Used both as the script include key in RegisterJavascript and to build ScriptFileUrl in
        /// callback results.
        /// </summary>
        internal static readonly string ListFieldRecipientControlJS = "ListFieldRecipientControl.js";

        //
        // "SelectWebList" drop down list , sort web list,
        // ascending
        //
        private static Comparison<SPWeb> az = delegate(SPWeb x,SPWeb y) 
        {
            return string.Compare(x.Title, y.Title);
        };

        /// <summary>
        /// WebListを初期化する
        /// </summary>
        private void InitializeSelectWebDropDown()
        {
            // Clearing first keeps repeated initialization from duplicating entries.
            SelectWebList.Items.Clear();

            List<ListItem> items = new List<ListItem>();
            // The recursion starts at the root web with an empty prefix, so the root is the first,
            // unindented item.
            GetWebListItem(currentSite.RootWeb, "", ref items);
            SelectWebList.Items.AddRange(items.ToArray());
        }

        private void GetWebListItem(SPWeb currentWeb, string prefix, ref List<ListItem> listItems)
        {
            listItems.Add(new ListItem(prefix + currentWeb.Title, currentWeb.ID.ToString()));
            // Child webs are limited to the IDs returned for the current user of the current
            // list's parent web.
            List<Guid> onOpenWebIds = ProjectGlobal.GetAllCanOpenWebIds(currentWeb, currentList.ParentWeb.CurrentUser);

            List<SPWeb> onOpenWebs = new List<SPWeb>();
            for (int indexOnOpenWebs = 0; indexOnOpenWebs < onOpenWebIds.Count; indexOnOpenWebs++)
            {
                try
                {
                    Guid subWebGuid = onOpenWebIds[indexOnOpenWebs];
                    SPWeb web = currentWeb.Site.OpenWeb(subWebGuid);
                    onOpenWebs.Add(web);
                }
                catch (Exception)
                {
                    throw;
                }
            }
            // タイトルで簡単にソートしておく
            onOpenWebs.Sort(new Comparison<SPWeb>(delegate(SPWeb x, SPWeb y) { return string.Compare(x.Title, y.Title); }));
            // Siblings are visited in the title order produced by the Sort just above, so each
            // level of the tree is alphabetical.
            foreach (SPWeb web in onOpenWebs)
            {
                GetWebListItem(web, prefix + "　", ref listItems);
                // Disposed only after its subtree is walked, because the recursive call still
                // reads from this web.
                web.Dispose();
            }
        }

        /// <summary>
        /// ListListを初期化する
        /// </summary>
        /// <param name="web">指定したWeb</param>
        private void InitializeSelectListDropDown(SPWeb web)
        {
            // Rebuilt from scratch for each site, so options from the previous site never remain.
            SelectListList.Items.Clear();

            foreach (SPList list in web.Lists)
            {
                // Only lists where the current user can view items are offered.
                if (list.DoesUserHavePermissions(SPBasePermissions.ViewListItems))
                {
                    SelectListList.Items.Add(new ListItem(list.Title, list.ID.ToString()));
                }
            }
        }

        private void SetSelectWebDropDown(ListFieldsUnit listFieldsUnit)
        {
            try
            {
                // Assigning a value that is not among the items throws, and the catch falls back
                // to the first site.
                SelectWebList.SelectedValue = listFieldsUnit.WebID.ToString();
            }
            catch (Exception)
            {
                // 無い場合はリストの一番最初を選ぶ
                SelectWebList.SelectedIndex = 0;
            }
            // Writes back the effective selection so the unit matches what is displayed, even
            // after the fallback.
            listFieldsUnit.WebID = new Guid(SelectWebList.SelectedValue);

            // The opened web is disposed when the list drop-down and child controls have been
            // rebuilt from it.
            using (SPWeb web = currentSite.OpenWeb(listFieldsUnit.WebID))
            {
                // (リスト) のドロップダウン リストを再構築する
                InitializeSelectListDropDown(web);

                SetSelectListDropDown(web, listFieldsUnit);
            }
        }

        private void SetSelectListDropDown(SPWeb web, ListFieldsUnit listFieldsUnit)
        {
            // ここに指せるリストがない場合に例外が発生するので明示的に捕捉するようにしました。
            try
            {
                // Same fallback as for the site: an unknown ListID, such as Guid.Empty after a
                // site change, selects the first list.
                SelectListList.SelectedValue = listFieldsUnit.ListID.ToString();
            }
            catch (Exception)
            {
                // 無い場合はリストの一番最初を選ぶ
                SelectListList.SelectedIndex = 0;
            }

            try
            {
                // With an empty list drop-down, SelectedValue is "" and the Guid constructor
                // throws; the catch leaves ListID unchanged.
                listFieldsUnit.ListID = new Guid(SelectListList.SelectedValue);
            }
            catch
            {
                // listFieldsUnit.ListID はこの処理の後に SPList に変換されます。
                // SPList が見つからない場合は ID に Guid.Empty を指定しておくため
                // この catch は要らないものだと思います。
            }

            SPList list = null;
            try
            {
                // The Guid indexer throws for an unknown list, and the catch leaves list null so
                // the web's first list is used.
                list = web.Lists[listFieldsUnit.ListID];
            }
            catch (Exception)
            { }
            if (list == null)
            {
                list = web.Lists[0];
            }

            this.UserFieldRecipientControl.InitControl(false);
            // The user-field control is reset and reloaded with the resolved list, so its choices
            // always follow the selected list.
            this.UserFieldRecipientControl.SetData(list, listFieldsUnit.UserFieldRecipientSetting);


            // ここから先は Condition 関連の処理

            // 「 条件付け」チェックボックスを復元する
            EnableConditionCheckBox.Checked = listFieldsUnit.EnableCondition;

            // 現在のパーツの種類から ConditionControl の Radio ボタンの挙動を決める
            ConditionType ct = GetConditionTypeBasisOfPermissionPartType(partType);

            // ConditionControl を初期化する
            ConditionControl.InitializeControl(currentList, currentContentType, list, ct, workflowAssociationName);

            // 条件を "はい" でセーブしてあった時のみ条件をセットする
            if (EnableConditionCheckBox.Checked == true)
            {
                // ConditionControl に条件をセットする
                ConditionControl.SetData(listFieldsUnit.Condition);
            }
        }

        #endregion

        /// <summary>
        /// This runs on every request, including callbacks, so callback references, the reset
        /// hidden flag and the serialized state are emitted each time.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // UI 上のテキストを設定する
            SetUIText();

            // コールバックを登録する
            RegisterCallBack();

            // Reset on each load, so IsHidden reads false on the next post unless the value is
            // changed on the client.
            HideThisField.Value = "0";
            
            // This is one of several places that write DataField; the one that runs last decides
            // what the client posts back.
            DataField.Value = XmlSerializerT<ListFieldsUnit>.Serialize(currentListFieldsUnit);

            // clientevent の対応

            RegisterJavascriptEvents();
        }

        /// <summary>
        /// Scripts are registered in PreRender because the hide script embeds ClientIDs.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // StartUp Script を登録する
            RegisterJavascript();
        }

        /// <summary>
        /// UI上の文字列を設定する
        /// </summary>
        private void SetUIText()
        {
            // ラベルのテキスト
            this.SelectWebLabel.Text = ListFieldRecipientControlRes.SelectWebLabel_Text;
            // The texts come from ListFieldRecipientControlRes, so they follow its resource
            // culture.
            this.SelectListLabel.Text = ListFieldRecipientControlRes.SelectListLabel_Text;
            this.SelectFieldLabel.Text = ListFieldRecipientControlRes.SelectFieldLabel_Text;
            this.SelectItemsLabel.Text = ListFieldRecipientControlRes.SelectItemsLabel_Text;

            // チェックボックスのテキスト
            this.EnableConditionCheckBox.Text = ListFieldRecipientControlRes.EnableConditionCheckBox_Text;
        }


        /// <summary>
        /// Handles a server-side site change. The list, user fields and condition belonged to the
        /// old site, so they are cleared. Guid.Empty matches no option, which makes
        /// SetSelectListDropDown pick the new site's first list.
        /// </summary>
        protected void SelectWebList_SelectedIndexChanged(object sender, EventArgs e)
        {
            DropDownList ddl = sender as DropDownList;

            currentListFieldsUnit.WebID = new Guid(ddl.SelectedValue);
            currentListFieldsUnit.ListID = Guid.Empty;

            currentListFieldsUnit.UserFieldRecipientSetting.UserFields.Clear();
            
            currentListFieldsUnit.EnableCondition = false;
            currentListFieldsUnit.Condition = string.Empty;

            SetSelectWebDropDown(currentListFieldsUnit);
            DataField.Value = XmlSerializerT<ListFieldsUnit>.Serialize(currentListFieldsUnit);
        }

        /// <summary>
        /// Handles a server-side list change. The site is kept and the settings that depend on the
        /// list are cleared. SetSelectWebDropDown then rebuilds both drop-downs and selects the new
        /// ListID.
        /// </summary>
        protected void SelectListList_SelectedIndexChanged(object sender, EventArgs e)
        {
            using (SPWeb web = currentSite.OpenWeb(currentListFieldsUnit.WebID))
            {
                currentListFieldsUnit.ListID = new Guid(SelectListList.SelectedValue);

                currentListFieldsUnit.UserFieldRecipientSetting.UserFields.Clear();

                currentListFieldsUnit.EnableCondition = false;
                currentListFieldsUnit.Condition = string.Empty;

                SetSelectWebDropDown(currentListFieldsUnit);
                DataField.Value = XmlSerializerT<ListFieldsUnit>.Serialize(currentListFieldsUnit);
            }
        }

        /// <summary>
        /// 指定したパーツの種類によって ConditionControl のラジオボタンの挙動を変更
        /// </summary>
        /// <param name="partType">今回使用しているパーツの種類</param>
        /// <returns>ConditionControl に渡す ConditionType</returns>
        private ConditionType GetConditionTypeBasisOfPermissionPartType(PermissionSettingType partType)
        {
            // partType が "閲覧権限の設定" の場合
            if (partType == PermissionSettingType.ViewPermission)
            {
                // Only ViewPermission gets the variant without current fields; every other part
                // type falls through to the with-current-fields variant.
                return ConditionType.MakeCamlWithoutCurrentFields;
            }
            else
            {
                return ConditionType.MakeCamlWithCurrentFields;
            }
        }

        /// <summary>
        /// コールバックを登録する
        /// </summary>
        private void RegisterCallBack()
        {
            // The enum is formatted as its name, for example "ChangeList", which
            // RaiseCallbackEvent parses back. The last argument of GetCallbackEventReference makes
            // the callback synchronous, and ProjectGlobal.InitCallBack runs before it on change.
            string funcArgument = string.Format("ElriFen_PG_RaiseCallbackEvent('{0}')", CallbackType.ChangeList);
            string funcCallback = "ElriFen_PG_ChangeList";
            string funcContext = null;

            string callbackList = this.Page.ClientScript.GetCallbackEventReference(this, funcArgument, funcCallback, funcContext, false);
            SelectListList.Attributes["onchange"] = string.Format("{0}{1}", ProjectGlobal.InitCallBack, callbackList);

            funcArgument = string.Format("ElriFen_PG_RaiseCallbackEvent('{0}')", CallbackType.ChangeWeb);
            funcCallback = "ElriFen_PG_ChangeWeb";
            funcContext = null;

            string callbackWeb = this.Page.ClientScript.GetCallbackEventReference(this, funcArgument, funcCallback, funcContext, false);
            // On focus, ElriFen_PG_SaveOldValue is called with the site drop-down's client ID
            // before any change callback fires.
            SelectWebList.Attributes["onfocus"] = string.Format("ElriFen_PG_SaveOldValue({0});", SelectWebList.ClientID);
            SelectWebList.Attributes["onchange"] = string.Format("{0}{1}", ProjectGlobal.InitCallBack, callbackWeb);
        }

        /// <summary>
        /// StartUp Script をクライアント ファイルから登録する
        /// </summary>
        private void RegisterJavascript()
        {
            Type thisType = this.GetType();

            // 共同 Script を登録する

            string scriptName = ListFieldRecipientControlJS;

            // Several instances on one page share a single include, because the key is this type
            // plus the file name.
            if (!this.Page.ClientScript.IsClientScriptIncludeRegistered(thisType, scriptName))
            {
                string scriptUrl = UrlUtility.MakeSuffixedJavascriptUrl(
                    ListFieldRecipientControlJS,
                    Assembly.GetExecutingAssembly());

                this.Page.ClientScript.RegisterClientScriptInclude(thisType, scriptName, scriptUrl);
            }

            // HideConditionPanel Script を登録する

            scriptName = this.GetHideConditionPanelScript();

            // The script text itself is the key, so instances with different client IDs each get
            // their own startup call, while exact duplicates are skipped.
            if (!this.Page.ClientScript.IsStartupScriptRegistered(thisType, scriptName))
            {
                this.Page.ClientScript.RegisterStartupScript(thisType, scriptName, scriptName, true);
            }
        }

        /// <summary>
        /// 現在表示されているUserFieldControlとConditionControlのデータを取得する
        /// </summary>
        /// <param name="changeData"></param>
        private void GetCallbackUserFieldControlAndConditionControlData(CallBackChangeData changeData)
        {
            // Pairs each container's client ID with freshly rendered HTML, so the client can
            // replace the user-field panel and the condition panel contents.
            changeData.UserFieldPanelID = UserFieldRecipientPanel.ClientID;
            changeData.UserFieldPanelResult = ProjectGlobal.GetControlCallbackHtml(UserFieldRecipientControl);

            changeData.ConditionPanelID = ConditionPanel.ClientID;
            changeData.ConditionPanelResult = ProjectGlobal.GetChildControlsCallbackHtml(ConditionPanel);
        }

        private string GetHideConditionPanelScript()
        {
            // The same string is used for the checkbox onclick handler, the page startup script
            // and StartUpScripts.
            return string.Format("ElriFen_PG_HideConditionPanel('{0}', '{1}');", EnableConditionCheckBox.ClientID, ConditionPanel.ClientID);
        }

        /// <summary>
        /// 各種イベント発生時に実行するJavaScriptを登録する
        /// </summary>
        private void RegisterJavascriptEvents()
        {
            EnableConditionCheckBox.Attributes["onclick"] = GetHideConditionPanelScript();
        }

        /// <summary>
        /// コールバックの返すデータを作成する
        /// </summary>
        /// <returns>コールバックの返す値</returns>
        public string GetCallbackResult()
        {
            ConditionType ct = GetConditionTypeBasisOfPermissionPartType(partType);

            // CollectData reads the selections posted with the callback into a fresh unit, with
            // needCheck false so an unfinished condition does not block the rebuild. For
            // ChangeWeb, the posted list ID belongs to the old site, so SetSelectWebDropDown falls
            // back to the new site's first list. The condition is then cleared.
            CallBackChangeData dataObj = new CallBackChangeData();

            // JavaScript ファイルの URL を作成する
            dataObj.ScriptFileUrl = UrlUtility.MakeSuffixedJavascriptUrl(
                ListFieldRecipientControlJS,
                Assembly.GetExecutingAssembly());

            // 各UIパーツから必要なデータを取得し、子コントロールのドロップダウンリストを再構築する
            ListFieldsUnit listFieldsUnit = new ListFieldsUnit();
            CollectData(listFieldsUnit, false);

            SetSelectWebDropDown(listFieldsUnit);
            ConditionControl.SetData(string.Empty);

            switch (callbackType)
            {
                case CallbackType.ChangeWeb:
                    dataObj.SelectWebWarningLabelID = SelectWebWarningLabel.ClientID;
                    
                    // If the site has no viewable lists, Success stays false. The message uses the
                    // site title trimmed of its full-width indentation, because Trim treats U+3000
                    // as white space.
                    if (SelectListList.Items.Count != 0)
                    {
                        dataObj.Success = true;

                        // Each option is copied into a serializable pair for the JSON list
                        // options.
                        ItemTextValue[] options = new ItemTextValue[SelectListList.Items.Count];
                        for (int i = 0; i < SelectListList.Items.Count; i++)
                        {
                            ListItem item = SelectListList.Items[i];
                            ItemTextValue textValue = new ItemTextValue(item.Text, item.Value);
                            options[i] = textValue;
                        }

                        dataObj.ListListID = SelectListList.ClientID;
                        dataObj.ListOptionsResult = options;

                        Guid listID = new Guid(SelectListList.Items[0].Value);

                        GetCallbackUserFieldControlAndConditionControlData(dataObj);
                    }
                    else
                    {
                        dataObj.Success = false;
                        if (SelectWebList.SelectedItem != null)
                            dataObj.ErrorMessage = string.Format(ListFieldRecipientControlRes.ErrorMessage_NoList, this.SelectWebList.SelectedItem.Text.Trim());
                        dataObj.WebDropDownListID = SelectWebList.ClientID;
                    }
                    break;
                case CallbackType.ChangeList:
                    GetCallbackUserFieldControlAndConditionControlData(dataObj);
                    break;
            }

            // Collects startup scripts from this control and its children, including
            // StartUpScripts, and returns them with the new HTML.
            dataObj.ChildrenStartUpScripts = ProjectGlobal.GetAllControlStartUpScripts(this).ToArray();

            dataObj.DataFieldID = DataField.ClientID;
            // The rebuilt state is returned together with the hidden field's client ID. After the
            // client stores it, the next postback's SetData reads it through IsControlPostBack.
            dataObj.DataFieldValue = XmlSerializerT<ListFieldsUnit>.Serialize(listFieldsUnit);

            return JsonConverter.ToJSON(dataObj);
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            // Enum.Parse is case-sensitive here and throws an ArgumentException for any name other
            // than ChangeWeb or ChangeList.
            callbackType = (CallbackType)Enum.Parse(typeof(CallbackType), eventArgument);
        }

        #region ElriFen.Common.UI.WebControl.IStartupScriptControl Members

        /// <summary>
        /// このコントロールの起動時に動作する AJAX を javascript で返します。(Postback でセットされたデータでコントロールを制御したい時に使用します。)
        /// </summary>
        public List<string> StartUpScripts
        {
            get 
            {
                // A new list is built on each read, holding only the hide-condition-panel call for
                // this instance.
                return new List<string> { GetHideConditionPanelScript() };
            }
        }

        #endregion
    }
}
