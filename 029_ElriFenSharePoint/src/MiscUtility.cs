/*
 * Finds a workflow association on a list by a linear search of list.WorkflowAssociations,
 * returning the first match or null when none matches.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Workflow;

namespace ElriFen.SharePoint
{
	public class MiscUtility
	{
		public static SPWorkflowAssociation GetAssociationByBaseID(SPList list, Guid baseTemplateId)
		{
			foreach (SPWorkflowAssociation association in list.WorkflowAssociations)
			{
				if (association.BaseId == baseTemplateId)
				{
					return association;
				}
			}

			return null;
		}

		public static SPWorkflowAssociation GetWorkflowAssociation(
			SPList list,
			Guid baseTemplatedId,
			Guid associationId)
		{
			foreach (SPWorkflowAssociation association in list.WorkflowAssociations)
			{
				// Both the base template ID and the association's own ID must match.
				if (association.BaseId == baseTemplatedId
					&& association.Id == associationId)
				{
					return association;
				}
			}

			return null;
		}

	}
}
