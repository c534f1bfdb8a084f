// Stand-in for the maker's UI base library SELBERO.BaseUI (missing): FDTGuiContainerControl, the COM
// registration of DTM GUIs. It writes (and removes) the marks regasm would write for a GUI control,
// under HKEY_CURRENT_USER\Software\Classes\CLSID\{guid}: the values ProgId and Control.
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace SELBERO.BaseUI.Container
{
    public static class FDTGuiContainerControl
    {
        #region Constants

        private const string CCLSID_KEY = @"Software\Classes\CLSID\";
        #endregion

        #region Public methods

        /// <summary>
        /// Marks t (its GuidAttribute and ProgIdAttribute) as a GUI control.
        /// </summary>
        public static void ComRegisterGui(Type t)
        {
            if (t == null)
            {
                return;
            }
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(GetKeyPath(t)))
            {
                key.SetValue("", t.FullName);
                key.SetValue("ProgId", GetProgId(t));
                key.SetValue("Control", "");
            }
        }

        /// <summary>
        /// Removes the marks of t again (nothing happens when there are none).
        /// </summary>
        public static void ComUnregisterGui(Type t)
        {
            if (t == null)
            {
                return;
            }
            Registry.CurrentUser.DeleteSubKeyTree(GetKeyPath(t), false);
        }
        #endregion

        #region Internal helpers

        /// <summary>
        /// The key below HKEY_CURRENT_USER that holds the marks of t.
        /// </summary>
        internal static string GetKeyPath(Type t)
        {
            GuidAttribute ga = (GuidAttribute)Attribute.GetCustomAttribute(t, typeof(GuidAttribute));
            Guid guid = ga != null ? new Guid(ga.Value) : t.GUID;
            return CCLSID_KEY + guid.ToString("B").ToUpperInvariant();
        }

        internal static string GetProgId(Type t)
        {
            ProgIdAttribute pa = (ProgIdAttribute)Attribute.GetCustomAttribute(t, typeof(ProgIdAttribute));
            return pa != null ? pa.Value : t.FullName;
        }
        #endregion
    }
}
