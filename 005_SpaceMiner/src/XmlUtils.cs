using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Microsoft.Xna.Framework;
using System;
using System.Globalization;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;


namespace SpaceMiner
{
    public static class XmlUtils
    {
        /// <summary>
        /// Returns null on a null stream. The stream is rewound first so a stream that was already
        /// read or written parses from the start.
        /// </summary>
        public static XDocument Load(Stream stream)
        {
            if (stream == null)
            {
                return null;
            }

            stream.Position = 0;

            return XDocument.Load(stream);
        }

        /// <summary>
        /// Returns null when there is no stream, so callers must check before reading attributes.
        /// </summary>
        public static XElement GetRoot(Stream stream)
        {
            XDocument xd = Load(stream);
            if (xd == null)
            {
                return null;
            }

            return xd.Root;
        }

        #region boolean

        /// <summary>
        /// Value is false whenever this returns false, whether the attribute is missing or not a
        /// boolean.
        /// </summary>
        public static bool TryGetBool(this XElement element, String attribute, out bool value)
        {
            value = false;
            String val = GetAttribute(element, attribute);
            if (val != null && bool.TryParse(val, out value))
            {
                return true;
            }

            return false;
        }

        #endregion boolean

        #region Long

        /// <summary>
        /// Parsed with the invariant culture so saves read the same on every system locale.
        /// NumberStyles.Any also allows signs, thousands separators and currency symbols. Out of
        /// range values fail and give 0.
        /// </summary>
        public static bool TryGetLong(this XElement element, String attribute, out long value)
        {
            value = 0;
            String val = GetAttribute(element, attribute);
            if (val != null && long.TryParse(val, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
            {
                return true;
            }

            return false;
        }

        #endregion Long

        #region Int

        /// <summary>
        /// Same rules as TryGetLong; a value too large for int fails instead of wrapping.
        /// </summary>
        public static bool TryGetInt(this XElement element, string attribute, out int value)
        {
            value = 0;
            string val = GetAttribute(element, attribute);
            if (val != null && int.TryParse(val, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
            {
                return true;
            }

            return false;
        }

        #endregion Int

        #region Double

        /// <summary>
        /// Invariant culture means "1.5" parses as one and a half regardless of the user's decimal
        /// separator.
        /// </summary>
        public static bool TryGetDouble(this XElement element, String attribute, out double value)
        {
            value = 0;
            String val = GetAttribute(element, attribute);
            if (val != null && double.TryParse(val, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
            {
                return true;
            }

            return false;
        }

        #endregion Double

        #region Get methods

        /// <summary>
        /// Return the string value of the Attribute, if it exists.
        /// If it does not exist, return null.
        /// </summary>
        /// <param name="element">The element to read from</param>
        /// <param name="attribute">The attribute to look for</param>
        /// <returns>A string of the value, or null</returns>
        public static String GetAttribute(this XElement element, String attribute)
        {
            return element.GetAttribute(attribute, null);
        }

        /// <summary>
        /// Return the string value of the Attribute, if it exists.
        /// If it does not exist, return the default value as specified.
        /// </summary>
        /// <param name="element">The element to read from</param>
        /// <param name="attribute">The attribute to look for</param>
        /// <param name="defaultValue">A default value</param>
        /// <returns>A string of the value, or the default value</returns>
        public static String GetAttribute(this XElement element, String attribute, String defaultValue)
        {
            // A missing attribute gives the default, but an empty attribute returns an empty
            // string.
            XAttribute a = element.Attribute(attribute);
            if (a == null)
            {
                return defaultValue;
            }

            return a.Value;
        }

        public static bool GetBoolAttribute(this XElement element, String attribute)
        {
            return element.GetBoolAttribute(attribute, false);
        }

        public static bool GetBoolAttribute(this XElement element, String attribute, bool defaultValue)
        {
            bool val;
            // A present but unparsable value also gives the default, not only a missing one.
            if (TryGetBool(element, attribute, out val) == false)
            {
                return defaultValue;
            }

            return val;
        }

        public static int GetIntAttribute(this XElement element, string attribute)
        {
            return GetIntAttribute(element, attribute, 0);
        }

        /// <summary>
        /// An empty or non-numeric attribute gives the default, the same as a missing one.
        /// </summary>
        public static int GetIntAttribute(this XElement element, string attribute, int defaultValue)
        {
            int val;
            if (TryGetInt(element, attribute, out val) == false)
            {
                return defaultValue;
            }

            return val;
        }

        public static long GetLongAttribute(this XElement element, String attribute)
        {
            return GetLongAttribute(element, attribute, 0);
        }

        public static long GetLongAttribute(this XElement element, String attribute, long defaultValue)
        {
            long val;
            if (TryGetLong(element, attribute, out val) == false)
            {
                return defaultValue;
            }

            return val;
        }

        /// <summary>
        /// Return the value of the Attribute, if exists and is a valid double.
        /// Else, return 0.
        /// </summary>
        /// <param name="element">The element to read from</param>
        /// <param name="attribute">The attribute to look for</param>
        /// <returns>The value, or 0</returns>
        public static double GetDoubleAttribute(this XElement element, string attribute)
        {
            return element.GetDoubleAttribute(attribute, 0);
        }

        /// <summary>
        /// Return the double value of the Attribute, if it exists.
        /// If it does not exist, return the default value as specified.
        /// </summary>
        /// <param name="element">The element to read from</param>
        /// <param name="attribute">The attribute to look for</param>
        /// <param name="defaultValue">A default value</param>
        /// <returns>A double of the value, or the default value</returns>
        public static double GetDoubleAttribute(this XElement element, String attribute, double defaultValue)
        {
            double val;
            if (TryGetDouble(element, attribute, out val) == false)
            {
                return defaultValue;
            }

            return val;
        }

        /// <summary>
        /// Return the value of the Attribute, if exists and is a valid number.
        /// Else, return 0.
        /// </summary>
        /// <param name="element">The element to read from</param>
        /// <param name="attribute">The attribute to look for</param>
        /// <returns>The value, or 0</returns>
        public static float GetFloatAttribute(this XElement element, string attribute)
        {
            return element.GetFloatAttribute(attribute, 0);
        }

        /// <summary>
        /// Return the float value of the Attribute, if it exists.
        /// If it does not exist, return the default value as specified.
        /// </summary>
        /// <param name="element">The element to read from</param>
        /// <param name="attribute">The attribute to look for</param>
        /// <param name="defaultValue">A default value</param>
        /// <returns>A float of the value, or the default value</returns>
        public static float GetFloatAttribute(this XElement element, String attribute, float defaultValue)
        {
            // Parsed as double and then narrowed, so values outside float range become infinity.
            double val;
            if (TryGetDouble(element, attribute, out val) == false)
            {
                return defaultValue;
            }

            return (float)val;
        }

        #endregion Get methods
    }
}
