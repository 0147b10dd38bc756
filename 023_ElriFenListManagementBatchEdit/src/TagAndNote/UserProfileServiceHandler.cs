/*
 * Reads three social-feature flags from a handler object obtained by reflection, so no
 * compile-time reference to the handler type is needed. The constructor loads the user profiles
 * assembly, finds the handler type, invokes its GetHandler method with the HTTP context and stores
 * the result. Any failure there is swallowed and leaves both fields null. Each property reads the
 * property of the same name on that handler and returns its boolean value, false when the value is
 * null, and null when reflection or the cast throws, so callers can tell an unknown state from
 * false.
 */
using System;
using System.Reflection;
using System.Web;

namespace ElriFen.ListManagement.BatchEdit.TagAndNote
{
    internal class UserProfileServiceHandler
    {
        /// <summary>
        /// Used as the binding flags of the Invoke call and of each GetProperty lookup, so public,
        /// non-public, instance and static members are all found.
        /// </summary>
        private static BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
        private Type userProfileServiceHandlerType;
        private Object userProfileServiceHandler; 

        public UserProfileServiceHandler(HttpContext context)
        {
            try
            {
                Assembly userProfilesAssembly = Assembly.Load("Microsoft.Office.Server.UserProfiles, Version=16.0.0.0, Culture=neutral, PublicKeyToken=71e9bce111e9429c");
                if (userProfilesAssembly != null)
                {
                    userProfileServiceHandlerType = userProfilesAssembly.GetType("Microsoft.Office.Server.SocialData.UserProfileServiceHandler");

                    MethodInfo getHanlderMethod = userProfileServiceHandlerType.GetMethod("GetHandler");

                    userProfileServiceHandler = getHanlderMethod.Invoke(userProfileServiceHandlerType, flags, null, new object[] { context }, null);
                }
            }
            catch (Exception)
            {
                
            }
        }

        public bool? CanUseSocialFeature
        {
            get 
            {
                bool? CanUseSocialFeature = false;
                try
                {
                    // If the constructor failed, userProfileServiceHandlerType is null and this
                    // line throws; the catch turns that into a null result.
                    Object flagValue = userProfileServiceHandlerType.GetProperty("CanUseSocialFeature", flags).GetValue(userProfileServiceHandler, null);
                    if (flagValue != null)
                    {
                        // This is an unboxing cast, so a value that is not a bool throws
                        // InvalidCastException and also yields null.
                        CanUseSocialFeature = (bool)flagValue;
                    }
                }
                catch (Exception)
                {
                    return null;
                }

                return CanUseSocialFeature;
            }
        }

        public bool? IsAnonymousAccess
        {
            get
            {
                bool? IsAnonymousAccess = false;
                try
                {
                    // Same pattern as CanUseSocialFeature: false for a null value, null when the
                    // lookup or the cast throws.
                    Object flagValue = userProfileServiceHandlerType.GetProperty("IsAnonymousAccess", flags).GetValue(userProfileServiceHandler, null);
                    if (flagValue != null)
                    {
                        IsAnonymousAccess = (bool)flagValue;
                    }
                }
                catch (Exception)
                {
                    return null;
                }

                return IsAnonymousAccess;
            }
        }

        public bool? IsUserProfileServiceAvailable
        {
            get
            {
                bool? IsUserProfileServiceAvailable = false;
                try
                {
                    // Same pattern again: false for a null value, null when the lookup or the cast
                    // throws.
                    Object flagValue = userProfileServiceHandlerType.GetProperty("IsUserProfileServiceAvailable", flags).GetValue(userProfileServiceHandler, null);
                    if (flagValue != null)
                    {
                        IsUserProfileServiceAvailable = (bool)flagValue;
                    }
                }
                catch (Exception)
                {
                    return null;
                }

                return IsUserProfileServiceAvailable;
            }
        }
    }
}
