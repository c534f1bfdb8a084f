/*
 * Defines the transaction objects that carry a UC-PROG-IR read or write through the communication
 * layer: a communication reference, an index, an error text and the request or response bytes.
 * Their constructors are private, so the static Make* factories are the only way to create them.
 * Write requests always hold a non-null byte array, and read responses offer string and
 * single-byte views of the returned data.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using SELBERO.DTM.Communication;

namespace SELBERO.PROTOCOL.UCPROGIR.Communication
{
    /// <summary>
    /// Common base holding the index and optional error text; the communication reference is stored
    /// on the inherited CommRef.
    /// </summary>
    public class UCProgIrBaseTransactionInfo : TransactionInfo
    {
        public UCProgIrBaseTransactionInfo(string commref, ushort index) 
        {
            this.CommRef = commref;
            this.Index = index;
        }

        public ushort Index { get; private set; }

        /// <summary>
        /// Filled when a response reports an error and later written into the error frame's tag
        /// attribute.
        /// </summary>
        public string ErrorInfo { get; set; }
    }

    [ComVisible(false)]
    public class UCProgIrWriteTransactionInfo : UCProgIrBaseTransactionInfo
    {
        private byte[] m_DataRequest;

        public static UCProgIrWriteTransactionInfo MakeWriteTransaction(string commref, ushort writeindex, byte[] datarequest)
        {
            return new UCProgIrWriteTransactionInfo(commref, writeindex, datarequest);
        }

        public static UCProgIrWriteTransactionInfo MakeWriteTransaction(string commref, ushort writeindex, string datarequest)
        {
            // Encodes the text as UTF-8, e.g. "AB" becomes {0x41, 0x42}.
            return new UCProgIrWriteTransactionInfo(commref, writeindex, (new UTF8Encoding()).GetBytes(datarequest));
        }

        UCProgIrWriteTransactionInfo(string commref, ushort writeindex, byte[] writerequest) : base(commref, writeindex)
        {
            // A null request becomes an empty array, so DataRequest is non-null right after
            // construction; the public setter can still replace it with null.
            if (writerequest == null)
            {
                this.m_DataRequest = new byte[0];
            }
            else
            {
                this.m_DataRequest = writerequest;
            }
        }

        public byte[] DataRequest
        {
            get { return this.m_DataRequest; }
            set { this.m_DataRequest = value; }
        }
    }

    public class UCProgIrReadTransactionInfo : UCProgIrBaseTransactionInfo
    {
        /// <summary>
        /// Uses true for the upload flag, matching the field's default.
        /// </summary>
        public static UCProgIrReadTransactionInfo MakeReadTransaction(string commref, ushort readindex)
        {
            return new UCProgIrReadTransactionInfo(commref, readindex, true);
        }

        public static UCProgIrReadTransactionInfo MakeReadTransaction(string commref, ushort readindex, bool uploadflag)
        {
            return new UCProgIrReadTransactionInfo(commref, readindex, uploadflag);
        }

        private byte[] m_DataResponse;
        private bool m_UploadFlag = true;

        UCProgIrReadTransactionInfo(string commref, ushort readindex, bool uploadflag) : base(commref, readindex)
        {
            this.m_UploadFlag = uploadflag;
        }

        /// <summary>
        /// Stays null until a response is interpreted or assigned.
        /// </summary>
        public byte[] DataResponse
        {
            get { return this.m_DataResponse; }
            set { this.m_DataResponse = value; }
        }

        /// <summary>
        /// Decodes the response as UTF-8; a null or empty response gives "".
        /// </summary>
        public string DataResponseString
        {
            get
            {
                string strResult = "";
                if ((this.m_DataResponse != null) && (this.m_DataResponse.Length > 0))
                {
                    strResult = (new UTF8Encoding()).GetString(this.m_DataResponse);
                }
                return strResult;
            }
        }

        /// <summary>
        /// Returns the first response byte, or 0x00 when there is no data, so 0x00 cannot tell "no
        /// data" apart from a real zero.
        /// </summary>
        public byte DataResponseByte
        {
            get
            {
                byte bResult = 0x00;
                if ((this.m_DataResponse != null) && (this.m_DataResponse.Length > 0))
                {
                    bResult = this.m_DataResponse[0];
                }
                return bResult;
            }
        }

        public bool UploadFlag { get { return this.m_UploadFlag; } }
    }
}
