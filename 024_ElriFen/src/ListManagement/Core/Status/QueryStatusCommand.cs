/*
 * Command that looks up a stored operation status by its GUID text and returns it as JSON. It
 * returns a failure ResultMetaData when nothing is found or when lookup throws.
 */
using System;
using ElriFen.ListManagement.Core;
using Microsoft.SharePoint;
using System.Web.Hosting;
using ElriFen.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Administration;
using ElriFen.SharePoint.Security;
using System.Web.Script.Serialization;

namespace ElriFen.ListManagement.Core.Status
{
    public class QueryStatusCommand : ICommand
    {
        private string statusId;
        private StatusManager statusManager;
        private OperationStatus status;
        object result;

        public QueryStatusCommand(string statusId, StatusManager statusManager)
        {
            this.statusId = statusId;
            this.statusManager = statusManager;
        }

        public object Execute()
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            try
            {
                // A malformed ID makes the Guid constructor throw. The catch below turns that
                // error message into the JSON reply.
                status = statusManager.GetStatus(new Guid(statusId));
                if (status != null)
                {
                    // The whole status, including its message log, is returned, rather than a
                    // ResultMetaData.
                    result = serializer.Serialize(status);
                }
                else
                {
                    result = serializer.Serialize(new ResultMetaData()
                {
                    Succeed = false,
                    Message = "Can not find the edit status."
                });
                }
            }
            catch (Exception ex)
            {
                result = serializer.Serialize(
                      new ResultMetaData()
                      {
                          Succeed = false,
                          Message = ex.Message,
                      });
            }

            return result;

        }
    }
}
