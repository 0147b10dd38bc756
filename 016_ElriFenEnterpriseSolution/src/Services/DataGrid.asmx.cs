/*
 * Serves table data to a browser tree-and-grid UI through script-callable web service methods.
 * Most methods receive a tree node as JSON, parse its type into TreeNodeType, and dispatch to one
 * of two managers resolved from the IoC container in the constructor. Each result then gets a
 * column layout from the lists built in the constructor and is serialized back to JSON. The
 * layouts are rebuilt for every service instance and shared by all its methods. Every method calls
 * VerifyAuthorization before doing any work, and GetDomainUsers also calls VerifyLicense.
 */
namespace ElriFen.EnterpriseSolution.Services
{
	using Microsoft.SharePoint.Administration;
	using ElriFen.EnterpriseSolution.Core;
	using ElriFen.PermissionTracking.SystemInterface.DataGridModule;
	using ElriFen.PermissionTracking.SystemInterface.TreeModule;
	using ElriFen.PermissionTracking.SystemInterface.UserAndGroupModule;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Web.Script.Serialization;
	using System.Web.Services;

	/// <summary>
	/// ScriptService lets client script call these methods through ASP.NET AJAX, while
	/// ToolboxItem(false) keeps the class out of the designer toolbox.
	/// </summary>
	[WebService(Namespace = "http://tempuri.org/")]
	[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
	[ToolboxItem(false)]
	[System.Web.Script.Services.ScriptService]
	public class DataGrid : BaseWebService
	{
		/// <summary>
		/// A single serializer both reads the incoming node JSON and writes every response, so its
		/// raised length limit applies in both directions.
		/// </summary>
		private JavaScriptSerializer JavaScriptSerializer { get; set; }

		/// <summary>
		/// Set once in the constructor with an "as" cast, so it is null if the container entry is
		/// not an IDataGridManager, and every tree method would then throw NullReferenceException.
		/// </summary>
		private IDataGridManager dataGridManager { get; set; }

		/// <summary>
		/// Each layout is a list of columns: name is the header text, field is the row property the
		/// column binds to, and width is a CSS percentage.
		/// </summary>
		private List<DataGridStructure> WebAppStruct;

		private List<DataGridStructure> WebStruct;

		private List<DataGridStructure> ListStruct;

		private List<DataGridStructure> FolderStruct;

		private List<DataGridStructure> CustomItemStruct { get; set; }

		private List<DataGridStructure> LibraryItemStruct { get; set; }

		/// <summary>
		/// Resolved the same way as dataGridManager; it serves the user, SharePoint group and
		/// domain group methods.
		/// </summary>
		private IUserAndGroupManager UserAndGroupDataGridManager { get; set; }

		private List<DataGridStructure> UserItemStruct { get; set; }

		private List<DataGridStructure> SharePointGroupStruct { get; set; }

		private List<DataGridStructure> DomainGroupStruct { get; set; }

		public DataGrid()
		{
			this.JavaScriptSerializer = new JavaScriptSerializer();
			// Context is the current HTTP request context, so the container is looked up from the
			// server of the request that created this instance.
			this.dataGridManager = IocContext.GetInstance(Context.Server).ApplicationContext[IocParams.DataGridManager] as IDataGridManager;
			this.UserAndGroupDataGridManager = IocContext.GetInstance(Context.Server).ApplicationContext[IocParams.UserAndGroupDataGridManager] as IUserAndGroupManager;

            // Raised to the largest int so that long item lists are not rejected by the
            // serializer's default length limit.
            this.JavaScriptSerializer.MaxJsonLength = Int32.MaxValue;

			// Web application
			this.WebAppStruct = new List<DataGridStructure>()
			{
				new DataGridStructure(){ name = Resources.UIResource.DataGridTitle_Name,  field = "Name" , width = "25%"},
				new DataGridStructure(){ name = Resources.UIResource.DataGridTitle_URL ,  field = "Url"  , width = "40%"},
				new DataGridStructure(){ name = Resources.UIResource.DataGridTitle_Port,  field = "Port" , width = "20%"},
				new DataGridStructure(){ name = @"<div style='text-align:right;z-index:100;width:100%;height:100%;' onclick=""RefreshContainerClick(this, event)"" onmousedown=""RefreshContainerDown(this, event);""><img id='imgTopButton' src='/images/fresh.png' alt='' onmouseover=""RefreshOver(this, event)"" onmousemove=""RefreshMove(this, event)"" onmouseout=""RefreshOut(this, event)"" onclick=""RefreshClick(this, event)"" onmousedown=""RefreshTopDown(this, event);"" /></div>", field = "" , width = "5%"},
			};

			// Site collection / Web
			this.WebStruct = new List<DataGridStructure>()
			{
				new DataGridStructure(){ name = Resources.UIResource.DataGridTitle_Title ,       field = "Title"       , width = "25%"},
				new DataGridStructure(){ name = Resources.UIResource.DataGridTitle_URL ,         field = "Url"         , width = "35%"},
				new DataGridStructure(){ name = Resources.UIResource.DataGridTitle_Description , field = "Description" , width = "25%"},
				new DataGridStructure(){ name = @"<div style='text-align:right;z-index:100;width:100%;height:100%;' onclick=""RefreshContainerClick(this, event)"" onmousedown=""RefreshContainerDown(this, event);""><img id='imgTopButton' src='/images/fresh.png' alt='' onmouseover=""RefreshOver(this, event)"" onmousemove=""RefreshMove(this, event)"" onmouseout=""RefreshOut(this, event)"" onclick=""RefreshClick(this, event)"" onmousedown=""RefreshTopDown(this, event);"" /></div>" , field = "" , width = "5%"},
			};

			// List
			this.ListStruct = new List<DataGridStructure>()
			{
				new DataGridStructure(){ name = Resources.UIResource.DataGridTitle_Title ,       field = "Title"       , width = "30%"},
				new DataGridStructure(){ name = Resources.UIResource.DataGridTitle_Items ,       field = "Items"       , width = "10%"},
				new DataGridStructure(){ name = Resources.UIResource.DataGridTitle_Description , field = "Description" , width = "55%"},
				new DataGridStructure(){ name = @"<div style='text-align:right;z-index:100;width:100%;height:100%;' onclick=""RefreshContainerClick(this, event)"" onmousedown=""RefreshContainerDown(this, event);""><img id='imgTopButton' src='/images/fresh.png' alt='' onmouseover=""RefreshOver(this, event)"" onmousemove=""RefreshMove(this, event)"" onmouseout=""RefreshOut(this, event)"" onclick=""RefreshClick(this, event)"" onmousedown=""RefreshTopDown(this, event);"" /></div>" , field = "" , width = "5%"},
			};

			// Folder
			this.FolderStruct = new List<DataGridStructure>()
			{
				new DataGridStructure(){ name = Resources.UIResource.DataGridTitle_Title , field = "Title"  , width = "30%"},
				new DataGridStructure(){ name = Resources.UIResource.DataGridTitle_Type ,  field = "Type"   , width = "65%"},
				new DataGridStructure(){ name = @"<div style='text-align:right;z-index:100;width:100%;height:100%;' onclick=""RefreshContainerClick(this, event)"" onmousedown=""RefreshContainerDown(this, event);""><img id='imgTopButton' src='/images/fresh.png' alt='' onmouseover=""RefreshOver(this, event)"" onmousemove=""RefreshMove(this, event)"" onmouseout=""RefreshOut(this, event)"" onclick=""RefreshClick(this, event)"" onmousedown=""RefreshTopDown(this, event);"" /></div>" , field = "" , width = "5%"},
			};

			// Item Without Library
			this.CustomItemStruct = new List<DataGridStructure>()
			{
				new DataGridStructure(){ name = Resources.UIResource.DataGridTitle_Id ,     field = "ItemId"  , width = "20%"},
				new DataGridStructure(){ name = Resources.UIResource.DataGridTitle_Title ,  field = "Title"   , width = "30%"},
				new DataGridStructure(){ name = Resources.UIResource.DataGridTitle_Type,    field = "Type"    , width = "45%"},
				new DataGridStructure(){ name = @"<div style='text-align:right;z-index:100;width:100%;height:100%;' onclick=""RefreshContainerClick(this, event)"" onmousedown=""RefreshContainerDown(this, event);""><img id='imgTopButton' src='/images/fresh.png' alt='' onmouseover=""RefreshOver(this, event)"" onmousemove=""RefreshMove(this, event)"" onmouseout=""RefreshOut(this, event)"" onclick=""RefreshClick(this, event)"" onmousedown=""RefreshTopDown(this, event);"" /></div>" , field = "" , width = "5%"},
			};

			// Item
			this.LibraryItemStruct = new List<DataGridStructure>()
			{
				new DataGridStructure(){ name = Resources.UIResource.DataGridTitle_Id ,  field = "ItemId"  , width = "20%"},
				new DataGridStructure(){ name = Resources.UIResource.DataGridTitle_Name , field = "Title"   , width = "30%"},
				new DataGridStructure(){ name = Resources.UIResource.DataGridTitle_Type,  field = "Type"    , width = "45%"},
				new DataGridStructure(){ name = @"<div style='text-align:right;z-index:100;width:100%;height:100%;' onclick=""RefreshContainerClick(this, event)"" onmousedown=""RefreshContainerDown(this, event);""><img id='imgTopButton' src='/images/fresh.png' alt='' onmouseover=""RefreshOver(this, event)"" onmousemove=""RefreshMove(this, event)"" onmouseout=""RefreshOut(this, event)"" onclick=""RefreshClick(this, event)"" onmousedown=""RefreshTopDown(this, event);"" /></div>" , field = "" , width = "5%"},
			};

			// The user and group layouts use a different refresh header, whose image calls
			// window.peopleAndGroupsManager.RefreshButtonClick instead of the tree's Refresh*
			// handlers.
			this.UserItemStruct = new List<DataGridStructure>()
			{
				new DataGridStructure(){ name = Resources.UIResource.UserAndGroupDataGridManager_Name ,       field = "Name"       , width = "20%" },
				new DataGridStructure(){ name = Resources.UIResource.UserAndGroupDataGridManager_Title,       field = "Title"      , width = "20%" },
				new DataGridStructure(){ name = Resources.UIResource.UserAndGroupDataGridManager_Department,  field = "Department" , width = "25%" },
				new DataGridStructure(){ name = Resources.UIResource.UserAndGroupDataGridManager_Email,       field = "Email"      , width = "30%" },
				new DataGridStructure(){ name = @"<div style='text-align:right;z-index:100;width:100%;height:100%;' onmousedown=""RefreshContainerDown(this, event);"" onclick=""RefreshContainerClick(this, event)""><img style='cursor:pointer;' src='/images/fresh.png' alt='' onclick=""window.peopleAndGroupsManager.RefreshButtonClick(event);""/></div>" , field = "" , width = "5%"},
			};

			// Members are bound through FormatMembers, so the manager's result rows must expose
			// that property for the column to fill.
			this.SharePointGroupStruct = new List<DataGridStructure>()
			{
				new DataGridStructure(){ name = Resources.UIResource.UserAndGroup_SharePointGroupsName,         field = "Name"          , width = "20%" },
				new DataGridStructure(){ name = Resources.UIResource.UserAndGroup_SharePointGroupsOwner,        field = "Owner"         , width = "20%" },
				new DataGridStructure(){ name = Resources.UIResource.UserAndGroup_SharePointGroupsDescription,  field = "Description"   , width = "35%" },
				new DataGridStructure(){ name = Resources.UIResource.UserAndGroup_SharePointGroupsMembers,      field = "FormatMembers" , width = "20%" },
				new DataGridStructure(){ name = @"<div style='text-align:right;z-index:100;width:100%;height:100%;' onmousedown=""RefreshContainerDown(this, event);"" onclick=""RefreshContainerClick(this, event)""><img style='cursor:pointer;' src='/images/fresh.png' alt='' onclick=""window.peopleAndGroupsManager.RefreshButtonClick(event);""/></div>" , field = "" , width = "5%"},
			};

			// Only two columns: the display name takes 95% and the refresh cell takes the rest.
			this.DomainGroupStruct = new List<DataGridStructure>()
			{
				new DataGridStructure(){ name = Resources.UIResource.UserAndGroup_DomainGroupDiaplsyName , field = "DisplayName"  , width = "95%" },
				new DataGridStructure(){ name = @"<div style='text-align:right;z-index:100;width:100%;height:100%;' onmousedown=""RefreshContainerDown(this, event);"" onclick=""RefreshContainerClick(this, event)""><img style='cursor:pointer;' src='/images/fresh.png' alt='' onclick=""window.peopleAndGroupsManager.RefreshButtonClick(event);""/></div>" , field = "" , width = "5%"},
			};
		}   

		/// <summary>
		/// Returns the unfiltered grid for a tree node. Every branch passes the row data through
		/// the data grid manager and attaches the layout that matches the node type. GetFilterItems
		/// follows the same branches with a filter added.
		/// </summary>
		[WebMethod]
		public string GetTreeNodeItems(string nodeJson)
		{
            this.VerifyAuthorization();

			// The node JSON is expected to carry type, id, siteId, webId and urlZone as strings,
			// and any property missing from the JSON stays null.
			var node = this.JavaScriptSerializer.Deserialize<TreeNode>(nodeJson);

			// Enum.Parse matches member names case-sensitively and throws ArgumentException for
			// unknown text and ArgumentNullException for a missing type. A numeric string such as
			// "99" parses even when it names no member and then lands in the default branch.
			var nodeType = (TreeNodeType)Enum.Parse(typeof(TreeNodeType), node.type);

			switch (nodeType)
			{
				case TreeNodeType.WebApplicationTitle:
					var webApps = this.dataGridManager.GetWebApplications();
					webApps.Structure = this.WebAppStruct;
					return this.JavaScriptSerializer.Serialize(webApps);
				case TreeNodeType.WebAppUrlZone:
					// new Guid throws FormatException when node.id is not GUID text, and that
					// exception leaves the web method unhandled.
					var siteCollections = this.dataGridManager.GetSiteCollections(new Guid(node.id));
					siteCollections.Structure = this.WebStruct;
					return this.JavaScriptSerializer.Serialize(siteCollections);
				case TreeNodeType.SubWebTitle:
					// Sub-webs reuse the site collection layout, so both grids show Title, Url and
					// Description.
					var webs = this.dataGridManager.GetWebs(new Guid(node.siteId),new Guid(node.webId), node.urlZone);
					webs.Structure = this.WebStruct;
					return this.JavaScriptSerializer.Serialize(webs);
				case TreeNodeType.ListTitle:
					// The node's own id goes in the second argument, the position that GetWebs
					// fills from node.webId.
					var lists = this.dataGridManager.GetLists(new Guid(node.siteId), new Guid(node.id), node.urlZone);
					lists.Structure = this.ListStruct;
					return this.JavaScriptSerializer.Serialize(lists);
				// Both node types share one branch; null is passed as the filter, and the same
				// 2000 value appears in all four item calls in this class.
				case TreeNodeType.DocumentLibraryTitle:
				case TreeNodeType.TitleFilterListItem:
					// C# scopes a variable declared in a switch section to the whole switch block,
					// so the folder branch below reuses this variable. The out parameter
					// guarantees it is assigned before it is read.
					bool isWithLibrary;
					var items = this.dataGridManager.GetItemsFromList(new Guid(node.siteId), new Guid(node.webId), new Guid(node.id), node.urlZone, null, 2000, out isWithLibrary);

					// The two item layouts bind the same ItemId, Title and Type fields and differ
					// only in the header of the Title column: Name for library items and Title
					// otherwise.
					if (isWithLibrary)
					{
						items.Structure = this.LibraryItemStruct;
					}
					else
					{
						items.Structure = this.CustomItemStruct;
					}

					return this.JavaScriptSerializer.Serialize(items);
				case TreeNodeType.FolderTitle:
				case TreeNodeType.TitleFilterFolderItem:
					// The folder id comes from node.id, while the site and web come from
					// node.siteId and node.webId.
					var folderItems = this.dataGridManager.GetItemsFromFolder(new Guid(node.siteId), new Guid(node.webId), new Guid(node.id), node.urlZone, null, 2000, out isWithLibrary);

					if (isWithLibrary)
					{
						folderItems.Structure = this.LibraryItemStruct;
					}
					else
					{
						folderItems.Structure = this.CustomItemStruct;
					}

					return this.JavaScriptSerializer.Serialize(folderItems);
				// Serializing null produces the JSON text "null", so the client gets a valid JSON
				// value for node types this method does not handle.
				default:
					return this.JavaScriptSerializer.Serialize(null);
			}
		}

		/// <summary>
		/// Mirrors GetTreeNodeItems branch for branch, but every manager call receives the caller's
		/// filter string. The filter is passed through unchanged, so any matching rules belong to
		/// the manager.
		/// </summary>
		[WebMethod]
		public string GetFilterItems(string nodeJson, string filter)
		{
            this.VerifyAuthorization();     

			var node = this.JavaScriptSerializer.Deserialize<TreeNode>(nodeJson);

			var nodeType = (TreeNodeType)Enum.Parse(typeof(TreeNodeType), node.type);

			switch (nodeType)
			{
				case TreeNodeType.WebApplicationTitle:
					var webApps = this.dataGridManager.GetWebApplications(filter);
					webApps.Structure = this.WebAppStruct;
					return this.JavaScriptSerializer.Serialize(webApps);
				case TreeNodeType.WebAppUrlZone:
					var siteCollections = this.dataGridManager.GetSiteCollections(new Guid(node.id), filter);
					siteCollections.Structure = this.WebStruct;
					return this.JavaScriptSerializer.Serialize(siteCollections);

				case TreeNodeType.SubWebTitle:
					var webs = this.dataGridManager.GetWebs(new Guid(node.siteId), new Guid(node.webId), node.urlZone, filter);
					webs.Structure = this.WebStruct;
					return this.JavaScriptSerializer.Serialize(webs);
				case TreeNodeType.ListTitle:
					var lists = this.dataGridManager.GetLists(new Guid(node.siteId), new Guid(node.id), node.urlZone, filter);
					lists.Structure = this.ListStruct;
					return this.JavaScriptSerializer.Serialize(lists);
				case TreeNodeType.DocumentLibraryTitle:
				case TreeNodeType.TitleFilterListItem:
					bool isWithLibrary;
					// Here the filter replaces the null passed by the unfiltered version, and the
					// 2000 argument is the same.
					var items = this.dataGridManager.GetItemsFromList(new Guid(node.siteId), new Guid(node.webId), new Guid(node.id), node.urlZone, filter, 2000, out isWithLibrary);

					if (isWithLibrary)
					{
						items.Structure = this.LibraryItemStruct;
					}
					else
					{
						items.Structure = this.CustomItemStruct;
					}

					return this.JavaScriptSerializer.Serialize(items);
				case TreeNodeType.FolderTitle:
				case TreeNodeType.TitleFilterFolderItem:
					var folderItems = this.dataGridManager.GetItemsFromFolder(new Guid(node.siteId), new Guid(node.webId), new Guid(node.id), node.urlZone, filter, 2000, out isWithLibrary);

					if (isWithLibrary)
					{
						folderItems.Structure = this.LibraryItemStruct;
					}
					else
					{
						folderItems.Structure = this.CustomItemStruct;
					}

					return this.JavaScriptSerializer.Serialize(folderItems);
				default:
					return this.JavaScriptSerializer.Serialize(null);
			}
		}

		/// <summary>
		/// Returns unfiltered user and group grids. Each call passes string.Empty where the
		/// filtered version passes the filter. Unlike the tree methods, the default branch returns
		/// an empty string rather than "null", so the client must treat both replies as "no data".
		/// </summary>
		[WebMethod]
		public string GetUserAndGroupItems(string nodeJson)
		{
            this.VerifyAuthorization();

			var node = this.JavaScriptSerializer.Deserialize<TreeNode>(nodeJson);

			var nodeType = (TreeNodeType)Enum.Parse(typeof(TreeNodeType), node.type);

			switch (nodeType)
			{
				case TreeNodeType.SharePointGroupsTitle:
					// urlZone is parsed by member name into SPUrlZone, and a name such as
					// "Default" works. The final false goes to the showAllGroups parameter, so
					// this path never takes the true case that GetSharePointGroups can request.
					var spGroups = this.UserAndGroupDataGridManager.GetSharePointGroups(new Guid(node.siteId), new Guid(node.webId), (SPUrlZone)Enum.Parse(typeof(SPUrlZone), node.urlZone), false);
					spGroups.Structure = this.SharePointGroupStruct;
					return this.JavaScriptSerializer.Serialize(spGroups);
				case TreeNodeType.AllUserTitle:
					var allUsers = this.UserAndGroupDataGridManager.GetAllUsers(new Guid(node.siteId), new Guid(node.webId), (SPUrlZone)Enum.Parse(typeof(SPUrlZone), node.urlZone), string.Empty);
					allUsers.Structure = this.UserItemStruct;
					return this.JavaScriptSerializer.Serialize(allUsers);
				case TreeNodeType.SharePointGroupChildNode:
					// For a SharePoint group child node, the id is parsed as an integer.
					// Int32.Parse throws FormatException for non-numeric text and
					// OverflowException for values outside the int range.
					var spUsers = this.UserAndGroupDataGridManager.GetSharePointUsers(new Guid(node.siteId), new Guid(node.webId), (SPUrlZone)Enum.Parse(typeof(SPUrlZone), node.urlZone), Int32.Parse(node.id), string.Empty);
					spUsers.Structure = this.UserItemStruct;
					return this.JavaScriptSerializer.Serialize(spUsers);
				case TreeNodeType.DomainGroupChildNode:
					// The domain group grid uses the one-column DomainGroupStruct layout, not the
					// user layout.
					var domainGroups = this.UserAndGroupDataGridManager.GetDomainGroups(new Guid(node.siteId), new Guid(node.webId), (SPUrlZone)Enum.Parse(typeof(SPUrlZone), node.urlZone), string.Empty);
					domainGroups.Structure = this.DomainGroupStruct;
					return this.JavaScriptSerializer.Serialize(domainGroups);
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Takes typed parameters that the service binds from the request, instead of node JSON,
		/// and passes showAllGroups through. The result gets the same layout as the SharePoint
		/// group branch of GetUserAndGroupItems.
		/// </summary>
		[WebMethod]
		public string GetSharePointGroups(Guid siteId, Guid webId, SPUrlZone zone, Boolean showAllGroups)
		{
            this.VerifyAuthorization();

			var spGroups = this.UserAndGroupDataGridManager.GetSharePointGroups(siteId, webId, zone, showAllGroups);
			spGroups.Structure = this.SharePointGroupStruct;
			return this.JavaScriptSerializer.Serialize(spGroups);
		}

		/// <summary>
		/// Handles the same node types as GetUserAndGroupItems except SharePointGroupsTitle. That
		/// type falls to the default branch and returns an empty string.
		/// </summary>
		[WebMethod]
		public string GetUserAndGroupFilterItems(string nodeJson, string filter)
		{
            this.VerifyAuthorization();

			var node = this.JavaScriptSerializer.Deserialize<TreeNode>(nodeJson);

			var nodeType = (TreeNodeType)Enum.Parse(typeof(TreeNodeType), node.type);

			switch (nodeType)
			{
				case TreeNodeType.AllUserTitle:
					var allUsers = this.UserAndGroupDataGridManager.GetAllUsers(new Guid(node.siteId), new Guid(node.webId), (SPUrlZone)Enum.Parse(typeof(SPUrlZone), node.urlZone), filter);
					allUsers.Structure = this.UserItemStruct;
					return this.JavaScriptSerializer.Serialize(allUsers);
				case TreeNodeType.SharePointGroupChildNode:
					var spUsers = this.UserAndGroupDataGridManager.GetSharePointUsers(new Guid(node.siteId), new Guid(node.webId), (SPUrlZone)Enum.Parse(typeof(SPUrlZone), node.urlZone), Int32.Parse(node.id), filter);
					spUsers.Structure = this.UserItemStruct;
					return this.JavaScriptSerializer.Serialize(spUsers);
				case TreeNodeType.DomainGroupChildNode:
					var domainGroups = this.UserAndGroupDataGridManager.GetDomainGroups(new Guid(node.siteId), new Guid(node.webId), (SPUrlZone)Enum.Parse(typeof(SPUrlZone), node.urlZone), filter);
					domainGroups.Structure = this.DomainGroupStruct;
					return this.JavaScriptSerializer.Serialize(domainGroups);
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Returns the result object instead of a JSON string, so the script service framework
		/// serializes it, without this class's raised length limit. It is the only method that also
		/// checks the license.
		/// </summary>
		[WebMethod]
		public object GetDomainUsers(Guid siteId, Guid webId, string groupKey)
		{
            this.VerifyAuthorization();
            this.VerifyLicense();

			// The zone is fixed to SPUrlZone.Default. groupKey is passed unchanged, so its format
			// is whatever the manager's GetDomainUsers expects.
			var domainUsers = this.UserAndGroupDataGridManager.GetDomainUsers(siteId, webId, SPUrlZone.Default, groupKey);
			// This layout is built on every call rather than in the constructor. Its two 50%
			// columns take the full width, with no refresh column.
			domainUsers.Structure = new List<DataGridStructure>()
			{
				new DataGridStructure(){ name = Resources.UIResource.CheckDomainMembersDialog_Column_DisplayName ,  field = "DisplayName"  , width = "50%" },
				new DataGridStructure(){ name = Resources.UIResource.CheckDomainMembersDialog_Column_LoginName ,    field = "LoginName"   , width = "50%" },
			};

			return domainUsers;
		}
	}
}
