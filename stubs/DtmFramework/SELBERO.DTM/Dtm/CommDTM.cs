// Stand-in for the maker's DTM base library SELBERO.DTM.Dtm (missing): the base of a
// communication DTM, which must name its channels, its device catalogue and catalogue entries.
using CWBaseDefinitions;
using CWGenericBase;
using SELBERO.DTM.DeviceDescription;

namespace SELBERO.DTM.Dtm
{
    public abstract class CommDTM : CWBaseDTM
    {
        protected abstract override bool InitializeChannels(string deviceName);

        protected abstract override DeviceDescriptorList NewDeviceDescriptorList(string datapath);

        protected abstract override DeviceTypeInfo GetDTMInfo(string devname, DeviceDescriptor devdesc, string datapath);

        protected void AddChannel(CWChannel channel)
        {
            RegisterChannel(channel);
        }
    }
}
