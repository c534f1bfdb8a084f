// Stand-in for the FDT 1.x interfaces (Jigfdt.Fdt100), which are missing: only the interfaces and
// members that the DTM implements or calls, between the frame, the DTM and a child DTM.
namespace Jigfdt.Fdt100
{
    /// <summary>
    /// The frame application as the DTM sees it.
    /// </summary>
    public interface IFdtContainer
    {
        /// <summary>
        /// System tags of the child nodes the frame holds under a channel of a DTM.
        /// </summary>
        string[] GetChildNodes(string systemTag, string channelPath);

        void OnErrorMessage(string systemTag, string message);

        void OnScanResponse(string systemTag, string invokeId, string response);

        /// <summary>
        /// A yes/no question to the user; true means yes.
        /// </summary>
        bool UserDialog(string systemTag, string question);
    }

    public interface IDtm2
    {
        bool Environment2(string systemTag, IFdtContainer container, string frameInfo);

        bool SetSystemGuiLabel(string systemGuiLabel);
    }

    public interface IDtmInformation2
    {
        string GetDeviceIdentificationInformation(string request, string protocolId);
    }

    public interface IFdtChannelScan
    {
        bool ScanRequest(string invokeId, string request);

        bool CancelAction(string invokeId);
    }

    /// <summary>
    /// What a child DTM calls on the channel of its parent communication DTM.
    /// </summary>
    public interface IFdtCommunication
    {
        bool ConnectRequest(IFdtCommunicationEvents callback, string invokeId, string protocolId, string request);

        bool DisconnectRequest(string invokeId, string communicationReference);

        bool TransactionRequest(string invokeId, string request);
    }

    /// <summary>
    /// The child DTM's side: the channel answers every request here.
    /// </summary>
    public interface IFdtCommunicationEvents
    {
        void OnConnectResponse(string invokeId, string response);

        void OnDisconnectResponse(string invokeId, string response);

        void OnTransactionResponse(string invokeId, string response);
    }
}
