-- Where an account has permissions in the list @ListId of the web @WebId: the list, its folders and items.
-- Runs on the SharePoint content database of the site (SiteId @SiteId); SearchAccountPermissionRepository fills placeholder 0 with
-- the account's principal ids ("Insert Into @PrincipalIdCollection Values(n);" each) and placeholder 1 with "--" to list every
-- scope, or with nothing to list only the scopes with unique permissions.
-- Result 1, a page of rows @StartIndex < RowNumber <= @EndIndex: WebId, ScopeId, path (server-relative, no leading "/"),
-- SearchLevel (1 web, 2 list, 3 folder, 4 item), title, ListId, item UniqueId, item ID, 1 when the scope is the object's own.
-- Result 2, for the scopes of that page: ScopeId, PrincipalId, how it is given (0 directly, 1 through a SharePoint group),
-- login, display name, whether it is a domain group, the SharePoint group's title, the permission level's title.
SET NOCOUNT ON;
DECLARE @PrincipalIdCollection TABLE (PrincipalId int PRIMARY KEY);
{0}
DECLARE @Principals TABLE (PrincipalId int, GroupId int NULL);
INSERT INTO @Principals (PrincipalId, GroupId) SELECT PrincipalId, NULL FROM @PrincipalIdCollection;
INSERT INTO @Principals (PrincipalId, GroupId)
    SELECT gm.GroupId, gm.GroupId FROM dbo.GroupMembership gm
    INNER JOIN @PrincipalIdCollection p ON p.PrincipalId = gm.MemberId
    WHERE gm.SiteId = @SiteId;

DECLARE @Objects TABLE (WebId uniqueidentifier, ScopeId uniqueidentifier, Path nvarchar(4000), DataType int, Title nvarchar(255),
    ListId uniqueidentifier NULL, ItemUniqueId uniqueidentifier NULL, ItemId int NULL, IsUnique int);
INSERT INTO @Objects
    SELECT l.tp_WebId, l.tp_ScopeId, d.DirName + N'/' + d.LeafName, 2, l.tp_Title, l.tp_ID, NULL, NULL,
        CASE WHEN p.ScopeUrl = N'/' + d.DirName + N'/' + d.LeafName THEN 1 ELSE 0 END
    FROM dbo.AllLists l
    INNER JOIN dbo.AllDocs d ON d.SiteId = @SiteId AND d.Id = l.tp_RootFolder
    INNER JOIN dbo.Perms p ON p.SiteId = @SiteId AND p.ScopeId = l.tp_ScopeId
    WHERE l.tp_WebId = @WebId AND l.tp_ID = @ListId;
INSERT INTO @Objects
    SELECT d.WebId, d.ScopeId, d.DirName + N'/' + d.LeafName, CASE WHEN d.Type = 1 THEN 3 ELSE 4 END, d.LeafName, d.ListId, d.Id, d.DoclibRowId,
        CASE WHEN p.ScopeUrl = N'/' + d.DirName + N'/' + d.LeafName THEN 1 ELSE 0 END
    FROM dbo.AllDocs d
    INNER JOIN dbo.Perms p ON p.SiteId = @SiteId AND p.ScopeId = d.ScopeId
    WHERE d.SiteId = @SiteId AND d.DeleteTransactionId = 0x AND d.DoclibRowId IS NOT NULL
        AND d.WebId = @WebId AND d.ListId = @ListId

DECLARE @Page TABLE (RowNumber int, WebId uniqueidentifier, ScopeId uniqueidentifier, Path nvarchar(4000), DataType int,
    Title nvarchar(255), ListId uniqueidentifier NULL, ItemUniqueId uniqueidentifier NULL, ItemId int NULL, IsUnique int);
INSERT INTO @Page
    SELECT ROW_NUMBER() OVER (ORDER BY o.Path), o.WebId, o.ScopeId, o.Path, o.DataType, o.Title, o.ListId, o.ItemUniqueId, o.ItemId, o.IsUnique
    FROM @Objects o
    WHERE EXISTS (SELECT 1 FROM dbo.RoleAssignment ra INNER JOIN @Principals pr ON pr.PrincipalId = ra.PrincipalId
                  WHERE ra.SiteId = @SiteId AND ra.ScopeId = o.ScopeId)
    {1}AND o.IsUnique = 1
    ;

SELECT WebId, ScopeId, Path, DataType, Title, ListId, ItemUniqueId, ItemId, IsUnique
    FROM @Page WHERE RowNumber > @StartIndex AND RowNumber <= @EndIndex ORDER BY RowNumber;

SELECT DISTINCT ra.ScopeId, ra.PrincipalId, CASE WHEN pr.GroupId IS NULL THEN 0 ELSE 1 END,
    u.tp_Login, COALESCE(u.tp_Title, g.Title), CAST(COALESCE(u.tp_DomainGroup, 0) AS bit), g.Title, r.Title
    FROM dbo.RoleAssignment ra
    INNER JOIN @Principals pr ON pr.PrincipalId = ra.PrincipalId
    INNER JOIN (SELECT DISTINCT ScopeId FROM @Page WHERE RowNumber > @StartIndex AND RowNumber <= @EndIndex) s ON s.ScopeId = ra.ScopeId
    INNER JOIN dbo.Perms p ON p.SiteId = @SiteId AND p.ScopeId = ra.ScopeId
    INNER JOIN dbo.Roles r ON r.SiteId = @SiteId AND r.WebId = p.RoleDefWebId AND r.RoleId = ra.RoleId
    LEFT JOIN dbo.UserInfo u ON u.tp_SiteID = @SiteId AND u.tp_ID = ra.PrincipalId AND pr.GroupId IS NULL
    LEFT JOIN dbo.Groups g ON g.SiteId = @SiteId AND g.ID = pr.GroupId
    WHERE ra.SiteId = @SiteId;
