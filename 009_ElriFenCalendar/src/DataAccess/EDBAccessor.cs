/*
 * Declares an accessor type whose only member is an empty parameterless constructor.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using System.Security;
using Microsoft.SharePoint.Client;
using ElriFen.Calendar.Model;

namespace ElriFen.Calendar.DataAccess
{
    class EDBAccessor
    {
        public EDBAccessor()
        {
        }
    }
}
