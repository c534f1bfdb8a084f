/*
 * Exceptions for gateway results: data still pending, gateway not open, and a native result code
 * whose message adds the name from GetErrStr. For example, code 0x13 with function GatewayOpen
 * reads "UC-Prog-Ir communication error: GatewayOpen: 19 - ERR_GATEWAY_ LOST".
 */
using System;

namespace SELBERO.PF.UCProgIrUSB.UCProgIr.Exceptions
{
    public class UCProgIrExceptionDataPending : Exception
    {
        public UCProgIrExceptionDataPending() : base("UC-Prog-Ir communication pending")
        {
        }
    }

    public class UCProgIrExceptionNoConnection : Exception
    {
        public UCProgIrExceptionNoConnection()
            : base("UC-Prog-Ir communication error: No Connection")
        {
        }
    }
    public class UCProgIrExceptionErrorCode : Exception
    {
        public UCProgIrExceptionErrorCode(uint errorcode)
            : base("UC-Prog-Ir communication error: " + errorcode.ToString() + " - " + UCProgIrGatewayUSB.GetErrStr(errorcode))
        {
            this.ErrorCode = errorcode;
        }
        
        public UCProgIrExceptionErrorCode(uint errorcode, string function)
            : base("UC-Prog-Ir communication error: "+ function + ": " + errorcode.ToString() + " - " + UCProgIrGatewayUSB.GetErrStr(errorcode))
        {
            this.ErrorCode = errorcode;
        }

        /// <summary>
        /// The raw code is kept so callers can branch on it without parsing the message.
        /// </summary>
        public uint ErrorCode { get; private set; }
    }
}
