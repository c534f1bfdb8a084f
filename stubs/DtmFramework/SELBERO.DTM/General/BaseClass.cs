// Stand-in for the maker's DTM base library SELBERO.DTM.General (missing): the disposable base
// class with a tracer, the stopwatch, the FDT XML helpers and the communication error constant.
using System;
using System.Diagnostics;
using System.Xml;
using CWBaseDefinitions;
using CWGenericBase;

namespace SELBERO.DTM.General
{
    public class BaseClass : IDisposable
    {
        #region Fields

        private CWTracer m_Tracer;
        #endregion

        #region Constructor

        public BaseClass(CWTracer tracer)
        {
            m_Tracer = (tracer != null) ? tracer : new CWTracer();
        }
        #endregion

        #region Dispose

        public void Dispose()
        {
            if (!IsDisposed)
            {
                IsDisposed = Dispose(true);
            }
        }

        /// <summary>
        /// True when everything was released.
        /// </summary>
        protected virtual bool Dispose(bool disposing)
        {
            return true;
        }
        #endregion

        #region Properties

        public CWTracer Tracer { get { return m_Tracer; } }

        public bool IsDisposed { get; private set; }
        #endregion
    }

    public class PerformanceTime
    {
        private Stopwatch m_Watch = new Stopwatch();

        public void SetStart()
        {
            m_Watch.Restart();
        }

        /// <summary>
        /// Milliseconds since SetStart.
        /// </summary>
        public double TimeElapstMS { get { return m_Watch.Elapsed.TotalMilliseconds; } }
    }

    public class XmlFdtDocument : XmlDocument
    {
    }

    /// <summary>
    /// Parses an FDT XML message (throws on bad XML) and answers XPath queries with the prefix x
    /// for the root's default namespace and the root's own prefixes (fdt).
    /// </summary>
    public class XmlSeeker
    {
        private XmlDocument m_Document = new XmlDocument();
        private XmlNamespaceManager m_NsMgr;

        public XmlSeeker(string xml)
        {
            m_Document.LoadXml(xml);
            m_NsMgr = new XmlNamespaceManager(m_Document.NameTable);
            BaseFunctions.InitializeXMLNSManager(ref m_NsMgr, m_Document.DocumentElement, "x");
        }

        public XmlNode SelectSingleNode(string xpath)
        {
            return m_Document.SelectSingleNode(xpath, m_NsMgr);
        }
    }

    public static class DtmCommError
    {
        public const COMMUNICATION_ERROR CommunicationErrorNone = COMMUNICATION_ERROR.NO_COMM_ERROR;
    }
}
