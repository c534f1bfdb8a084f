// Stand-in for XPComponent's custom SDK manager (missing): the DTM only creates it and adds it to
// its components.
namespace XPComponent.CustomSDK1Manager
{
    public class XPCustomManager
    {
        public XPCustomManager()
        {
        }
    }
}
