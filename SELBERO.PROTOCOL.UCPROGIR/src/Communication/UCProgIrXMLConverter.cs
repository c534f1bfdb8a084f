/*
 * Translates UC-PROG-IR transactions to and from XML frames inside an FDT root element. Outgoing,
 * it serialises transaction objects into ReadRequest/WriteRequest frames, serialises results as
 * ReadResponse/WriteResponse, and builds connect, disconnect and CommunicationError frames;
 * incoming, it parses request frames into transaction objects. DeviceConvertTransactionResponse
 * parses a response frame back into the transaction, filling data, error code and error text.
 * Error codes map to attribute strings in ConvertFailedTransactionResponse and back in
 * GetCommError, so an error survives a round trip through the frame. Every frame starts with
 * CXML_START and ends with CXML_END.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;
using System.Security;
using CWBaseDefinitions;
using CWGenericBase;
using SELBERO.DTM.Communication;
using SELBERO.DTM.General;

namespace SELBERO.PROTOCOL.UCPROGIR.Communication
{
    [ComVisible(false)]
    public class UCProgIrXMLConverter : BaseXMLConverter
    {
        /// <summary>
        /// XML declaration plus the opening FDT element with the default and fdt namespaces; every
        /// frame builder starts with it.
        /// </summary>
        private const string CXML_START = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n"
                                    + "<FDT xmlns=\"x-schema:FDTUCProgIrCommunicationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">\n";

        private const string CXML_END = "</FDT>";

        /// <summary>
        /// Written verbatim into the ConnectRequest's systemTag attribute.
        /// </summary>
        private string m_SystemTag = "";

        #region constructor

        public UCProgIrXMLConverter(string systemtag)
        {
            this.m_SystemTag = systemtag;
        }

        #endregion constructor

        public override string ProtocolId()
        {
            return UCProgIrConsts.CPROTID_UCPROGIR;
        }

        public override string ConnectRequest()
        {
            // The tag is concatenated without escaping, so it must not contain quote or
            // angle-bracket characters.
            string strRequest = CXML_START
                                + "<ConnectRequest systemTag=\"" + this.m_SystemTag + "\"/>\n"
                                + CXML_END;
            return strRequest;
        }

        public override string DisconnectRequest()
        {
            string strRequest = CXML_START
                                + "<DisconnectRequest communicationReference=\"" + this.CommModule.CommunicationReference + "\"/>\n"
                                + CXML_END;
            return strRequest;
        }

        /// <summary>
        /// A null connect info or a false result both produce a noConnection error frame instead of
        /// a ConnectResponse; ConvertDisconnectResponse below follows the same rule.
        /// </summary>
        public override string ConvertConnectResponse(bool bResult, BaseConnectInfo CInfo)
        {
            string strResponse;

            strResponse = CXML_START;

            if ((CInfo != null) && bResult)
            {
                strResponse += "<ConnectResponse communicationReference=\"" + CInfo.CommRef + "\"/>";
            }
            else
            {
                strResponse += "<fdt:CommunicationError communicationError=\"noConnection\"/>";
            }

            strResponse += CXML_END;
            return strResponse;
        }

        public override string ConvertDisconnectResponse(bool bResult, BaseConnectInfo CInfo)
        {
            string strResponse;

            strResponse = CXML_START;


            if ((CInfo != null) && bResult)
            {
                strResponse += "<DisconnectResponse communicationReference=\"" + CInfo.CommRef + "\"/>";
            }
            else
            {
                strResponse += "<fdt:CommunicationError communicationError=\"noConnection\"/>";
            }

            strResponse += CXML_END;
            return strResponse;
        }

        /// <summary>
        /// Public form with no extra error text, so the tag falls back to the transaction's own
        /// ErrorInfo.
        /// </summary>
        public override bool ConvertFailedTransactionResponse(BaseTransactionInfo TInfo, COMMUNICATION_ERROR error)
        {
            return this.ConvertFailedTransactionResponse(TInfo, error, null);
        }

        /// <summary>
        /// Writes a CommunicationError frame into TInfo.FieldbusFrameResponse and returns true; a
        /// null TInfo writes nothing and returns false.
        /// </summary>
        private bool ConvertFailedTransactionResponse(BaseTransactionInfo TInfo, COMMUNICATION_ERROR error, string errorinfo)
        {
            bool bResult = false;

            if (TInfo != null)
            {
                string strXMLErrorResponse = CXML_START;

                strXMLErrorResponse += "<fdt:CommunicationError communicationError=\"";
                // Produces the same strings GetCommError parses; UNKNOWN_ERROR and any unlisted
                // code both give "unknownError".
                switch (error)
                {
                    case COMMUNICATION_ERROR.ABORT:
                        strXMLErrorResponse += "abort";
                        break;
                    case COMMUNICATION_ERROR.BUSY:
                        strXMLErrorResponse += "busy";
                        break;
                    case COMMUNICATION_ERROR.DTM_SPECIFIC:
                        strXMLErrorResponse += "dtmSpecific";
                        break;
                    case COMMUNICATION_ERROR.INVALID_COMMUNICATION_REFERENCE:
                        strXMLErrorResponse += "invalidCommunicationReference";
                        break;
                    case COMMUNICATION_ERROR.NO_CONNECTION:
                        strXMLErrorResponse += "noConnection";
                        break;
                    case COMMUNICATION_ERROR.NO_PARALLEL_SERVICES:
                        strXMLErrorResponse += "noParallelServices";
                        break;
                    case COMMUNICATION_ERROR.NO_PENDING_REQUEST:
                        strXMLErrorResponse += "noPendingRequest";
                        break;
                    case COMMUNICATION_ERROR.TIMEOUT:
                        strXMLErrorResponse += "timeout";
                        break;
                    case COMMUNICATION_ERROR.UNKNOWN_ERROR:
                        strXMLErrorResponse += "unknownError";
                        break;
                    default:
                        strXMLErrorResponse += "unknownError";
                        break;
                }
                strXMLErrorResponse += "\"";
                strXMLErrorResponse += " tag=\"";
                // The explicit error text wins over the transaction's ErrorInfo; with neither, the
                // tag attribute is left empty.
                if (errorinfo != null)
                {
                    // Escaped because the text goes into an attribute value, e.g. a quote
                    // character becomes &quot;.
                    strXMLErrorResponse += SecurityElement.Escape(errorinfo);
                }
                else if ((TInfo is UCProgIrBaseTransactionInfo) && (((UCProgIrBaseTransactionInfo)TInfo).ErrorInfo != null))
                {
                    strXMLErrorResponse += SecurityElement.Escape(((UCProgIrBaseTransactionInfo)TInfo).ErrorInfo);
                }
                // Closes the element and the FDT root directly instead of appending CXML_END.
                strXMLErrorResponse += "\"/></FDT>";

                TInfo.FieldbusFrameResponse = strXMLErrorResponse;

                bResult = true;
            }

            return bResult;
        }

        /// <summary>
        /// Fills FieldbusFrameRequest for read or write transactions and returns true; any other
        /// type is left untouched and false is returned.
        /// </summary>
        public override bool ConvertTransactionRequest(BaseTransactionInfo TInfo)
        {
            bool            bResult         = false;
            string          strXMLRequest   = "";

            if (TInfo is UCProgIrReadTransactionInfo)
            {
                UCProgIrReadTransactionInfo readinfo;

                readinfo = TInfo as UCProgIrReadTransactionInfo;

                strXMLRequest       = CXML_START;
                // The index is written in decimal, e.g. the vendor ID index 0xB appears as
                // index="11".
                strXMLRequest       +=  "<ReadRequest communicationReference=\""
                                        + readinfo.CommRef
                                        + "\" index=\""
                                        + readinfo.Index.ToString()
                                        + "\" />\n";
                strXMLRequest += CXML_END;
                readinfo.FieldbusFrameRequest = strXMLRequest;
                bResult = true;
            }
            else if (TInfo is UCProgIrWriteTransactionInfo)
            {
                UCProgIrWriteTransactionInfo writeinfo;

                writeinfo = TInfo as UCProgIrWriteTransactionInfo;

                strXMLRequest       = CXML_START;
                strXMLRequest       +=  "<WriteRequest communicationReference=\""
                                        + writeinfo.CommRef
                                        + "\" index=\""
                                        + writeinfo.Index.ToString()
                                        + "\">\n";
                // The request bytes go into the byteArray attribute in the string form produced by
                // BaseFunctions.ConvertByteArrayToString.
                strXMLRequest       +=  "<fdt:CommunicationData byteArray=\""
                                        + BaseFunctions.ConvertByteArrayToString(writeinfo.DataRequest)
                                        + "\"/>\n";

                strXMLRequest       +=  "</WriteRequest>\n";
                strXMLRequest       += CXML_END;
                writeinfo.FieldbusFrameRequest = strXMLRequest;
                bResult = true;
            }
            return bResult;
        }

        /// <summary>
        /// Fills FieldbusFrameResponse and returns true on every path that reaches a branch.
        /// </summary>
        public override bool ConvertTransactionResponse(BaseTransactionInfo TInfo)
        {
            bool            bResult             = false;
            string          strXMLResponse      = "";

            // A recorded communication error always yields an error frame, whatever the
            // transaction type.
            if (TInfo.CommError != COMMUNICATION_ERROR.NO_COMM_ERROR)
            {
                this.ConvertFailedTransactionResponse(TInfo, TInfo.CommError);
                bResult = true;
            }
            else if (TInfo is UCProgIrReadTransactionInfo)
            {
                UCProgIrReadTransactionInfo readinfo = TInfo as UCProgIrReadTransactionInfo;

                strXMLResponse = CXML_START;
                strXMLResponse += "<ReadResponse communicationReference=\""
                                    + readinfo.CommRef
                                    + "\">\n";
                // The response bytes are wrapped in a CommunicationData child element of
                // ReadResponse.
                strXMLResponse += "  <fdt:CommunicationData byteArray=\""
                                    + BaseFunctions.ConvertByteArrayToString(readinfo.DataResponse)
                                    + "\"/>\n";
                strXMLResponse += "</ReadResponse>\n";

                strXMLResponse += CXML_END;
                readinfo.FieldbusFrameResponse = strXMLResponse;
                bResult = true;
            }
            else if (TInfo is UCProgIrWriteTransactionInfo)
            {
                UCProgIrWriteTransactionInfo writeinfo = TInfo as UCProgIrWriteTransactionInfo;

                strXMLResponse = CXML_START;
                strXMLResponse += "<WriteResponse communicationReference=\""
                                    + writeinfo.CommRef
                                    + "\"/>\n";
                strXMLResponse += CXML_END;
                writeinfo.FieldbusFrameResponse = strXMLResponse;
                bResult = true;
            }
            else
            {
                // Unknown transaction types are answered with a dtmSpecific error frame carrying
                // this text in its tag.
                this.ConvertFailedTransactionResponse(TInfo, COMMUNICATION_ERROR.DTM_SPECIFIC, "ConvertTransactionResponse -> Transaction type not supported");
                bResult = true;
            }

            return bResult;
        }

        /// <summary>
        /// Parses the response frame stored on the transaction and writes the result back into it;
        /// other transaction types are ignored.
        /// </summary>
        protected override void DeviceConvertTransactionResponse(SELBERO.DTM.Communication.TransactionInfo TInfo, SELBERO.DTM.General.XmlFdtDocument xmldoc)
        {
            if (TInfo is UCProgIrReadTransactionInfo)
            {
                UCProgIrReadTransactionInfo readinfo = TInfo as UCProgIrReadTransactionInfo;
                this.InterpretReadResponse(readinfo);
            }
            else if (TInfo is UCProgIrWriteTransactionInfo)
            {
                UCProgIrWriteTransactionInfo writeinfo = TInfo as UCProgIrWriteTransactionInfo;
                this.InterpretWriteResponse(writeinfo);
            }
        }

        /// <summary>
        /// Returns the communicationReference of the first element found, checking ReadRequest,
        /// WriteRequest, ReadResponse and WriteResponse in that order, or "" when none has one.
        /// </summary>
        public override string GetCommRefInTransaction(string strXMLTransactionDoc)
        {
            string strValue = "";

            XmlSeeker seeker = new XmlSeeker(strXMLTransactionDoc);
            XmlNode xnTemp = seeker.SelectSingleNode("//x:FDT/x:ReadRequest/@communicationReference");
            if (xnTemp == null)
            {
                xnTemp = seeker.SelectSingleNode("//x:FDT/x:WriteRequest/@communicationReference");
                if (xnTemp == null)
                {
                    xnTemp = seeker.SelectSingleNode("//x:FDT/x:ReadResponse/@communicationReference");
                    if (xnTemp == null)
                    {
                        xnTemp = seeker.SelectSingleNode("//x:FDT/x:WriteResponse/@communicationReference");
                    }
                }
            }

            if (xnTemp != null)
            {
                strValue = xnTemp.InnerXml;
            }

            return strValue;
        }

        /// <summary>
        /// Builds a transaction object from an incoming request frame; returns null when the XML
        /// cannot be loaded or contains neither a ReadRequest nor a WriteRequest.
        /// </summary>
        public override BaseTransactionInfo ConvertTransactionRequest(CWChannel channel, string invokeId, string strXMLDoc)
        {
            BaseTransactionInfo TInfo = null;

            XmlSeeker seeker = null;
            // Load errors are swallowed; seeker then stays null and the method returns null.
            try
            {
                seeker = new XmlSeeker(strXMLDoc);
            }
            catch (Exception ExIgnore)
            {
            }

            if (seeker != null)
            {
                bool isWriteRequest = false;

                // A ReadRequest takes precedence; the write flag is set before it is known that a
                // WriteRequest exists, and the null check below handles the case where neither is
                // present.
                XmlElement xeTemp = seeker.SelectSingleNode("//x:FDT/x:ReadRequest") as XmlElement;
                if (xeTemp == null)
                {
                    isWriteRequest = true;
                    xeTemp = seeker.SelectSingleNode("//x:FDT/x:WriteRequest") as XmlElement;
                }

                if (xeTemp != null)
                {
                    string strCommRef = "";
                    ushort index = 0;
                    
                    if (xeTemp.HasAttribute("communicationReference"))
                    {
                        strCommRef = xeTemp.Attributes["communicationReference"].Value;
                    }

                    // A missing or unparsable index leaves 0; Convert.ToUInt16 reads the attribute
                    // as decimal, so "11" becomes 11.
                    if (xeTemp.HasAttribute("index"))
                    {
                        try
                        {
                            index = Convert.ToUInt16(xeTemp.Attributes["index"].Value);
                        }
                        catch (Exception ExIgnore)
                        {
                        }
                    }

                    if (isWriteRequest)
                    {
                        byte[] btaRequestData = null;

                        // Without CommunicationData or its byteArray attribute the data stays
                        // null, and the write factory turns that into an empty array.
                        xeTemp = seeker.SelectSingleNode("//x:FDT/x:WriteRequest/fdt:CommunicationData") as XmlElement;
                        if ((xeTemp != null) && (xeTemp.HasAttribute("byteArray")))
                        {
                            btaRequestData = BaseFunctions.ConvertStringToByteArray(xeTemp.Attributes["byteArray"].Value);
                        }

                        TInfo = UCProgIrWriteTransactionInfo.MakeWriteTransaction(strCommRef, index, btaRequestData);

                    }
                    else
                    {
                        // Uses the default upload flag of true.
                        TInfo = UCProgIrReadTransactionInfo.MakeReadTransaction(strCommRef, index);
                    }
                }
            }

            if (TInfo != null)
            {
                // The invoke ID links the new transaction to the request that produced it.
                TInfo.InvokeID = invokeId;
            }
            return TInfo;
        }

        /// <summary>
        /// Returns NO_COMM_ERROR with an empty errorinfo when the frame has no CommunicationError
        /// attribute; otherwise maps the attribute text to a code, with unrecognised text becoming
        /// UNKNOWN_ERROR.
        /// </summary>
        private COMMUNICATION_ERROR GetCommError(XmlDocument xmldoc, XmlNamespaceManager nsmgr, out string errorinfo)
        {
            COMMUNICATION_ERROR commerror = COMMUNICATION_ERROR.NO_COMM_ERROR;
            XmlNode xnError = null;

            errorinfo = "";

            xnError = xmldoc.SelectSingleNode("//x:FDT/fdt:CommunicationError/@communicationError", nsmgr);
            if (xnError != null)
            {
                switch (xnError.InnerText)
                {
                    case "abort":
                        {
                            commerror = COMMUNICATION_ERROR.ABORT;
                            break;
                        }
                    case "busy":
                        {
                            commerror = COMMUNICATION_ERROR.BUSY;
                            break;
                        }
                    case "invalidCommunicationReference":
                        {
                            commerror = COMMUNICATION_ERROR.INVALID_COMMUNICATION_REFERENCE;
                            break;
                        }
                    case "noConnection":
                        {
                            commerror = COMMUNICATION_ERROR.NO_CONNECTION;
                            break;
                        }
                    case "noParallelServices":
                        {
                            commerror = COMMUNICATION_ERROR.NO_PARALLEL_SERVICES;
                            break;
                        }
                    case "noPendingRequest":
                        {
                            commerror = COMMUNICATION_ERROR.NO_PENDING_REQUEST;
                            break;
                        }
                    case "timeout":
                        {
                            commerror = COMMUNICATION_ERROR.TIMEOUT;
                            break;
                        }
                    case "dtmSpecific":
                        {
                            commerror = COMMUNICATION_ERROR.DTM_SPECIFIC;
                            break;
                        }
                    default:
                        {
                            commerror = COMMUNICATION_ERROR.UNKNOWN_ERROR;
                            break;
                        }
                }

                // Each switch branch assigns an error code, so the tag is read whenever the
                // communicationError attribute exists; its text becomes errorinfo.
                if (commerror != COMMUNICATION_ERROR.NO_COMM_ERROR)
                {
                    xnError = xmldoc.SelectSingleNode("//x:FDT/fdt:CommunicationError/@tag", nsmgr);
                    if (xnError != null)
                    {
                        errorinfo = xnError.InnerText;
                    }
                }
            }

            return commerror;
        }

        /// <summary>
        /// Returns true on every path; results are reported only through the transaction's
        /// CommError, ErrorInfo and DataResponse.
        /// </summary>
        private bool InterpretReadResponse(UCProgIrReadTransactionInfo readinfo)
        {
            // An empty frame leaves the transaction unchanged.
            if (readinfo.FieldbusFrameResponse != "")
            {
                XmlDocument xmldocument = new XmlDocument();
                XmlNamespaceManager nsmgr = null;

                string strResponse = readinfo.FieldbusFrameResponse;

                try
                {
                    xmldocument.LoadXml(strResponse);
                    nsmgr = new XmlNamespaceManager(xmldocument.NameTable);
                    // Binds the prefix "x" to the root element's namespace so the //x:FDT queries
                    // below can match.
                    BaseFunctions.InitializeXMLNSManager(ref nsmgr, xmldocument.DocumentElement, "x");
                }
                catch (Exception Ex)
                {
                    // Unparsable XML is recorded as a DTM-specific error carrying the parser
                    // message.
                    readinfo.CommError = COMMUNICATION_ERROR.DTM_SPECIFIC;
                    readinfo.ErrorInfo = "UCProgIrWriteResponse Failure: " + Ex.Message;
                    xmldocument = null;
                }

                if (xmldocument != null)
                {
                    string errorinfo = "";

                    readinfo.CommError = GetCommError(xmldocument, nsmgr, out errorinfo);
                    if (readinfo.CommError == COMMUNICATION_ERROR.NO_COMM_ERROR)
                    {
                        XmlAttribute xatrData = null;
                        try
                        {
                            // A query failure is treated the same as a missing attribute.
                            xatrData = xmldocument.SelectSingleNode("//x:FDT/x:ReadResponse/fdt:CommunicationData/@byteArray", nsmgr) as XmlAttribute;
                        }
                        catch(Exception Ex)
                        {
                        xatrData = null;
                        }
                        // Without a byteArray attribute DataResponse keeps its previous value.
                        if (xatrData != null)
                        {
                            readinfo.DataResponse = BaseFunctions.ConvertStringToByteArray(xatrData.Value);
                        }
                    }
                    else
                    {
                        // The error text is copied only when the frame reported an error.
                        readinfo.ErrorInfo = errorinfo;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Same parsing as InterpretReadResponse, but a write response carries no data, so only the
        /// error code and text are taken over.
        /// </summary>
        private bool InterpretWriteResponse(UCProgIrWriteTransactionInfo writeinfo)
        {
            if (writeinfo.FieldbusFrameResponse != "")
            {
                XmlDocument xmldocument = new XmlDocument();
                XmlNamespaceManager nsmgr = null;

                string strResponse = writeinfo.FieldbusFrameResponse;

                try
                {
                    xmldocument.LoadXml(strResponse);
                    nsmgr = new XmlNamespaceManager(xmldocument.NameTable);
                    BaseFunctions.InitializeXMLNSManager(ref nsmgr, xmldocument.DocumentElement, "x");
                }
                catch (Exception Ex)
                {
                    writeinfo.CommError = COMMUNICATION_ERROR.DTM_SPECIFIC;
                    writeinfo.ErrorInfo = "UCProgIrWriteResponse Failure: " + Ex.Message;
                    xmldocument = null;
                }

                if (xmldocument != null)
                {
                    string errorinfo = "";

                    writeinfo.CommError = GetCommError(xmldocument, nsmgr, out errorinfo);
                    // Copied unconditionally, so a successful write sets ErrorInfo to "".
                    writeinfo.ErrorInfo = errorinfo;
                }
            }

            return true;
        }
    }
}
