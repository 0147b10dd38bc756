/*
 * Lists three condition kinds as plain enum values, numbered 0 to 2 by default.
 */
namespace ElriFen.PermissionBoost
{
    public enum ConditionType
    {
        Condition,
        MakeCamlWithCurrentFields,
        MakeCamlWithoutCurrentFields
    }
}
