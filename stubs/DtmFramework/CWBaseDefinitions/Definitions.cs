// Stand-in for the CodeWrights DTM framework's base definitions (CWBaseDefinitions), which are
// missing: the enums the DTM, its comm module and the protocol library use.
namespace CWBaseDefinitions
{
    #region Communication

    public enum COMMUNICATION_ERROR
    {
        NO_COMM_ERROR = 0,
        CE_NONE = NO_COMM_ERROR,
        ABORT,
        BUSY,
        DTM_SPECIFIC,
        INVALID_COMMUNICATION_REFERENCE,
        NO_CONNECTION,
        NO_PARALLEL_SERVICES,
        NO_PENDING_REQUEST,
        TIMEOUT,
        UNKNOWN_ERROR,
        CE_ERROR,
        CE_INIT_ERROR,
        CE_WRONG_NUMBYTE_REC
    }

    public enum FDT_STATE
    {
        FDT_STATE_CHECK_COMM,
        FDT_STATE_CONNECTION_ESTABLISHED,
        FDT_STATE_COMM_UP,
        FDT_STATE_CANCELLED_CHECK_COMM,
        FDT_STATE_COMM_DOWN
    }

    public enum COMMTYPE { POINT_TO_POINT }

    #endregion

    #region Data set

    public enum DATASET { DEVICE }

    /// <summary>
    /// ONLINE: a GUI control may change the item; ACCESS: locked, the control shows it only.
    /// </summary>
    public enum HANDLING { ONLINE, ACCESS }

    #endregion

    #region Catalogue

    public enum DTMACCESS { READ_WRITE }

    public enum LANGUAGE_ID { ENGLISH_US = 0x409, GERMAN_DE = 0x407 }

    public enum EXPORT { ONLINE }

    #endregion
}
