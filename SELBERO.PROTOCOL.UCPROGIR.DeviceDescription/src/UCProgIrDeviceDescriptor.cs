/*
 * Reads five optional IO-Link identifier bytes from a device XML element into a descriptor
 * subclass, and supplies a matching list type. The list overrides the NewDeviceDescriptor factory
 * so that it yields this descriptor type, passing the element, directory and id straight through.
 * After construction the bytes are exposed only through read-only properties.
 */
using System.Xml;
using System.Runtime.InteropServices;

using SELBERO.DTM.General;
using SELBERO.DTM.DeviceDescription;


namespace SELBERO.PROTOCOL.UCPROGIR.DeviceDescription
{
	[ComVisible(false)]
	public class UCProgIrDeviceDescriptor : DeviceDescriptor
    {
		/// <summary>
		/// Each ID field keeps its default of 0 when its attribute is absent from the element.
		/// </summary>
		private byte	m_IoLinkVendorId1;
		private byte	m_IoLinkVendorId2;
		private byte	m_IoLinkDeviceId1;
		private byte	m_IoLinkDeviceId2;
		private byte	m_IoLinkDeviceId3;

		public UCProgIrDeviceDescriptor( XmlElement deviceelement, string datapath, string id ) : base ( deviceelement, datapath, id ) 
		{
			// Each attribute is checked for presence before parsing, so a missing attribute leaves
			// its field untouched instead of converting empty text.
			if (deviceelement.HasAttribute("IOLinkVendorId1"))
			{
				m_IoLinkVendorId1 = ToolFunctions.ToByte(deviceelement.GetAttribute("IOLinkVendorId1"));
			}
			if (deviceelement.HasAttribute("IOLinkVendorId2"))
			{
				m_IoLinkVendorId2 = ToolFunctions.ToByte(deviceelement.GetAttribute("IOLinkVendorId2"));
			}
			if (deviceelement.HasAttribute("IOLinkDeviceId1"))
			{
				m_IoLinkDeviceId1 = ToolFunctions.ToByte(deviceelement.GetAttribute("IOLinkDeviceId1"));
			}
			if (deviceelement.HasAttribute("IOLinkDeviceId2"))
			{
				m_IoLinkDeviceId2 = ToolFunctions.ToByte(deviceelement.GetAttribute("IOLinkDeviceId2"));
			}
			if (deviceelement.HasAttribute("IOLinkDeviceId3"))
			{
				m_IoLinkDeviceId3 = ToolFunctions.ToByte(deviceelement.GetAttribute("IOLinkDeviceId3"));
			}
		}
        /// <summary>
        /// Holds no resources of its own, so it returns true at once without calling the base
        /// implementation.
        /// </summary>
        protected override bool Dispose( bool disposing )
        {
            return true;
        }

		/// <summary>
		/// The values are fixed once the constructor finishes, because no setters exist.
		/// </summary>
		public byte IoLinkVendorId1		{	get { return m_IoLinkVendorId1;	}	}
		public byte IoLinkVendorId2		{	get { return m_IoLinkVendorId2;	}	}
		public byte IoLinkDeviceId1		{	get { return m_IoLinkDeviceId1;	}	}
		public byte IoLinkDeviceId2		{	get { return m_IoLinkDeviceId2;	}	}
		public byte IoLinkDeviceId3		{	get { return m_IoLinkDeviceId3;	}	}
	}


    [ComVisible(false)] 
    public class UCProgIrDeviceDescriptorList : DeviceDescriptorList
    {
        /// <summary>
        /// The list directory given here becomes the data path passed to each descriptor built by
        /// the factory below.
        /// </summary>
        public UCProgIrDeviceDescriptorList( string devicelistdir ) : base( devicelistdir, null, true ){}

		protected override DeviceDescriptor NewDeviceDescriptor( XmlElement element, string devicelistdir, string id )
		{
			return new UCProgIrDeviceDescriptor( element, devicelistdir, id );
		}
	}
}
