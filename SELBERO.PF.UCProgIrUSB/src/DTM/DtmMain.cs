using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Serialization;

using CWGenericBase;
using CWBaseDefinitions;
using SELBERO.DTM.General;
using SELBERO.DTM.DeviceDescription;
using SELBERO.DTM.Dtm;

using SELBERO.PROTOCOL.UCPROGIR.DeviceDescription;
using SELBERO.PROTOCOL.UCPROGIR.Communication;

using Jigfdt.Fdt100;



namespace SELBERO.PF.UCProgIrUSB.DTM
{
	/////////////////////////////////////////////////////////////////////////////
    // DtmConsts
	[ComVisible( false ) ]
	internal class DtmConsts
	{
        /// <summary>
        /// USB VENDOR ID of UC-PROGR-IR-USB
        /// </summary>
        public const int CUSB_VENDORID     = 9121;
        /// <summary>
        /// USB PRODUCT ID of UC-PROG-IR-USB
        /// </summary>
        public const int CUSB_PRODUCTID    = 258;


		/// <summary>
		/// Class id of the DTM
		/// </summary>
		public const string CCLASSID       = "80794DBE-8954-49CE-8CA6-DF3698560991";		
		/// <summary>
		/// Program id of the DTM
		/// </summary>
		public const string CPROGID        = "PFUCPROGIrUsbDtm";

		/// <summary>
		/// Function id of the configuration GUI
		/// </summary>
		public const int CFUNCID_CONFIGURATION     = 100;
		/// <summary>
		/// Program id of the configuration GUI
		/// </summary>
		public const string CGUI_PROGID_CONFIGURATION    = "PFUCPROGIrUsbDtm.ConfigurationControl";
        /// <summary>
		/// Class id of the configuration GUI
		/// </summary>
		public const string CGUI_CLASSID_CONFIGURATION   = "FF330EB6-D263-40EA-9C06-DAA7A8E2FF56";

        /// <summary>
        /// Function id of the help GUI
        /// </summary>
        public const int CFUNCID_HELP = 190;
        
        /// <summary>
		/// Function id of the monitor GUI
		/// </summary>
		public const int CFUNCID_MONITOR     = 200;
		/// <summary>
		/// Program id of the monitor GUI
		/// </summary>
		public const string CGUI_PROGID_MONITOR    = "PFUCPROGIrUsbDtm.MonitorControl";
        /// <summary>
		/// Class id of the monitor GUI
		/// </summary>
		public const string CGUI_CLASSID_MONITOR   = "C21509EF-D79E-4060-A17F-F8161FD19145";			
		/// <summary>
		/// Function id of the about GUI
		/// </summary>
		public const int CFUNCID_ABOUT          = 300;
		/// <summary>
		/// Program id of the about GUI
		/// </summary>
		public const string CGUI_PROGID_ABOUT    = "PFUCPROGIrUsbDtm.AboutControl";
        /// <summary>
		/// Class id of the about GUI
		/// </summary>
		public const string CGUI_CLASSID_ABOUT   = "D3EFF7D8-2F76-4448-B7DF-1AF43E3427C4";	
        

		/// <summary>
		/// Name of the device module this DTM belongs to
		/// </summary>
		public const string CDEV_MODULE    = "UC-PROG-IR-USB";

		/// <summary>
		/// The base path of the registry for the DTM specific information
		/// </summary>
		public const string CREGBASE       = "SOFTWARE\\SELBERO\\DORDEVEL+QUADALIO\\DTMS\\" + DtmConsts.CPROGID;
		/// <summary>
		/// The version of the DTM
		/// </summary>
		public const string CDEV_DTMVERSION          = "1.1.0";
		/// <summary>
		/// The release date of the DTM
		/// </summary>
        public static readonly DateTime CDEV_DATE    = new DateTime(2023, 10, 31);		// V1.1
        /// <summary>
		/// The version of the device associated with or for the DTM
		/// </summary>
		public const string CDEV_VERSION          = "1.1.0.1";
		/// <summary>
		/// The company the device manufacturer
		/// </summary>
		public const string CDEV_COMPANY          = "Dordevel+Quadalio";
		/// <summary>
		/// Icon for the device
		/// </summary>
		public static readonly string CDEV_ICON          = "UCPROG1.ICO";
		/// <summary>
		/// Copyright string
		/// </summary>
		public const string CDEV_COPYRIGHT            = "© 2023 Dordevel+Quadalio";
		/// <summary>
		/// Channel name.
		/// </summary>
		public const string CCHANNEL_NAME = "UC-PROG-IR";



		/// <summary>
		/// Default designed background color for the GUIs
		/// </summary>
		public static readonly Color CCOLOR_DEFBACKCOLOR  = Color.FromArgb(255, 255, 255);	
		/// <summary>
		/// Colors used by SELBERO. 70_167_150 is the color defined by Dordevel+Quadalio.
		/// </summary>
		public static readonly Color CCOLOR_PFCOLOR       = Color.FromArgb (70, 167, 150);
        
		/// <summary>
		/// Returns the specific DTM information. The information will be inserted into the
		/// repository in which all DTMs are stored. It is used as DTM catalog for the FDTFrame.
		/// </summary>
		internal static CWBaseDefinitions.DeviceTypeInfo GetDTMInfo (string devname, DeviceDescriptor devdesc, string datapath)
		{
            DeviceTypeInfo info;
            if (devdesc is UCProgIrDeviceDescriptor){
			    UCProgIrDeviceDescriptor ucDevDesc = (UCProgIrDeviceDescriptor)devdesc;
                // Vendor id is two bytes combined into a word and printed as a decimal string. The
                // device id is three bytes placed under a zero high byte, giving a 24-bit value in
                // a DWord, also printed as decimal.
                info = new DeviceTypeInfo (devname, CDEV_COMPANY, ToolFunctions.MakeWord(ucDevDesc.IoLinkVendorId1, ucDevDesc.IoLinkVendorId2).ToString(), ToolFunctions.MakeDWord(ToolFunctions.MakeWord(0, ucDevDesc.IoLinkDeviceId1), ToolFunctions.MakeWord(ucDevDesc.IoLinkDeviceId2, ucDevDesc.IoLinkDeviceId3)).ToString(), "", DTMACCESS.READ_WRITE, CDEV_DTMVERSION, CDEV_DATE);
            }
            else
            {
                // Any other descriptor type, or a null one, still yields an entry, but with empty
                // vendor and device ids.
                info = new DeviceTypeInfo(devname, CDEV_COMPANY, "", "", "", DTMACCESS.READ_WRITE, CDEV_DTMVERSION, CDEV_DATE);
            }
			// This bus category GUID must stay identical to the protocol id given to the channel
			// in InitializeChannels, or the catalogue entry and the channel would describe
			// different protocols.
			info.AddBusCategory(UCProgIrConsts.CPROTID_UCPROGIR, CCHANNEL_NAME, COMMTYPE.POINT_TO_POINT);
			info.AddLanguage (LANGUAGE_ID.ENGLISH_US);
			info.AddLanguage (LANGUAGE_ID.GERMAN_DE);
			// The null check comes first because the else branch above also accepts a null
			// descriptor. An empty icon string leaves the icon unset.
			if (devdesc != null && devdesc.DeviceIcon != "")
            {
				info.SetIcon (devdesc.DeviceIcon);
            }
            
            return (info);
		}
        
	}


	/////////////////////////////////////////////////////////////////////////////
	// VAR: Used to distinguish between the variable indices
	internal enum VAR
	{
        /// <summary>
        /// These numbers are used as variable indices, so existing values must not be renumbered.
        /// Numbering starts at 1, not 0.
        /// </summary>
        Invalid = 1,
        VarDeviceName = 2,
        VarDevicePicture = 3,
        LabelDeviceDescription = 4,
        VarWriteValue = 5,
        VarValidateVariable = 6,
        ButtonClose = 7,
        ButtonApply = 8,
        ButtonDiscard = 9,
        ButtonDefault = 10,
        ButtonContextHelp = 11,
        DisplayInformation = 12,
        DisplayInformationDtm = 13,
        LabelAbout = 14,
        LabelDisplayInformation = 15,
        VarDeviceGroup = 16,
        VarDtmVersion = 17,
        VarDtmBuildDate = 18,
        DisplayInformationDevice = 19,
        LabelUserSpecificInfo = 20,
        VarDeviceType = 21,
        VarDeviceFunction = 22,
        VarDeviceManufacturer = 23,
        VarDevicePartNumber = 24,
        VarTag = 25,
        DisplayConfiguration = 26,
        LabelUseFirstPort = 27,
        VarPort = 28,
        VarPortItems = 29,
        ButtonRefreshUSBPorts = 30,
        MenuMonitor = 31,
        ButtonClear = 32,
        VarLogLine = 33,
        MsgCommunicatonDeviceNotFound = 34,
        MsgNoCommunicatonDeviceAvailable = 35,
        MsgOpenPortError = 36,
        MsgResetDtmToDefaults = 37
						
	}


	/////////////////////////////////////////////////////////////////////////////
	// DtmMain: Implementation of the CommDTM class
	[ComVisible (true), 
		Guid(DtmConsts.CCLASSID), 
		ProgId(DtmConsts.CPROGID + ".DtmMain")]
	public class DtmMain : CommDTM, IDtm2, IDtmInformation2
	{

		/// <summary>
		/// Called by COM registration (for example regasm). It writes the DTM entries under the
		/// registry key passed in, using the class id that also appears in the Guid attribute.
		/// </summary>
		[ComRegisterFunction]
		public static void RegisterClass (string key)
		{
			CWBaseDTM.RegisterAll (key, DtmConsts.CCLASSID);
		}
		/// <summary>
		/// Counterpart to RegisterClass and must use the same class id, so unregistration removes
		/// what registration wrote.
		/// </summary>
		[ComUnregisterFunction]
		static void UnregisterClass (string key)
		{
			CWBaseDTM.UnregisterAll (key, DtmConsts.CCLASSID);
		}



		/// <summary>
		/// Constructor
		/// </summary>
		public DtmMain()
		{
			try 
			{
				Tracer.TraceIn();
				// Set before InitializeComponents, so the components created there see online
				// export mode.
				Configuration.ExportMode = CWBaseDefinitions.EXPORT.ONLINE;
                
                // The communication module shares this DTM's tracer, and the business object gets
                // the DTM data path. On failure the user is told, but construction continues and
                // the component below is still added.
                if (!InitializeComponents (new DtmComm(this.Tracer), new DtmBo(this.DtmDataPath)))
                    MessageBox.Show("Environment could not be initialized!");
                
                // Added after InitializeComponents, so it is added even when initialization
                // failed.
                Components.AddComponent("SDKManager", new XPComponent.CustomSDK1Manager.XPCustomManager());
                    
				Tracer.TraceOut();					
			} 
			catch(System.Exception ex) 
			{
				// A COM-created constructor must not throw back into the frame. Any exception is
				// only traced, which can leave a partly initialized object.
				Tracer.Exception(CWGenericBase.TRACE_MODULE.DTM, ex);
			}
		}



		#region abstract methods implementation
		/// <summary>
		/// Initialize the channel(s). For each channel a GUI is needed like "Configuration".
		/// Call method "AddChannel" for each channel you would like to add.
		/// This method is called from method "InitializeComponents".
		/// </summary>
		/// <param name="deviceName">Device information name or internal device information name</param>
		protected override bool InitializeChannels (string deviceName)
		{   
			// The only channel, point-to-point, named after CCHANNEL_NAME. CommModule and BOModule
			// are the components passed to InitializeComponents, so this runs only after they are
			// set. The protocol GUID must match the bus category in GetDTMInfo.
			AddChannel ( new DtmChannel (DtmConsts.CCHANNEL_NAME, this, CommModule, BOModule, new string[] { UCProgIrConsts.CPROTID_UCPROGIR }) );
		    // Always reports success, so channel setup never makes InitializeComponents fail.
		    return (true);
		}

		/// <summary>
		/// The device catalogue of the DTM: one UCProgIrDeviceDescriptor per Device element.
		/// </summary>
		protected override DeviceDescriptorList NewDeviceDescriptorList (string datapath)
		{
			return (new UCProgIrDeviceDescriptorList (datapath));
		}

		/// <summary>
		/// The catalogue entry of one device type.
		/// </summary>
		protected override DeviceTypeInfo GetDTMInfo (string devname, DeviceDescriptor devdesc, string datapath)
		{
			return (DtmConsts.GetDTMInfo (devname, devdesc, datapath));
		}

		#endregion

		#region IDtm2 implementation
		/// <summary>
		/// Explicit interface members only forward to the base implementation, so the COM interface
		/// and the class share one behaviour.
		/// </summary>
		bool IDtm2.Environment2 (string systemTag, IFdtContainer container, string frameInfo)
		{
			return (this.Environment2 (systemTag, container, frameInfo));
		}

		bool IDtm2.SetSystemGuiLabel(string systemGuiLabel)
		{
			return (this.SetSystemGuiLabel(systemGuiLabel));
		}
		#endregion
		#region IDtmInformation2 implementation		
		/// <summary>
		/// Forwards unchanged, so the request and the protocol id are interpreted by the base
		/// class.
		/// </summary>
		string IDtmInformation2.GetDeviceIdentificationInformation (string request, string protocolId)
		{
			return (this.GetDeviceIdentificationInformation (request, protocolId));
		}
		#endregion


	}
}
