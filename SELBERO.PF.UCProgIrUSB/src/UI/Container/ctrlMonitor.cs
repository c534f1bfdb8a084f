/*
 * A COM-registered panel built from a log list that fills the space above a bottom strip holding a
 * clear button. The registration hooks pass the type to the shared GUI helpers. The constructor
 * builds the child controls, sets the colour and write menu, then binds the list and button to DTM
 * variables by name. The click handler only empties the list's items.
 */
using System;
using System.Windows.Forms;
using SELBERO.DTM.General;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using SELBERO.PF.UCProgIrUSB.DTM;
using SELBERO.BaseUI.Container;




namespace SELBERO.PF.UCProgIrUSB.UI.Container
{
    /// <summary>
    /// COM-visible monitor panel that shows the logged adapter traffic; keep the Guid and ProgId
    /// stable.
    /// </summary>
    [ComVisible(true),
     Guid(DtmConsts.CGUI_CLASSID_MONITOR),
     ProgId("PFUCPROGIrUsbDtm.MonitorControl")]
    public class ctrlMonitor : FDTBaseContainerControl
    {

        /// <summary>
        /// COM registration of the assembly invokes this with the panel type; the unregister hook
        /// below mirrors it with the matching helper.
        /// </summary>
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


        public ctrlMonitor()
        {
            // This must run before the bindings below, because it creates the child controls and
            // sets each VariableName to an empty string.
            InitializeComponent();

            BackColor = DtmConsts.CCOLOR_DEFBACKCOLOR;

            // The same configuration display name is passed here as in the About and configuration
            // panels.
            SetWriteMenu(VAR.DisplayConfiguration.ToString());

            // Binding by variable name lets the log list receive log lines and the button its
            // label from the DTM variables.
            btMonitorClear.VariableName = VAR.ButtonClear.ToString();
            lstLog.VariableName = VAR.VarLogLine.ToString();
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
            this.panelBottom = new System.Windows.Forms.Panel();
            this.btMonitorClear = new SELBERO.BaseUI.GenericControl.BaseButton();
            this.lstLog = new SELBERO.BaseUI.GenericControl.BaseLogListBox();
            this.panelBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.btMonitorClear);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Location = new System.Drawing.Point(0, 282);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(522, 40);
            this.panelBottom.TabIndex = 0;
            // 
            // btMonitorClear
            // 
            this.btMonitorClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btMonitorClear.LabelUsage = SELBERO.BaseUI.enumLabelUsage.None;
            this.btMonitorClear.Location = new System.Drawing.Point(426, 12);
            this.btMonitorClear.Name = "btMonitorClear";
            this.btMonitorClear.Size = new System.Drawing.Size(92, 20);
            this.btMonitorClear.TabIndex = 2;
            this.btMonitorClear.Text = "#Clear#";
            this.btMonitorClear.UseValidity = true;
            this.btMonitorClear.UseValueColor = false;
            this.btMonitorClear.ValueColor = System.Drawing.Color.Empty;
            this.btMonitorClear.VariableName = "";
            this.btMonitorClear.Click += new System.EventHandler(this.btMonitorClear_Click);
            // 
            // lstLog
            // 
            this.lstLog.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstLog.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lstLog.IntegralHeight = false;
            this.lstLog.ItemHeight = 14;
            this.lstLog.LabelUsage = SELBERO.BaseUI.enumLabelUsage.None;
            this.lstLog.Location = new System.Drawing.Point(0, 0);
            this.lstLog.Name = "lstLog";
            this.lstLog.Size = new System.Drawing.Size(522, 282);
            this.lstLog.TabIndex = 1;
            this.lstLog.UseValidity = true;
            this.lstLog.VariableName = "";
            // 
            // ctrlMonitor
            // 
            this.Controls.Add(this.lstLog);
            this.Controls.Add(this.panelBottom);
            this.Name = "ctrlMonitor";
            this.Size = new System.Drawing.Size(522, 322);
            this.Controls.SetChildIndex(this.panelBottom, 0);
            this.Controls.SetChildIndex(this.lstLog, 0);
            this.panelBottom.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel panelBottom;
        /// <summary>
        /// Within this class only the clear button's handler removes lines from it.
        /// </summary>
        private SELBERO.BaseUI.GenericControl.BaseLogListBox lstLog;
        private SELBERO.BaseUI.GenericControl.BaseButton btMonitorClear;
        private System.ComponentModel.Container components;

        #endregion



        /// <summary>
        /// Clears only what is on screen; lines logged later are still appended.
        /// </summary>
        private void btMonitorClear_Click(object sender, EventArgs e)
        {
            lstLog.Items.Clear();
        }
    }
}
