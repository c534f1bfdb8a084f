/*
 * Drives one USB infrared gateway, chosen by the name in its description, at two levels: Open
 * obtains a gateway handle, then ConnectWithDevice opens the IrDA channel on it. Close shuts the
 * channel before the gateway. Read and Write exchange raw frames and let CheckReconnect rebuild a
 * lost gateway or channel before retrying once. They return failures as exception objects instead
 * of throwing them. A nonzero handle marks the gateway open, a separate flag marks the channel
 * connected, and one lock object serializes opening, closing, connecting and disconnecting.
 */
using System;
using System.IO.Ports;
using System.Linq;
using SELBERO.DTM.General;
using SELBERO.PF.UCProgIrUSB.UCProgIr.Exceptions;

namespace SELBERO.PF.UCProgIrUSB.UCProgIr
{
    class UCProgIrDevice : BaseClass
    {
        // Constants
        private const byte CMD_RD_PAR = 0x40;
        /// <summary>
        /// Command flags for the first request byte: read or write in the upper bits, INDEX_BIT set
        /// in both, and bits 8 and 9 of the parameter index in the two lowest bits.
        /// </summary>
        private const byte CMD_WR_PAR = 0xC0;
        private const byte INDEX_BIT = 0x04;

        // Fields
        private UCProgIrDeviceDescription m_Description;
        /// <summary>
        /// Zero means closed, which is exactly what IsOpen tests; Close resets it to zero.
        /// </summary>
        private UInt32 m_USBHandle;
        /// <summary>
        /// Set only when IrDAOpen ends with ERR_IRDA_SENSOR_PLATFORM and cleared by
        /// DisconnectFromDevice; Read and Write do not check it.
        /// </summary>
        private bool m_Connceted;
        private SELBERO.PF.UCProgIrUSB.DTM.DtmComm m_Comm;
        /// <summary>
        /// Close calls DisconnectFromDevice while holding this lock, which works because C# locks
        /// are reentrant on the same thread.
        /// </summary>
        private object m_LockObject = new object();

        public UCProgIrDevice(SELBERO.PF.UCProgIrUSB.DTM.DtmComm comm, UCProgIrDeviceDescription description)
            : base((CWGenericBase.CWTracer)null)
        {
            this.m_Comm = comm;
            this.m_Description = description;
        }

        /// <summary>
        /// Closes only on explicit disposal and swallows any error from Close, so disposing does
        /// not throw from there; the result is always true.
        /// </summary>
        protected override bool Dispose(bool disposing)
        {
            if (disposing == true)
            {
                try
                {
                    this.Close();
                }
                catch { }
            }
            return true;
        }

        /// <summary>
        /// Does nothing while the handle is zero. The handle is zeroed whatever GatewayClose
        /// returns, so IsOpen turns false even if closing failed.
        /// </summary>
        public void Close()
        {
            lock (m_LockObject)
            {
                if (this.IsOpen == true)
                {
                    this.DisconnectFromDevice();
                    UCProgIrGatewayUSB.GatewayClose(this.m_USBHandle);
                    this.m_USBHandle = 0;
                }
            }
        }

        /// <summary>
        /// Stores the handle only on ERR_NONE; any other result throws UCProgIrExceptionErrorCode
        /// tagged GatewayOpen and leaves IsOpen false. Calling it while open does nothing, and it
        /// does not open the IrDA channel.
        /// </summary>
        public void Open()
        {
            lock (m_LockObject)
            {
                if (this.IsOpen == false)
                {
                    UInt32 handle = 0;
                    byte[] bDevName = System.Text.Encoding.ASCII.GetBytes(m_Description.Name);
                    byte openmode = UCProgIrGatewayUSB.OPENMODE_IN_BY_NAME;
                    UInt32 ret = UCProgIrGatewayUSB.GatewayOpen(
                        ref handle, (byte)bDevName.Length, bDevName, ref openmode);
                    if (ret != UCProgIrGatewayUSB.ERR_NONE)
                    {
                        throw new UCProgIrExceptionErrorCode(ret, "GatewayOpen");
                    }
                    this.m_USBHandle = handle;
                }
            }
        }

        /// <summary>
        /// The flag is cleared whatever IrDAClose returns.
        /// </summary>
        public void DisconnectFromDevice()
        {
            lock (m_LockObject)
            {
                if (this.m_Connceted)
                {
                    UCProgIrGatewayUSB.IrDAClose(this.m_USBHandle);
                    this.m_Connceted = false;
                }
            }
        }

        /// <summary>
        /// Throws UCProgIrExceptionNoConnection without an open gateway and does nothing if already
        /// connected. IrDAOpen is polled every 50 ms while it reports ERR_IRDA_PENDING, with a
        /// connection timeout once more than 5000 ms have passed, roughly 100 attempts. Only
        /// ERR_IRDA_SENSOR_PLATFORM counts as connected; any other final code, ERR_NONE included,
        /// throws UCProgIrExceptionErrorCode tagged IrDAOpen.
        /// </summary>
        public void ConnectWithDevice()
        {
            lock (m_LockObject)
            {
                if (!this.IsOpen)
                {
                    throw new UCProgIrExceptionNoConnection();
                }
                if (!this.m_Connceted)
                {
                    UInt32 retval = 0;
                    PerformanceTime timeout = new PerformanceTime();
                    timeout.SetStart();
                    do
                    {
                        retval = UCProgIrGatewayUSB.IrDAOpen(this.m_USBHandle);
                        if (retval == UCProgIrGatewayUSB.ERR_IRDA_PENDING)
                        {
                            if (timeout.TimeElapstMS > 5000.0)
                            {
                                throw new UCProgIrExceptionTimeout("connection");
                            }
                            System.Threading.Thread.Sleep(50);
                        }
                    }
                    while (retval == UCProgIrGatewayUSB.ERR_IRDA_PENDING);
                    if (retval == UCProgIrGatewayUSB.ERR_IRDA_SENSOR_PLATFORM)
                    {
                        this.m_Connceted = true;
                    }
                    else
                    {
                        throw new UCProgIrExceptionErrorCode(retval, "IrDAOpen");
                    }
                }
            }
        }

        /// <summary>
        /// false... normal operation not needed... (or will be done after returning from function)
        /// true... plugged out fix has been done
        /// </summary>
        private bool CheckReconnect(UInt32 errorcode)
        {
            bool retCode = false;

            // Gateway loss rebuilds everything with Close, Open and ConnectWithDevice, while
            // channel errors keep the gateway and reopen only the IrDA channel. Any other code
            // returns false so the caller judges it unchanged. An exception during reconnection
            // escapes before logging; Read and Write catch it and return it.
            switch (errorcode)
            {
                // connection lost
                case UCProgIrGatewayUSB.ERR_GATEWAY_LOST:
                case UCProgIrGatewayUSB.ERR_GATEWAY_NOT_OPEN:
                    this.Close();
                    this.Open();
                    this.ConnectWithDevice();
                    retCode = true;
                    m_Comm.DoLog("Retry: Errorcode: " + errorcode.ToString() + " full reconnect retry");
                    break;

                // IR-DA lost, but Gateway is connected
                case UCProgIrGatewayUSB.ERR_IRDA_ALREADY_CLOSED:
                case UCProgIrGatewayUSB.ERR_IRDA_SENSOR_LOST:
                case UCProgIrGatewayUSB.ERR_IRDA_RESPONSE_LOST:
                case UCProgIrGatewayUSB.ERR_IRDA_RESPONSE_CRC:
                    this.DisconnectFromDevice();
                    this.ConnectWithDevice();
                    m_Comm.DoLog("Retry: Errorcode: " + errorcode.ToString() + " IR-DA channel reconnect retry");
                    retCode = true;
                    break;
            }

            return retCode;
        }

        /// <summary>
        /// Returns null on success with the frame in recdata. Otherwise it returns, not throws, the
        /// failure and leaves recdata null: NoConnection when closed, DataPending when nothing has
        /// arrived yet, ErrorCode for other codes, or any exception caught on the way.
        /// </summary>
        public Exception Read(out byte[] recdata)
        {
            Exception exc = null;
            recdata = null;
            try
            {
                if (this.IsOpen)
                {
                    const int recBufferDim = 255;
                    byte[] buffer = new byte[recBufferDim];
                    // Goes in as the buffer capacity, capped at 255 because the native length is a
                    // byte, and comes back as the received count.
                    byte reclength = buffer.Length > byte.MaxValue ? byte.MaxValue : (byte)buffer.Length;
                    UInt32 errVal = UCProgIrGatewayUSB.IrDAReceiveData(m_USBHandle, ref reclength, buffer);

                    if (CheckReconnect(errVal))
                    {
                        // Reset because the first call replaced it with its received count.
                        reclength = buffer.Length > byte.MaxValue ? byte.MaxValue : (byte)buffer.Length;
                        errVal = UCProgIrGatewayUSB.IrDAReceiveData(m_USBHandle, ref reclength, buffer);
                    }

                    // After a reconnect only the retry's code is judged; a second failure is not
                    // retried.
                    switch (errVal)
                    {
                        case UCProgIrGatewayUSB.ERR_NONE:
                            // Copies just the reported bytes; for example, 7 received gives a
                            // 7-byte array out of the 255-byte buffer.
                            recdata = new byte[reclength];
                            for (int i = 0; i < reclength; i++)
                            {
                                recdata[i] = buffer[i];
                            }
                            break;

                        case UCProgIrGatewayUSB.ERR_IRDA_PENDING:
                            exc = new UCProgIrExceptionDataPending();
                            break;

                        default:
                            exc = new UCProgIrExceptionErrorCode(errVal);
                            break;
                    }
                }
                else
                {
                    exc = new UCProgIrExceptionNoConnection();
                }

            }
            catch (Exception ex)
            {
                exc = ex;
            }
            return exc;
        }

        /// <summary>
        /// Returns null on success, else the failure as an object: NoConnection when closed,
        /// ErrorCode for a nonzero code after at most one reconnect and resend, or any caught
        /// exception, such as from a null array. Only the gateway handle is checked, not the
        /// channel flag.
        /// </summary>
        public Exception Write(byte[] data)
        {
            Exception exc = null;
            try
            {
                if (this.IsOpen)
                {
                    UInt32 errval = UCProgIrGatewayUSB.IrDASendData(m_USBHandle, data, (byte)data.Length);
                    if (CheckReconnect(errval))
                    {
                        errval = UCProgIrGatewayUSB.IrDASendData(m_USBHandle, data, (byte)data.Length);
                    }
                    if (errval != UCProgIrGatewayUSB.ERR_NONE)
                    {
                        exc = new UCProgIrExceptionErrorCode(errval);
                    }
                }
                else
                {
                    exc = new UCProgIrExceptionNoConnection();
                }

            }
            catch (Exception ex)
            {
                exc = ex;
            }
            return exc;
        }

        /// <summary>
        /// Reflects the gateway handle only; the IrDA channel may still be closed.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return this.m_USBHandle != 0;
            }
        }

        /// <summary>
        /// Builds 4 bytes: command byte with index bits 8-9, index low byte, zero length, and the
        /// XOR of the first three bytes. Index 0x0123 gives 45 23 00 66. Index bits above 9 are
        /// dropped, so 0x0400 builds the same frame as 0.
        /// </summary>
        public static byte[] GetReadRequestData(ushort index)
        {
            byte[] data = new byte[4];
            unchecked
            {
                data[0] = (byte)(CMD_RD_PAR | INDEX_BIT | ((index >> 8) & 0x03));
            }
            data[1] = (byte)(index);
            data[2] = 0x00;
            data[3] = 0x00;
            for (int i = 0; i < 3; i++)
            {
                data[3] = (byte)(data[3] ^ data[i]);
            }
            return data;
        }

        /// <summary>
        /// Frame is command byte, index low byte, payload length, payload, then the XOR of
        /// everything before it. Index 0x0005 with payload 01 02 gives C4 05 02 01 02 C0; a null
        /// payload gives a 4-byte frame with length 0.
        /// </summary>
        public static byte[] GetWriteRequestData(ushort index, byte[] writedata)
        {
            byte length = 0;
            if(writedata != null) length = (byte)writedata.Length;
            byte[] data = new byte[4+length];
            unchecked
            {
                data[0] = (byte)(CMD_WR_PAR | INDEX_BIT | ((index >> 8) & 0x03));
            }
            data[1] = (byte)(index);
            data[2] = length;
            for(int i=0; i<length; i++)
            {
                data[3 + i] = writedata[i];
            }
            // The checksum slot starts at zero so the loop XORs only header and payload into it.
            data[3 + length] = 0x00;
            for (int i = 0; i < (3+length); i++)
            {
                data[3 + length] = (byte)(data[3 + length] ^ data[i]);
            }
            return data;
        }
    }
}
