/*
 * Pairs a UC-PROG-IR transaction with the delegate that should receive it when its response
 * arrives; both values are fixed at construction.
 */
using System;
using SELBERO.DTM.Communication;

namespace SELBERO.PROTOCOL.UCPROGIR.Communication
{
    public class UCProgIrTransactionData
    {
        public UCProgIrTransactionData(UCProgIrBaseTransactionInfo info,Action<UCProgIrBaseTransactionInfo> responsedelegate) 
        {
            this.Info = info;
            this.ResponsDelegate = responsedelegate;
        }

        public UCProgIrBaseTransactionInfo Info { get; private set; }

        /// <summary>
        /// Takes the same transaction object type as Info, so the handler is handed the completed
        /// transaction.
        /// </summary>
        public Action<UCProgIrBaseTransactionInfo> ResponsDelegate { get; private set; }
    }
}
