/*
 * Lists attached gateways by calling GatewayOpen first in GET_FIRST and then in GET_NEXT mode,
 * closing each returned handle at once. It keeps those whose returned mode is OUT_PLATFORM as
 * descriptions holding the reported name and a numbered label.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;

namespace SELBERO.PF.UCProgIrUSB.UCProgIr
{
    class UCProgIrDeviceDescription
    {
        static private object m_LockObject = new Object();
        /// <summary>
        /// The loop stops at the first result other than ERR_NONE or ERR_GATEWAY_IN_USE, so a busy
        /// gateway is still listed. An exception shows a message box, and the entries found so far
        /// are returned. The static lock keeps enumerations from interleaving.
        /// </summary>
        static public List<UCProgIrDeviceDescription> FactoryGetDeviceList()
        {
            List<UCProgIrDeviceDescription> ret = new List<UCProgIrDeviceDescription>();
            lock (m_LockObject)
            {
                try
                {
                    byte openMode = UCProgIrGatewayUSB.OPENMODE_IN_GET_FIRST;
                    while (true)
                    {
                        byte[] name = new byte[255];
                        UInt32 handle = 0;
                        UInt32 iret = UCProgIrGatewayUSB.GatewayOpen(ref handle, (byte)name.Length, name, ref openMode);
                        if (handle != 0)
                        {
                            UCProgIrGatewayUSB.GatewayClose(handle);
                        }
                        if (iret != UCProgIrGatewayUSB.ERR_NONE && iret != UCProgIrGatewayUSB.ERR_GATEWAY_IN_USE)
                        {
                            break; // error -> stop query
                        }

                        string sname = System.Text.Encoding.ASCII.GetString(name).TrimEnd('\0');
                        if(openMode == UCProgIrGatewayUSB.OPENMODE_OUT_PLATFORM)
                        {
                            // Numbers count accepted entries from 1, so the third platform gateway
                            // gets UC-PROG-IR-USB #3.
                            ret.Add(new UCProgIrDeviceDescription(ret.Count + 1, sname));
                        }
                        openMode = UCProgIrGatewayUSB.OPENMODE_IN_GET_NEXT;
                    }
                }
                catch (Exception exc)
                {
                    System.Windows.Forms.MessageBox.Show("Unexpected error in FactoryGetDeviceList: "+ exc.Message);
                }

            }

            return ret;
        }

        private UCProgIrDeviceDescription(int index, string name)
        {
            this.Name = name;
            this.SerialNumber = "UC-PROG-IR-USB #" + index.ToString();
        }

        public String Name { get; private set; }
        public String SerialNumber { get; private set; }
        /// <summary>
        /// The label depends on list position, not on the hardware.
        /// </summary>
        public String DisplayName { get { return this.SerialNumber; } }
    }
}
