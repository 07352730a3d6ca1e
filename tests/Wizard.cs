using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DradaVio.Tests
{
    /// <summary>
    /// Drives the form as Program creates it, shown, through its buttons and boxes, from the test
    /// exe's folder, where the build puts apps/legacy, assets and the stand-ins as runtime/sdk.
    /// </summary>
    internal sealed class Wizard : IDisposable
    {
        public static readonly string Root = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
        public static readonly string Home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        public static readonly string Tools = Path.Combine(Root, "runtime", "sdk", "tools");
        public readonly InstallerForm Form;

        public Wizard()
        {
            // The form reads the home folder; the test command points HOME at a new temporary one.
            Assert.StartsWith(Path.GetTempPath(), Home + Path.DirectorySeparatorChar);
            foreach (string dir in new[] { "logs", "output", Path.Combine("runtime", "sdk-data") })
                if (Directory.Exists(Path.Combine(Root, dir))) Directory.Delete(Path.Combine(Root, dir), true);
            foreach (string state in Directory.GetFiles(Tools, "*.state")) File.Delete(state);
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Form = new InstallerForm();
            Form.Show();
            Application.DoEvents();
        }

        public IEnumerable<Control> All(Control parent = null)
        {
            foreach (Control child in (parent ?? Form).Controls)
            {
                yield return child;
                foreach (Control inner in All(child)) yield return inner;
            }
        }

        public bool Shows(string text) { return All().Any(c => c.Visible && c.Text == text); }
        public T Find<T>() where T : Control { return All().OfType<T>().Single(); }
        public string Log { get { return File.ReadAllText(Directory.GetFiles(Path.Combine(Root, "logs")).Single()); } }

        /// <summary>
        /// Clicks the visible button with that text and pumps messages until Busy is done.
        /// </summary>
        public void Click(string text)
        {
            All().OfType<Button>().Single(b => b.Visible && b.Text == text).PerformClick();
            Until(() => Form.IsDisposed || !Find<ProgressBar>().Visible);
        }

        /// <summary>
        /// Clicks as above, closes the error MessageBox that must follow and returns its log line.
        /// </summary>
        public string ClickExpectingError(string text)
        {
            bool closed = false;
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += delegate
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != Form).ToList()) { box.Close(); closed = true; }
                };
                timer.Start();
                Click(text);
                Until(() => closed);
            }
            Assert.True(Shows("Action needs attention"));
            return Log.Split('\n').Last(l => l.Contains("] ERROR: "));
        }

        public void Until(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "Timed out waiting for the installer.");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Welcome, Prepare TV and Connect with the TV at 127.0.0.1: the wizard is on Certificate.
        /// </summary>
        public Wizard Connected()
        {
            Click("Start setup");
            Click("TV is ready");
            Find<TextBox>().Text = "127.0.0.1";
            Click("Connect TV");
            Assert.True(Shows("Authorize this TV"));
            return this;
        }

        /// <summary>
        /// Open Certificate Manager, wait for its profile, then Refresh &amp; continue: the wizard is on Install.
        /// </summary>
        public Wizard Certified()
        {
            Click("Open Certificate Manager");
            Until(() => File.ReadAllText(Path.Combine(Root, "runtime", "sdk-data", "profile", "profiles.xml")).Contains("</profiles>\n"));
            Click("Refresh & continue");
            Assert.True(Shows("Build and install JALLEMEX TV"));
            return this;
        }

        public void Dispose() { if (!Form.IsDisposed) Form.Dispose(); }
    }
}
