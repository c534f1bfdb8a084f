/*
 * Configuration page with two variable controls: a drop-down list bound to the port variable,
 * whose items come from a second variable, and a combo-box-button control bound to the USB port
 * refresh variable. The designer code creates and places both controls, and the constructor then
 * binds them to VAR names.
 */
using SELBERO.PF.UCProgIrUSB.DTM;
using SELBERO.PF.UCProgIrUSB.UI.Controls;

namespace SELBERO.PF.UCProgIrUSB.UI.Display
{
    /// <summary>
    /// Page for the configuration over the ComboBox
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ctrlDisplayConfiguration : SELBERO.PF.BaseUi.UI.Display.ctrlBaseDisplayControl
    {
        private System.ComponentModel.Container components = null;
        private ctrlUCF77VariableControl ctrlVarRefresh;
        private ctrlUCF77VariableControl ctrlVarPort;

        /// <summary>
        /// Initialized the control.
        /// </summary>
        public ctrlDisplayConfiguration() :
            base(VAR.DisplayConfiguration.ToString(), false)
        {
            // Must run first, because it creates the two child controls, and they are null until
            // then.
            InitializeComponent();

            this.ctrlVarPort.VariableName = VAR.VarPort.ToString();
            this.ctrlVarPort.ComboBoxItemVariable = VAR.VarPortItems.ToString();

            // Only the variable name is set here; the refresh control gets no item list variable.
            this.ctrlVarRefresh.VariableName = VAR.ButtonRefreshUSBPorts.ToString();
        }

        /// <summary>
        /// Clean up all resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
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
            this.ctrlVarPort = new ctrlUCF77VariableControl();
            this.ctrlVarRefresh = new ctrlUCF77VariableControl();
            this.SuspendLayout();
            // 
            // ctrlVarPort
            // 
            this.ctrlVarPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ctrlVarPort.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.ctrlVarPort.Location = new System.Drawing.Point(0, 4);
            this.ctrlVarPort.Name = "ctrlVarPort";
            this.ctrlVarPort.ShowEnumItems = SELBERO.BaseUI.GenericControl.enumSDKShowEnumItems.Value;
            this.ctrlVarPort.ShowToBeWrittenState = false;
            this.ctrlVarPort.Size = new System.Drawing.Size(515, 26);
            this.ctrlVarPort.StatusVisible = SELBERO.BaseUI.GenericControl.enumStatusVisibilty.Collapsed;
            this.ctrlVarPort.TabIndex = 0;
            this.ctrlVarPort.Text = "#Port#";
            this.ctrlVarPort.UnitsValue = "Units";
            this.ctrlVarPort.ValidationVariableName = "VarValidateVariable";
            this.ctrlVarPort.VariableControlType = SELBERO.BaseUI.GenericControl.enumVariableControlType.ComboBox;
            this.ctrlVarPort.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.Immediatetly;
            this.ctrlVarPort.WriteVariableName = "VarWriteValue";
            // 
            // ctrlVarRefresh
            // 
            this.ctrlVarRefresh.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ctrlVarRefresh.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.ctrlVarRefresh.LabelVisible = false;
            this.ctrlVarRefresh.Location = new System.Drawing.Point(0, 36);
            this.ctrlVarRefresh.Name = "ctrlVarRefresh";
            this.ctrlVarRefresh.ShowEnumItems = SELBERO.BaseUI.GenericControl.enumSDKShowEnumItems.Title;
            this.ctrlVarRefresh.ShowToBeWrittenState = false;
            this.ctrlVarRefresh.Size = new System.Drawing.Size(515, 26);
            this.ctrlVarRefresh.StatusVisible = SELBERO.BaseUI.GenericControl.enumStatusVisibilty.Collapsed;
            this.ctrlVarRefresh.TabIndex = 1;
            this.ctrlVarRefresh.Text = "#USBPORTSEINLESEN#";
            this.ctrlVarRefresh.UnitsValue = "Units";
            this.ctrlVarRefresh.ValidationVariableName = "VarValidateVariable";
            this.ctrlVarRefresh.VariableControlType = SELBERO.BaseUI.GenericControl.enumVariableControlType.ComboBoxButton;
            this.ctrlVarRefresh.WriteValueMode = SELBERO.BaseUI.enumWriteValueMode.Immediatetly;
            this.ctrlVarRefresh.WriteVariableName = "VarWriteValue";
            // 
            // ctrlDisplayConfiguration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScroll = true;
            this.Controls.Add(this.ctrlVarRefresh);
            this.Controls.Add(this.ctrlVarPort);
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "ctrlDisplayConfiguration";
            this.Size = new System.Drawing.Size(528, 71);
            this.Controls.SetChildIndex(this.ctrlVarPort, 0);
            this.Controls.SetChildIndex(this.ctrlVarRefresh, 0);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
