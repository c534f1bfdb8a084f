/*
 * Writes timestamped debug lines to a log file named after the running application, in a fixed
 * temp directory. The static constructor builds the path and deletes any previous log, and all
 * file work is serialised on one lock. Log calls are compiled in only under DEBUG, and any file
 * failure turns logging off for the rest of the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace SELBERO.PROTOCOL.UCPROGIR.Genral
{
    public class clsSimpleDebug
    {
        /// <summary>
        /// Shared lock object for the static constructor and every Log call.
        /// </summary>
        static private Object m_LockObject;

        /// <summary>
        /// Goes false for good after the first failed setup or write; nothing sets it back to true.
        /// </summary>
        static private bool m_LogAvailable;
        static private string m_LogFile;

        #region constructor

        //-----------------------------------------------------------------------------
        static clsSimpleDebug()
        {
            m_LockObject = new Object();

            m_LogAvailable = false;
            m_LogFile = "";

            lock (m_LockObject)
            {
                try
                {
                    // The file name is the app domain's friendly name with its extension replaced,
                    // e.g. "Tool.exe" becomes "Tool.LOG".
                    m_LogFile = Path.Combine(@"C:\TEMP",System.IO.Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName) + ".LOG");
                    // Deleting the old log starts each run with an empty file; if the path or
                    // delete fails, logging stays disabled.
                    File.Delete(m_LogFile);
                    m_LogAvailable = true;
                }
                catch
                {
                    m_LogAvailable = false;
                }
            }
        }

        //-----------------------------------------------------------------------------
        [Conditional("DEBUG")]
        //-----------------------------------------------------------------------------
        static public void Log(string data)
        {
            if (m_LogAvailable)
            {
                lock (m_LockObject)
                {
                    String strStackInfo = "";
                    try
                    {
                        // Frame 1 is the method that called Log, so each line is prefixed with
                        // that caller's class and method name; if this lookup fails the prefix is
                        // left out.
                        StackFrame stackFrame = new StackFrame(1);
                        MethodBase method = stackFrame.GetMethod();
                        strStackInfo = method.ReflectedType.Name + "->" + method.Name + ": ";
                    }
                    catch
                    { }

                    try
                    {
                        using (StreamWriter w = File.AppendText(m_LogFile))
                        {
                            // WriteLine already ends the line, so the added NewLine leaves a blank
                            // line after every entry.
                            w.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "-: " + strStackInfo + data + Environment.NewLine);
                        }
                    }
                    catch
                    {
                        m_LogAvailable = false;
                    }
                }
            }
        }

        #endregion constructor
    }
}
