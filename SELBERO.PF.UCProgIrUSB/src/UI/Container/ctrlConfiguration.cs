/*
 * COM-registered configuration container with a navigation tree. The constructor builds the tree:
 * an Information node with device and DTM information pages beneath it, and a Configuration node.
 * Values are written as soon as a control changes. A current-user registry value decides whether
 * state icons per device state are shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SELBERO.PF.BaseUi.UI.Container;
using SELBERO.PF.BaseUi.UI.Display;
using SELBERO.DTM.General;
using SELBERO.PF.BaseUi.Classes;
using SELBERO.PF.UCProgIrUSB.UI.Display;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using SELBERO.PF.UCProgIrUSB.DTM;
using SELBERO.BaseUI;
using SELBERO.BaseUI.Container;




namespace SELBERO.PF.UCProgIrUSB.UI.Container
{
    [ComVisible(true),
     Guid(DtmConsts.CGUI_CLASSID_CONFIGURATION),
     ProgId("PFUCPROGIrUsbDtm.ConfigurationControl")]
    public class ctrlConfiguration : ctrlBaseContainerWithTree
    {
        private System.ComponentModel.Container components;
        /// <summary>
        /// Map from name to display control, created empty in the constructor.
        /// </summary>
        private Dictionary<string, ctrlBaseDisplayControl> m_ControlList;

        [ComRegisterFunction()]
        private static void ComRegister(Type t)
        {
            FDTGuiContainerControl.ComRegisterGui(t);
        }

        [ComUnregisterFunction()]
        private static void ComUnregister(Type t)
        {
            FDTGuiContainerControl.ComUnregisterGui(t);
        }


		/// <summary>
		/// The base container is constructed with an empty name and both flags enabled, and
		/// InitializeComponent then runs before any tree items are added.
		/// </summary>
		public ctrlConfiguration()
            : base("",true, true)
        {
            InitializeComponent();

            BackColor = DtmConsts.CCOLOR_DEFBACKCOLOR;

            // Values are written back as soon as a display control changes, with no separate apply
            // step.
            DefaultWriteValueMode = enumWriteValueMode.OnControlChanged;

            // State icons are enabled only if the registry value reads "YES" in any case; a
            // missing value defaults to "NO", which leaves them off.
            SupportDifferentStateIcon = ToolFunctions.GetRegValue(Registry.CurrentUser, @"SOFTWARE\SELBERO\DORDEVEL+QUADALIO\DTMS\PFUCPROGIrUsbDtm", "DeviceStateIcon", "NO").ToUpper() == "YES";


            // Adjust ctrlBaseContainerWithTree options 
            SetWriteMenu(VAR.DisplayConfiguration.ToString());
            m_ControlList = new Dictionary<string, ctrlBaseDisplayControl>();
            SetHeaderVariables(VAR.VarDeviceName.ToString(), VAR.LabelDeviceDescription.ToString());
            // Top-level Information node (level 0) whose tiles come from its child controls; the
            // two level-1 items below it are its pages.
            AddTreeItem(VAR.DisplayInformation.ToString(), 0, VAR.DisplayInformation.ToString(), enumTreeSymbol.LoadTilesFromControl);
            // Device information page, whose tile shows the tag value with its unit.
            AddTreeItem(VAR.DisplayInformationDevice.ToString(), 1, VAR.DisplayInformationDevice.ToString(), enumTreeSymbol.LoadTiles, "", typeof(ctrlDisplayDeviceInformation), new clsTileDescriptionItem(enumDataset.FacTag0000, VAR.VarTag.ToString(), enumTileItemValueType.ValueAndUnit, true, 100));
            AddTreeItem(VAR.DisplayInformationDtm.ToString(), 1, VAR.DisplayInformationDtm.ToString(), enumTreeSymbol.LoadTiles, "", typeof(ctrlDisplayInformationDTM), new clsTileDescriptionItem(enumDataset.FacTag0000, VAR.VarDtmVersion.ToString(), enumTileItemValueType.ValueAndUnit, true, 100));
            // Configuration page, loaded as a control with no tiles.
            AddTreeItem(VAR.DisplayConfiguration.ToString(), 0, VAR.DisplayConfiguration.ToString(), enumTreeSymbol.LoadControl, "", typeof(ctrlDisplayConfiguration), new clsTileDescriptionItem[] { });
		}

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ctrlConfiguration
            // 
            this.Name = "ctrlConfiguration";
            this.Size = new System.Drawing.Size(832, 488);
            this.ResumeLayout(false);

        }

        #endregion

		
    }
}
