using System;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace ElriFen.EnterpriseSolution.DAL.ServiceAgents.FBAModule
{
    /// <summary>
    /// 表单验证账户服务
    /// </summary>
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(ConfigurationName = "ServiceAgents.FBAModule.IFormsClaimProvider")]
    public interface IFormsClaimProvider
    {
        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <param name="siteId">站点集编号（注：当站点集为基于用户名密码验证时该参数为 <see cref="Guid.Empty"/>）</param>
        /// <param name="principalName">账户名（一般使用账号）</param>
        /// <param name="formPrincipalType">账户分类</param>
        /// <returns></returns>
        [OperationContract(Action = "http://tempuri.org/IFormsClaimProvider/ResolvePrincipal", ReplyAction = "http://tempuri.org/IFormsClaimProvider/ResolvePrincipalResponse")]
        PrincipalInfo ResolvePrincipal(Guid siteId, string principalName, FormPrincipalType formPrincipalType);

        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <param name="siteId">站点集编号（注：当站点集为基于用户名密码验证时该参数为 <see cref="Guid.Empty"/>）</param>
        /// <param name="principalName">账户名（一般使用账号）</param>
        /// <returns></returns>
        [OperationContract(Action = "http://tempuri.org/IFormsClaimProvider/ResolveAllPrincipal", ReplyAction = "http://tempuri.org/IFormsClaimProvider/ResolveAllPrincipalResponse")]
        PrincipalInfo ResolveAllPrincipal(Guid siteId, string principalName);

        /// <summary>
        /// 检索用户
        /// </summary>
        /// <param name="reachMaxCount">是否达到最大数量值</param>
        /// <param name="siteId">站点集编号（注：当站点集为基于用户名密码验证时该参数为 <see cref="Guid.Empty"/>）</param>
        /// <param name="principalName">账户名（一般使用账号）</param>
        /// <param name="formPrincipalType">账户分类</param>
        /// <param name="maxCount">最大数量</param>
        /// <returns></returns>
        [OperationContract(Action = "http://tempuri.org/IFormsClaimProvider/SearchPrincipal", ReplyAction = "http://tempuri.org/IFormsClaimProvider/SearchPrincipalResponse")]
        PrincipalInfo[] SearchPrincipal(out bool reachMaxCount, Guid siteId, string principalName, FormPrincipalType formPrincipalType, int maxCount);

        /// <summary>
        /// 确保用户存在
        /// </summary>
        /// <param name="siteId">站点集编号（注：当站点集为基于用户名密码验证时该参数为 <see cref="Guid.Empty"/>）</param>
        /// <param name="webId">站点编号</param>
        /// <param name="loginName">账户名（一般使用账号）</param>
        /// <returns></returns>
        [OperationContract(Action = "http://tempuri.org/IFormsClaimProvider/EnsureUser", ReplyAction = "http://tempuri.org/IFormsClaimProvider/EnsureUserResponse")]
        PrincipalInfo EnsureUser(Guid siteId, Guid webId, string loginName);

        /// <summary>
        /// 添加用户
        /// </summary>
        /// <param name="siteId">站点集编号（注：当站点集为基于用户名密码验证时该参数为 <see cref="Guid.Empty"/>）</param>
        /// <param name="webId">站点编号</param>
        /// <param name="groupId">账户组ID</param>
        /// <param name="loginName">账户名（一般使用账号）</param>
        /// <returns></returns>
        [OperationContract(Action = "http://tempuri.org/IFormsClaimProvider/AddUser", ReplyAction = "http://tempuri.org/IFormsClaimProvider/AddUserResponse")]
        bool AddUser(Guid siteId, Guid webId, int groupId, string loginName);

        /// <summary>
        /// 获得用户组
        /// </summary>
        /// <param name="siteId">站点集编号（注：当站点集为基于用户名密码验证时该参数为 <see cref="Guid.Empty"/>）</param>
        /// <param name="webId">站点编号</param>
        /// <param name="name">账户名或组名</param>
        /// <returns></returns>
        [OperationContract(Action = "http://tempuri.org/IFormsClaimProvider/GetGroupsFromUser", ReplyAction = "http://tempuri.org/IFormsClaimProvider/GetGroupsFromUserResponse")]
        PrincipalInfo[] GetGroupsFromUser(Guid siteId, Guid webId, string name);
    }

    /// <summary>
    /// 表单账户类型
    /// </summary>
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "FormPrincipalType", Namespace = "http://schemas.datacontract.org/2004/07/ElriFen.EnterpriseSolution.Services.Contracts")]
    public enum FormPrincipalType
    {
        /// <summary>
        /// 全部
        /// </summary>
        [EnumMember]
        All = 0,

        /// <summary>
        /// 成员
        /// </summary>
        [EnumMember]
        Member = 1,

        /// <summary>
        /// 组织
        /// </summary>
        [EnumMember]
        Role = 2
    }

    /// <summary>
    /// SharePoint账户类型
    /// </summary>
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [Flags]
    [DataContract(Name = "SPPrincipalType", Namespace = "http://schemas.datacontract.org/2004/07/Microsoft.SharePoint.Utilities")]
    public enum SPPrincipalType
    {
        [EnumMember]
        None = 0,

        [EnumMember]
        User = 1,

        [EnumMember]
        DistributionList = 2,

        [EnumMember]
        SecurityGroup = 4,

        [EnumMember]
        SharePointGroup = 8,

        [EnumMember]
        All = 15
    }
}
