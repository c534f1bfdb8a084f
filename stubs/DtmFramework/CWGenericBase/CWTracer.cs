// Stand-in for the CodeWrights tracer (missing framework): writes lines naming the calling method
// to System.Diagnostics.Trace.
using System;
using System.Diagnostics;

namespace CWGenericBase
{
    public enum TRACE_MODULE { DTM, USER5, TM_DTM_COMM }

    public class CWTracer
    {
        #region Methods

        public void TraceIn()
        {
            Trace.WriteLine("-> " + Caller());
        }

        public void TraceOut()
        {
            Trace.WriteLine("<- " + Caller());
        }

        public void Exception(TRACE_MODULE module, Exception ex)
        {
            Trace.WriteLine("!! " + module.ToString() + " " + Caller() + ": " + ex.ToString());
        }

        private static string Caller()
        {
            System.Reflection.MethodBase method = new StackFrame(2).GetMethod();
            return (method == null) ? "?" : method.ReflectedType.Name + "." + method.Name;
        }
        #endregion
    }
}
