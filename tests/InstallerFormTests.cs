/*
 * Drives the installer wizard end to end through Wizard, which shows the form, clicks its buttons,
 * waits out busy work and reads the single log file. Tests move through the pages in order:
 * welcome, prepare TV, connect, certificate and install. Most reach later pages through
 * Wizard.Connected and Wizard.Certified. Some tests rename, overwrite or delete files under
 * Wizard.Tools or the home folder to force a failure, and put the tools back in finally blocks so
 * the next test finds them whole. The assembly runs tests one at a time because they share these
 * files.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace DradaVio.Tests
{
    public class InstallerFormTests
    {
        [Fact]
        public void WelcomeChecksTheToolsAndStartsSetup()
        {
            using (var wizard = new Wizard())
            {
                Assert.True(wizard.Shows("Install JALLEMEX TV on Samsung TV"));
                Assert.True(wizard.Shows("Portable Samsung tools ready"));
                wizard.Click("Start setup");
                Assert.True(wizard.Shows("Prepare the TV"));
            }
        }

        [Fact]
        public void WelcomeStaysWhenASamsungToolIsMissing()
        {
            // Moving tizen.bat aside is enough to make the welcome check report the tools as
            // incomplete.
            string tizen = Path.Combine(Wizard.Tools, "ide", "bin", "tizen.bat");
            File.Move(tizen, tizen + ".off");
            try
            {
                using (var wizard = new Wizard())
                {
                    Assert.True(wizard.Shows("Samsung tools need attention"));
                    // The error keeps the wizard on the welcome page instead of advancing.
                    Assert.Contains("Portable Samsung tools are incomplete", wizard.ClickExpectingError("Start setup"));
                    Assert.True(wizard.Shows("Install JALLEMEX TV on Samsung TV"));
                }
            }
            finally { File.Move(tizen + ".off", tizen); }
        }

        [Fact]
        public void PrepareTvListsThePcsOwnIPv4Addresses()
        {
            using (var wizard = new Wizard())
            {
                wizard.Click("Start setup");
                // The address value is the other Label under the same card parent as this caption.
                Label card = wizard.All().OfType<Label>().Single(l => l.Text == "PC IP ADDRESS");
                string shown = card.Parent.Controls.OfType<Label>().Single(l => l != card).Text;
                var expected = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up)
                    .SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(a => a.Address)
                    .Where(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a) && !a.ToString().StartsWith("169.254.")).Select(a => a.ToString()).Distinct();
                Assert.Equal(expected.Any() ? string.Join("   |   ", expected) : "No active IPv4 address detected", shown);
            }
        }

        [Fact]
        public void ConnectTakesOnlyAnIPv4AddressAndBackShowsTheSerial()
        {
            using (var wizard = new Wizard())
            {
                wizard.Click("Start setup");
                wizard.Click("TV is ready");
                // "::1" is an IPv6 address, so it is rejected even though it is loopback.
                wizard.Find<TextBox>().Text = "::1";
                Assert.EndsWith("ERROR: Enter a valid TV IPv4 address.", wizard.ClickExpectingError("Connect TV"));
                Assert.True(wizard.Shows("Connect to the TV"));
                // An SDB that fills stderr first and lists 127.0.0.1 offline and another TV, 127.0.0.10, online.
                string sdb = Path.Combine(Wizard.Tools, "sdb.exe");
                // A copy is kept so the real tool can be restored over the script afterwards.
                File.Copy(sdb, sdb + ".off");
                try
                {
                    File.WriteAllText(sdb, "#!/bin/sh\nhead -c 100000 /dev/zero | tr '\\0' '!' >&2\n[ \"$1\" = devices ] && printf 'List of devices attached\\n127.0.0.1:26101\\toffline\\tTV\\n127.0.0.10:26101\\tdevice\\tTV\\n'\n");
                    wizard.Find<TextBox>().Text = "127.0.0.1";
                    Assert.Contains("ERROR: TV connection failed.", wizard.ClickExpectingError("Connect TV"));
                }
                finally { File.Copy(sdb + ".off", sdb, true); File.Delete(sdb + ".off"); }
                // Surrounding spaces are accepted, and port 26101 is appended to form the serial
                // that appears in the log.
                wizard.Find<TextBox>().Text = " 127.0.0.1 ";
                wizard.Click("Connect TV");
                Assert.True(wizard.Shows("Authorize this TV"));
                Assert.Contains("sdb.exe connect \"127.0.0.1:26101\"", wizard.Log);
                // Going back to the connect page shows the serial that is currently connected.
                wizard.Click("←  Back");
                Assert.True(wizard.Shows("Connected: 127.0.0.1:26101"));
            }
        }

        [Fact]
        public void CertificateListsOnlyCompleteProfilesAndTheKnownDuid()
        {
            string devices = Path.Combine(Wizard.Home, "SamsungCertificate", "tv");
            Directory.CreateDirectory(devices);
            // The DUID is taken from TestDevice with its surrounding spaces trimmed, so "
            // DUID-0123 " becomes "DUID-0123".
            File.WriteAllText(Path.Combine(devices, "device-profile.xml"), "<DeviceProfile><TestDevice> DUID-0123 </TestDevice></DeviceProfile>");
            string studio = Path.Combine(Wizard.Home, "tizen-studio-data", "profile");
            Directory.CreateDirectory(studio);
            string key = Path.Combine(studio, "present.p12");
            File.WriteAllText(key, "key");
            // The active profile Broken is incomplete because its distributor=1 key, missing.p12,
            // does not exist. It is therefore left out of the list, and continuing fails.
            File.WriteAllText(Path.Combine(studio, "profiles.xml"), "<profiles active=\"Broken\"><profile name=\"Broken\">"
                + "<profileitem distributor=\"0\" key=\"" + key + "\" password=\"" + key + "\"/>"
                + "<profileitem distributor=\"1\" key=\"" + Path.Combine(studio, "missing.p12") + "\" password=\"" + key + "\"/></profile></profiles>");
            using (var wizard = new Wizard().Connected())
            {
                Assert.Equal("DUID-0123", wizard.Find<TextBox>().Text);
                Assert.Empty(wizard.Find<ComboBox>().Items);
                Assert.Contains("Create and activate a Samsung certificate profile first", wizard.ClickExpectingError("Refresh & continue"));
                Assert.True(wizard.Shows("Authorize this TV"));
                // A complete profile with none active is listed and taken; one made active later
                // replaces it, but the user's pick of the other one stands.
                File.WriteAllText(Path.Combine(studio, "profiles.xml"), "<profiles><profile name=\"Studio\"><profileitem distributor=\"0\" key=\"" + key + "\" password=\"" + key + "\"/>"
                    + "<profileitem distributor=\"1\" key=\"" + key + "\" password=\"" + key + "\"/></profile></profiles>");
                // The complete Studio profile is picked up even though no profile is marked
                // active.
                wizard.Click("Refresh & continue");
                wizard.Click("←  Back");
                // The profile created by Certified is shown in place of Studio.
                Assert.True(wizard.Certified().Shows("DradaVio"));
                wizard.Click("←  Back");
                // Choosing Studio by hand and refreshing keeps Studio rather than the newer
                // profile.
                wizard.Find<ComboBox>().Text = "Studio";
                wizard.Click("Refresh & continue");
                Assert.True(wizard.Shows("Studio"));
            }
        }

        [Fact]
        public void InstallSignsInstallsAndRunsTheAppThenFinishCloses()
        {
            // Connected and then Certified leave the wizard on the install page.
            using (var wizard = new Wizard().Connected().Certified())
            {
                wizard.Click("Install JALLEMEX TV");
                Assert.True(wizard.Shows("Installation complete"));
                // The signed widget must have exactly these three XML files at its root.
                using (ZipArchive package = ZipFile.OpenRead(Path.Combine(Wizard.Root, "output", "SHAHTV-Legacy.wgt")))
                    Assert.Equal(new[] { "author-signature.xml", "config.xml", "signature1.xml" }, package.Entries.Select(e => e.FullName).Where(n => !n.Contains('/') && n.EndsWith(".xml")).OrderBy(n => n));
                string log = wizard.Log;
                // Each build, package, permit, install and run step must appear in the log; the
                // check does not test their order.
                foreach (string command in new[] { "build-web -- .", "package -t wgt -s \"DradaVio\"", "install-permit -s \"127.0.0.1:26101\"", "install -n \"SHAHTV-Legacy.wgt\"", "run -p SHAHTV2026.SHAHTV", "Launched SHAHTV2026.SHAHTV" })
                    Assert.Contains(command, log);
                wizard.Click("Finish");
                // Finish closes the form and disposes it.
                Assert.True(wizard.Form.IsDisposed);
            }
        }

        [Fact]
        public void InstallStopsOnInstallWhenTheTvIsGone()
        {
            using (var wizard = new Wizard().Connected().Certified())
            {
                // Deleting sdb.state makes the TV look disconnected to the tools, so the install
                // step exits with code 1.
                File.Delete(Path.Combine(Wizard.Tools, "sdb.state"));
                Assert.EndsWith("ERROR: Command failed (1). tizen stand-in: device 127.0.0.1:26101 is not connected", wizard.ClickExpectingError("Install JALLEMEX TV"));
                // The failure keeps the wizard on the install page, and no completion is logged.
                Assert.True(wizard.Shows("Build and install JALLEMEX TV"));
                Assert.DoesNotContain("Install completed", wizard.Log);
            }
        }
    }
}
