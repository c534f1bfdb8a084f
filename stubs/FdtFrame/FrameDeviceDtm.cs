// Part of the FDT frame stand-in: the frame playing a device DTM under the UC-PROG-IR-USB DTM's
// channel, with a comm module that sends its requests through that channel.
using System.IO;
using CWGenericBase;

namespace FdtFrame
{
    /// <summary>
    /// The device DTM's comm module: its disconnect goes through the parent channel.
    /// </summary>
    class FrameDeviceComm : CWBaseComm
    {
        private Frame m_Frame;

        public FrameDeviceComm(Frame frame)
        {
            m_Frame = frame;
        }

        public override bool DisconnectRequest()
        {
            return m_Frame.Disconnect();
        }
    }

    /// <summary>
    /// A device DTM for one UC-PROG-IR device; its labels are the protocol library's.
    /// </summary>
    class FrameDeviceDtm : CWBaseDTM
    {
        public FrameDeviceDtm(Frame frame, string commref)
        {
            DtmDeviceName = "UC-PROG-IR";
            CommModule = new FrameDeviceComm(frame);
            CommModule.CommunicationReference = commref;
        }

        public override string DtmDataPath
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(FrameDeviceDtm).Assembly.Location), "ProtocolData"); }
        }
    }
}
