// Stand-in for the maker's DTM base library SELBERO.DTM.Topology (missing): the device indexes
// a scan reads, the same as the protocol's vendor and device id indexes.
namespace SELBERO.DTM.Topology
{
    public enum IndexDeviceCharacteristics
    {
        ManufacturerIdentification = 0x0B,
        DeviceIdentification = 0x0C
    }
}
