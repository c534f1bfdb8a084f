/*
 * Exception raised when a wait on the gateway, such as opening the IrDA channel, runs out.
 */
using System;

namespace SELBERO.PF.UCProgIrUSB.UCProgIr.Exceptions
{
    public class UCProgIrExceptionTimeout : Exception
    {
        public UCProgIrExceptionTimeout(string timeouttype) : base("UC-Prog-Ir " + timeouttype + " timeout")
        {

        }
    }
}
