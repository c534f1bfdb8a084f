/*
 * Exercises the UC-PROG-IR-USB DTM through TestFrame and DtmWithData: each test starts a DTM,
 * drives it by setting and reading named variables, changing the language or pressing buttons, and
 * then checks its catalogue data, labels, port list, documentation, registry marks and release.
 * DtmWithData.Create lets a test edit files in the data folder passed to its callback. The text
 * given to the TestFrame constructor or to TestFrame.SetDevice sets which adapters appear.
 * Disposing the frame ends each run.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using CWGenericBase;
using SELBERO.DTM.General;
using SELBERO.PF.UCProgIrUSB.DTM;
using Xunit;

namespace UCProgIrUSB.Tests
{
    public class DtmTests
    {
        [Fact]
        public void StartBuildsTheDataSetFromTheCatalogue()
        {
            using (TestFrame frame = new TestFrame())
            {
                // The name, version and function are expected to come from the catalogue, and the
                // DTM must hold exactly one channel.
                Assert.Equal("UC-PROG-IR-USB", frame.Get("VarDeviceName"));
                Assert.Equal("1.1.0.1", frame.Get("VarDtmVersion"));
                Assert.Equal("Infrared programming adapter", frame.Get("VarDeviceFunction"));
                Assert.Equal("UC-PROG-IR-USB", frame.Dtm.DtmDeviceName);
                Assert.Single(frame.Dtm.Channels);
            }
        }

        [Fact]
        public void InformationListsEachCatalogueDevice()
        {
            // The callback inserts a second Device element before the closing DeviceList tag, so
            // the catalogue lists two devices.
            DtmWithData dtm = DtmWithData.Create(folder =>
            {
                string list = File.ReadAllText(Path.Combine(folder, "DeviceList.xml"));
                list = list.Replace("</DeviceList>", "<Device Id=\"2\" DeviceName=\"UC-PROG-IR-USB 2\" IOLinkVendorId1=\"1\" IOLinkVendorId2=\"2\" IOLinkDeviceId1=\"3\" IOLinkDeviceId2=\"4\" IOLinkDeviceId3=\"5\"/></DeviceList>");
                File.WriteAllText(Path.Combine(folder, "DeviceList.xml"), list);
            });
            using (TestFrame frame = new TestFrame(dtm: dtm))
            {
                string info = dtm.GetInformation();
                Assert.Contains("DTM: UC-PROG-IR-USB\nVendor: Dordevel+Quadalio\nVersion: 1.1.0 (1.1.0.1) 2023-10-31\nDescription: Infrared programming adapter", info);
                Assert.Contains("DeviceType: UC-PROG-IR-USB; vendor Dordevel+Quadalio; manufacturerId 9121; deviceTypeId 258; version 1.1.0 2023-10-31; access READ_WRITE; "
                              + "busCategory B029D3CD-2147-4259-9950-926DB57E9323 UC-PROG-IR POINT_TO_POINT; languages ENGLISH_US GERMAN_DE; icon UCPROG1.ICO", info);
                // The expected ids of the added device equal its IOLink bytes read in order: 1 and
                // 2 give 0x0102 = 258, and 3, 4 and 5 give 0x030405 = 197637.
                Assert.Contains("DeviceType: UC-PROG-IR-USB 2; vendor Dordevel+Quadalio; manufacturerId 258; deviceTypeId 197637;", info);
                // The added device names no icon, so the text ends with an empty icon entry.
                Assert.EndsWith("icon \n", info);
            }
        }

        [Fact]
        public void IdentificationAnswersOnlyItsProtocol()
        {
            using (TestFrame frame = new TestFrame())
            {
                // Only the bus category GUID of this protocol yields a DeviceIdentification
                // element; a GUID that differs only in its first group yields none.
                Assert.Contains("manufacturerId=\"9121\" deviceTypeId=\"258\"", frame.Dtm.GetDeviceIdentificationInformation("", "B029D3CD-2147-4259-9950-926DB57E9323"));
                Assert.DoesNotContain("DeviceIdentification ", frame.Dtm.GetDeviceIdentificationInformation("", "00000000-2147-4259-9950-926DB57E9323"));
            }
        }

        [Fact]
        public void FunctionsOfferTheGuisAndTheHelpOfTheLanguage()
        {
            // A German help page is written into the data folder so that the help row can point at
            // it after the switch to 1031.
            DtmWithData dtm = DtmWithData.Create(folder => File.WriteAllText(Path.Combine(folder, "Help", "UCPROGIRUSB_407.htm"), "<html/>"));
            using (TestFrame frame = new TestFrame(dtm: dtm))
            {
                // Each function row is joined as id|label|target so it can be compared as one
                // string.
                string[] rows = dtm.GetFunctions().Select(row => string.Join("|", row)).ToArray();
                Assert.Equal("100|Configuration|PFUCPROGIrUsbDtm.ConfigurationControl", rows[0]);
                Assert.Equal("200|Monitor|PFUCPROGIrUsbDtm.MonitorControl", rows[1]);
                Assert.Equal("300|About|PFUCPROGIrUsbDtm.AboutControl", rows[2]);
                // Before any language change the help entry points at the 409 page, 409 being the
                // hex form of the English US language id 1033.
                Assert.Equal("190|Help|" + Path.Combine(DtmWithData.Folder, "Help/UCPROGIRUSB_409.htm"), rows[3]);
                // 1031 is German: the help path takes the 407 suffix and the About label is
                // translated.
                dtm.SetLanguage(1031);
                Assert.EndsWith("Help/UCPROGIRUSB_407.htm", dtm.GetFunctions()[3][2]);
                Assert.Equal("Über", dtm.GetFunctions()[2][1]);
                // Once the German page is deleted, setting the language again falls back to the
                // English page.
                File.Delete(Path.Combine(DtmWithData.Folder, "Help", "UCPROGIRUSB_407.htm"));
                dtm.SetLanguage(1031);
                Assert.EndsWith("Help/UCPROGIRUSB_409.htm", dtm.GetFunctions()[3][2]);
            }
        }

        [Fact]
        public void LanguageChangeRelabelsThePortList()
        {
            using (TestFrame frame = new TestFrame())
            {
                // The port list is rebuilt on each language change, so its first entry, the one
                // with the empty value, follows the language.
                frame.Dtm.SetLanguage(1031);
                Assert.StartsWith("=ersten verfügbaren Anschluss verwenden|", frame.Get("VarPortItems"));
                frame.Dtm.SetLanguage(1033);
                Assert.StartsWith("=use first available port|", frame.Get("VarPortItems"));
            }
        }

        [Fact]
        public void LabelsFallBackToEnglishThenToTheDefault()
        {
            // The German label file has one entry only, so every other key has to fall back.
            DtmWithData dtm = DtmWithData.Create(folder => File.WriteAllText(Path.Combine(folder, "Labels_407.txt"), "VarTag=Kennzeichen\n"));
            using (TestFrame frame = new TestFrame(dtm: dtm))
            {
                dtm.SetLanguage(1031);
                Assert.Equal("Kennzeichen", ((SELBERO.DTM.BusinessObject.BaseBo)dtm.BOModule).GetLangString("VarTag", "x"));
                // VarPort has no German entry here and falls back to the English label, while an
                // unknown key yields the default passed in.
                Assert.Equal("Port", ((SELBERO.DTM.BusinessObject.BaseBo)dtm.BOModule).GetLangString("VarPort", "x"));
                Assert.Equal("x", ((SELBERO.DTM.BusinessObject.BaseBo)dtm.BOModule).GetLangString("NoSuchKey", "x"));
                // For a known key the label text replaces the default, and the result shows that
                // the parameter text P %2 is inserted without being expanded again.
                Assert.Equal("The communication device P %2 was not found.", ToolFunctions.GetLabel(dtm.Resource, "GLOBAL", "MsgCommunicatonDeviceNotFound", "", "P %2|Q", false));
                // For an unknown key the default text is used, and parameters are matched by
                // number rather than by position: %2 gets Q and %1 gets P.
                Assert.Equal("a Q b P", ToolFunctions.GetLabel(dtm.Resource, "GLOBAL", "NoSuchKey", "a %2 b %1", "P|Q", false));
            }
        }

        [Fact]
        public void ToByteReadsDecimalAndHex()
        {
            // Plain digits are read as decimal and a 0x or 0X prefix as hex, so 0xA1 gives 161,
            // while bare hex digits throw FormatException.
            Assert.Equal(35, ToolFunctions.ToByte("35"));
            Assert.Equal(0xA1, ToolFunctions.ToByte("0xA1"));
            Assert.Equal(0xA1, ToolFunctions.ToByte("0XA1"));
            Assert.Throws<FormatException>(() => ToolFunctions.ToByte("A1"));
        }

        [Fact]
        public void PortListMarksTheChosenPortNotAvailable()
        {
            // Two adapters give two numbered ports after the entry with the empty value, which
            // means the first available port.
            using (TestFrame frame = new TestFrame("adapter A1\nadapter A2\n"))
            {
                Assert.Equal("=use first available port|UC-PROG-IR-USB #1=UC-PROG-IR-USB #1|UC-PROG-IR-USB #2=UC-PROG-IR-USB #2|", frame.Get("VarPortItems"));
                // Port #2 is chosen, then the list shrinks to one adapter and the refresh is
                // pressed; #2 stays in the list, is moved first and is marked NOT AVAILABLE, and
                // the documentation shows the same mark.
                frame.Set("VarPort", "UC-PROG-IR-USB #2");
                TestFrame.SetDevice("adapter A1\n");
                frame.Set("ButtonRefreshUSBPorts", 1);
                Assert.Equal("=use first available port|UC-PROG-IR-USB #2=UC-PROG-IR-USB #2 (NOT AVAILABLE)|UC-PROG-IR-USB #1=UC-PROG-IR-USB #1|", frame.Get("VarPortItems"));
                Assert.Contains("      Port\n        Port: UC-PROG-IR-USB #2 (NOT AVAILABLE)\n", frame.Dtm.GetDocumentation());
            }
        }

        [Fact]
        public void DefaultButtonResetsTheSettingsOnYesOnly()
        {
            using (TestFrame frame = new TestFrame())
            {
                frame.Set("VarTag", "T-100");
                frame.Set("VarPort", "UC-PROG-IR-USB #1");
                // The queued false answers the confirmation question with no, so the tag must stay
                // unchanged; the next queued true lets the reset happen.
                frame.Answers.Enqueue(false);
                frame.Set("ButtonDefault", 1);
                Assert.Equal("Reset all settings of the DTM to their defaults?", frame.Messages.Single());
                Assert.Equal("T-100", frame.Get("VarTag"));
                frame.Answers.Enqueue(true);
                frame.Set("ButtonDefault", 1);
                // The reset empties the user settings, but the device name from the catalogue
                // stays.
                Assert.Equal("", frame.Get("VarTag"));
                Assert.Equal("", frame.Get("VarPort"));
                Assert.Equal("UC-PROG-IR-USB", frame.Get("VarDeviceName"));
            }
        }

        [Fact]
        public void PrintDocumentsTheMenusWithLabelsAndValues()
        {
            using (TestFrame frame = new TestFrame())
            {
                frame.Set("VarTag", "T-100");
                // The documentation indents two spaces per menu level and prints each variable as
                // label: value; an empty port prints the label of the first-available entry.
                Assert.Equal("Configuration\n  Device information\n    DTM information\n      Manufacturer: Dordevel+Quadalio\n      Device type: UC-PROG-IR\n"
                           + "      Function: Infrared programming adapter\n      Part number: \n    Configuration\n      User specific information\n        Tag: T-100\n"
                           + "      Port\n        Port: use first available port\n", frame.Dtm.GetDocumentation());
            }
        }

        [Fact]
        public void RegistrationWritesAndRemovesTheMarks()
        {
            // The DTM class and the three GUI controls each carry a Guid attribute and static
            // register and unregister methods.
            Type[] types = { typeof(DtmMain), typeof(SELBERO.PF.UCProgIrUSB.UI.Container.ctrlConfiguration), typeof(SELBERO.PF.UCProgIrUSB.UI.Container.ctrlMonitor), typeof(SELBERO.PF.UCProgIrUSB.UI.Container.ctrlAbout) };
            // Registering runs for all types before unregistering, so each key is first expected
            // to exist and then expected to be gone.
            foreach (bool register in new[] { true, false })
            {
                foreach (Type type in types)
                {
                    string guid = ((GuidAttribute)Attribute.GetCustomAttribute(type, typeof(GuidAttribute))).Value;
                    MethodInfo method = type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                        .Single(m => m.IsDefined(register ? typeof(ComRegisterFunctionAttribute) : typeof(ComUnregisterFunctionAttribute), false));
                    // The DtmMain method takes a registry key name under HKEY_CLASSES_ROOT, while
                    // the control methods take their Type.
                    method.Invoke(null, new object[] { type == typeof(DtmMain) ? (object)("HKEY_CLASSES_ROOT\\CLSID\\{" + guid + "}") : type });
                    // The current user's classes key for the GUID is opened; whether it exists
                    // must match the register flag.
                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Classes\\CLSID\\{" + guid + "}"))
                    {
                        Assert.Equal(register, key != null);
                    }
                }
            }
        }

        [Fact]
        public void ReleaseClosesTheAdapterForTheNextDtm()
        {
            using (TestFrame frame = new TestFrame())
            {
                // ReleaseDtm must return true after a connection, and the release must close the
                // adapter.
                Assert.Contains("ConnectResponse", frame.Connect());
                Assert.True(frame.Dtm.ReleaseDtm());
            }
            using (TestFrame frame = new TestFrame())
            {
                frame.Connect();
                // A second DTM can connect and read only if the first one closed the adapter; the
                // read must return the bytes 0x23 and 0xA1.
                Assert.Equal(new byte[] { 0x23, 0xA1 }, frame.Read(11).DataResponse);
            }
        }
    }
}
