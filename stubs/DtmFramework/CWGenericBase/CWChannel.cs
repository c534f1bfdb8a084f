// Stand-in for the CodeWrights channel (missing framework): the FDT channel of a communication
// DTM for its child: connect, disconnect and transactions in the protocol's XML, topology and
// identification scans, and the child check.
using System;
using System.Collections.Generic;
using CWBaseDefinitions;
using Jigfdt.Fdt100;
using SELBERO.DTM.Communication;

namespace CWGenericBase
{
    public class CWChannel : IFdtCommunication, IDisposable
    {
        #region Fields

        private BaseXMLConverter m_XMLConverter;
        private string[] m_ProtocolIds;
        private Dictionary<string, IFdtCommunicationEvents> m_Callbacks = new Dictionary<string, IFdtCommunicationEvents>();
        private IFdtCommunicationEvents m_ChildCallback;
        private object m_ScanLock = new object();
        private string m_ActiveScan = "";
        private string m_ScanInvokeId = "";
        #endregion

        #region Constructor

        public CWChannel(string name, CWBaseDTM dtm, CWBaseComm comm, CWBaseBusinessObject bo, bool reserved, string[] protocolIds)
        {
            Name = name;
            DTMModule = dtm;
            CommModule = comm;
            BOModule = bo;
            m_ProtocolIds = (protocolIds != null) ? protocolIds : new string[0];
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
        #endregion

        #region Properties

        public string Name { get; private set; }
        public CWBaseDTM DTMModule { get; private set; }
        public CWBaseComm CommModule { get; private set; }
        public CWBaseBusinessObject BOModule { get; private set; }
        public CWTracer Tracer { get { return DTMModule.Tracer; } }
        public string ChannelPath { get { return Name; } }

        /// <summary>
        /// Sets the protocol's converter and gives it the channel's comm module.
        /// </summary>
        public BaseXMLConverter SetXMLConverter
        {
            set
            {
                m_XMLConverter = value;
                m_XMLConverter.CommModule = CommModule;
            }
        }

        public BaseXMLConverter XMLConverter { get { return m_XMLConverter; } }

        /// <summary>
        /// The invoke id of the pending topology scan, "" when there is none.
        /// </summary>
        protected string ActiveScan { get { lock (m_ScanLock) { return m_ActiveScan; } } }

        /// <summary>
        /// The invoke id of the pending identification scan, "" when there is none.
        /// </summary>
        protected string IFdtChannelScanInvokeId { get { lock (m_ScanLock) { return m_ScanInvokeId; } } }
        #endregion

        #region IFdtCommunication

        public bool ConnectRequest(IFdtCommunicationEvents callback, string invokeId, string protocolId, string request)
        {
            BaseConnectInfo info = null;
            try
            {
                Tracer.TraceIn();
                if ((Array.IndexOf(m_ProtocolIds, protocolId) >= 0) && CommModule.ConnectRequest())
                {
                    info = new BaseConnectInfo();
                    info.CommRef = Guid.NewGuid().ToString();
                    CommModule.CommunicationReference = info.CommRef;
                    lock (m_Callbacks)
                    {
                        m_Callbacks[info.CommRef] = callback;
                        m_ChildCallback = callback;
                    }
                }
                Tracer.TraceOut();
            }
            catch (Exception ex)
            {
                Tracer.Exception(TRACE_MODULE.DTM, ex);
                info = null;
            }
            callback.OnConnectResponse(invokeId, XMLConverter.ConvertConnectResponse(info != null, info));
            return true;
        }

        public bool DisconnectRequest(string invokeId, string communicationReference)
        {
            IFdtCommunicationEvents callback = GetCommCallback(communicationReference);
            bool result = false;
            BaseConnectInfo info = new BaseConnectInfo();
            info.CommRef = communicationReference;
            if (callback != null)
            {
                result = CommModule.DisconnectRequest();
                lock (m_Callbacks)
                {
                    m_Callbacks.Remove(communicationReference);
                }
                CommModule.CommunicationReference = "";
            }
            else
            {
                callback = m_ChildCallback;
            }
            if (callback != null)
            {
                callback.OnDisconnectResponse(invokeId, XMLConverter.ConvertDisconnectResponse(result, info));
            }
            return result;
        }

        /// <summary>
        /// A communication reference the channel did not give is answered at once with
        /// invalidCommunicationReference.
        /// </summary>
        public bool TransactionRequest(string invokeId, string request)
        {
            string commRef = "";
            try
            {
                commRef = XMLConverter.GetCommRefInTransaction(request);
            }
            catch (Exception ex)
            {
                Tracer.Exception(TRACE_MODULE.DTM, ex);
            }
            if (GetCommCallback(commRef) == null)
            {
                BaseTransactionInfo info = new BaseTransactionInfo();
                info.InvokeID = invokeId;
                info.CommRef = commRef;
                XMLConverter.ConvertFailedTransactionResponse(info, COMMUNICATION_ERROR.INVALID_COMMUNICATION_REFERENCE);
                IFdtCommunicationEvents callback = m_ChildCallback;
                if (callback != null)
                {
                    callback.OnTransactionResponse(invokeId, info.FieldbusFrameResponse);
                }
                return false;
            }
            return HandleIFdtCommunication_TransactionRequest(invokeId, request);
        }

        public IFdtCommunicationEvents GetCommCallback(string commRef)
        {
            IFdtCommunicationEvents callback = null;
            lock (m_Callbacks)
            {
                if (commRef != null)
                {
                    m_Callbacks.TryGetValue(commRef, out callback);
                }
            }
            return callback;
        }

        protected virtual bool HandleIFdtCommunication_TransactionRequest(string invokeId, string fieldbusFrame)
        {
            return false;
        }
        #endregion

        #region Topology

        /// <summary>
        /// Whether the frame may add a child with that system tag under this channel.
        /// </summary>
        public bool ValidateAddChild(string childsystemTag)
        {
            return HandleIFdtChannelSubTopology_ValidateAddChild(childsystemTag);
        }

        protected virtual bool HandleIFdtChannelSubTopology_ValidateAddChild(string childsystemTag)
        {
            return true;
        }

        /// <summary>
        /// Topology scan; the answer reaches the frame through OnScanResponse.
        /// </summary>
        public bool ScanRequest(string invokeId)
        {
            return BeginScan(ref m_ActiveScan, invokeId, () => HandleIFdtChannelSubTopology_ScanRequest(invokeId));
        }

        protected virtual bool HandleIFdtChannelSubTopology_ScanRequest(string invokeId)
        {
            return false;
        }

        protected void OnScanResponse(string response)
        {
            EndScan(ref m_ActiveScan, response);
        }
        #endregion

        #region Identification scan

        public bool ScanRequest(string invokeId, string request)
        {
            return BeginScan(ref m_ScanInvokeId, invokeId, () => HandleIFdtChannelScan_ScanRequest(invokeId, request));
        }

        protected virtual bool HandleIFdtChannelScan_ScanRequest(string invokeId, string request)
        {
            return false;
        }

        protected void IFdtChannelScanOnScanResponse(string response)
        {
            EndScan(ref m_ScanInvokeId, response);
        }

        /// <summary>
        /// Forgets the pending scan of that invoke id; true if there was one.
        /// </summary>
        public bool CancelAction(string invokeId)
        {
            bool result = false;
            lock (m_ScanLock)
            {
                if ((invokeId != "") && (invokeId == m_ScanInvokeId))
                {
                    m_ScanInvokeId = "";
                    result = true;
                }
                if ((invokeId != "") && (invokeId == m_ActiveScan))
                {
                    m_ActiveScan = "";
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Keeps invokeId as the pending scan of that kind while the DTM starts it; a scan the DTM
        /// refuses is no longer pending.
        /// </summary>
        private bool BeginScan(ref string pending, string invokeId, Func<bool> start)
        {
            lock (m_ScanLock)
            {
                pending = invokeId;
            }
            bool result = start();
            if (!result)
            {
                lock (m_ScanLock)
                {
                    pending = (pending == invokeId) ? "" : pending;
                }
            }
            return result;
        }

        /// <summary>
        /// Sends the response under the pending scan's invoke id, which is then no longer pending.
        /// </summary>
        private void EndScan(ref string pending, string response)
        {
            string invokeId;
            lock (m_ScanLock)
            {
                invokeId = pending;
                pending = "";
            }
            SendScanResponse(invokeId, response);
        }

        private void SendScanResponse(string invokeId, string response)
        {
            if ((invokeId != "") && (DTMModule.Container != null))
            {
                DTMModule.Container.OnScanResponse(DTMModule.SystemTag, invokeId, response);
            }
        }
        #endregion
    }
}
