// Stand-in for the CodeWrights transaction types (missing framework): what a transaction and a
// connection carry, and the queue and block a connect validator works with.
using System.Collections.Generic;
using CWBaseDefinitions;

namespace CWGenericBase
{
    public class BaseTransactionInfo
    {
        public BaseTransactionInfo()
        {
            CommError = COMMUNICATION_ERROR.NO_COMM_ERROR;
            FieldbusFrameRequest = "";
            FieldbusFrameResponse = "";
        }

        public string CommRef { get; set; }
        public string InvokeID { get; set; }
        public COMMUNICATION_ERROR CommError { get; set; }
        public string FieldbusFrameRequest { get; set; }
        public string FieldbusFrameResponse { get; set; }
    }

    public class BaseConnectInfo
    {
        public string CommRef { get; set; }
    }

    public class TransactionQueue : Queue<BaseTransactionInfo>
    {
    }

    public enum TBLOCK_STATE { TBLOCK_RUNNING, TBLOCK_FINISHED }

    /// <summary>
    /// A block of transactions sent one after the other; State follows them.
    /// </summary>
    public class TransactionBlock
    {
        public TransactionBlock(TransactionQueue transactions)
        {
            Transactions = transactions;
            State = TBLOCK_STATE.TBLOCK_RUNNING;
        }

        public TransactionQueue Transactions { get; private set; }
        public TBLOCK_STATE State { get; set; }
    }
}
