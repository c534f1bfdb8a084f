// Stand-in for the maker's DTM base library SELBERO.DTM.General (missing): label texts with
// parameters, number forms, byte and word helpers, registry values.
using System;
using System.Globalization;
using Microsoft.Win32;
using CWGenericBase;

namespace SELBERO.DTM.General
{
    public static class ToolFunctions
    {
        #region Labels

        /// <summary>
        /// The text of key in the resource's language (else English), else defaultText; %1, %2 ...
        /// stand for the '|'-separated parameters.
        /// </summary>
        public static string GetLabel(LabelResource resource, string section, string key, string defaultText, string parameters, bool reserved)
        {
            string text = (resource != null) ? resource.GetText(key) : null;
            if (text == null)
            {
                text = defaultText;
            }
            if (!string.IsNullOrEmpty(parameters))
            {
                string[] values = parameters.Split('|');
                // Replaced from the highest number down, so %1 does not match inside %10.
                for (int i = values.Length; i >= 1; i--)
                {
                    text = text.Replace("%" + i.ToString(), values[i - 1]);
                }
            }
            return text;
        }
        #endregion

        #region Numbers

        /// <summary>
        /// Decimal ("35") or hexadecimal with 0x ("0x23").
        /// </summary>
        public static byte ToByte(string text)
        {
            text = text.Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return byte.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            return byte.Parse(text, CultureInfo.InvariantCulture);
        }

        public static ushort MakeWord(byte high, byte low)
        {
            return (ushort)((high << 8) | low);
        }

        public static uint MakeDWord(ushort high, ushort low)
        {
            return ((uint)high << 16) | low;
        }

        /// <summary>
        /// Bytes as hex pairs separated by blanks, e.g. "45 23 00 66".
        /// </summary>
        public static string ByteToHexString(byte[] data)
        {
            return BaseFunctions.ConvertByteArrayToString(data);
        }
        #endregion

        #region Registry

        /// <summary>
        /// The value as text, or defaultValue when the key or value is missing.
        /// </summary>
        public static string GetRegValue(RegistryKey root, string path, string name, string defaultValue)
        {
            string result = defaultValue;
            try
            {
                using (RegistryKey key = root.OpenSubKey(path))
                {
                    object value = (key != null) ? key.GetValue(name) : null;
                    if (value != null)
                    {
                        result = value.ToString();
                    }
                }
            }
            catch (Exception)
            {
                result = defaultValue;
            }
            return result;
        }
        #endregion
    }
}
