/*
 * Checks during connection that the attached device is the expected one, by reading its vendor ID
 * and device ID and comparing them byte by byte with the values given to the constructor.
 * GetValidationTransactions builds the read queue, OnTransactionResponse stores each returned
 * value or error text in fields, and OnTransactionBlockStateChange judges the stored results once
 * the block reports finished. The two ID reads can be followed by caller-supplied extra reads,
 * whose successful responses are passed to the caller's callback. On a mismatch or error the
 * device is disconnected, an error message is raised, and validation is reported as failed.
 */
using System;
using System.Runtime.InteropServices;
using CWBaseDefinitions;
using CWGenericBase;
using SELBERO.DTM.General;
using SELBERO.DTM.Communication;
using SELBERO.PROTOCOL.UCPROGIR.Genral;

namespace SELBERO.PROTOCOL.UCPROGIR.Communication
{
    [ComVisible(false)]
    public class UCProgIrConnectValidator : SELBERO.DTM.Communication.ConnectValidator
    {
        enum CONNECTSTATE { IDLE, START, ACTIVE, FINISHED };

        /// <summary>
        /// Expected vendor and device ID bytes, set once by the constructor and compared against
        /// the m_Read* fields when the transaction block finishes.
        /// </summary>
        byte m_VendorId1 = 0x00;
        byte m_VendorId2 = 0x00;

        byte m_DeviceId1 = 0x00;
        byte m_DeviceId2 = 0x00;
        byte m_DeviceId3 = 0x00;

        /// <summary>
        /// Bytes filled from the device's responses; a field whose read never delivers data keeps
        /// 0x00 and is compared as 0x00.
        /// </summary>
        byte m_ReadVendorId1 = 0x00;
        byte m_ReadVendorId2 = 0x00;

        byte m_ReadDeviceId1 = 0x00;
        byte m_ReadDeviceId2 = 0x00;
        byte m_ReadDeviceId3 = 0x00;

        /// <summary>
        /// Holds the most recent communication or length error from OnTransactionResponse; later
        /// errors overwrite earlier ones, and any non-empty value takes precedence over the ID
        /// comparison.
        /// </summary>
        private string m_ErrorText = "";

        CWBaseDTM m_Dtm;

        /// <summary>
        /// Extra read indices queued after the two ID reads; they are queued only when a callback
        /// is also supplied, and their responses go to that callback.
        /// </summary>
        ushort[] m_AdditionalReads;
        ITransactionCallback m_AdditionalReadsCallback;

        #region constructor

        /// <summary>
        /// Stores the DTM, the expected IDs and the optional extra reads; the base class also
        /// receives the DTM.
        /// </summary>
        public UCProgIrConnectValidator(CWBaseDTM dtm, byte vendorid1, byte vendorid2
                                , byte deviceid1, byte deviceid2, byte deviceid3, ushort[] additionalreads, ITransactionCallback additionalreadscallback)
            : base(dtm)
        {
            this.m_Dtm = dtm;
            this.m_AdditionalReads = additionalreads;
            this.m_AdditionalReadsCallback = additionalreadscallback;
            this.m_VendorId1 = vendorid1;
            this.m_VendorId2 = vendorid2;

            this.m_DeviceId1 = deviceid1;
            this.m_DeviceId2 = deviceid2;
            this.m_DeviceId3 = deviceid3;
        }

        /// <summary>
        /// Both branches end with bDisposed true, so the DTM, extra-read list and callback
        /// references are always dropped and true is returned; the other methods check IsDisposed
        /// before using these fields.
        /// </summary>
        protected override bool Dispose(bool disposing)
        {
            bool bDisposed = false;

            if (disposing)
            {
                try
                {
                    bDisposed = true;
                }
                catch
                {
                    //normaly we should not get an exception while disposing, but nobody is perfect
                }
            }
            else
            {
                bDisposed = true;
            }

            if (bDisposed)
            {
                this.m_Dtm = null;
                this.m_AdditionalReads = null;
                this.m_AdditionalReadsCallback = null;
            }

            return bDisposed;
        }

        #endregion constructor

        /// <summary>
        /// Returns null once disposed; otherwise a queue whose order is vendor ID read, device ID
        /// read, then each extra index in array order.
        /// </summary>
        public override CWGenericBase.TransactionQueue GetValidationTransactions()
        {
            CWGenericBase.TransactionQueue tqValidationTransactions = null;
            if (!IsDisposed)
            {
                // The same communication reference is stamped on every read in the queue.
                string strComRef = this.m_Dtm.CommModule.CommunicationReference;

                tqValidationTransactions = new CWGenericBase.TransactionQueue();

                tqValidationTransactions.Enqueue(UCProgIrReadTransactionInfo.MakeReadTransaction(strComRef, UCProgIrConsts.CINDEX_VENDORID));

                tqValidationTransactions.Enqueue(UCProgIrReadTransactionInfo.MakeReadTransaction(strComRef, UCProgIrConsts.CINDEX_DEVICEID));

                // Skipped when the callback is null or the array is null or empty, so extra reads
                // never run without a receiver for their results.
                if ((this.m_AdditionalReadsCallback != null) && (this.m_AdditionalReads != null) && (this.m_AdditionalReads.Length > 0))
                {
                    for (int iCnt = 0; iCnt < this.m_AdditionalReads.Length; iCnt++)
                    {
                        tqValidationTransactions.Enqueue(UCProgIrReadTransactionInfo.MakeReadTransaction(strComRef, this.m_AdditionalReads[iCnt]));
                    }
                }
            }
            return tqValidationTransactions;
        }

        /// <summary>
        /// Acts only on TBLOCK_FINISHED; other block states are ignored.
        /// </summary>
        public override void OnTransactionBlockStateChange(TransactionBlock TBlock, TBLOCK_STATE blockState)
        {
            if (!IsDisposed)
            {
                if (blockState == TBLOCK_STATE.TBLOCK_FINISHED)
                {
                   // A stored communication or length error wins; the ID comparison runs only when
                   // no such text was recorded.
                   string strErrorMessage = this.m_ErrorText;

                   if (string.IsNullOrEmpty(strErrorMessage))
                   {
                       // Only the first mismatch is reported, checked in the order vendor 1,
                       // vendor 2, device 1, device 2, device 3.
                       if (this.m_VendorId1 != this.m_ReadVendorId1)
                       {
                           // The byte prints in decimal, e.g. a read value of 0x1A gives "Vendor
                           // ID1(26) invalid".
                           strErrorMessage = "Vendor ID1(" + this.m_ReadVendorId1.ToString() + ") invalid";
                       }
                       else if (this.m_VendorId2 != this.m_ReadVendorId2)
                       {
                           strErrorMessage = "Vendor ID2(" + this.m_ReadVendorId2.ToString() + ") invalid";
                       }
                       else if (this.m_DeviceId1 != this.m_ReadDeviceId1)
                       {
                           strErrorMessage = "Device ID1(" + this.m_ReadDeviceId1.ToString() + ") invalid";
                       }
                       else if (this.m_DeviceId2 != this.m_ReadDeviceId2)
                       {
                           strErrorMessage = "Device ID2(" + this.m_ReadDeviceId2.ToString() + ") invalid";
                       }
                       else if (this.m_DeviceId3 != this.m_ReadDeviceId3)
                       {
                           strErrorMessage = "Device ID3(" + this.m_ReadDeviceId3.ToString() + ") invalid";
                       }
                   }

                   // On failure the connection is dropped before the error event is raised, and
                   // validation is then reported as failed.
                   if (strErrorMessage != "")
                   {
                       // Builds the user message from the device-not-compatible resource entry,
                       // passing the device name and the detail text joined by "|".
                       string strErrorInfo = ToolFunctions.GetLabel(this.m_Dtm.Resource, "GLOBAL", UCProgIrConsts.CMSG_DEVICENOTCOMPATIBLE, "", this.m_Dtm.DtmDeviceName + "|" + strErrorMessage, false);
                       this.m_Dtm.CommModule.DisconnectRequest();
                       this.m_Dtm.Events.OnErrorMessage(strErrorInfo);
                   }
                   // Called on every finished block, with true only when no error text was
                   // produced.
                   OnValidateFinished(strErrorMessage == "");
                }
            }
        }

        /// <summary>
        /// Only read transactions are handled; any other transaction type is ignored.
        /// </summary>
        public override void OnTransactionResponse(BaseTransactionInfo TInfo)
        {
            if (!IsDisposed)
            {
                if (TInfo is UCProgIrReadTransactionInfo)
                {
                    UCProgIrReadTransactionInfo readinfo = TInfo as UCProgIrReadTransactionInfo;
                    // A failed transaction records its own error text if present, otherwise a text
                    // built from the error code, which later makes validation fail.
                    if (readinfo.CommError != COMMUNICATION_ERROR.NO_COMM_ERROR)
                    {
                        if (!string.IsNullOrEmpty(readinfo.ErrorInfo))
                        {
                            this.m_ErrorText = readinfo.ErrorInfo;
                        }
                        else
                        {
                            this.m_ErrorText = "Communication error: " + readinfo.CommError.ToString();
                        }
                    }
                    else
                    {
                        // A successful response without data is ignored, so the matching m_Read*
                        // fields keep their previous values.
                        if (readinfo.DataResponse != null)
                        {
                            switch (readinfo.Index)
                            {
                                case UCProgIrConsts.CINDEX_VENDORID:
                                    {
                                        // Longer responses are accepted and only the leading bytes
                                        // are used, e.g. {0x12,0x34,0x56} sets vendor 1 to 0x12
                                        // and vendor 2 to 0x34.
                                        if (readinfo.DataResponse.Length >= 2)
                                        {
                                            this.m_ReadVendorId1 = readinfo.DataResponse[0];
                                            this.m_ReadVendorId2 = readinfo.DataResponse[1];
                                        }
                                        else
                                        {
                                            this.m_ErrorText = "DataResponse error: VENDOR_ID Invalid datalength " + readinfo.DataResponse.Length.ToString() + " expected 2";
                                        }
                                        break;
                                    }
                                case UCProgIrConsts.CINDEX_DEVICEID:
                                    {
                                        // Needs at least three bytes; the first three become
                                        // device IDs 1 to 3.
                                        if (readinfo.DataResponse.Length >= 3)
                                        {
                                            this.m_ReadDeviceId1 = readinfo.DataResponse[0];
                                            this.m_ReadDeviceId2 = readinfo.DataResponse[1];
                                            this.m_ReadDeviceId3 = readinfo.DataResponse[2];
                                        }
                                        else
                                        {
                                            this.m_ErrorText = "DataResponse error: DEVICE_ID Invalid datalength " + readinfo.DataResponse.Length.ToString() + " expected 3";
                                        }
                                        break;
                                    }
                                // Any other index is one of the extra reads and is passed to the
                                // caller's callback unchanged.
                                default:
                                    {
                                        if (this.m_AdditionalReadsCallback != null)
                                        {
                                            this.m_AdditionalReadsCallback.OnTransactionResponse(TInfo);
                                        }
                                        break;
                                    }
                            }
                        }
                    }
                }
            }
        }
    }
}
