/*
 * Serializable pair of Name and Title strings, stored by GoogleAccessorProfile as PrivateKey.
 */
using System;
using System.Web;

namespace ElriFen.Calendar.Model
{
    [Serializable]
    public class P12Key
    {
        public string Name
        {
            get;
            set;
        }
        public string Title
        {
            get;
            set;
        }
    }
}
