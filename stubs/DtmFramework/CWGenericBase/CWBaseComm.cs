// Stand-in for the CodeWrights communication module bases (missing framework): the comm module
// of a DTM, its communication reference and the FDT state changes it reports to the BO.
using CWBaseDefinitions;

namespace CWGenericBase
{
    public class CWBaseComm
    {
        #region Constructor

        public CWBaseComm()
        {
            CommunicationReference = "";
        }
        #endregion

        #region Properties

        /// <summary>
        /// The reference of the connection a child holds; "" when there is none.
        /// </summary>
        public string CommunicationReference { get; set; }

        public CWBaseDTM DTMModule { get; internal set; }

        public CWBaseBusinessObject BOModule { get; internal set; }
        #endregion

        #region Methods

        public virtual bool ConnectRequest()
        {
            return false;
        }

        public virtual bool DisconnectRequest()
        {
            return false;
        }

        protected virtual void OnInitialized()
        {
        }

        protected virtual void OnRelease()
        {
        }

        internal void Initialize()
        {
            OnInitialized();
        }

        internal void Release()
        {
            OnRelease();
        }
        #endregion
    }

    public class CommConfiguration
    {
        public bool DirectConnect { get; set; }
    }

    public class CWBaseCommunicationComm : CWBaseComm
    {
        #region Fields

        private CWTracer m_Tracer = new CWTracer();
        #endregion

        #region Constructor

        public CWBaseCommunicationComm(bool reserved)
        {
            Configuration = new CommConfiguration();
        }
        #endregion

        #region Properties

        public CommConfiguration Configuration { get; private set; }

        /// <summary>
        /// The DTM's tracer once the comm module belongs to a DTM.
        /// </summary>
        public CWTracer Tracer { get { return (DTMModule != null) ? DTMModule.Tracer : m_Tracer; } }

        public FDT_STATE State { get; private set; }
        #endregion

        #region Methods

        /// <summary>
        /// Keeps the state; communication up and down are passed on to the business object.
        /// </summary>
        protected void FDTStateChangeRequest(FDT_STATE state)
        {
            State = state;
            if (BOModule != null)
            {
                if (state == FDT_STATE.FDT_STATE_COMM_UP)
                {
                    BOModule.CommunicationSet();
                }
                else if (state == FDT_STATE.FDT_STATE_COMM_DOWN)
                {
                    BOModule.CommunicationReleased();
                }
            }
        }
        #endregion
    }
}
