/*
 * Declares the imports of the native GatewayUSB.dll and the numeric codes passed to and returned
 * by them: result codes, open modes, profiles, identity indices, sensor types, protocol commands,
 * payload limits and USB IDs. Each import uses the StdCall convention, and most return a UInt32
 * result that callers compare with ERR_NONE. GetErrStr turns such a code into the name shown in
 * UCProgIrExceptionErrorCode messages, and a managed GatewayReadID overload wraps the identity
 * read into a string.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using SELBERO.PF.UCProgIrUSB.UCProgIr.Exceptions;

namespace SELBERO.PF.UCProgIrUSB.UCProgIr
{
    static class UCProgIrGatewayUSB
    {
        #region Error codes
        /// <summary>
        /// ERR_NONE is the plain success value; some higher codes below also serve as status
        /// results rather than failures.
        /// </summary>
        public const UInt32 ERR_NONE                = 0x00;  // (Not an) Error
        public const UInt32 ERR_CALLBACK_BLOCKED    = 0x01;
        public const UInt32 ERR_CALLBACK_INVALID    = 0x02;
        public const UInt32 ERR_HANDLES_BLOCKED     = 0x03;
        public const UInt32 ERR_HANDLE_INVALID      = 0x04;
        public const UInt32 ERR_BUFFER_TOO_SMALL    = 0x05;
        public const UInt32 ERR_MESSAGE_TOO_LONG    = 0x06;
        public const UInt32 ERR_REQUEST_PENDING     = 0x07;
        public const UInt32 ERR_REQUEST_MISSING     = 0x08;
        public const UInt32 ERR_RESPONSE_PENDING    = 0x09;
        public const UInt32 ERR_CMD_IDX_INVALID     = 0x0A;
        public const UInt32 ERR_PROFILE_INVALID     = 0x0B;
       
        /// <summary>
        /// GetErrStr has no case for 0x0C to 0x0F, so these show as ???.
        /// </summary>
        public const UInt32 ERR_RESERVED_0C         = 0x0C;
        public const UInt32 ERR_RESERVED_0D         = 0x0D;
        public const UInt32 ERR_RESERVED_30GM70   = 0x0E;
        public const UInt32 ERR_RESERVED_0F         = 0x0F;
        
        /// <summary>
        /// In UCProgIrDevice, GATEWAY_LOST and GATEWAY_NOT_OPEN trigger a full close, reopen and
        /// reconnect. FactoryGetDeviceList treats GATEWAY_IN_USE like success, so a busy gateway is
        /// still listed.
        /// </summary>
        public const UInt32 ERR_GATEWAY_NOT_FOUND   = 0x10;
        public const UInt32 ERR_GATEWAY_IN_USE      = 0x11;
        public const UInt32 ERR_GATEWAY_NOT_OPEN    = 0x12;
        public const UInt32 ERR_GATEWAY_LOST        = 0x13;
        public const UInt32 ERR_GATEWAY_MESSAGE_LOST = 0x14;
        public const UInt32 ERR_GATEWAY_MESSAGE_CRC  = 0x15;
       
        /// <summary>
        /// PENDING makes ConnectWithDevice poll again and Read return UCProgIrExceptionDataPending.
        /// SENSOR_PLATFORM is the one IrDAOpen result accepted as connected. ALREADY_CLOSED through
        /// RESPONSE_CRC make CheckReconnect reopen only the channel.
        /// </summary>
        public const UInt32 ERR_IRDA_PENDING        = 0x20;
        public const UInt32 ERR_IRDA_SENSOR_30GM70     = 0x21;  // Gateway intern
        public const UInt32 ERR_IRDA_SENSOR_PLATFORM   = 0x22;  // Gateway intern
        public const UInt32 ERR_IRDA_SENSOR_UNKNOWN    = 0x23;
        public const UInt32 ERR_IRDA_SENSOR_NOT_FOUND  = 0x24;  // not supported
        public const UInt32 ERR_IRDA_CHANNEL_BUSY      = 0x25;  // not supported
        public const UInt32 ERR_IRDA_ALREADY_CLOSED    = 0x26;
        public const UInt32 ERR_IRDA_SENSOR_LOST       = 0x27;
        public const UInt32 ERR_IRDA_RESPONSE_LOST     = 0x28;
        public const UInt32 ERR_IRDA_RESPONSE_CRC      = 0x29;
        
        public const UInt32 ERR_WIN_API             = 0xFF;
        #endregion

        #region OpenMode codes
        /// <summary>
        /// Passed in through the OpenMode argument of GatewayOpen. FactoryGetDeviceList starts with
        /// GET_FIRST and continues with GET_NEXT, while UCProgIrDevice.Open uses BY_NAME with the
        /// gateway name in WinPDO.
        /// </summary>
        public const Byte   OPENMODE_IN_ANY          = 0x00;
        public const Byte   OPENMODE_IN_GET_FIRST    = 0x01;
        public const Byte   OPENMODE_IN_GET_NEXT     = 0x02;
        public const Byte   OPENMODE_IN_BY_NAME      = 0x03;
        
        /// <summary>
        /// FactoryGetDeviceList compares OpenMode with these after the call and keeps only
        /// OUT_PLATFORM entries.
        /// </summary>
        public const Byte   OPENMODE_OUT_30GM70        = 0x10;       
        public const Byte   OPENMODE_OUT_PLATFORM    = 0x20;
        public const Byte   OPENMODE_OUT_INVALID     = 0xFF;
        #endregion
        #region Profile codes
        // USB-Profiles  – Part1 : Gateway 
        public const Byte PROFILE_GATEWAY_30GM70 = 0x00;
        public const Byte PROFILE_GATEWAY_PLATFORM = 0x10;
        // USB-Profiles  – Part2 : IRDA
        public const Byte   PROFILE_IRDA_30GM70 = 0x02;
        public const Byte   PROFILE_IRDA_PLATFORM = 0x04;
        public const Byte   PROFILE_IRDA_PL_DIS_HEARTBEAT = 0x05;
        public const Byte   PROFILE_IRDA_PL_DIS_SESSION_TIMEOUT = 0x06;
        public const Byte   PROFILE_IRDA_PL_DIS_HB_SESS_TO = 0x07;
        #endregion
        #region GatewayID codes
        /// <summary>
        /// Index values for the Index argument of GatewayReadID; the managed overload returns the
        /// text read for one of them.
        /// </summary>
        public const Byte GATEWAY_ID_USB_VID = 0x00;
        public const Byte GATEWAY_ID_USB_PID = 0x01;
        public const Byte GATEWAY_ID_MANUFACTURER = 0x02;
        public const Byte GATEWAY_ID_DEVICE_NAME = 0x03;
        public const Byte GATEWAY_ID_DEVICE_SERIAL = 0x04;
        public const Byte GATEWAY_ID_DEVICE_VERSION = 0x05;
        #endregion

        #region SensorType codes
        /// <summary>
        /// Codes for the byte that GatewayReadSensorType passes back through its SensorType
        /// reference.
        /// </summary>
        public const Byte SENSOR_TYPE_NONE          = 0x00;
        public const Byte SENSOR_TYPE_PLATFORM      = 0x01;
        public const Byte SENSOR_TYPE_30GM70        = 0x02;
        public const Byte SENSOR_TYPE_UNKNOWN       = 0x03;
        #endregion
        #region Protocol Layer codes
        // Protocol Layer codes
        public const Byte PLCMD_RPC_MIN = 0x40;
        public const Byte PLCMD_RPC_MAX = 0x4F;

        // RPC part (0x40-0x4f)
        public const Byte PLCMD_GATEWAY_READ_PROFILE = 0x40;
        public const Byte PLCMD_GATEWAY_WRITE_PROFILE = 0x41;
        public const Byte PLCMD_GATEWAY_READ_ID = 0x42;
        public const Byte PLCMD_GATEWAY_READ_SENSOR_TYPE = 0x43;
        public const Byte PLCMD_GATEWAY_RESERVED_44 = 0x44;
        public const Byte PLCMD_GATEWAY_RESERVED_45 = 0x45;
        public const Byte PLCMD_GATEWAY_RESERVED_46 = 0x46;
        public const Byte PLCMD_GATEWAY_RESERVED_47 = 0x47;

        // IRDA part (0x48-0x4f)
        public const Byte PLCMD_IRDA_OPEN = 0x48;
        public const Byte PLCMD_IRDA_SEND = 0x49;
        public const Byte PLCMD_IRDA_RECEIVE = 0x4A;
        public const Byte PLCMD_IRDA_CANCEL = 0x4B;
        public const Byte PLCMD_IRDA_CLOSE = 0x4C;
        public const Byte PLCMD_IRDA_RESERVED_4D = 0x4D;
        public const Byte PLCMD_IRDA_RESERVED_4E = 0x4E;
        public const Byte PLCMD_IRDA_RESERVED_4F = 0x4F;

        #endregion

        #region Payload lengths
        // USB Gateway:

        public const Byte USB_MAX_TX_PAYLOAD    = 56; // pure app payload (without overhead)!
            // i.e. message length in one bulk transfer: 64 - 2(USB header) - 4(RPC header) - 2 = 56

        // Platform IR-DA transceiver:
        public const Byte IRDA_MAX_PAYLOAD      = 250;   // pure app payload (without overhead)! normal transceivers may handle more
        #endregion

        #region Device/Vendor IDs
        /// <summary>
        /// USB identifiers as 16-bit values, the type that DLLGetVID, DLLGetPID, DLLSetVID and
        /// DLLSetPID exchange.
        /// </summary>
        public const UInt16 DORLEREN_VENDOR_ID = 0x23A1;
        public const UInt16 DORLEREN_PRODUCT_ID = 0x0102;
        #endregion

        #region Delegates
        /// <summary>
        /// Callback shapes for GatewayRegister and the gateway transmit path; the In attributes
        /// mark every argument as passed toward the callee only.
        /// </summary>
        public delegate void AppCallbackOnPlugIn([In] char[] WinPDO, [In] Delegate GWTransmit);
        /// <summary>
        /// Takes a command byte, the data with its byte length, and a receive callback passed as an
        /// untyped Delegate.
        /// </summary>
        public delegate UInt32 GatewayTransmit([In] Byte Cmd, [In] byte[] TxD, [In] Byte TxLen, [In] Delegate AppCallbackOnReceive);

        //
        // AppCallbackOnReceive() is only for gateway response.
        // Main application can forget IrDA packages (done iside dll) and GatewayUnPlugged() calls.
        //

        public delegate void AppCallbackOnReceive([In] UInt32 res, [In] byte[] RxD, [In] Byte RxLen);
        public delegate void AppCallbackOnPlugOut([In] char[] WinPDO);
        #endregion

        #region Interface functions

        //    USBGatewayOpen() : Searches for the first supported USBGateway, opens it and resturns
        //    a gateway handle.
        // returns 0x00... Success
        //         0x07... ERR_REQUEST_PENDING.. Another thread is waiting for opening the gateway
        //         0x10... ERR_GATEWAY_NOT_FOUND
        //         0x11... ERR_GATEWAY_IN_USE
        //         0xFF... Windows error



        [DllImport("GatewayUSB.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 GatewayOpen(
    [In] [Out] ref UInt32 Handle,
        [In] Byte WinPDOSize,
    [In] [Out] byte[] WinPDO,
        [In] [Out] ref Byte OpenMode
    );

        /// <summary>
        /// UCProgIrDevice.Close and FactoryGetDeviceList ignore the result of this call.
        /// </summary>
        [DllImport("GatewayUSB.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 GatewayClose(
    [In] UInt32 Handle
    );

        /// <summary>
        /// Both profile bytes are passed by reference so the native side can return them.
        /// </summary>
        [DllImport("GatewayUSB.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 GatewayReadProfile(
    [In] UInt32 Handle,
        [In] [Out] ref Byte USBProfile,
        [In] [Out] ref Byte IrDAProfile
    );

        [DllImport("GatewayUSB.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 GatewayWriteProfile(
    [In] UInt32 Handle,
        [In] Byte Profile
    );

        /// <summary>
        /// BufferSize carries the buffer capacity by reference, and Buffer is marshalled in both
        /// directions so it can be filled; the managed overload of the same name wraps this call.
        /// </summary>
        [DllImport("GatewayUSB.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 GatewayReadID(
    [In] UInt32 Handle,
        [In] Byte Index,
        [In] [Out] ref Byte BufferSize,
        [In] [Out] byte[] Buffer
    );

        [DllImport("GatewayUSB.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 GatewayReadSensorType(
    [In] UInt32 Handle,
        [In] [Out] ref Byte SensorType
    );

        /// <summary>
        /// UCProgIrDevice.ConnectWithDevice retries on ERR_IRDA_PENDING and accepts only
        /// ERR_IRDA_SENSOR_PLATFORM from this call.
        /// </summary>
        [DllImport("GatewayUSB.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 IrDAOpen(
    [In] UInt32 Handle
    );

        [DllImport("GatewayUSB.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 IrDACancel(
    [In] UInt32 Handle
    );

        /// <summary>
        /// UCProgIrDevice.DisconnectFromDevice ignores the result and marks the channel closed
        /// anyway.
        /// </summary>
        [DllImport("GatewayUSB.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 IrDAClose(
    [In] UInt32 Handle
    );

        /// <summary>
        /// Length is a byte, so one call can name at most 255 bytes.
        /// </summary>
        [DllImport("GatewayUSB.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 IrDASendData(
    [In] UInt32 Handle,
        [In] byte[] Buffer,
        [In] Byte Length
    );

        /// <summary>
        /// Length goes in as the buffer capacity and, as UCProgIrDevice.Read uses it, comes back as
        /// the number of bytes received.
        /// </summary>
        [DllImport("GatewayUSB.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 IrDAReceiveData(
    [In] UInt32 Handle,
        [In][Out]  ref Byte Length,
         [In][Out]   byte[] Buffer
    );

        /// <summary>
        /// The callbacks are marshalled as function pointers. Each delegate must stay referenced
        /// from managed code while registered, or the garbage collector may reclaim it while the
        /// native side still holds the pointer.
        /// </summary>
        [DllImport("GatewayUSB.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void GatewayRegister(
    [In] AppCallbackOnPlugIn PluggedIn,
        [In] AppCallbackOnPlugOut PluggedOut
    );

        [DllImport("GatewayUSB.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern void GatewayUnRegister(
    );

        /// <summary>
        /// EntryPoint repeats the method name, so it binds the same export as the default would.
        /// </summary>
        [DllImport("GatewayUSB.dll", EntryPoint = "DLLGetVersion", CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 DLLGetVersion(
    [In] [Out] ref byte MMmm
    );

        [DllImport("GatewayUSB.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 DLLGetVID(
    [In] [Out] ref UInt16 VID
    );

        [DllImport("GatewayUSB.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 DLLGetPID(
    [In][Out]  ref UInt16 PID
    );

        [DllImport("GatewayUSB.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 DLLSetVID(
    [In] UInt16 newVID
    );

        [DllImport("GatewayUSB.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 DLLSetPID(
    [In] UInt16 newPID
    );

        /// <summary>
        /// Stats is a caller-allocated array marshalled in both directions to receive the counters.
        /// </summary>
        [DllImport("GatewayUSB.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 DLLGatewayReadStatistics(
    [In] [Out] UInt32[] Stats
    );

        [DllImport("GatewayUSB.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern UInt32 DLLGatewayClearStatistics(
    );

        #endregion

        /// <summary>
        /// Maps a result code to its name for exception messages. Status results carry a RES_
        /// prefix, and most names have a space after the first segment; for example, 0x13 gives
        /// "ERR_GATEWAY_ LOST" and 0x22 gives "RES_IRDA_SENSOR_ PLATFORM". Reserved and unknown
        /// codes give ???.
        /// </summary>
        public static String GetErrStr(UInt32 ErrID)
        {
            switch (ErrID)
            {
                case 0x0000: return "RES_ACK";
                case 0x0001: return "ERR_CALLBACK_ BLOCKED";
                case 0x0002: return "ERR_CALLBACK_ INVALID";
                case 0x0003: return "ERR_HANDLES_ BLOCKED";
                case 0x0004: return "ERR_HANDLE_ INVALID";
                case 0x0005: return "ERR_BUFFER_ TOO_SMALL";
                case 0x0006: return "ERR_MESSAGE_ TOO_LONG";
                case 0x0007: return "ERR_REQUEST_ PENDING";
                case 0x0008: return "ERR_REQUEST_ MISSING";
                case 0x0009: return "RES_RESPONSE_ PENDING";
                case 0x000A: return "ERR_CMD_IDX_ INVALID";
                case 0x000B: return "ERR_PROFILE_ INVALID";
                case 0x00FF: return "ERR_WIN_API";

                case 0x0010: return "ERR_GATEWAY_ NOT_FOUND";
                case 0x0011: return "ERR_GATEWAY_ IN_USE";
                case 0x0012: return "ERR_GATEWAY_ NOT_OPEN";
                case 0x0013: return "ERR_GATEWAY_ LOST";
                case 0x0014: return "ERR_GATEWAY_ MESSAGE_LOST";
                case 0x0015: return "ERR_GATEWAY_ MESSAGE_CRC";

                case 0x0020: return "RES_IRDA_ PENDING";
                case 0x0021: return "RES_IRDA_SENSOR_ 30GM70";
                case 0x0022: return "RES_IRDA_SENSOR_ PLATFORM";
                case 0x0023: return "RES_IRDA_SENSOR_ UNKNOWN";
                case 0x0024: return "ERR_IRDA_SENSOR_ NOT_FOUND";
                case 0x0025: return "ERR_IRDA_ CHANNEL_BUSY";
                case 0x0026: return "ERR_IRDA_ ALREADY_CLOSED";
                case 0x0027: return "ERR_IRDA_ SENSOR_LOST";
                case 0x0028: return "ERR_IRDA_ RESPONSE_LOST";
                case 0x0029: return "ERR_IRDA_ RESPONSE_CRC";

                default: return "???";
            };
        }

        /// <summary>
        /// Reads an identity string into a 255-byte buffer and returns the text up to the first
        /// NUL. An error code of the native call is thrown as UCProgIrExceptionErrorCode.
        /// </summary>
        public static String GatewayReadID(UInt32 hdl, Byte id)
        {
            String s = "";
            // 255 is the largest value the byte-sized BufferSize can hold, and it matches the
            // buffer length.
            Byte bufferSize = 0xFF;
            Byte[] buffer = new byte[0xFF];
            // The differing parameter list selects the native import rather than this method.
            UInt32 ret = GatewayReadID(hdl,  id, ref bufferSize, buffer);
            if (ret != UCProgIrGatewayUSB.ERR_NONE)
            {
                throw new UCProgIrExceptionErrorCode(ret, "GatewayReadID");
            }
            // The whole buffer is decoded and cut at the first NUL; BufferSize after the call is
            // not used. A buffer with no NUL returns all 255 characters.
            String[] idSplit = System.Text.Encoding.ASCII.GetString(buffer).Split('\0');
            // String.Split always returns at least one element, so this test always passes.
            if (idSplit.Length > 0) s = idSplit[0];

            return s;
        }
        }
    }
