// Stand-in for the CodeWrights helper functions (missing framework): the byteArray text form of
// the FDT XML messages and the namespace manager the parsers use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

namespace CWGenericBase
{
    public delegate void DelegateLanguageChanged(int langid);

    public static class BaseFunctions
    {
        #region Methods

        /// <summary>
        /// Bytes as two-digit hex numbers separated by blanks, e.g. "23 A1"; null gives "".
        /// </summary>
        public static string ConvertByteArrayToString(byte[] data)
        {
            StringBuilder sb = new StringBuilder();
            if (data != null)
            {
                foreach (byte b in data)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(' ');
                    }
                    sb.Append(b.ToString("X2"));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads the form ConvertByteArrayToString writes; throws FormatException on other text.
        /// </summary>
        public static byte[] ConvertStringToByteArray(string text)
        {
            List<byte> result = new List<byte>();
            if (text != null)
            {
                foreach (string part in text.Split(new char[] { ' ', ',', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    result.Add(byte.Parse(part, NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Binds the root's default namespace to prefix and every xmlns:p of the root to p.
        /// </summary>
        public static void InitializeXMLNSManager(ref XmlNamespaceManager nsmgr, XmlElement root, string prefix)
        {
            nsmgr.AddNamespace(prefix, root.NamespaceURI);
            foreach (XmlAttribute attr in root.Attributes)
            {
                if (attr.Prefix == "xmlns")
                {
                    nsmgr.AddNamespace(attr.LocalName, attr.Value);
                }
            }
        }
        #endregion
    }
}
