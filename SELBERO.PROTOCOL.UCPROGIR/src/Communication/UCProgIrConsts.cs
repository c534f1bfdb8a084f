/*
 * Holds the protocol's identifier and name, the read indices of the vendor ID and device ID, and
 * the resource key for the incompatibility message.
 */
using System.Runtime.InteropServices;

namespace SELBERO.PROTOCOL.UCPROGIR.Communication
{
    [ComVisible(false)]
    public class UCProgIrConsts 
    {
        public const string CPROTID_UCPROGIR = "B029D3CD-2147-4259-9950-926DB57E9323";
        public const string CPROTNAME_UCPROGIR = "UC-PROG-IR";

        public const ushort CINDEX_VENDORID = 0xB;
        public const ushort CINDEX_DEVICEID = 0xC;

        // Messages
        public const string CMSG_DEVICENOTCOMPATIBLE = "MsgDeviceNotCompatible";
    }
}
