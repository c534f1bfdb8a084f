/*
 * COM-registered About page for the DTM: a header bar docked at the top shows the device family
 * and name variables, and a DTM information display fills the rest. Registration and
 * unregistration are delegated to the shared GUI container helper.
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
    [ComVisible(true),
     Guid(DtmConsts.CGUI_CLASSID_ABOUT),
     ProgId("PFUCPROGIrUsbDtm.AboutControl")]
    public class ctrlAbout : FDTBaseContainerControl
    {
        /// <summary>
        /// Called by COM registration so the control is recorded as an FDT GUI; ComUnregister
        /// reverses it.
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


		/// <summary>
		/// Builds the child controls first, because the header variables assigned below need
		/// ctrlHeaderControl to exist.
		/// </summary>
		public ctrlAbout()
            : base(false)
        {
            InitializeComponent();
            SetWriteMenu(VAR.DisplayConfiguration.ToString());

            // Set initial colors
            BackColor = DtmConsts.CCOLOR_DEFBACKCOLOR;

            // Binds the header to the variable names that hold the device description and device
            // name.
            ctrlHeaderControl.VariableDeviceFamily = VAR.LabelDeviceDescription.ToString();
            ctrlHeaderControl.VariableDeviceName = VAR.VarDeviceName.ToString();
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
            this.ctrlHeaderControl = new SELBERO.PF.BaseUi.UI.Controls.ctrlHeaderControl();
            this.ctrlDisplayAbout = new SELBERO.PF.UCProgIrUSB.UI.Display.ctrlDisplayInformationDTM();
            this.SuspendLayout();
            this.ctrlHeaderControl.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(181)))), ((int)(((byte)(192)))), ((int)(((byte)(203)))));
            this.ctrlHeaderControl.Dock = System.Windows.Forms.DockStyle.Top;
            this.ctrlHeaderControl.Location = new System.Drawing.Point(0, 0);
            this.ctrlHeaderControl.Name = "ctrlHeaderControl";
            this.ctrlHeaderControl.ShowBorder = false;
            this.ctrlHeaderControl.Size = new System.Drawing.Size(621, 30);
            this.ctrlHeaderControl.TabIndex = 0;
            this.ctrlHeaderControl.TabStop = false;
            // 
            // ctrlDisplayAbout
            // 
            this.ctrlDisplayAbout.AutoScroll = true;
            this.ctrlDisplayAbout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctrlDisplayAbout.Font = new System.Drawing.Font("Arial Narrow", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctrlDisplayAbout.Location = new System.Drawing.Point(0, 30);
            this.ctrlDisplayAbout.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.ctrlDisplayAbout.Name = "ctrlDisplayAbout";
            this.ctrlDisplayAbout.ShowBorder = false;
            this.ctrlDisplayAbout.Size = new System.Drawing.Size(621, 322);
            this.ctrlDisplayAbout.SupportDifferentStateIcon = true;
            this.ctrlDisplayAbout.TabIndex = 3;
            this.ctrlDisplayAbout.TabStop = false;
            // 
            // ctrlAbout
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.ctrlDisplayAbout);
            this.Controls.Add(this.ctrlHeaderControl);
            this.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "ctrlAbout";
            this.Size = new System.Drawing.Size(621, 372);
            this.Controls.SetChildIndex(this.ctrlHeaderControl, 0);
            this.Controls.SetChildIndex(this.ctrlDisplayAbout, 0);
            this.ResumeLayout(false);

        }

        private SELBERO.PF.BaseUi.UI.Controls.ctrlHeaderControl ctrlHeaderControl;
        private SELBERO.PF.UCProgIrUSB.UI.Display.ctrlDisplayInformationDTM ctrlDisplayAbout;
        private System.ComponentModel.Container components;

        #endregion

        #region Overriden events and methods

        /// <summary>
        /// Makes both child controls visible once the control has been loaded.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.ctrlHeaderControl.Visible = true;
            this.ctrlDisplayAbout.Visible = true;
        }

        #endregion




    }
}
