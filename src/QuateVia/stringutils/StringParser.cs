using System;
using System.Globalization;
using System.Linq;

namespace QuateVia.stringutils
{
    /// <summary>
    /// Can parse string to primitive data type. <br />
    /// It also has utility methods for strings.
    /// </summary>
    public class StringParser
    {
        /// <summary>
        /// Parses string to byte 
        /// </summary>
        /// <param name="str">string to parse as byte</param>
        /// <param name="defaultValue">default value to use, if string cannot be parsed</param>
        /// <returns>parsed byte, if string couldn't be parsed then default value</returns>
        public static byte GetByte(string str, byte defaultValue)
        {
            // Only FormatException is caught, so values outside 0 to 255 throw OverflowException.
            if (str == null || str.Trim().Length < 0)
            {
                return defaultValue;
            }

            try
            {
                return byte.Parse(str.Trim());
            }
            catch (FormatException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Parses string to byte 
        /// </summary>
        /// <param name="str">string to parse as byte</param>
        /// <returns>parsed byte, if string couldn't be parsed then 0</returns>
        public static byte GetByte(string str)
        {
            return GetByte(str, 0);
        }

        /// <summary>
        /// Parses string to int 
        /// </summary>
        /// <param name="str">string to parse as int</param>
        /// <param name="defaultValue">default value to use, if string cannot be parsed</param>
        /// <returns>parsed int, if string couldn't be parsed then default value</returns>
        public static int GetInt(string str, int defaultValue)
        {
            if (str == null || str.Trim().Length < 0)
            {
                return defaultValue;
            }

            try
            {
                // Convert.ToInt32 parses with the current culture. Out-of-range values throw
                // OverflowException.
                return Convert.ToInt32(str.Trim());
            }
            catch (FormatException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Parses string to int 
        /// </summary>
        /// <param name="str">string to parse as int</param>
        /// <returns>parsed int, if string couldn't be parsed then 0</returns>
        public static int GetInt(string str)
        {
            return GetInt(str, 0);
        }

        /// <summary>
        /// Parses strings to long 
        /// </summary>
        /// <param name="str">string to parse as long</param>
        /// <param name="defaultValue">default value to use, if string cannot be parsed</param>
        /// <returns>parsed long, if string couldn't be parsed then default value</returns>
        public static long GetLong(string str, long defaultValue)
        {
            if (str == null || str.Trim().Length < 0)
            {
                return defaultValue;
            }

            try
            {
                // Int64.Parse uses the current culture. Out-of-range values throw
                // OverflowException.
                return System.Int64.Parse(str.Trim());
            }
            catch (FormatException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Parses string to long 
        /// </summary>
        /// <param name="str">string to parse as long</param>
        /// <returns>parsed long, if string couldn't be parsed then 0</returns>
        public static long GetLong(string str)
        {
            return GetLong(str, 0);
        }

        /// <summary>
        /// Parses strings to double 
        /// </summary>
        /// <param name="str">string to parse as double</param>
        /// <param name="defaultValue">default value to use, if string cannot be parsed</param>
        /// <returns>parsed double, if string couldn't be parsed then default value</returns>
        public static double GetDouble(string str, double defaultValue)
        {
            if (str == null || str.Trim().Length < 0)
            {
                return defaultValue;
            }

            try
            {
                // Invariant culture, so "1.5" parses the same regardless of system locale.
                return Double.Parse(str.Trim(), CultureInfo.InvariantCulture.NumberFormat);
            }
            catch (FormatException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Parses string to double 
        /// </summary>
        /// <param name="str">string to parse as double</param>
        /// <returns>parsed double, if string couldn't be parsed then 0</returns>
        public static double GetDouble(string str)
        {
            return GetDouble(str, 0.0);
        }

        /// <summary>
        /// Parses strings to float 
        /// </summary>
        /// <param name="str">string to parse as float</param>
        /// <param name="defaultValue">default value to use, if string cannot be parsed</param>
        /// <returns>parsed float, if string couldn't be parsed then default value</returns>
        public static double GetFloat(string str, float defaultValue)
        {
            if (str == null || str.Trim().Length < 0)
            {
                return defaultValue;
            }

            try
            {
                return float.Parse(str.Trim(), CultureInfo.InvariantCulture.NumberFormat);
            }
            catch (FormatException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Parses string to float 
        /// </summary>
        /// <param name="str">string to parse as float</param>
        /// <returns>parsed float, if string couldn't be parsed then 0</returns>
        public static double GetFloat(string str)
        {
            return GetFloat(str, 0.0f);
        }

        /// <summary>
        /// Parses string to boolean 
        /// </summary>
        /// <param name="str">string to parse as boolean</param>
        /// <param name="defaultValue">default value to use, if string cannot be parsed</param>
        /// <returns>parsed boolean, if string couldn't be parsed then default value</returns>
        public static bool GetBoolean(string str, bool defaultValue)
        {
            // Empty or whitespace input returns the default, but any other text that is not "true"
            // or "false" throws FormatException.
            if (str == null || str.Trim().Length == 0)
            {
                return defaultValue;
            }

            return bool.Parse(str.Trim());
        }

        /// <summary>
        /// Parses string to boolean 
        /// </summary>
        /// <param name="str">string to parse as boolean</param>
        /// <returns>parsed boolean, if string couldn't be parsed then returns exception FormatException</returns>
        public static bool GetBoolean(string str)
        {
            return GetBoolean(str, false);
        }

        /// <summary>
        /// Splits string based on either empty space or commas
        /// </summary>
        /// <param name="arrStr">string to split</param>
        /// <returns>splitted string array</returns>
        public static string[] SplitString(string arrStr)
        {
            string[] arr;
            // Commas take priority only when the first comma is not at index 0. For example "a, b"
            // gives ["a", "b"] and "a b" gives ["a", "b"].
            if (arrStr.IndexOf(',') > 0)
            {
                arr = arrStr.Split(',').Select(p => p.Trim()).ToArray();
            }
            else
            {
                arr = arrStr.Split(' ').Select(p => p.Trim()).ToArray();
            }
            return arr;
        }
    }
}
