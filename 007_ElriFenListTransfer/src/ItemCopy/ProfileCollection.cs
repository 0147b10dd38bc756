/*
 * Converts a list of Profile objects to and from XML through the generic XmlSerializerT helper,
 * with Items as the serialized content. Both static methods swallow every exception, so failure
 * shows only in the return value: null from Deserialize and an empty string from Serialize.
 */
using System;
using System.Collections.Generic;
using ElriFen.Core.Xml;

namespace ElriFen.ListTransfer.ItemCopy
{
    [Serializable]
    public class ProfileCollection
    {
        /// <summary>
        /// Starts as an empty list, so Items is non-null unless the setter is given null.
        /// </summary>
        private List<Profile> items = new List<Profile>();

        /// <summary>
        /// 取得或設定Profiles.
        /// </summary>
        public List<Profile> Items
        {
            get { return this.items; }
            set { this.items = value; }
        }

        /// <summary>
        /// 反序列化.
        /// </summary>
        /// <param name="xml">ProfileCollection.</param>
        /// <returns>ProfileCollection.</returns>
        public static ProfileCollection Deserialize(string xml)
        {
            // Stays null when deserialization throws, so malformed XML yields null rather than an
            // exception, and callers must check for it.
            ProfileCollection profileCollection = null;

            try
            {
                profileCollection = XmlSerializerT.Deserialize<ProfileCollection>(xml);
            }
            catch (Exception)
            {
                // Do nothing.
            }

            return profileCollection;
        }

        /// <summary>
        /// 序列化.
        /// </summary>
        /// <param name="profileCollection">ProfileCollection.</param>
        /// <returns>XML.</returns>
        public static string Serialize(ProfileCollection profileCollection)
        {
            // An empty string is what callers get back when serialization throws.
            string xml = string.Empty;
            
            try
            {
                xml = XmlSerializerT.Serialize<ProfileCollection>(profileCollection);
            }
            catch (Exception)
            {
                // Do nothing.
            }

            return xml;
        }
    }
}
