// Stand-in for the CodeWrights label resources (missing framework): the label tables
// Labels_<LCID hex>.txt of a data folder, "Key=Text" lines in UTF-8.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace CWGenericBase
{
    public class LabelResource
    {
        #region Fields

        private Dictionary<int, Dictionary<string, string>> m_Tables = new Dictionary<int, Dictionary<string, string>>();
        #endregion

        #region Properties

        public int LanguageId { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Adds the label files of a folder; a later file's key replaces an earlier one.
        /// </summary>
        public void Load(string folder)
        {
            if (!Directory.Exists(folder))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(folder, "Labels_*.txt"))
            {
                int lcid;
                string suffix = Path.GetFileNameWithoutExtension(file).Substring("Labels_".Length);
                if (!int.TryParse(suffix, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out lcid))
                {
                    continue;
                }
                Dictionary<string, string> table;
                if (!m_Tables.TryGetValue(lcid, out table))
                {
                    table = new Dictionary<string, string>();
                    m_Tables[lcid] = table;
                }
                foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
                {
                    int pos = line.IndexOf('=');
                    if ((pos > 0) && !line.StartsWith("#"))
                    {
                        table[line.Substring(0, pos).Trim()] = line.Substring(pos + 1);
                    }
                }
            }
        }

        /// <summary>
        /// The text in the current language, else in English (0x409), else null.
        /// </summary>
        public string GetText(string key)
        {
            string text = Lookup(LanguageId, key);
            return (text != null) ? text : Lookup(0x409, key);
        }

        private string Lookup(int lcid, string key)
        {
            Dictionary<string, string> table;
            string text;
            if ((key != null) && m_Tables.TryGetValue(lcid, out table) && table.TryGetValue(key, out text))
            {
                return text;
            }
            return null;
        }
        #endregion
    }
}
