/*
 * Runs UC-Prog-Ir USB transactions on a background thread and delivers each result to a
 * caller-supplied callback. Open picks a device description (the first listed, or the one whose
 * serial number matches the selected port), opens it and starts the worker thread.
 * TransactionRequest appends to a queue; the worker takes one entry at a time, writes its request,
 * polls for the reply until it arrives or 400 ms pass, and stores the data or an error code in the
 * transaction info. The result is handed to the DTM job manager, or run on the worker thread if
 * queueing fails. m_CommLock guards the device, the queue and the pending slot across the caller
 * and worker threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SFixedNumeric = System.Single;
using UFixedNumeric = System.Single;
using IntegerNumeric = System.Byte;
using BitString = System.Byte;
using OctetString = System.Byte;
using VisibleString = System.String;
using CWBaseDefinitions;
using CWGenericBase;
using System.Threading;
using CodeWrights.JobManager;
using SELBERO.DTM.General;
using SELBERO.PROTOCOL.UCPROGIR.Communication;
using SELBERO.PF.UCProgIrUSB.DTM;
using SELBERO.PF.UCProgIrUSB.UCProgIr.Exceptions;

namespace SELBERO.PF.UCProgIrUSB.UCProgIr
{
    /// <summary>
    /// Job that carries one finished transaction to TransactionResponsExecutor when the job manager
    /// runs it.
    /// </summary>
    class AsyncResponseJob : clsAsyncJob
    {
        public readonly UCProgIrTransactionData ReponseData;

        /// <summary>
        /// The executor is passed through to the base job, and the transaction data is kept for the
        /// executor to read back.
        /// </summary>
        public AsyncResponseJob(delAsyncJobExecute jobexecutor, UCProgIrTransactionData respdata)
            : base(0, "Execute response", jobexecutor)
        {
            ReponseData = respdata;
        }
    }

    /// <summary>
    /// Owns the device connection, the transaction queue and the worker thread. Open must succeed
    /// before TransactionRequest accepts work, and Close undoes both.
    /// </summary>
    class UCProgIrCommunication : BaseClass
    {
		private DtmComm m_Comm;
        /// <summary>
        /// Worker thread started by Open and aborted by Close.
        /// </summary>
        private Thread m_CommThread = null;
        private UCProgIrDevice m_Device;
        /// <summary>
        /// Number of send attempts per transaction; with 1, each transaction is sent exactly once.
        /// </summary>
        private int m_PendingRetryCountMax = 1;
        /// <summary>
        /// Guards m_Device, m_TransactionCol and m_PendingTransactionData, which both the caller
        /// and the worker thread touch.
        /// </summary>
        private object m_CommLock = new object();
        /// <summary>
        /// Empty means "use the first device found"; otherwise it holds a device serial number, as
        /// set by SetPort.
        /// </summary>
        private string m_SelectedPort = "";
        private clsJobManager m_JobManager;
        /// <summary>
        /// Transaction the worker is currently sending; a response is delivered only while this
        /// still refers to it.
        /// </summary>
        private UCProgIrTransactionData m_PendingTransactionData;
        /// <summary>
        /// FIFO queue of requests waiting for the worker thread; entries are added at the end and
        /// taken from index 0.
        /// </summary>
        private List<UCProgIrTransactionData> m_TransactionCol;


        public UCProgIrCommunication(DtmComm comm, CWTracer tracer)
            : base(tracer)
        {
            try
            {
                Tracer.TraceIn();
				
				m_JobManager = comm.DTMModule.JobManager;
				m_TransactionCol = new List<UCProgIrTransactionData>();

				m_Comm = comm;
                

                Tracer.TraceOut();
            }
            catch (Exception ex)
            {
				Tracer.Exception(TRACE_MODULE.TM_DTM_COMM, ex);
            }
        }

        #region Dispose

        /// <summary>
        /// Closes the device only when called with disposing set, then drops the thread and comm
        /// references in either case; returns false if any step throws.
        /// </summary>
        protected override bool Dispose(bool disposing)
        {
            bool result = false;

            try
            {
                Tracer.TraceIn();

                if (disposing)
                {
                    Close();
                }

                m_CommThread = null;
                m_Comm = null;

                result = true;


                Tracer.TraceOut();
            }
            catch (Exception ex)
            {
                Tracer.Exception(TRACE_MODULE.TM_DTM_COMM, ex);
            }

            return result;
        }

        #endregion

        #region [Public] Methods

        /// <summary>
        /// Disposes the device, discards every queued transaction by swapping in a new list, and
        /// aborts the worker, all under the lock. Does nothing if no device is open, so repeated
        /// calls are harmless.
        /// </summary>
        public void Close()
        {
            try
            {
                Tracer.TraceIn();


                lock (m_CommLock)
                {
                    if (m_Device != null)
                    {
                        m_Device.Dispose();
                        m_Device = null;
                        m_TransactionCol  = new List<UCProgIrTransactionData>();
                        if (m_CommThread != null)
                        {
                            m_CommThread.Abort();
                            m_CommThread = null;

                        }

                    }
                }

                Tracer.TraceOut();
            }
            catch (Exception ex)
            {
                Tracer.Exception(TRACE_MODULE.TM_DTM_COMM, ex);
            }
        }

        /// <summary>
        /// Forwards to the comm object's log and swallows any failure, so logging can never break a
        /// transaction.
        /// </summary>
        private void DoLog(string text)
        {
            try
            {
                m_Comm.DoLog(text);
            }
            catch (Exception)
            {
                
            }
        }
        /// <summary>
        /// Does nothing if a device is already open. A device that fails to open is disposed, its
        /// message is raised through the DTM error event, and null is still returned; only an
        /// unexpected failure outside that handling is returned as the exception.
        /// </summary>
        public Exception Open()
        {
            Exception ex = null;

            try
            {
                Tracer.TraceIn();

                lock (m_CommLock)
                {
                    if (m_Device == null)
                    {
                        UCProgIrDeviceDescription desc = null;
                        List<UCProgIrDeviceDescription> deviceCol = UCProgIrDeviceDescription.FactoryGetDeviceList();

                        // With no port selected, the first listed device is used; an empty list
                        // leaves desc null, and nothing is opened.
                        if (m_SelectedPort == "")
                        {
                            if (deviceCol.Count > 0)
                                desc = deviceCol[0];
                        }
                        else
                        {
                            foreach (UCProgIrDeviceDescription deviceDesc in deviceCol)
							{
                                if (deviceDesc.SerialNumber == m_SelectedPort)
                                {
                                    desc = deviceDesc;
                                    break;
                                }
                            }
                        }

                        if (desc != null)
                        {
                            try
                            {
                                m_Device = new UCProgIrDevice(m_Comm, desc);
                                m_Device.Open();
                            }
                            catch (Exception deviceex)
                            {
                                try
                                {
                                    if (m_Device != null)
                                        m_Device.Dispose();
                                }
                                catch { }
                                m_Device = null;
                                try
                                {
                                    m_Comm.DTMModule.Events.OnErrorMessage(deviceex.Message);
                                }
                                catch { }
                            }

                            // The worker thread starts only after a successful open, so it always
                            // finds a device on its first pass.
                            if (m_Device != null)
                            {
                                m_CommThread = new Thread(CommThreadExcutor);
                                m_CommThread.Start();
                            }

                        }
                    }
                }
                Tracer.TraceOut();
            }
            catch (Exception blockex)
            {
                ex = blockex;
            }

            return ex;
        }

        public void PrepareClose()
        {
            try
            {
                Tracer.TraceIn();





                Tracer.TraceOut();
            }
            catch (Exception ex)
            {
                Tracer.Exception(TRACE_MODULE.TM_DTM_COMM, ex);
            }
        }

        /// <summary>
        /// Accepts an empty port only if at least one device is present, and otherwise accepts a
        /// port only if it matches a listed serial number. On false the previous selection is kept.
        /// The choice applies at the next Open.
        /// </summary>
        public bool SetPort(string port)
        {
            bool ret = false;

            try
            {
                Tracer.TraceIn();

                List<UCProgIrDeviceDescription> deviceCol = UCProgIrDeviceDescription.FactoryGetDeviceList();

                if (port == "")
                {
                    if (deviceCol.Count > 0)
                    {
                        m_SelectedPort = "";
                        ret = true;
                    }

                }
                else
                {
                    foreach (UCProgIrDeviceDescription deviceDesc in deviceCol)
                    {
                        if (deviceDesc.SerialNumber == port)
                        {
                            m_SelectedPort = port;
                            ret = true;
                            break;
                        }
                    }
                }
                Tracer.TraceOut();
            }
            catch (Exception ex)
            {
                Tracer.Exception(TRACE_MODULE.TM_DTM_COMM, ex);
            }
            return ret;

        }

        #endregion
        /// <summary>
        /// Worker loop. It takes one queued transaction under the lock, sends it outside the queue
        /// lock, and delivers the result, pausing 10 ms each pass. It ends only when the thread is
        /// aborted, and every other exception is swallowed so the loop keeps running.
        /// </summary>
        private void CommThreadExcutor(object state)
        {
            while (true)
            {
                UCProgIrTransactionData pendingdata = null;
                try
                {
                    lock (m_CommLock)
                    {
                        if (m_TransactionCol.Count > 0)
                        {
                            pendingdata = m_TransactionCol[0];
                            m_PendingTransactionData = pendingdata;
                            // The entry is removed before sending, so Close cannot return it to
                            // anyone else and a new request queued meanwhile waits its turn.
                            m_TransactionCol.Remove(pendingdata);


                        }
                    }
                    if (pendingdata != null)
                    {
                        int count = 0;
                        // Repeats while attempts remain and the last attempt set a communication
                        // error. At least one send always happens.
                        do
                        {
                            SendNextTransaction(pendingdata);
                            count++;
                        } while ((m_PendingTransactionData != null) &&
                                 (count < m_PendingRetryCountMax) &&
                                 (pendingdata.Info.CommError != COMMUNICATION_ERROR.CE_NONE));

                        lock (m_CommLock)
                        {
                            // If the pending slot no longer points to this transaction, its
                            // response is dropped and the callback is never invoked.
                            if (m_PendingTransactionData != pendingdata)
                                pendingdata = null;

                        }
                        if (pendingdata != null)
                        {
                            DoTransactionResponse(pendingdata);
                            pendingdata = null;
                        }


                    }


                    Thread.Sleep(10);
                }
                catch (ThreadAbortException)
                {
                    break;
                }
                catch { }
            }
        }
        /// <summary>
        /// Runs the caller's callback through the job manager so it leaves the worker thread; if
        /// QueueJob refuses the job, the callback runs synchronously here instead.
        /// </summary>
        private void DoTransactionResponse(UCProgIrTransactionData respdata)
        {
            try
            {
                Tracer.TraceIn();
            


                AsyncResponseJob respjob = new AsyncResponseJob(TransactionResponsExecutor,  respdata);
                if (!m_JobManager.QueueJob(respjob))
                    TransactionResponsExecutor(respjob,false);
           
                Tracer.TraceOut();
            }
            catch (Exception ex)
            {
                Tracer.Exception(TRACE_MODULE.TM_DTM_COMM, ex);
            }
        }

        /// <summary>
        /// Builds the request bytes from the transaction type: a read uses only its index, and a
        /// write adds its DataRequest. Any other type yields null data and an exception.
        /// </summary>
        private Exception GetSendData(UCProgIrBaseTransactionInfo transinfo, out byte[] senddata)
        {
            Exception ex = null;


            if (transinfo is UCProgIrReadTransactionInfo)
                senddata = UCProgIrDevice.GetReadRequestData(transinfo.Index);
            else if (transinfo is UCProgIrWriteTransactionInfo)
                senddata = UCProgIrDevice.GetWriteRequestData(transinfo.Index, ((UCProgIrWriteTransactionInfo)transinfo).DataRequest);
            else
            {
                senddata = null;
                ex = new Exception("UC-Prog-Ir: Transactiontype not supported");
            }

            return ex;
        }
        /// <summary>
        /// Performs one write/read exchange. Errors never escape: each is logged and mapped into
        /// Info.CommError, and non-timeout, non-connection errors also go into ErrorInfo.
        /// </summary>
        private void SendNextTransaction(UCProgIrTransactionData pendingdata)
        {
            Exception ex = null;

            try
            {
                byte[] senddata;

                ex = GetSendData(pendingdata.Info, out senddata);
                if (ex == null)
                {

                    DoLog("Write: " + ToolFunctions.ByteToHexString(senddata));
                    lock (m_CommLock)
                    {
                        if (m_Device != null)
                        {
                            try
                            {
                                // The device connection is made before every write, inside the
                                // lock, so a reader on another thread sees a consistent device.
                                m_Device.ConnectWithDevice();
                                ex = m_Device.Write(senddata);

                            }
                            catch (Exception devex)
                            {
                                ex = devex;
                            }
                        }
                        else
                            ex = new UCProgIrExceptionNoConnection();
                    }
                }

                if (ex == null)
                {
                    int TimeoutMSDefault = 400;

                   
                    PerformanceTime pT = new PerformanceTime();
                    pT.SetStart();
                    

                    // Polls the device. A data-pending result is retried until more than 400 ms
                    // have elapsed since the write, after which it becomes a timeout. Any other
                    // error or a valid reply ends the loop.
                    do
                    {
                        byte[] readdata = null;

                        lock (m_CommLock)
                        {
                            if (m_Device != null)
                            {
                                try
                                {
                                    ex = m_Device.Read(out readdata);
                                }
                                catch (Exception devex)
                                {
                                    ex = devex;
                                }
                            }
                            else
                                ex = new UCProgIrExceptionNoConnection();
                        }


                        if (ex == null)
                        {
                            DoLog("Read: " + ToolFunctions.ByteToHexString(readdata));

                            // A reply must be at least 4 bytes long and no longer than the gateway
                            // payload limit.
                            if (readdata.Length < 4 || readdata.Length > UCProgIrGatewayUSB.IRDA_MAX_PAYLOAD)
                                ex = new Exception("UC-Prog-Ir error: Received blocklength (4..250) invalid: length = " + readdata.Length.ToString());
                            else if ((readdata[0] & 0x08) == 0x08)
                            {
                                if (readdata.Length != 6)
                                {
                                    ex = new Exception("UC-Prog-Ir error: Received blocklength (6) for error invalid: length = " + readdata.Length.ToString());
                                }
                                else
                                {
                                    // The error code is little-endian in bytes 3 and 4; for
                                    // example, bytes 0x34 and 0x12 give 0x1234 = 4660.
                                    ushort errorcode = (ushort)(readdata[3] | (readdata[4] << 8));

                                    ex = new Exception("UC-Prog-Ir error: SSP error: " + errorcode.ToString());
                                }
                            }
                        }

                        if (ex == null)
                        {
                            if (pendingdata.Info is UCProgIrReadTransactionInfo)
                            {
                                // The payload is the bytes after the 3-byte header, minus one
                                // trailing byte. For example, a 10-byte reply yields the 6 bytes
                                // at indexes 3 to 8. A write transaction keeps no reply data.
                                int count = readdata.Length - 4;

                                byte[] blockdata = new byte[count];
                                for (int i = 0; i < count; i++)
                                    blockdata[i] = readdata[i + 3];

                                ((UCProgIrReadTransactionInfo)pendingdata.Info).DataResponse = blockdata;
                            }

                            break;
                        }
                        else if (ex is UCProgIrExceptionDataPending)
                        {
                            if (pT.TimeElapstMS > TimeoutMSDefault)
                                ex = new UCProgIrExceptionTimeout("communication");
                            else
                                ex = null;
                        }
                    } while (ex == null);
                }

            }
            catch (Exception outerex)
            {
                ex = outerex;
            }


            if (ex != null)
            {
                DoLog("Error: " + ex.Message);
                // A timeout maps to CE_WRONG_NUMBYTE_REC and a missing device to CE_INIT_ERROR,
                // while anything else becomes CE_ERROR and keeps the message text.
                if (ex is UCProgIrExceptionTimeout)
                {
                    pendingdata.Info.CommError = COMMUNICATION_ERROR.CE_WRONG_NUMBYTE_REC;
                    
                }
                else if (ex is UCProgIrExceptionNoConnection)
                {
                    pendingdata.Info.CommError = COMMUNICATION_ERROR.CE_INIT_ERROR;
                  
                }
                else
                {
                    pendingdata.Info.CommError = COMMUNICATION_ERROR.CE_ERROR;
                    pendingdata.Info.ErrorInfo = ex.Message;
                    
                }
            }


        }
        /// <summary>
        /// Invokes the transaction's callback with its info, which holds the reply data or error.
        /// Jobs of any other type are ignored, and the job is always reported as done.
        /// </summary>
        private bool TransactionResponsExecutor(clsAsyncJob job, bool bSynchronous)
        {
            AsyncResponseJob reponsejob = job as AsyncResponseJob;

            if (reponsejob != null)
            {
                UCProgIrTransactionData respdata = reponsejob.ReponseData;
                respdata.ResponsDelegate(respdata.Info);
            }

            return true;
        }


        

        /// <summary>
        /// Queues the request only while a device is open and returns whether it was accepted. On
        /// false, the callback is never called.
        /// </summary>
        public bool TransactionRequest(UCProgIrBaseTransactionInfo transinfo, Action<UCProgIrBaseTransactionInfo> responsedelegate)
        {
            bool result = false;

            lock (m_CommLock)
            {
                if (m_Device != null)
                {
                    m_TransactionCol.Add(new UCProgIrTransactionData(transinfo, responsedelegate));
                    result = true;
                }
            }
            return result;
        }

    }

}
