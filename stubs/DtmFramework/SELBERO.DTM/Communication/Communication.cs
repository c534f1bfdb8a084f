// Stand-in for the maker's DTM base library SELBERO.DTM.Communication (missing): the transaction
// type, the callback a device DTM gets responses on, and the connect validator's base.
using System;
using CWGenericBase;
using SELBERO.DTM.General;

namespace SELBERO.DTM.Communication
{
    public class TransactionInfo : BaseTransactionInfo
    {
    }

    public interface ITransactionCallback
    {
        void OnTransactionResponse(BaseTransactionInfo TInfo);
    }

    /// <summary>
    /// Base of the checks a device DTM runs after connecting: it sends GetValidationTransactions
    /// as one block, hands each response to OnTransactionResponse, and the verdict comes from
    /// OnValidateFinished through ValidateFinished.
    /// </summary>
    public abstract class ConnectValidator : BaseClass, ITransactionCallback
    {
        #region Constructor

        protected ConnectValidator(CWBaseDTM dtm)
            : base(dtm.Tracer)
        {
        }
        #endregion

        #region Events

        /// <summary>
        /// Raised with true when the device is accepted, false when it is rejected.
        /// </summary>
        public event Action<bool> ValidateFinished;
        #endregion

        #region Methods

        public abstract TransactionQueue GetValidationTransactions();

        public abstract void OnTransactionBlockStateChange(TransactionBlock TBlock, TBLOCK_STATE blockState);

        public abstract void OnTransactionResponse(BaseTransactionInfo TInfo);

        protected void OnValidateFinished(bool valid)
        {
            Action<bool> handler = ValidateFinished;
            if (handler != null)
            {
                handler(valid);
            }
        }
        #endregion
    }
}
