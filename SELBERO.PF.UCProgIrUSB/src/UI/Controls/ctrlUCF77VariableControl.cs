/*
 * Variable control whose constructor binds every instance to the shared write and validation
 * variables named by the VAR enum.
 */
using SELBERO.BaseUI.GenericControl;
using SELBERO.PF.UCProgIrUSB.DTM;
using System.Windows.Forms;

namespace SELBERO.PF.UCProgIrUSB.UI.Controls
{
    internal class ctrlUCF77VariableControl : ctrlVariableControl
    {
        public ctrlUCF77VariableControl()
        {
            this.WriteVariableName = VAR.VarWriteValue.ToString();
            this.ValidationVariableName = VAR.VarValidateVariable.ToString();
        }
    }
}
