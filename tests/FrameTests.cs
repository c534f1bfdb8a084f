/*
 * Runs the frame program as its own mono process in the test assembly folder, feeds it commands on
 * standard input and checks its output from start through release.
 */
using System.Diagnostics;
using System.IO;
using Xunit;

namespace UCProgIrUSB.Tests
{
    public class FrameTests
    {
        /// <summary>
        /// The start: the frame stand-in creates the DTM, talks to the device and ends by itself
        /// once the DTM is released.
        /// </summary>
        [Fact]
        public void FrameStartsTheDtmAndEndsAfterRelease()
        {
            // The default device is set before the process starts.
            TestFrame.SetDevice(TestFrame.DefaultDevice);
            ProcessStartInfo start = new ProcessStartInfo("mono", "FdtFrame.exe");
            start.WorkingDirectory = Path.GetDirectoryName(typeof(FdtFrame.Frame).Assembly.Location);
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            using (Process frame = Process.Start(start))
            {
                frame.StandardInput.Write("start\nconnect\nread 11\nrelease\nquit\n");
                // Closing the input ends the command stream, and all output is read before
                // waiting, so a full pipe cannot block the process.
                frame.StandardInput.Close();
                string output = frame.StandardOutput.ReadToEnd();
                // The process must end by itself within 30 seconds.
                Assert.True(frame.WaitForExit(30000));
                Assert.StartsWith("started: UC-PROG-IR-USB, Environment2 True, SetSystemGuiLabel True, channel UC-PROG-IR\n", output);
                Assert.Contains("\nread 11: 23 A1\n", output);
                Assert.EndsWith("release True\nquit\n", output);
            }
        }
    }
}
