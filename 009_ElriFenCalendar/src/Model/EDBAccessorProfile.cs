/*
 * Adds no members, so it serializes and behaves as CalendarAccessorProfileBase.
 */
using System;
using System.Xml.Serialization;
using System.Web.Script.Serialization;

namespace ElriFen.Calendar.Model
{
    [Serializable]
    public class EDBAccessorProfile : CalendarAccessorProfileBase
    {
    }
}
