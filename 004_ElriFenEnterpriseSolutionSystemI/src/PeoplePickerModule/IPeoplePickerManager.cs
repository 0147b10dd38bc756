/*
 * Contract for resolving user and group names into people-picker entries, either against a site
 * (by site id) or as Windows principals (by web application id or with no scope). Single-name
 * overloads return one PeoplePickerDTO, and list overloads return a list of them. The
 * PeoplePickerPrincialType flags value chooses which kinds of principal to match.
 */
using System.Collections.Generic;

namespace ElriFen.EnterpriseSolution.SystemInterface.PeoplePickerModule
{
    public interface IPeoplePickerManager
    {
        PeoplePickerDTO ResolvePrincipal(
            System.Guid siteId,
            string principalName,
            PeoplePickerPrincialType princialType);

        PeoplePickerDTO ResolveWindowsPrincipal(
            System.Guid webApplicationId,
            string principalName,
            PeoplePickerPrincialType princialType);

        PeoplePickerDTO ResolveWindowsPrincipal(string principalName, PeoplePickerPrincialType princialType);

        IList<PeoplePickerDTO> ResolvePrincipal(
            System.Guid siteId,
            string[] principalNames,
            PeoplePickerPrincialType princialType);

        IList<PeoplePickerDTO> ResolveWindowsPrincipal(
            System.Guid webApplicationId,
            IList<string> principalNames,
            PeoplePickerPrincialType princialType);

        /// <summary>
        /// Resolves the principal with service.
        /// </summary>
        PeoplePickerDTO ResolvePrincipalWithService(System.Guid siteId, string principalName);

        /// <summary>
        /// Returns the user's groups split into three lists by source; see MembersGroups.
        /// </summary>
        MembersGroups GetGroupsFromUser(System.Guid siteId, System.Guid webId, string name);
    }
}
