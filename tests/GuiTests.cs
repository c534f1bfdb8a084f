/*
 * Drives the configuration, monitor and about controls inside a shown Form, wired to a DtmMain
 * through a TestFrame, and checks both what they display and what reaches the DTM's data items.
 * Show attaches a control to the frame's DTM and pumps messages. All, Texts and Nodes walk the
 * control tree and the tree-view nodes depth-first, so tests can pick controls by type, text or
 * order. Pump is called after each action so that queued UI work runs before the next assertion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SELBERO.BaseUI.Container;
using SELBERO.PF.UCProgIrUSB.UI.Container;
using Xunit;

namespace UCProgIrUSB.Tests
{
    /// <summary>
    /// Each GUI created as the frame does, attached to a started DTM and shown in a window.
    /// </summary>
    public class GuiTests
    {
        [Fact]
        public void ConfigurationShowsAndWritesTheDataItems()
        {
            using (TestFrame frame = new TestFrame("adapter A1\n"))
            using (Form form = Show(frame, new ctrlConfiguration()))
            {
                // Single throws unless exactly one visible TreeView exists, so this also checks
                // that the control shows only one tree.
                TreeView tree = All<TreeView>(form).Single();
                // Nodes flattens parents before their children, so this expected list also fixes
                // the nesting order.
                Assert.Equal(new[] { "Information", "Device information", "DTM information", "Configuration" }, Nodes(tree.Nodes).Select(n => n.Text));
                Assert.Contains("Project/T1", Texts(form));
                Assert.Contains("UC-PROG-IR-USB", Texts(form));

                // Index 1 in the flattened order is "Device information".
                tree.SelectedNode = Nodes(tree.Nodes).ElementAt(1);
                Pump();
                // All yields controls in collection order rather than layout order, so the boxes
                // are sorted by the Top of each box's parent to get them top to bottom.
                TextBox[] boxes = All<TextBox>(form).OrderBy(b => b.Parent.Top).ToArray();
                Assert.Equal(new[] { "Dordevel+Quadalio", "UC-PROG-IR", "Infrared programming adapter", "", "" }, boxes.Select(b => b.Text));
                // Only the fifth box is editable, which is why index 4 is the one written below.
                Assert.Equal(new[] { true, true, true, true, false }, boxes.Select(b => b.ReadOnly));
                boxes[4].Text = "T-7";
                // OnKeyDown is protected, so reflection raises the Enter key as a user would;
                // VarTag is expected to hold the text only after this.
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(boxes[4], new object[] { new KeyEventArgs(Keys.Enter) });
                Assert.Equal("T-7", frame.Get("VarTag"));

                // Index 3 in the flattened order is "Configuration".
                tree.SelectedNode = Nodes(tree.Nodes).ElementAt(3);
                Pump();
                ComboBox ports = All<ComboBox>(form).Single();
                // The device file lists one adapter, so the list holds the fixed first entry plus
                // one port.
                Assert.Equal(new[] { "use first available port", "UC-PROG-IR-USB #1" }, ports.Items.Cast<object>().Select(i => i.ToString()));
                ports.SelectedIndex = 1;
                Assert.Equal("UC-PROG-IR-USB #1", frame.Get("VarPort"));
                // Two adapters are now listed, so the rescan gives the fixed entry plus two ports,
                // 3 items in all.
                TestFrame.SetDevice("adapter A1\nadapter A2\n");
                All<Button>(form).Single(b => b.Text == "Read USB ports").PerformClick();
                Pump();
                Assert.Equal(3, ports.Items.Count);

                // Once connected, choosing a port and rescanning are both expected to be disabled.
                frame.Connect();
                Pump();
                Assert.False(ports.Enabled);
                Assert.False(All<Button>(form).Single(b => b.Text == "Read USB ports").Enabled);
            }
        }

        [Fact]
        public void MonitorListsEachLogLine()
        {
            using (TestFrame frame = new TestFrame())
            using (Form form = Show(frame, new ctrlMonitor()))
            {
                ListBox log = All<ListBox>(form).Single();
                frame.Connect();
                // A read of index 11 (0x0B) should log one write line and one read line.
                frame.Read(11);
                // Pumps for up to five seconds until both lines are listed, instead of assuming
                // they are there as soon as Read returns.
                DateTime end = DateTime.Now.AddSeconds(5);
                while (log.Items.Count < 2 && DateTime.Now < end)
                {
                    Pump();
                }
                Assert.Equal(new[] { "Write: 44 0B 00 4F", "Read: 44 0B 02 23 A1 CF" }, log.Items.Cast<object>().Select(i => i.ToString()));
                All<Button>(form).Single(b => b.Text == "Clear").PerformClick();
                Assert.Empty(log.Items);
            }
        }

        [Fact]
        public void AboutShowsTheDtmInformationInTheLanguage()
        {
            using (TestFrame frame = new TestFrame())
            using (Form form = Show(frame, new ctrlAbout()))
            {
                string[] texts = Texts(form).ToArray();
                Assert.Contains("1.1.0.1", texts);
                Assert.Contains("DTM version", texts);
                Assert.Contains("© 2023 Example Devices", texts);
                // 1031 is the Windows locale ID for German, and the texts below are the German
                // ones.
                frame.Dtm.SetLanguage(1031);
                Pump();
                Assert.Contains("DTM-Version", Texts(form));
                Assert.Contains("Infrarot-Programmieradapter", Texts(form));
            }
        }

        /// <summary>
        /// The GUI label is set before attaching, so "Project/T1" is what the control picks up.
        /// </summary>
        static Form Show(TestFrame frame, FDTBaseContainerControl control)
        {
            frame.Dtm.SetSystemGuiLabel("Project/T1");
            Form form = new Form();
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            control.AttachDtm(frame.Dtm);
            form.Show();
            Pump();
            return form;
        }

        static void Pump()
        {
            for (int i = 0; i < 5; i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Recursive depth-first search. Control.Visible is false whenever an ancestor is hidden,
        /// so hidden subtrees yield nothing even though they are still searched.
        /// </summary>
        static IEnumerable<T> All<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                if (child is T && child.Visible)
                {
                    yield return (T)child;
                }
                foreach (T inner in All<T>(child))
                {
                    yield return inner;
                }
            }
        }

        /// <summary>
        /// Takes in every visible control, containers included, so Contains checks match labels,
        /// boxes and buttons alike.
        /// </summary>
        static IEnumerable<string> Texts(Control parent)
        {
            return All<Control>(parent).Select(c => c.Text);
        }

        static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
        {
            // Each node is followed by all of its descendants, in pre-order.
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));
        }
    }
}
