/*
 * Provides the communication module, which owns a UCProgIrCommunication object that is created in
 * OnInitialized and disposed in OnRelease. ConnectRequest takes the port selected in the business
 * object, sets it, opens it and reports FDT state changes along the way. DtmBo and DtmChannel
 * reach the device through TransactionRequest, which returns false while no communication object
 * exists.
 */
using CWBaseDefinitions;
using CWGenericBase;
using SELBERO.PF.UCProgIrUSB.UCProgIr;
using SELBERO.PROTOCOL.UCPROGIR.Communication;
using System;
using System.Runtime.InteropServices;
using BaseDef = CWBaseDefinitions;
using CW = CWGenericBase;

namespace SELBERO.PF.UCProgIrUSB.DTM
{
[ComVisible(false)]
public class DtmComm : CWBaseCommunicationComm
{
	#region Fields

	/// <summary>
	/// Null before OnInitialized and after OnRelease; the connect, disconnect and transaction
	/// methods skip their work while it is null.
	/// </summary>
	UCProgIrCommunication m_UCProgIrComm = null;
	string m_LogToggleStr = "";
	#endregion

	#region Constructor

	public DtmComm(CW.CWTracer tracer)
		: base(false)
	{
		this.Configuration.DirectConnect = true;
	}
	#endregion

	#region Protected methods

	protected override void OnRelease()
	{
		if (m_UCProgIrComm != null)
		{
			m_UCProgIrComm.Dispose(); m_UCProgIrComm = null;
		}
		base.OnRelease();
	}

	protected override void OnInitialized()
	{
		base.OnInitialized();
		m_UCProgIrComm = new UCProgIrCommunication(this, this.Tracer);
	}
	#endregion

	#region Public methods

	/// <summary>
	/// State sequence: CHECK_COMM, then either COMM_DOWN when Open returns an exception, or
	/// CONNECTION_ESTABLISHED followed by COMM_UP. Open reports failure by returning an exception
	/// instead of throwing. Any thrown exception is traced and the method returns false.
	/// </summary>
	public override bool ConnectRequest()
	{
		bool success = false;
		try
		{
			Tracer.TraceIn();
			if (m_UCProgIrComm != null)
			{
				string port = this.BOModule.GetObject(DATASET.DEVICE, (int)VAR.VarPort).String;
				success = m_UCProgIrComm.SetPort(port);
				if (!success)
				{
					// An empty port means nothing was selected, so the message says no device is
					// available instead of naming the missing port.
					if (port != "")
					{
						((DtmBo)BOModule).ErrorMessage(VAR.MsgCommunicatonDeviceNotFound.ToString(), port);
					}
					else
					{
						((DtmBo)BOModule).ErrorMessage(VAR.MsgNoCommunicatonDeviceAvailable.ToString(), "");
					}
				}
				if (success)
				{
					FDTStateChangeRequest(FDT_STATE.FDT_STATE_CHECK_COMM);
					Exception res = m_UCProgIrComm.Open();
					if (res != null)
					{
						success = false;
						FDTStateChangeRequest(FDT_STATE.FDT_STATE_COMM_DOWN);
						((DtmBo)BOModule).ErrorMessage(VAR.MsgOpenPortError.ToString(), res.Message);
					}
				}
				if (success)
				{
					FDTStateChangeRequest(FDT_STATE.FDT_STATE_CONNECTION_ESTABLISHED);
					FDTStateChangeRequest(FDT_STATE.FDT_STATE_COMM_UP);
				}
			}
			Tracer.TraceOut();
		}
		catch (Exception ex)
		{
			Tracer.Exception(TRACE_MODULE.USER5, ex);
		}
		return success;
	}

	/// <summary>
	/// Returns true even when no communication object exists. PrepareClose runs before the
	/// cancelled state change, and Close runs before COMM_DOWN.
	/// </summary>
	public override bool DisconnectRequest()
	{
		bool success = false;
		try
		{
			Tracer.TraceIn();
			success = true;
			if (m_UCProgIrComm != null)
			{
				m_UCProgIrComm.PrepareClose();
				FDTStateChangeRequest(FDT_STATE.FDT_STATE_CANCELLED_CHECK_COMM);
				m_UCProgIrComm.Close();
				FDTStateChangeRequest(FDT_STATE.FDT_STATE_COMM_DOWN);
			}
			Tracer.TraceOut();
		}
		catch (Exception ex)
		{
			Tracer.Exception(TRACE_MODULE.USER5, ex);
			success = false;
		}
		return success;
	}

	internal bool TransactionRequest(UCProgIrBaseTransactionInfo transinfo, Action<UCProgIrBaseTransactionInfo> responsedelegate)
	{
		bool res = false;
		if (m_UCProgIrComm != null)
		{
			res = m_UCProgIrComm.TransactionRequest(transinfo, responsedelegate);
		}
		return res;
	}

	/// <summary>
	/// The prefix alternates between "-" and "|", so two identical log texts in a row still write
	/// different values to VarLogLine.
	/// </summary>
	internal void DoLog(string text)
	{
		if (m_LogToggleStr == "-")
			m_LogToggleStr = "|";
		else
			m_LogToggleStr = "-";
		this.BOModule.GetObject(DATASET.DEVICE, (int)VAR.VarLogLine).Value = (m_LogToggleStr + text);
	}
	#endregion
}
}
