/*
 * Wraps the DocumentProperties indexer, which throws for an unknown name, in try/catch, so callers
 * can test, read and write properties by name without handling COM errors; any exception comes
 * back as false.
 */
using System;
using Microsoft.Office.Core;

namespace AlteTor.Client.Office
{
    public static class OfficeExtensionMethods
    {
        public static bool TryGetValue(this DocumentProperties dp, string propertyname, out object value)
        {
            try
            {
                value = dp[propertyname].Value;
                return true;
            }
            catch
            {
                value = null;
                return false;
            }
        }
        /// <summary>
        /// The property that is looked up is discarded; all that matters is whether the indexer
        /// threw.
        /// </summary>
        public static bool Exists(this DocumentProperties dp, string propertyname)
        {
            try
            {
                object property = dp[propertyname];
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool TryGetProperty(this DocumentProperties dp, string propertyname, out DocumentProperty value)
        {
            try
            {
                value = dp[propertyname];
                return true;
            }
            catch
            {
                value = null;
                return false;
            }
        }

        /// <summary>
        /// Overwrites an existing property, or adds a new unlinked one whose Office type follows
        /// the .NET type of value: int becomes Number, DateTime becomes Date, bool becomes Boolean,
        /// and anything else, a double included, becomes String. For example, SetValue(dp, "Pages",
        /// 3) on a missing property adds a Number property holding 3.
        /// </summary>
        public static bool SetValue(this DocumentProperties dp, string propertyname, object value)
        {
            try
            {
                if (Exists(dp, propertyname))
                    dp[propertyname].Value = value;
                else
                {
                    MsoDocProperties datatype = MsoDocProperties.msoPropertyTypeString;
                   // convert type of value to pass to second overload
                    if (value is int)
                        datatype = MsoDocProperties.msoPropertyTypeNumber;
                    if (value is DateTime)
                        datatype = MsoDocProperties.msoPropertyTypeDate;
                    if (value is string)
                        datatype = MsoDocProperties.msoPropertyTypeString;
                    if (value is bool)
                        datatype = MsoDocProperties.msoPropertyTypeBoolean;

                    dp.Add(propertyname, false, datatype, value); 
                }
                return true;
            }
            catch
            {
                value = null;
                return false;
            }
        }
    }
}
