/*
 * Device information page that stacks five text-box variable controls for manufacturer, device
 * type, function, part number and tag. InitializeComponent creates them and places them top to
 * bottom, and the constructor then binds each one to its VAR variable name.
 */
using SELBERO.PF.UCProgIrUSB.DTM;
using SELBERO.PF.UCProgIrUSB.UI.Controls;

namespace SELBERO.PF.UCProgIrUSB.UI.Display
{
    /// <summary>
    /// Page for the device information
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ctrlDisplayDeviceInformation : SELBERO.PF.BaseUi.UI.Display.ctrlBaseDisplayControl
    {
        #region Private Members

        /// <summary>Required designer variable.</summary>
        private System.ComponentModel.Container components = null;
        private ctrlUCF77VariableControl ctrlVarDeviceName;
        private ctrlUCF77VariableControl ctrlVarFunction;
        private ctrlUCF77VariableControl ctrlVarOrderNumber;
        private ctrlUCF77VariableControl ctrlVarTag;
        private ctrlUCF77VariableControl ctrlVarVendor;
        #endregion

        /// <summary>
        /// Initialized the control.
        /// </summary>
        public ctrlDisplayDeviceInformation() :
            base(VAR.DisplayInformationDevice.ToString(), false)
        {
            // Creates the five child controls, so the VariableName assignments below would throw
            // on null fields if they were moved above this call.
            InitializeComponent();

            this.ctrlVarVendor.VariableName = VAR.VarDeviceManufacturer.ToString();
            this.ctrlVarDeviceName.VariableName = VAR.VarDeviceType.ToString();
            this.ctrlVarFunction.VariableName = VAR.VarDeviceFunction.ToString();
            this.ctrlVarOrderNumber.VariableName = VAR.VarDevicePartNumber.ToString();
            // In the designer code, only the tag control keeps its tab stop, and it sits after a
            // larger gap in a taller box.
            this.ctrlVarTag.VariableName = VAR.VarTag.ToString();
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up all resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit dispose, while base.Dispose
            // runs in both cases.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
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
            this.ctrlVarVendor = new SELBERO.PF.UCProgIrUSB.UI.Controls.ctrlUCF77VariableControl();
            this.ctrlVarDeviceName = new SELBERO.PF.UCProgIrUSB.UI.Controls.ctrlUCF77VariableControl();
            this.ctrlVarFunction = new SELBERO.PF.UCProgIrUSB.UI.Controls.ctrlUCF77VariableControl();
            this.ctrlVarOrderNumber = new SELBERO.PF.UCProgIrUSB.UI.Controls.ctrlUCF77VariableControl();
            this.ctrlVarTag = new SELBERO.PF.UCProgIrUSB.UI.Controls.ctrlUCF77VariableControl();
            this.SuspendLayout();
            // 
            // ctrlVarVendor
            // 
            this.ctrlVarVendor.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.ctrlVarVendor.Location = new System.Drawing.Point(0, 4);
            this.ctrlVarVendor.Name = "ctrlVarVendor";
            this.ctrlVarVendor.ShowToBeWrittenState = false;
            this.ctrlVarVendor.Size = new System.Drawing.Size(416, 24);
            this.ctrlVarVendor.StatusVisible = SELBERO.BaseUI.GenericControl.enumStatusVisibilty.Collapsed;
            this.ctrlVarVendor.TabIndex = 138;
            this.ctrlVarVendor.TabStop = false;
            this.ctrlVarVendor.Text = "#Vendor#";
            this.ctrlVarVendor.UnitsValue = "Units";
            this.ctrlVarVendor.ValidationVariableName = "VarValidateVariable";
            this.ctrlVarVendor.VariableControlType = SELBERO.BaseUI.GenericControl.enumVariableControlType.TextBox;
            this.ctrlVarVendor.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.Immediatetly;
            this.ctrlVarVendor.WriteVariableName = "VarWriteValue";
            // 
            // ctrlVarDeviceName
            // 
            this.ctrlVarDeviceName.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.ctrlVarDeviceName.Location = new System.Drawing.Point(0, 32);
            this.ctrlVarDeviceName.Name = "ctrlVarDeviceName";
            this.ctrlVarDeviceName.ShowToBeWrittenState = false;
            this.ctrlVarDeviceName.Size = new System.Drawing.Size(416, 24);
            this.ctrlVarDeviceName.StatusVisible = SELBERO.BaseUI.GenericControl.enumStatusVisibilty.Collapsed;
            this.ctrlVarDeviceName.TabIndex = 139;
            this.ctrlVarDeviceName.TabStop = false;
            this.ctrlVarDeviceName.Text = "#DeviceName#";
            this.ctrlVarDeviceName.UnitsValue = "Units";
            this.ctrlVarDeviceName.ValidationVariableName = "VarValidateVariable";
            this.ctrlVarDeviceName.VariableControlType = SELBERO.BaseUI.GenericControl.enumVariableControlType.TextBox;
            this.ctrlVarDeviceName.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.Immediatetly;
            this.ctrlVarDeviceName.WriteVariableName = "VarWriteValue";
            // 
            // ctrlVarFunction
            // 
            this.ctrlVarFunction.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.ctrlVarFunction.Location = new System.Drawing.Point(0, 60);
            this.ctrlVarFunction.Name = "ctrlVarFunction";
            this.ctrlVarFunction.ShowToBeWrittenState = false;
            this.ctrlVarFunction.Size = new System.Drawing.Size(416, 24);
            this.ctrlVarFunction.StatusVisible = SELBERO.BaseUI.GenericControl.enumStatusVisibilty.Collapsed;
            this.ctrlVarFunction.TabIndex = 140;
            this.ctrlVarFunction.TabStop = false;
            this.ctrlVarFunction.Text = "#DeviceFunction#";
            this.ctrlVarFunction.UnitsValue = "Units";
            this.ctrlVarFunction.ValidationVariableName = "VarValidateVariable";
            this.ctrlVarFunction.VariableControlType = SELBERO.BaseUI.GenericControl.enumVariableControlType.TextBox;
            this.ctrlVarFunction.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.Immediatetly;
            this.ctrlVarFunction.WriteVariableName = "VarWriteValue";
            // 
            // ctrlVarOrderNumber
            // 
            this.ctrlVarOrderNumber.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.ctrlVarOrderNumber.Location = new System.Drawing.Point(0, 88);
            this.ctrlVarOrderNumber.Name = "ctrlVarOrderNumber";
            this.ctrlVarOrderNumber.ShowToBeWrittenState = false;
            this.ctrlVarOrderNumber.Size = new System.Drawing.Size(416, 24);
            this.ctrlVarOrderNumber.StatusVisible = SELBERO.BaseUI.GenericControl.enumStatusVisibilty.Collapsed;
            this.ctrlVarOrderNumber.TabIndex = 141;
            this.ctrlVarOrderNumber.TabStop = false;
            this.ctrlVarOrderNumber.Text = "#OrderNumber#";
            this.ctrlVarOrderNumber.UnitsValue = "Units";
            this.ctrlVarOrderNumber.ValidationVariableName = "VarValidateVariable";
            this.ctrlVarOrderNumber.VariableControlType = SELBERO.BaseUI.GenericControl.enumVariableControlType.TextBox;
            this.ctrlVarOrderNumber.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.Immediatetly;
            this.ctrlVarOrderNumber.WriteVariableName = "VarWriteValue";
            // 
            // ctrlVarTag
            // 
            this.ctrlVarTag.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.ctrlVarTag.Location = new System.Drawing.Point(0, 131);
            this.ctrlVarTag.Name = "ctrlVarTag";
            this.ctrlVarTag.ShowToBeWrittenState = false;
            this.ctrlVarTag.Size = new System.Drawing.Size(416, 32);
            this.ctrlVarTag.StatusVisible = SELBERO.BaseUI.GenericControl.enumStatusVisibilty.Collapsed;
            this.ctrlVarTag.TabIndex = 1;
            this.ctrlVarTag.Text = "#Tag#";
            this.ctrlVarTag.UnitsValue = "Units";
            this.ctrlVarTag.ValidationVariableName = "VarValidateVariable";
            this.ctrlVarTag.VariableControlType = SELBERO.BaseUI.GenericControl.enumVariableControlType.TextBox;
            this.ctrlVarTag.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.Immediatetly;
            this.ctrlVarTag.WriteVariableName = "VarWriteValue";
            // 
            // ctrlDisplayDeviceInformation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScroll = true;
            this.Controls.Add(this.ctrlVarTag);
            this.Controls.Add(this.ctrlVarOrderNumber);
            this.Controls.Add(this.ctrlVarFunction);
            this.Controls.Add(this.ctrlVarDeviceName);
            this.Controls.Add(this.ctrlVarVendor);
            this.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Name = "ctrlDisplayDeviceInformation";
            this.Size = new System.Drawing.Size(459, 219);
            this.Controls.SetChildIndex(this.ctrlVarVendor, 0);
            this.Controls.SetChildIndex(this.ctrlVarDeviceName, 0);
            this.Controls.SetChildIndex(this.ctrlVarFunction, 0);
            this.Controls.SetChildIndex(this.ctrlVarOrderNumber, 0);
            this.Controls.SetChildIndex(this.ctrlVarTag, 0);
            this.ResumeLayout(false);
        }
        #endregion
        #endregion
    }
}
