/*
 * One resolved principal: login and display names, numeric id, kind, SID and description.
 */
namespace ElriFen.EnterpriseSolution.SystemInterface.PeoplePickerModule
{
    public class PeoplePickerEntry
    {
        public string LoginName { get; set; }

        public string DisplayName { get; set; }

        public int PrincipalId { get; set; }

        /// <summary>
        /// Typed by the flags enum PeoplePickerPrincialType, so a value can combine several kinds.
        /// </summary>
        public PeoplePickerPrincialType PrincialType { get; set; }
        public string Sid { get; set; }

        public string Description { get; set; }
    }
}
