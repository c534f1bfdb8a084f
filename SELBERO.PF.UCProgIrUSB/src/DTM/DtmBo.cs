/*
 * Acts as the business object for a USB-connected UC-PROG-IR device. It registers one serial bus
 * category, fills the device dataset with data items, UI functions and a print menu tree, and
 * keeps the port selection list up to date. SetAvailablePorts rebuilds that list from the
 * connected devices' serial numbers. It runs at initialization through the first language change,
 * again on every language change, when communication is released and when the refresh button is
 * written. Going online and offline switches the handling of the port item and the refresh button.
 */
using CWBaseDefinitions;
using CWGenericBase;
using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.DataItems;
using SELBERO.DTM.DeviceDescription;
using SELBERO.DTM.Functions;
using SELBERO.DTM.General;
using SELBERO.DTM.Printing;
using SELBERO.PF.UCProgIrUSB.UCProgIr;
using SELBERO.PROTOCOL.UCPROGIR.Communication;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using BaseDef = CWBaseDefinitions;

namespace SELBERO.PF.UCProgIrUSB.DTM
{
[ComVisible(false)]
public class DtmBo : BaseBo
{
	#region Fields

	/// <summary>
	/// Built once in the constructor with a single serial-communication category and handed out
	/// unchanged by DtmBusCategoryList.
	/// </summary>
	private List<DeviceBusCategory> m_DtmBusCategoryList;
	#endregion

	#region Constructor

	public DtmBo(string datapath)
		: base(datapath, false, false)
	{
		m_DtmBusCategoryList = new List<DeviceBusCategory>();
		m_DtmBusCategoryList.Add(new DeviceBusCategory(UCProgIrConsts.CPROTID_UCPROGIR, "UC-PROG-IR", enumCommunicationType.Serial));
	}
	#endregion

	#region IBaseBo Members

	protected override string DtmDescription
	{
		get
		{
			return GetLangString(VAR.LabelDeviceDescription.ToString(), "");
		}
	}

	protected override string DtmName
	{
		get { return "UC-PROG-IR-USB"; }
	}

	protected override string DtmVendorName
	{
		get { return "Dordevel+Quadalio"; }
	}

	protected override string DtmMainVersion
	{
		get { return "1.1.0"; }
	}

	protected override string DtmVersion
	{
		get { return "1.1.0.1"; }
	}

	protected override DateTime DtmVersionDate
	{
		get { return DtmConsts.CDEV_DATE; }
	}

	protected override IList<DeviceBusCategory> DtmBusCategoryList
	{
		get { return m_DtmBusCategoryList; }
	}

	/// <summary>
	/// Builds the port choice list as "value=text|" pairs. The first entry has an empty value and
	/// the localized label for using the first available port, followed by one pair per connected
	/// device keyed by serial number. For example, a stored port "A1" with only device "B2"
	/// connected yields "=label|A1=A1 (NOT AVAILABLE)|B2=name|", so a saved selection stays visible
	/// even when its device is unplugged.
	/// </summary>
	private void SetAvailablePorts()
	{
		List<UCProgIrDeviceDescription> deviceCol = UCProgIrDeviceDescription.FactoryGetDeviceList();
		bool found = false;
		string prevport = GetObject(DATASET.DEVICE, (int)VAR.VarPort).String;
		string newvalue = "=" + GetLangString(VAR.LabelUseFirstPort.ToString(), "use first available port") + "|";
		// An empty stored port matches the leading empty-value entry, so no extra entry is added.
		if (prevport == "")
		{
			found = true;								//no need for additional information
		}
		else
		{
			foreach (UCProgIrDeviceDescription ucd in deviceCol)
				if (ucd.SerialNumber == prevport)
				{
					found = true;
					break;
				}
		}
		if (!found)
		{
			newvalue += prevport + "=" + prevport + " (NOT AVAILABLE)|";
		}
		foreach (UCProgIrDeviceDescription ucd in deviceCol)
		{
			newvalue += ucd.SerialNumber + "=" + ucd.DisplayName + "|";
		}
		// Written to VarPortItems, the list the port selection and its print entry read from.
		GetObject(DATASET.DEVICE, (int)VAR.VarPortItems).Value = newvalue;
	}

	/// <summary>
	/// Exceptions are traced and swallowed here, so a failure midway leaves the dataset only partly
	/// populated with no error passed to the caller.
	/// </summary>
	protected override void OnInitializeDataset(DeviceDescriptor devdesc)
	{
		try
		{
			Tracer.TraceIn();

			// Default GUI functions
			UIStandardFunction uisf = new UIStandardFunction((int)FunctionTags.Configuration, "PFUCPROGIrUsbDtm.ConfigurationControl", enumUIStandardType.UserControl);
			uisf.PrintVariable = VAR.DisplayConfiguration;
			AddFunction(uisf);

			AddFunction(new UIUserFunction((int)FunctionTags.Monitor, "PFUCPROGIrUsbDtm.MonitorControl", VAR.MenuMonitor));	//overwrite standard function
			AddFunction(new UIUserFunction((int)FunctionTags.About, "PFUCPROGIrUsbDtm.AboutControl", VAR.LabelAbout));		//overwrite standard function

			// Add manufacturer specific data items................................. 
			AddDataItem(new DataItem<string>(VAR.VarDeviceName, devdesc.DeviceName, false));
			AddDataItem(new DataItem<string>(VAR.VarDevicePicture, devdesc.DevicePicture, false));
			AddDataItem(new DataItem<string>(VAR.VarDeviceGroup, devdesc.DeviceName, false));
			AddDataItem(new DataItem<string>(VAR.VarDtmVersion, "1.1.0.1", false));
			AddDataItem(new DataItem<string>(VAR.VarDtmBuildDate, DtmConsts.CDEV_DATE.ToShortDateString(), false));
			AddDataItem(new DataItem<string>(VAR.DisplayInformationDevice, "", false));
			AddDataItem(new DataItem<string>(VAR.VarDeviceManufacturer, "Dordevel+Quadalio", false) { ReadOnlyOffline = enumReadOnlyHandling.Value });
			AddDataItem(new DataItem<string>(VAR.VarDeviceType, "UC-PROG-IR", false) { ReadOnlyOffline = enumReadOnlyHandling.Value });
			AddDataItem(new DataItem<string>(VAR.VarDeviceFunction, GetLangString(VAR.LabelDeviceDescription.ToString(), ""), false) { ReadOnlyOffline = enumReadOnlyHandling.Value });
			AddDataItem(new DataItem<string>(VAR.VarDevicePartNumber, devdesc.DevicePartnumber, false) { ReadOnlyOffline = enumReadOnlyHandling.Value });
			AddDataItem(new DataItem<string>(VAR.VarTag, "", true) { IsDeviceVariable = true, ExtensionVariable = enumExtensionVariable.ShortTag });
			AddDataItem(new DataItem<string>(VAR.DisplayConfiguration, "", false));
			// VarPort holds the selected serial number that SetAvailablePorts compares against and
			// that DtmComm.ConnectRequest hands to SetPort.
			AddDataItem(new DataItem<string>(VAR.VarPort, "", true));
			AddDataItem(new DataItem<string>(VAR.VarPortItems, "", false));
			AddDataItem(new DataItem<int>(VAR.ButtonRefreshUSBPorts, 0, false));
			AddDataItem(new DataItem<int>(VAR.ButtonClose, 0, false));
			AddDataItem(new DataItem<int>(VAR.ButtonApply, 0, false));
			AddDataItem(new DataItem<int>(VAR.ButtonDiscard, 0, false));
			AddDataItem(new DataItem<int>(VAR.ButtonDefault, 0, false));
			AddDataItem(new DataItem<string>(VAR.VarLogLine, "", false));

			// Add print menu
			PrintRootMenu prMenu = new PrintRootMenu(Tracer, VAR.DisplayConfiguration.ToString());
			PrintMenu prSubMenu = null;
			PrintMenu prSubSubMenu = null;
			PrintMenu prSubSubSubMenu = null;
			this.AddPrintMenu(prMenu);

			prSubMenu = new PrintMenu(Tracer, VAR.DisplayInformationDevice.ToString());	//device information menu
			prMenu.AddSubNode(prSubMenu);
			prSubSubSubMenu = new PrintMenu(Tracer, VAR.DisplayInformationDtm.ToString());	//dtm info menu
			prSubSubSubMenu.AddSubNode(new PrintVariable(Tracer, VAR.VarDeviceManufacturer.ToString()));
			prSubSubSubMenu.AddSubNode(new PrintVariable(Tracer, VAR.VarDeviceType.ToString()));
			prSubSubSubMenu.AddSubNode(new PrintVariable(Tracer, VAR.VarDeviceFunction.ToString()));
			prSubSubSubMenu.AddSubNode(new PrintVariable(Tracer, VAR.VarDevicePartNumber.ToString()));
			prSubMenu.AddSubNode(prSubSubSubMenu);

			prSubSubMenu = new PrintMenu(Tracer, VAR.DisplayConfiguration.ToString());
			prSubMenu.AddSubNode(prSubSubMenu);

			prSubSubSubMenu = new PrintMenu(Tracer, VAR.LabelUserSpecificInfo.ToString());
			prSubSubSubMenu.AddSubNode(new PrintVariable(Tracer, VAR.VarTag.ToString()));
			prSubSubMenu.AddSubNode(prSubSubSubMenu);

			prSubSubSubMenu = new PrintMenu(Tracer, VAR.VarPort.ToString());
			// VarPortItems is passed together with VarPort, naming the list that belongs to the
			// printed port value.
			prSubSubSubMenu.AddSubNode(new PrintVariable(Tracer, VAR.VarPort.ToString(), "", false, null, VAR.VarPortItems.ToString()));
			prSubSubMenu.AddSubNode(prSubSubSubMenu);

			// Add delegates
			DTMModule.Delegates.DelegateLanguageChanged += new DelegateLanguageChanged(OnLanguageChange);
			// Initial languagechange
			OnLanguageChange(DTMModule.LanguageId);
			Tracer.TraceOut();
		}
		catch (Exception ex)
		{
			Tracer.Exception(TRACE_MODULE.USER5, ex);
		}
	}
	#endregion

	#region Event handling
	/////////////////////////////////////////////////////////////////////////////
	//	Event    :	OnLanguageChange()
	//
	//	Abstract :	Language has changed.
	//
	/////////////////////////////////////////////////////////////////////////////
	private void OnLanguageChange(int langid)
	{
		SetAvailablePorts();
		// "$(LCID)" is replaced with the language id as uppercase hex; for example, id 1031 gives
		// "407". If that file does not exist, the default name is used without checking whether it
		// exists.
		string helpfname = DeviceDescriptor.HelpFilename.Replace("$(LCID)", DTMModule.LanguageId.ToString("X"));
		if (!File.Exists(helpfname))
		{
			helpfname = DeviceDescriptor.DefHelpFilename.Replace("$(LCID)", DTMModule.LanguageId.ToString("X"));
		}
		HelpFile = helpfname;
	}

	#endregion

	#region IIFdtCommunication Members
	/////////////////////////////////////////////////////////////////////////////
	//	Method   :	OnCommunicationReleased()
	//
	//	Abstract :	Called when DTM is switched from online to offline; DTM needs to release communication pointer
	//
	/////////////////////////////////////////////////////////////////////////////
	protected override void OnCommunicationReleased()
	{
		// When going offline, the port and refresh button return to ONLINE handling, and the list
		// is rebuilt so it shows the devices present once the connection has been dropped.
		GetObject(DATASET.DEVICE, (int)VAR.VarPort).Handling = HANDLING.ONLINE;
		GetObject(DATASET.DEVICE, (int)VAR.ButtonRefreshUSBPorts).Handling = HANDLING.ONLINE;
		SetAvailablePorts();
	}

	/////////////////////////////////////////////////////////////////////////////
	//	Method   :	OnCommunicationSet()
	//
	//	Abstract :	Called when DTM is switched from offline to online; DTM needs to establish communication pointer
	//
	/////////////////////////////////////////////////////////////////////////////
	protected override void OnCommunicationSet()
	{
		// When going online, the port and refresh button switch to ACCESS handling; the list is
		// not rebuilt here.
		GetObject(DATASET.DEVICE, (int)VAR.VarPort).Handling = HANDLING.ACCESS;
		GetObject(DATASET.DEVICE, (int)VAR.ButtonRefreshUSBPorts).Handling = HANDLING.ACCESS;
	}
	#endregion

	#region IFdtDataBase Members
	/////////////////////////////////////////////////////////////////////////////
	//
	//	Method   :	WriteGUIValue()
	//
	//	Abstract :	Called after DTM IfdtDataBase.WriteDTMValue()
	//
	/////////////////////////////////////////////////////////////////////////////
	public override bool WriteGUIValue(DATASET enDataSet, int ObjectId, object Value)
	{
		// Only the default and refresh buttons get extra handling. Every write, including these
		// two, is still passed to the base implementation, whose result is returned.
		switch (ObjectId)
		{
			case (int)VAR.ButtonDefault:
				ResetAllValuesToDefault(VAR.MsgResetDtmToDefaults.ToString());
				break;
			case (int)VAR.ButtonRefreshUSBPorts:
				SetAvailablePorts();
				break;
		}
		return base.WriteGUIValue(enDataSet, ObjectId, Value);
	}

	#endregion
}
}
