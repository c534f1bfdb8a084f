/*
 * Acts as a COM-visible channel between FDT and the DtmComm module. Transaction requests are
 * turned into transaction info by the XML converter and sent through DtmComm, and responses come
 * back to the caller's communication callback. Both scan interfaces start the same scan: StartScan
 * queues a manufacturer read and a device identification read, and OnScanTransactionResponse
 * stores each result in shared fields guarded by m_LockObject. Once both ids are present, or a
 * read fails, PerformScanResponse builds either a scan identification answer or a topology scan
 * answer, depending on which invoke id started the scan.
 */
using SELBERO.DTM.DataItems;
using SELBERO.DTM.General;
using SELBERO.DTM.Topology;
using SELBERO.PROTOCOL.UCPROGIR.Communication;
using Jigfdt.Fdt100;
using System;
using System.Collections;
using System.Runtime.InteropServices;
using CWGenericBase;
using SELBERO.DTM.BusinessObject;

namespace SELBERO.PF.UCProgIrUSB.DTM
{
	[ComVisible(true)]
	public class DtmChannel : CWGenericBase.CWChannel, IFdtChannelScan
	{
		#region Fields

		/// <summary>
		/// Guards m_ScanRequestInvokeId, m_ScanDeviceId and m_ScanManufacturerId, which StartScan
		/// and the scan response callback both read and reset.
		/// </summary>
		private object m_LockObject = new object();
		#endregion

		#region Constructor / Destructor

		public DtmChannel(
			string ChannelName,								// Unique identifier within the FDT Topology.
			CWBaseDTM DTMModule,							// A reference to the CWBaseDTM instance that instantiated the Channel.
			CWBaseComm CommunicationModule,					// A reference to the Communication module instance used by the Channel.
			CWBaseBusinessObject BOModule,					// A reference to the Business Object module instance used by the Channel.
			string[] supp							// switches for the Channel; see the SW3.0 header file.
			): base(ChannelName, DTMModule, CommunicationModule, BOModule, false, supp)
		{
			SetXMLConverter = new UCProgIrXMLConverter(DTMModule.SystemTag);
			//
			m_ConnectCheckList = new ArrayList();
			// The callbacks are stored once so each request passes the same delegate instances to
			// DtmComm.
			m_ResponseDelegate = OnTransactionResponse;
			m_ScanTransactionResponseDelegate = OnScanTransactionResponse;
		}
		protected override void Dispose(bool Disposing)
		{
			m_ConnectCheckList = null;
			m_ResponseDelegate = null;
			base.Dispose(Disposing);
		}
		#endregion

		#region IFDTChannel events

		/// <summary>
		/// Returns false if the converter is not the UC-PROG-IR converter, if conversion yields no
		/// transaction info, or if DtmComm rejects the request; the answer arrives later through
		/// OnTransactionResponse.
		/// </summary>
		protected override bool HandleIFdtCommunication_TransactionRequest(string invokeId, string fieldbusFrame)
		{
			bool res = false;
			if (XMLConverter is UCProgIrXMLConverter)
			{
				UCProgIrBaseTransactionInfo info = (XMLConverter as UCProgIrXMLConverter).ConvertTransactionRequest(this, invokeId, fieldbusFrame) as UCProgIrBaseTransactionInfo;
				res = info != null;
				if (res)
				{
					res = (CommModule as DtmComm).TransactionRequest(info, m_ResponseDelegate);
				}
			}
			return res;
		}

		/// <summary>
		/// Beyond the base check, the topology lookup of this channel's children must succeed and
		/// return an empty array. A null or non-empty result rejects the child, so the channel
		/// holds at most one device.
		/// </summary>
		protected override bool HandleIFdtChannelSubTopology_ValidateAddChild(string childsystemTag)
		{
			bool result = base.HandleIFdtChannelSubTopology_ValidateAddChild(childsystemTag);
			if (result)
			{
				string[] childnodes = null;
				result = DTMModule.Topology.GetChildNodes(DTMModule.SystemTag, ChannelPath, ref childnodes);
				if (result)
				{
					if (childnodes == null || childnodes.Length != 0)
					{
						result = false;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// The invoke id is all that is used; both scan entry points start the identical StartScan
		/// sequence.
		/// </summary>
		protected override bool HandleIFdtChannelSubTopology_ScanRequest(string invokeId)
		{
			bool res = false;
			try
			{
				Tracer.TraceIn();
				res = StartScan(invokeId);
				Tracer.TraceOut();
			}
			catch (Exception ex)
			{
				Tracer.Exception(TRACE_MODULE.USER5, ex);
			}
			return res;
		}

		protected override bool HandleIFdtChannelScan_ScanRequest(string invokeId, string request)
		{
			bool res = false;
			try
			{
				Tracer.TraceIn();
				res = StartScan(invokeId);
				Tracer.TraceOut();
			}
			catch (Exception ex)
			{
				Tracer.Exception(TRACE_MODULE.USER5, ex);
			}
			return res;
		}

		#endregion

		#region Event handling


		/// <summary>
		/// A response is dropped without notice if no callback is registered for its communication
		/// reference or if the converter fails to turn it into a fieldbus frame.
		/// </summary>
		void OnTransactionResponse(UCProgIrBaseTransactionInfo info)
		{
			if (XMLConverter is UCProgIrXMLConverter)
			{
				IFdtCommunicationEvents iface = GetCommCallback(info.CommRef);
				if (iface != null)
				{
					if ((XMLConverter as UCProgIrXMLConverter).ConvertTransactionResponse(info))
					{
						iface.OnTransactionResponse(info.InvokeID, info.FieldbusFrameResponse);
					}
				}
			}
		}
		void OnScanTransactionResponse(UCProgIrBaseTransactionInfo info)
		{
			try
			{
				Tracer.TraceIn();
				if (info.CommError == DtmCommError.CommunicationErrorNone)
				{
					UCProgIrReadTransactionInfo ri = info as UCProgIrReadTransactionInfo;
					if (ri != null)
					{
						// A response that succeeds but is too short still sets its id to 0 rather
						// than leaving it null, so it counts as received and the scan can finish.
						switch (info.Index)
						{
							case (int)IndexDeviceCharacteristics.ManufacturerIdentification:
								if ((ri.DataResponse != null) && (ri.DataResponse.Length >= 2))
								{
									m_ScanManufacturerId = ToolFunctions.MakeWord(ri.DataResponse[0], ri.DataResponse[1]);
								}
								else
								{
									m_ScanManufacturerId = 0;
								}
								break;
							case (int)IndexDeviceCharacteristics.DeviceIdentification:
								if ((ri.DataResponse != null) && (ri.DataResponse.Length >= 3))
								{
									// The three response bytes are combined as a zero byte plus
									// the first byte in the upper word and the second and third
									// bytes in the lower word, following the ToolFunctions
									// helpers.
									m_ScanDeviceId = (int)ToolFunctions.MakeDWord(ToolFunctions.MakeWord(0, ri.DataResponse[0]), ToolFunctions.MakeWord(ri.DataResponse[1], ri.DataResponse[2]));
								}
								else
								{
									m_ScanDeviceId = 0;
								}
								break;
						}
					}
				}
				// The scan finishes on the first failed read or once both ids are set. The state
				// is copied and cleared under the lock, and the answer is built outside it; an
				// empty invoke id means there is no pending scan left to answer.
				if ((info.CommError != DtmCommError.CommunicationErrorNone) || (m_ScanDeviceId != null && m_ScanManufacturerId != null))
				{
					string invokeid = "";
					int? deviceid = null;
					int? manufacturerid = null;

					lock (m_LockObject)
					{
						invokeid = m_ScanRequestInvokeId;
						deviceid = m_ScanDeviceId;
						manufacturerid = m_ScanManufacturerId;
						//
						m_ScanRequestInvokeId = "";
						m_ScanDeviceId = null;
						m_ScanManufacturerId = null;
					}
					if (invokeid != "")
					{
						PerformScanResponse(invokeid, deviceid, manufacturerid);
					}
				}
				Tracer.TraceOut();
			}
			catch (Exception ex)
			{
				Tracer.Exception(TRACE_MODULE.USER5, ex);
			}
		}
		/// <summary>
		/// Any unanswered earlier scan is completed first with whatever it had collected, and the
		/// state is reset for the new invoke id. If either read cannot be queued, the pending
		/// invoke id is cleared only if it still belongs to this call, and false is returned.
		/// </summary>
		bool StartScan(string invokeid)
		{
			bool res = false;
			string previnvokeid = "";
			int? prevdeviceid = null;
			int? prevmanufacturerid = null;
			lock (m_LockObject)
			{
				previnvokeid = m_ScanRequestInvokeId;
				prevdeviceid = m_ScanDeviceId;
				prevmanufacturerid = m_ScanManufacturerId;
				//
				m_ScanRequestInvokeId = invokeid;
				m_ScanDeviceId = null;
				m_ScanManufacturerId = null;
			}
			if (previnvokeid != "")
			{
				PerformScanResponse(previnvokeid, prevdeviceid, prevmanufacturerid);
			}
			res = (CommModule as DtmComm).TransactionRequest(UCProgIrReadTransactionInfo.MakeReadTransaction(CommModule.CommunicationReference, (ushort)IndexDeviceCharacteristics.ManufacturerIdentification), m_ScanTransactionResponseDelegate);
			if (res)
			{
				res = (CommModule as DtmComm).TransactionRequest(UCProgIrReadTransactionInfo.MakeReadTransaction(CommModule.CommunicationReference, (ushort)IndexDeviceCharacteristics.DeviceIdentification), m_ScanTransactionResponseDelegate);
			}
			if (!res)
			{
				lock (m_LockObject)
				{
					if (m_ScanRequestInvokeId == invokeid)
					{
						m_ScanRequestInvokeId = "";
					}
				}
			}
			return res;
		}
		private void PerformScanResponse(string invokeid, int? deviceid, int? manufacturerid)
		{
			try
			{
				Tracer.TraceIn();
				// The invoke id is matched against the base class's identification-scan id and
				// active-scan id. An id matching neither produces no answer.
				if (invokeid == IFdtChannelScanInvokeId)
				{	//answer to scanidentification
					string response = "<?xml version=\"1.0\"?>\n<FDT xmlns=\"x-schema:FDTUCProgIrScanIdentSchema.xml\" xmlns:ident=\"x-schema:FDTUCProgIrIdentSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">\n" +
								 "<ScanIdentifications fdt:busCategory=\"B029D3CD-2147-4259-9950-926DB57E9323\" resultState=\"final\">\n";
					//
					if (deviceid != null && manufacturerid != null)
					{
						response += "<ScanIdentification configuredState=\"configuredAndPhysicallyAvailable\">\n" +
									"  <IdManufacturer fdt:manufacturerId=\"" + manufacturerid.ToString() + "\"/>\n" +
									"  <IdTypeID fdt:deviceTypeId=\"" + deviceid.ToString() + "\"/>\n" +
									"</ScanIdentification>\n";
					}
					response += "</ScanIdentifications>\n</FDT>\n";
					IFdtChannelScanOnScanResponse(response);
				}
				else if (invokeid == ActiveScan)
				{	//answer to scantopology
					string response = "";
					// Without both ids, the topology scan answer contains no device entry.
					if (deviceid != null && manufacturerid != null)
					{	//write scanlist entry
						response =
							"  <ucprogir:UCProgIrDevice fdt:deviceTypeId=\"" + deviceid.ToString() + "\"\n" +
							"                           fdt:manufacturerId=\"" + manufacturerid.ToString() + "\"/>\n";
					}
					//
					response = "<?xml version=\"1.0\"?>\n" +
								"<TopologyScan xmlns=\"x-schema:DTMTopologyScanSchema.xml\" \n" +
								"              xmlns:dtminfo=\"x-schema:DTMInformationSchema.xml\" " +
								"xmlns:ucprogir=\"x-schema:DTMUCProgIrDeviceSchema.xml\" \n" +
								"              xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\" >\n" + response +
								"</TopologyScan>";
					//
					OnScanResponse(response);
				}
				Tracer.TraceOut();
			}
			catch (Exception ex)
			{
				Tracer.Exception(TRACE_MODULE.USER5, ex);
			}
		}
		#endregion

		#region IIFdtChannelScan Members

		/// <summary>
		/// The explicit interface members only forward to the base implementation.
		/// </summary>
		bool IFdtChannelScan.ScanRequest(string invokeId, string request)
		{
			return base.ScanRequest(invokeId, request);
		}

		bool IFdtChannelScan.CancelAction(string invokeId)
		{
			return base.CancelAction(invokeId);
		}

		#endregion

		#region Fields

		ArrayList m_ConnectCheckList;

		Action<UCProgIrBaseTransactionInfo> m_ResponseDelegate;
		Action<UCProgIrBaseTransactionInfo> m_ScanTransactionResponseDelegate;

		string m_ScanRequestInvokeId = "";
		int? m_ScanDeviceId;
		int? m_ScanManufacturerId;
		#endregion
	}

}
