/*
 * Exposes script-callable web methods that check the caller's authorization, hand the work to a
 * search-permission manager or a people-picker manager, and return the results as JSON. Both
 * managers come from the application's IoC context when the constructor runs. One shared
 * serializer, set up in the constructor, reads the incoming search parameters and writes every
 * string result. ResolvePrincipal splits a delimited list of names and chooses site-level or
 * web-application-level resolution depending on whether the site id parses.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.Script.Serialization;
using System.Web.Script.Services;
using ElriFen.EnterpriseSolution.SystemInterface;
using ElriFen.EnterpriseSolution.Core;
using ElriFen.PermissionTracking.SystemInterface.SearchModule;
using ElriFen.EnterpriseSolution.SystemInterface.PeoplePickerModule;

namespace ElriFen.EnterpriseSolution.Services
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [ScriptService]
    public class SearchManager: BaseWebService
    {
        #region constructor, private props
        private JavaScriptSerializer JavaScriptSerializer { get; set; }
        private ISearchAccountPermissionManager SearchAccountPermissionManager { get; set; }
        private IPeoplePickerManager PeoplePickerManager { get; set; }
        public SearchManager()
        {
            JavaScriptSerializer = new JavaScriptSerializer();
            // The length limit is raised to its maximum so large search results can be serialized,
            // and nesting is capped at 100 levels.
            JavaScriptSerializer.MaxJsonLength = int.MaxValue;
            JavaScriptSerializer.RecursionLimit = 100;
            // The `as` cast yields null if the registered entry is not of this interface type.
            SearchAccountPermissionManager = IocContext.GetInstance(Context.Server).ApplicationContext[IocParams.SearchAccountPermissionManager] as ISearchAccountPermissionManager;
            PeoplePickerManager = (IocContext.GetInstance(Context.Server).ApplicationContext[IocParams.PeoplePickerManager] as IPeoplePickerManager);
        }
        #endregion

        #region Business methods
        [WebMethod]
        public string GetSearchPageInfo(string searchParemeterForJson)
        {
            // Both checks run before the JSON payload is deserialized.
            VerifyAuthorization();
            VerifyLicense();
            SearchParameterInfo searchParameter = JavaScriptSerializer.Deserialize<SearchParameterInfo>(searchParemeterForJson);
           
            SearchPageInfo searchPageInfo = SearchAccountPermissionManager.GetSearchAccountPermissionInfo(searchParameter);
            return JavaScriptSerializer.Serialize(searchPageInfo);
        }

        [WebMethod]
        public string ResolveWindowsPrincipal(Guid webApplicationId, string principalName, int principalType)
        {
            VerifyAuthorization();
            // Casting to the enum accepts any integer, even one with no named member.
            PeoplePickerDTO peoplePickerDTO = this.PeoplePickerManager.ResolveWindowsPrincipal(webApplicationId, principalName, (PeoplePickerPrincialType)principalType);
            return JavaScriptSerializer.Serialize(peoplePickerDTO);
        }

        [WebMethod]
        public string ResolvePrincipal(string webAppId, string siteId, string names, int principalType)
        {
            VerifyAuthorization();
            var spSiteId = ConvertToGuid(siteId);
            var webApplicationId = ConvertToGuid(webAppId);
            var splitter = new string[] { "^_;_^" };
            System.Collections.Generic.IList<PeoplePickerDTO> peoplePickerDTOs = new System.Collections.Generic.List<PeoplePickerDTO>();
            // With RemoveEmptyEntries, "a^_;_^^_;_^b" splits to ["a", "b"], because the empty
            // piece between the two separators is dropped.
            var principalNames = names.Split(splitter, StringSplitOptions.RemoveEmptyEntries);
            // A site id that is missing or fails to parse becomes Guid.Empty, so the
            // web-application path is taken instead.
            if (spSiteId != Guid.Empty)
            {
                peoplePickerDTOs = this.PeoplePickerManager.ResolvePrincipal(spSiteId, principalNames, (PeoplePickerPrincialType)principalType);
            }
            else
            {
                peoplePickerDTOs = this.PeoplePickerManager.ResolveWindowsPrincipal(webApplicationId, principalNames, (PeoplePickerPrincialType)principalType);
            }
            return JavaScriptSerializer.Serialize(peoplePickerDTOs);
        }

        [WebMethod]
        public object GetGroupsFromUser(Guid siteId, Guid webId, string name)
        {
            VerifyAuthorization();
            // The object is returned as it is, and the script-service framework serializes it
            // instead of the shared serializer.
            return PeoplePickerManager.GetGroupsFromUser(siteId, webId, name);
        }
        #endregion

        #region Private
        
        private Guid ConvertToGuid(string id)
        {
            Guid guid = Guid.Empty;
            // Any parse failure, including null or malformed input such as "abc", is swallowed and
            // Guid.Empty is returned.
            try
            {
                guid = new Guid(id);
            }
            catch (Exception) { }
            return guid;
        }
        #endregion
    }
}
