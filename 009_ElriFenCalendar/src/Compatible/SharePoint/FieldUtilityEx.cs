using System;
using Microsoft.SharePoint;

namespace ElriFen.Calendar.Compatible.SharePoint
{
    /// <summary>
    /// Static helpers over SPField that work the same whatever list the field belongs to.
    /// </summary>
    public static class FieldUtilityEx
    {
        /// <summary>
        /// Determine whether a SPField is a SharePoint built-in field.
        /// </summary>
        /// <param name="field">Field to verify.</param>
        /// <returns>True if the field is a built-in field; otherwise, false.</returns>
        public static bool IsBuiltInField(SPField field)
        {
            // Checks both Id and InternalName, so a field matches if either identifier is one of
            // those listed. Some names are checked both ways because the Id alone may not catch
            // every copy of the field.
            return field.Id == SPBuiltInFieldId.ParentLeafName
                || field.Id == SPBuiltInFieldId.ParentVersionString
                || IsTargetAudienceField(field)
                || field.Id == SPBuiltInFieldId._ModerationStatus  //---- Moderation Status
                || field.Id == SPBuiltInFieldId.ConnectionType     //---- Link
                || field.Id == SPBuiltInFieldId._CopySource        //---- Description
                || field.Id == SPBuiltInFieldId._UIVersionString   //---- Version
                || field.Id == SPBuiltInFieldId._CheckinComment    //---- Notes
                || field.Id == SPBuiltInFieldId.OffsiteParticipant
                || field.Id == SPBuiltInFieldId.OffsiteParticipantReason
                || field.Id == SPBuiltInFieldId.WorkflowOutcome
                || field.Id == SPBuiltInFieldId.WorkflowName
                || field.Id == SPBuiltInFieldId.ItemChildCount
                || field.Id == SPBuiltInFieldId.FolderChildCount
                || field.Id == SPBuiltInFieldId.Purpose
                || field.Id == SPBuiltInFieldId.ContentType
                || field.InternalName == "_ModerationComments"
                || field.InternalName == "File_x0020_Type" //---- Document Type
                || field.InternalName == "OffsiteParticipant"
                || field.InternalName == "OffsiteParticipantReason"
                || field.InternalName == "WorkflowOutcome"
                || field.InternalName == "WorkflowName"
                || field.InternalName == "_CopySource"
                || field.InternalName == "_UIVersionString";
        }

        /// <summary>
        /// Determines whether [is target audience field] [the specified field].
        /// 2010 and 2013 have different ID for the Target Audience field
        /// </summary>
        /// <param name="field">The field.</param>
        /// <returns>
        ///   <c>true</c> if [is target audience field] [the specified field]; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsTargetAudienceField(SPField field)
        {
            //---- 2013
            //---- Prog ID is: 61cbb965-1e04-4273-b658-eedaa662f48d
            return field.Id == new Guid("61cbb965-1e04-4273-b658-eedaa662f48d");
        }
    }
}
