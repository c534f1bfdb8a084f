using SELBERO.BaseUI.GenericControl;
using SELBERO.PF.UCProgIrUSB.DTM;
using SELBERO.PF.UCProgIrUSB.UI.Controls;
using System;
using System.Windows.Forms;

namespace SELBERO.PF.UCProgIrUSB.UI.Display
{
    /// <summary>
    /// Page for the DTM information
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ctrlDisplayInformationDTM : SELBERO.PF.BaseUi.UI.Display.ctrlBaseDisplayControl
    {
        private System.ComponentModel.Container components = null;
        private ctrlUCF77VariableControl ctrlVarDTMVersion;
        private ctrlUCF77VariableControl ctrlVarBuildDate;
        private ctrlUCF77VariableControl ctrlVarDeviceInformation;
        private LinkLabel lblLinkPF;
        private SELBERO.BaseUI.GenericControl.BaseLabel lblCopyright;

        /// <summary>
        /// Initialized the control.
        /// </summary>
        public ctrlDisplayInformationDTM() :
            base(VAR.DisplayInformationDtm.ToString(), false)
        {
            InitializeComponent();

            this.ctrlVarDeviceInformation.VariableName = VAR.VarDeviceGroup.ToString();
            this.ctrlVarDTMVersion.VariableName = VAR.VarDtmVersion.ToString();
            this.ctrlVarBuildDate.VariableName = VAR.VarDtmBuildDate.ToString();
            this.lblCopyright.Text = "© 2023" + " " + "Example Devices";
            // The handler is attached here rather than in InitializeComponent, so it is registered
            // once per page instance.
            this.lblLinkPF.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblLinkPF_LinkClicked);
        }

        /// <summary>
        /// Clean up all resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ctrlVarDeviceInformation = new SELBERO.PF.UCProgIrUSB.UI.Controls.ctrlUCF77VariableControl();
            this.ctrlVarDTMVersion = new SELBERO.PF.UCProgIrUSB.UI.Controls.ctrlUCF77VariableControl();
            this.ctrlVarBuildDate = new SELBERO.PF.UCProgIrUSB.UI.Controls.ctrlUCF77VariableControl();
            this.lblLinkPF = new System.Windows.Forms.LinkLabel();
            this.lblCopyright = new SELBERO.BaseUI.GenericControl.BaseLabel();
            this.SuspendLayout();
            // 
            // ctrlVarDeviceInformation
            // 
            this.ctrlVarDeviceInformation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ctrlVarDeviceInformation.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.ctrlVarDeviceInformation.LabelTextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ctrlVarDeviceInformation.Location = new System.Drawing.Point(0, 4);
            this.ctrlVarDeviceInformation.Name = "ctrlVarDeviceInformation";
            this.ctrlVarDeviceInformation.ShowEnumItems = SELBERO.BaseUI.GenericControl.enumSDKShowEnumItems.Title;
            this.ctrlVarDeviceInformation.ShowToBeWrittenState = false;
            this.ctrlVarDeviceInformation.Size = new System.Drawing.Size(382, 26);
            this.ctrlVarDeviceInformation.StatusVisible = SELBERO.BaseUI.GenericControl.enumStatusVisibilty.Collapsed;
            this.ctrlVarDeviceInformation.TabIndex = 138;
            this.ctrlVarDeviceInformation.Text = "#DeviceInformation#";
            this.ctrlVarDeviceInformation.UnitsValue = "Units";
            this.ctrlVarDeviceInformation.ValidationVariableName = "VarValidateVariable";
            this.ctrlVarDeviceInformation.VariableControlType = SELBERO.BaseUI.GenericControl.enumVariableControlType.ComboBoxLabel;
            this.ctrlVarDeviceInformation.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.Immediatetly;
            this.ctrlVarDeviceInformation.WriteVariableName = "VarWriteValue";
            // 
            // ctrlVarDTMVersion
            // 
            this.ctrlVarDTMVersion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ctrlVarDTMVersion.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.ctrlVarDTMVersion.LabelTextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ctrlVarDTMVersion.Location = new System.Drawing.Point(0, 32);
            this.ctrlVarDTMVersion.Name = "ctrlVarDTMVersion";
            this.ctrlVarDTMVersion.ShowEnumItems = SELBERO.BaseUI.GenericControl.enumSDKShowEnumItems.Title;
            this.ctrlVarDTMVersion.ShowToBeWrittenState = false;
            this.ctrlVarDTMVersion.Size = new System.Drawing.Size(382, 26);
            this.ctrlVarDTMVersion.StatusVisible = SELBERO.BaseUI.GenericControl.enumStatusVisibilty.Collapsed;
            this.ctrlVarDTMVersion.TabIndex = 139;
            this.ctrlVarDTMVersion.Text = "#DTMVersion#";
            this.ctrlVarDTMVersion.UnitsValue = "Units";
            this.ctrlVarDTMVersion.ValidationVariableName = "VarValidateVariable";
            this.ctrlVarDTMVersion.VariableControlType = SELBERO.BaseUI.GenericControl.enumVariableControlType.ComboBoxLabel;
            this.ctrlVarDTMVersion.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.Immediatetly;
            this.ctrlVarDTMVersion.WriteVariableName = "VarWriteValue";
            // 
            // ctrlVarBuildDate
            // 
            this.ctrlVarBuildDate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ctrlVarBuildDate.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.ctrlVarBuildDate.LabelTextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ctrlVarBuildDate.Location = new System.Drawing.Point(0, 60);
            this.ctrlVarBuildDate.Name = "ctrlVarBuildDate";
            this.ctrlVarBuildDate.ShowEnumItems = SELBERO.BaseUI.GenericControl.enumSDKShowEnumItems.Title;
            this.ctrlVarBuildDate.ShowToBeWrittenState = false;
            this.ctrlVarBuildDate.Size = new System.Drawing.Size(382, 26);
            this.ctrlVarBuildDate.StatusVisible = SELBERO.BaseUI.GenericControl.enumStatusVisibilty.Collapsed;
            this.ctrlVarBuildDate.TabIndex = 140;
            this.ctrlVarBuildDate.Text = "#BuildDate#";
            this.ctrlVarBuildDate.UnitsValue = "Units";
            this.ctrlVarBuildDate.ValidationVariableName = "VarValidateVariable";
            this.ctrlVarBuildDate.VariableControlType = SELBERO.BaseUI.GenericControl.enumVariableControlType.ComboBoxLabel;
            this.ctrlVarBuildDate.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.Immediatetly;
            this.ctrlVarBuildDate.WriteVariableName = "VarWriteValue";
            // 
            // lblLinkPF
            // 
            this.lblLinkPF.BackColor = System.Drawing.Color.Transparent;
            this.lblLinkPF.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblLinkPF.Location = new System.Drawing.Point(24, 116);
            this.lblLinkPF.Name = "lblLinkPF";
            this.lblLinkPF.Size = new System.Drawing.Size(268, 22);
            this.lblLinkPF.TabIndex = 142;
            this.lblLinkPF.TabStop = true;
            this.lblLinkPF.Text = "http://www.exampledevices.example";
            this.lblLinkPF.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblCopyright
            // 
            this.lblCopyright.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblCopyright.Location = new System.Drawing.Point(24, 88);
            this.lblCopyright.Name = "lblCopyright";
            this.lblCopyright.Size = new System.Drawing.Size(268, 22);
            this.lblCopyright.TabIndex = 141;
            this.lblCopyright.Text = "#© 2020 Example Devices#";
            this.lblCopyright.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblCopyright.UseMnemonic = false;
            // 
            // ctrlDisplayInformationDTM
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScroll = true;
            this.Controls.Add(this.lblLinkPF);
            this.Controls.Add(this.lblCopyright);
            this.Controls.Add(this.ctrlVarBuildDate);
            this.Controls.Add(this.ctrlVarDTMVersion);
            this.Controls.Add(this.ctrlVarDeviceInformation);
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "ctrlDisplayInformationDTM";
            this.Size = new System.Drawing.Size(393, 145);
            this.Controls.SetChildIndex(this.ctrlVarDeviceInformation, 0);
            this.Controls.SetChildIndex(this.ctrlVarDTMVersion, 0);
            this.Controls.SetChildIndex(this.ctrlVarBuildDate, 0);
            this.Controls.SetChildIndex(this.lblCopyright, 0);
            this.Controls.SetChildIndex(this.lblLinkPF, 0);
            this.ResumeLayout(false);
        }

        #endregion

        private void lblLinkPF_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Passes the label's own text to the shell to open; any exception from the launch
                // is swallowed, so a failed open shows no message.
                System.Diagnostics.Process.Start(this.lblLinkPF.Text);
            }
            catch
            {
            }
        }
    }
}
