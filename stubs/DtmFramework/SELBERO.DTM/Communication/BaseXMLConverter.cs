// Stand-in for the maker's DTM base library SELBERO.DTM.Communication (missing): the base of a
// protocol's FDT XML converter, used by the channel (DTM side) and by a device DTM.
using System;
using CWBaseDefinitions;
using CWGenericBase;
using SELBERO.DTM.General;

namespace SELBERO.DTM.Communication
{
    public abstract class BaseXMLConverter
    {
        #region Properties

        /// <summary>
        /// The comm module whose communication reference the requests carry; the channel sets it.
        /// </summary>
        public CWBaseComm CommModule { get; set; }
        #endregion

        #region Abstract methods

        public abstract string ProtocolId();

        public abstract string ConnectRequest();

        public abstract string DisconnectRequest();

        public abstract string ConvertConnectResponse(bool bResult, BaseConnectInfo CInfo);

        public abstract string ConvertDisconnectResponse(bool bResult, BaseConnectInfo CInfo);

        public abstract bool ConvertFailedTransactionResponse(BaseTransactionInfo TInfo, COMMUNICATION_ERROR error);

        public abstract bool ConvertTransactionRequest(BaseTransactionInfo TInfo);

        public abstract BaseTransactionInfo ConvertTransactionRequest(CWChannel channel, string invokeId, string strXMLDoc);

        public abstract bool ConvertTransactionResponse(BaseTransactionInfo TInfo);

        public abstract string GetCommRefInTransaction(string strXMLTransactionDoc);

        protected abstract void DeviceConvertTransactionResponse(TransactionInfo TInfo, XmlFdtDocument xmldoc);
        #endregion

        #region Device side

        /// <summary>
        /// For a device DTM: takes the channel's response text into the transaction and lets the
        /// protocol read it. Bad XML is handed on as a null document; the protocol reports it.
        /// </summary>
        public void ConvertDeviceTransactionResponse(TransactionInfo TInfo, string response)
        {
            TInfo.FieldbusFrameResponse = (response != null) ? response : "";
            XmlFdtDocument xmldoc = new XmlFdtDocument();
            try
            {
                xmldoc.LoadXml(TInfo.FieldbusFrameResponse);
            }
            catch (Exception)
            {
                xmldoc = null;
            }
            DeviceConvertTransactionResponse(TInfo, xmldoc);
        }
        #endregion
    }
}
