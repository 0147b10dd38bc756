/*
 * Builds TreeNode hierarchies of webs, lists and folders for a site URL. It includes only items
 * the calling user can open, and only lists whose template falls in the same supported group as a
 * source list. Each public method reads the user before running under elevated privileges, then
 * checks that user's permissions on each web, list and folder it adds. GetTreeWebAndList expands
 * the path from the root web down to the web and folder named by the URL; other branches stay
 * collapsed with only a has-children flag. GetTreeSubWebAndList and GetTreeSubList return one
 * level below a web or folder.
 */
using ElriFen.Core;
using ElriFen.ListTransfer.Data;
using System;
using System.Collections.Generic;

using Microsoft.SharePoint;

namespace ElriFen.ListTransfer.Service
{
	internal class SiteTreeService
	{
		private static readonly string FolderIconUrl = "/_layouts/15/images/folder.gif";

		private static readonly string WebIconUrl = "/_layouts/15/images/SharePointFoundation16.png";

		private static readonly string DataConnectionIconUrl = string.Format("/_layouts/15/images/{0}/itdcl.png", ProjectGlobal.ProjectName);

		private static SiteTreeService _instance;

		/// <summary>
		/// Created on first read; the service keeps no instance state, so every call shares this
		/// one object.
		/// </summary>
		internal static SiteTreeService Instance
		{
			get
			{
				if (SiteTreeService._instance == null)
				{
					SiteTreeService._instance = new SiteTreeService();
				}
				return SiteTreeService._instance;
			}
		}

		/// <summary>
		/// Returns a tree rooted at the site's root web, expanded along the path to the web the URL
		/// opens. The URL is also resolved as a folder; when it lies inside a list, that list and
		/// folder mark which list branch is expanded. The user is read before elevation because
		/// objects opened inside RunWithElevatedPrivileges act as the system account.
		/// </summary>
		public TreeNode GetTreeWebAndList(string url, SPList sourceList)
		{
			SPUser user = sourceList.ParentWeb.CurrentUser;
			TreeNode node = null;
			SPSecurity.RunWithElevatedPrivileges(delegate
			{
				using (SPSite sPSite = new SPSite(url))
				{
					using (SPWeb sPWeb = sPSite.OpenWeb())
					{
						SPFolder folder = sPWeb.GetFolder(url);
						// Guid.Empty matches no list ID in GetWebListAndFolder, so no list is
						// expanded when the URL is not inside a list.
						Guid targetListId = Guid.Empty;
						if (folder.Exists && folder.ParentListId != Guid.Empty)
						{
							targetListId = folder.ParentListId;
						}
						// Starting from RootWeb means the tree always begins at the top of the
						// site collection, whatever web the URL points to.
						node = this.PopulatorTreeWebAndList(sPSite.RootWeb, sPWeb, sourceList, targetListId, folder, user);
					}
				}
			});
			return node;
		}

		/// <summary>
		/// Returns the readable child webs and compatible lists directly under the web the URL
		/// opens, each with its has-children flag computed, for expanding one web node.
		/// </summary>
		public List<TreeNode> GetTreeSubWebAndList(string url, SPList sourceList)
		{
			List<TreeNode> nodes = new List<TreeNode>();
			SPUser user = sourceList.ParentWeb.CurrentUser;
			SPSecurity.RunWithElevatedPrivileges(delegate
			{
				using (SPSite sPSite = new SPSite(url))
				{
					using (SPWeb sPWeb = sPSite.OpenWeb())
					{
						this.PopulatorWebAndList(sourceList, nodes, sPWeb, user);
					}
				}
			});
			return nodes;
		}

		/// <summary>
		/// Returns the readable subfolders of the folder at the URL; a URL that is not a folder
		/// inside a list yields an empty list. Unlike the other entry points, the user comes from
		/// the current SPContext web.
		/// </summary>
		public List<TreeNode> GetTreeSubList(string url)
		{
			List<TreeNode> nodes = new List<TreeNode>();
			SPUser user = SPContext.Current.Web.CurrentUser;
			SPSecurity.RunWithElevatedPrivileges(delegate
			{
				using (SPSite sPSite = new SPSite(url))
				{
					using (SPWeb parentWeb = sPSite.OpenWeb())
					{
						SPFolder sPFolder = parentWeb.GetFolder(url);
						if (sPFolder.Exists && sPFolder.ParentListId != Guid.Empty)
						{
							foreach (SPFolder subFolder in sPFolder.SubFolders)
							{
								if (subFolder.Exists && subFolder.Item != null && subFolder.Item.DoesUserHavePermissions(user, SPBasePermissions.Open))
								{
									nodes.Add(SiteTreeService.PopulatorFolder(subFolder, true, user));
								}
							}
						}
					}
				}
			});
			return nodes;
		}

		/// <summary>
		/// Child webs are added before lists, so webs come first in the returned level. Each child
		/// web is disposed once its node is built; the node keeps only strings copied from it.
		/// </summary>
		private void PopulatorWebAndList(SPList sourceList, List<TreeNode> nodes, SPWeb parentWeb, SPUser user)
		{
			foreach (SPWeb sPWeb in parentWeb.Webs)
			{
				using (sPWeb)
				{
					if (sPWeb.DoesUserHavePermissions(user.LoginName, SPBasePermissions.Open))
					{
						nodes.Add(SiteTreeService.PopulatorWeb(sPWeb, true, sourceList, user));
					}
				}
			}
			foreach (SPList sPList in parentWeb.Lists)
			{
				if (!sPList.Hidden && SiteTreeService.IsSimilarList(sPList, sourceList) && sPList.DoesUserHavePermissions(user, SPBasePermissions.Open))
				{
					nodes.Add(SiteTreeService.PopulatorList(parentWeb, sPList, true, user));
				}
			}
		}

		/// <summary>
		/// Recursively builds nodes from parentWeb toward currentWeb. A web that is currentWeb or
		/// one of its ancestors gets its child webs expanded recursively, followed by its lists.
		/// Any other web becomes a collapsed node with a has-children flag, or null when the user
		/// cannot open it. Example: with currentWeb at /a/b, the root, /a and /a/b are expanded,
		/// while a sibling /c appears collapsed.
		/// </summary>
		private TreeNode PopulatorTreeWebAndList(SPWeb parentWeb, SPWeb currentWeb, SPList sourceList, Guid targetListId, SPFolder targetFolder, SPUser user)
		{
			if (this.IsParentOrCurrentWeb(parentWeb, currentWeb))
			{
				TreeNode treeNode = SiteTreeService.PopulatorWeb(parentWeb, false, sourceList, user);
				foreach (SPWeb subWeb in parentWeb.Webs)
				{
					using (subWeb)
					{
						TreeNode subWebNode = this.PopulatorTreeWebAndList(subWeb, currentWeb, sourceList, targetListId, targetFolder, user);
						// Null means an off-path web the user cannot open, so it is left out.
						if (subWebNode != null)
						{
							treeNode.ChildNodes.Add(subWebNode);
						}
					}
				}
				// Lists are appended after the child webs, so webs precede lists among the
				// children.
				List<TreeNode> webListAndFolder = this.GetWebListAndFolder(parentWeb, sourceList, targetListId, targetFolder, user);
				if (webListAndFolder != null && webListAndFolder.Count > 0)
				{
					treeNode.ChildNodes.AddRange(webListAndFolder);
				}
				return treeNode;
			}
			if (parentWeb.DoesUserHavePermissions(user.LoginName, SPBasePermissions.Open))
			{
				return SiteTreeService.PopulatorWeb(parentWeb, true, sourceList, user);
			}
			return null;
		}

		/// <summary>
		/// Returns the web's readable lists in the same template group as the source list, or an
		/// empty list when the user cannot open the web. Only the list whose ID equals targetListId
		/// is expanded; the others are collapsed nodes with a has-subfolders flag.
		/// </summary>
		private List<TreeNode> GetWebListAndFolder(SPWeb parentWeb, SPList sourceList, Guid targetListId, SPFolder targetFolder, SPUser user)
		{
			List<TreeNode> list = new List<TreeNode>();
			if (parentWeb.DoesUserHavePermissions(user.LoginName, SPBasePermissions.Open))
			{
				foreach (SPList sPList in parentWeb.Lists)
				{
					if (!sPList.Hidden && SiteTreeService.IsSimilarList(sPList, sourceList) && sPList.DoesUserHavePermissions(user, SPBasePermissions.Open))
					{
						TreeNode treeNode = null;
						if (sPList.ID == targetListId)
						{
							treeNode = SiteTreeService.PopulatorList(parentWeb, sPList, false, user);
							// When the target folder lies below the root folder, the branch
							// leading to it is expanded. When the target is the root folder
							// itself, one level of subfolders is shown instead.
							if (sPList.RootFolder.Url != targetFolder.Url)
							{
								this.PopulatorTreeFolder(treeNode, sPList.RootFolder, targetFolder, user);
							}
							else
							{
								foreach (SPFolder subFolder in sPList.RootFolder.SubFolders)
								{
									if (subFolder.Exists && subFolder.Item != null && subFolder.Item.DoesUserHavePermissions(user, SPBasePermissions.Open))
									{
										treeNode.ChildNodes.Add(SiteTreeService.PopulatorFolder(subFolder, true, user));
									}
								}
								// The list node was built with checkSubNodes false, so its flag
								// still holds the default true and must be cleared here when no
								// subfolder is visible.
								if (treeNode.ChildNodes.Count <= 0)
								{
									treeNode.ContainSubNodes = false;
								}
							}
						}
						else
						{
							treeNode = SiteTreeService.PopulatorList(parentWeb, sPList, true, user);
						}
						list.Add(treeNode);
					}
				}
			}
			return list;
		}

		private bool IsParentOrCurrentWeb(SPWeb parentWeb, SPWeb currentWeb)
		{
			string url = currentWeb.Url;
			return (url + "/").StartsWith(parentWeb.Url + "/");
		}

		/// <summary>
		/// Applies the same segment-aware prefix test to folder URLs.
		/// </summary>
		private bool IsParentOrCurrentFolder(SPFolder parentFolder, SPFolder currentFolder)
		{
			string url = currentFolder.Url;
			return (url + "/").StartsWith(parentFolder.Url + "/");
		}

		/// <summary>
		/// Adds each readable subfolder of parentFolder to rootNode. Only a subfolder on the path
		/// to currentFolder, or currentFolder itself, is recursed into, so currentFolder's own
		/// subfolders are listed too. The rest stay collapsed with their has-children flag.
		/// </summary>
		private void PopulatorTreeFolder(TreeNode rootNode, SPFolder parentFolder, SPFolder currentFolder, SPUser user)
		{
			foreach (SPFolder sPFolder in parentFolder.SubFolders)
			{
				if (sPFolder.Exists && sPFolder.Item != null && sPFolder.Item.DoesUserHavePermissions(user, SPBasePermissions.Open))
				{
					if (this.IsParentOrCurrentFolder(sPFolder, currentFolder))
					{
						TreeNode treeNode = SiteTreeService.PopulatorFolder(sPFolder, true, user);
						this.PopulatorTreeFolder(treeNode, sPFolder, currentFolder, user);
						rootNode.ChildNodes.Add(treeNode);
					}
					else
					{
						rootNode.ChildNodes.Add(SiteTreeService.PopulatorFolder(sPFolder, true, user));
					}
				}
			}
		}

		/// <summary>
		/// The first list's template picks the group, either document-support or list-support, and
		/// the second list must be in that group too. A first list in neither group is never
		/// similar, even to a list with the same template.
		/// </summary>
		internal static bool IsSimilarList(SPList first, SPList second)
		{
			bool result = false;
			if (ProjectGlobal.DocumentSupportType.Contains((int)first.BaseTemplate))
			{
				result = ProjectGlobal.DocumentSupportType.Contains((int)second.BaseTemplate);
			}
			else if (ProjectGlobal.ListSupportType.Contains((int)first.BaseTemplate))
			{
				result = ProjectGlobal.ListSupportType.Contains((int)second.BaseTemplate);
			}
			return result;
		}

		/// <summary>
		/// Readable child webs are checked first. Compatible readable lists are checked when no
		/// child web can be opened by the user.
		/// </summary>
		private static bool WebContainsSubNodes(SPWeb web, SPList sourceList, SPUser user)
		{
			bool result = false;
			if (web.Webs.Count > 0)
			{
				foreach (SPWeb subWeb in web.Webs)
				{
					// Each enumerated child web is disposed, including the one found just before
					// the break.
					using (subWeb)
					{
						if (subWeb.DoesUserHavePermissions(user.LoginName, SPBasePermissions.Open))
						{
							result = true;
							break;
						}
					}
				}
			}
			if (!result)
			{
				foreach (SPList list in web.Lists)
				{
					if (!list.Hidden && SiteTreeService.IsSimilarList(list, sourceList) && list.DoesUserHavePermissions(user, SPBasePermissions.Open))
					{
						result = true;
						break;
					}
				}
			}
			return result;
		}

		private static TreeNode PopulatorWeb(SPWeb web, bool checkSubNodes, SPList sourceList, SPUser user)
		{
			TreeNode treeNode = new TreeNode();
			treeNode.Id = web.ID.ToString();
			treeNode.ImageUrl = SiteTreeService.WebIconUrl;
			treeNode.Text = web.Title;
			treeNode.Value = web.Url;
			treeNode.Type = NodeType.Web;
			// With checkSubNodes false the flag keeps its default of true; callers that pass false
			// add the children themselves.
			if (checkSubNodes)
			{
				treeNode.ContainSubNodes = SiteTreeService.WebContainsSubNodes(web, sourceList, user);
			}
			return treeNode;
		}

		private static TreeNode PopulatorList(SPWeb web, SPList list, bool checkSubNodes, SPUser user)
		{
			TreeNode treeNode = new TreeNode();
			treeNode.Id = list.ID.ToString();
			// Data connection libraries get the project's own icon in place of the list's image.
			treeNode.ImageUrl = list.ImageUrl;
			if (list.BaseTemplate == SPListTemplateType.DataConnectionLibrary)
			{
				treeNode.ImageUrl = SiteTreeService.DataConnectionIconUrl;
			}
			treeNode.Text = list.Title;
			treeNode.Value = string.Format("{0}/{1}", web.Url, list.RootFolder.Url);
			treeNode.Type = NodeType.List;
			if (checkSubNodes)
			{
				bool containSubNodes = false;
				foreach (SPFolder sPFolder in list.RootFolder.SubFolders)
				{
					if (sPFolder.Exists && sPFolder.Item != null && sPFolder.Item.DoesUserHavePermissions(user, SPBasePermissions.Open))
					{
						containSubNodes = true;
						break;
					}
				}
				treeNode.ContainSubNodes = containSubNodes;
			}
			return treeNode;
		}

		private static TreeNode PopulatorFolder(SPFolder folder, bool checkSubNodes, SPUser user)
		{
			TreeNode treeNode = new TreeNode();
			treeNode.Id = folder.UniqueId.ToString();
			// EncodedAbsUrl holds the folder's absolute URL, the form GetTreeSubList resolves with
			// GetFolder when this node is expanded.
			treeNode.Value = folder.Item["EncodedAbsUrl"].ToString();
			treeNode.Text = folder.Name;
			treeNode.Type = NodeType.Folder;
			treeNode.ImageUrl = SiteTreeService.FolderIconUrl;
			if (checkSubNodes)
			{
				bool containSubNodes = false;
				foreach (SPFolder sPFolder in folder.SubFolders)
				{
					if (sPFolder.Exists && sPFolder.Item != null && sPFolder.Item.DoesUserHavePermissions(user, SPBasePermissions.Open))
					{
						containSubNodes = true;
						break;
					}
				}
				treeNode.ContainSubNodes = containSubNodes;
			}
			return treeNode;
		}
	}
}
