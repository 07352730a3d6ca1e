/*
 * Runs a six-page Windows Forms wizard that installs a bundled Tizen web app on a Samsung TV using
 * the Tizen SDK tools found beside the executable or under the user's profile. ShowStep rebuilds
 * the content panel for the current page, and Advance does the work that must succeed before the
 * next page is shown: checking the tools, connecting with sdb, picking a signing profile, then
 * building, signing, installing and launching. Shared state flows forward between pages. The
 * serial set by a successful connection is used by every install command. The profile chosen from
 * profiles.xml files is copied into the portable sdk-data folder, and PreparePortableSdkInfo then
 * points the CLI configuration at that copy before each tool run. Commands run on pool threads
 * through Run, and Log writes each line to a per-run file and mirrors it into the install page's
 * log box.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;

namespace DradaVio
{
    /// <summary>
    /// The form holds all wizard state; the step field selects which page builder fills the content
    /// panel, and failures in Advance leave the wizard on the same page.
    /// </summary>
    internal sealed class InstallerForm : Form
    {
        /// <summary>
        /// Palette shared by the side bar, step labels and page builders; the Button helper
        /// compares a background against Color.White to choose its border and hover colors.
        /// </summary>
        private readonly Color Navy = Color.FromArgb(7, 20, 49);
        private readonly Color Navy2 = Color.FromArgb(17, 38, 78);
        private readonly Color Gold = Color.FromArgb(255, 187, 45);
        private readonly Color Blue = Color.FromArgb(55, 104, 232);
        private readonly Color Muted = Color.FromArgb(102, 116, 145);
        private readonly Color Surface = Color.White;
        /// <summary>
        /// Executable folder without a trailing separator; runtime, assets, apps, output and logs
        /// are all resolved under it, so the wizard works wherever the folder is copied.
        /// </summary>
        private readonly string root;
        /// <summary>
        /// One log file per run, named from the start time, so runs never append to each other's
        /// logs.
        /// </summary>
        private readonly string logFile;
        /// <summary>
        /// Index i matches step number i (0 Welcome to 5 Complete); ShowStep recolors these on
        /// every page change.
        /// </summary>
        private readonly List<Label> stepLabels = new List<Label>();
        /// <summary>
        /// Maps each listed profile name to the profiles.xml it came from, ignoring case;
        /// RefreshProfiles rebuilds it and ActivateProfileSource reads it. When two files define
        /// the same name, the later file in ProfileFiles order wins.
        /// </summary>
        private readonly Dictionary<string, string> profileSources = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private Panel left, content;
        private Label title, subtitle, status;
        private Button backButton, nextButton, secondaryButton;
        private Panel footerPanel;
        private ProgressBar progress;
        /// <summary>
        /// These input controls are recreated every time their page is shown, because ShowStep
        /// clears the content panel, so each field refers to the most recent instance.
        /// </summary>
        private TextBox tvIpBox, duidBox;
        private ComboBox profileBox;
        private RichTextBox logBox;
        /// <summary>
        /// serial stays null until a connection check succeeds. refreshedProfile is the name
        /// RefreshProfiles last left in the profile box.
        /// </summary>
        private string sdbPath, tizenPath, certManagerPath, activeProfilesPath, serial, refreshedProfile;
        /// <summary>
        /// Current page, kept in 0..5 by ShowStep.
        /// </summary>
        private int step;

        /// <summary>
        /// Order matters: root and logFile must exist before anything logs, BuildShell must create
        /// the controls ShowStep touches, and ResolveTools must run before ShowStep(0) because
        /// Welcome calls ToolsReady.
        /// </summary>
        public InstallerForm()
        {
            root = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            // Creating logs and output up front means File.AppendAllText in Log and
            // Directory.GetFiles on output do not fail on a fresh copy.
            Directory.CreateDirectory(Path.Combine(root, "logs"));
            Directory.CreateDirectory(Path.Combine(root, "output"));
            logFile = Path.Combine(root, "logs", "install-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".log");
            Text = "JALLEMEX TV Samsung Portable Installer";
            Width = 1080; Height = 720; MinimumSize = new Size(980, 650);
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Color.FromArgb(241, 245, 252);
            Font = new Font("Segoe UI", 10F);
            Icon = LoadIconSafe(Path.Combine(root, "assets", "installer.ico"));
            BuildShell();
            ResolveTools();
            ShowStep(0);
        }

        /// <summary>
        /// Falls back to the default application icon when the file is absent or cannot be read as
        /// an icon, so a damaged asset never stops the form from opening.
        /// </summary>
        private Icon LoadIconSafe(string path)
        {
            try { return File.Exists(path) ? new Icon(path) : SystemIcons.Application; }
            catch { return SystemIcons.Application; }
        }

        /// <summary>
        /// Builds the fixed frame: a 280-pixel navy side bar with logo and step labels, and a main
        /// area holding a header, a scrolling content panel and a footer with status, progress bar
        /// and three buttons.
        /// </summary>
        private void BuildShell()
        {
            left = new Panel { Dock = DockStyle.Left, Width = 280, BackColor = Navy, Padding = new Padding(26, 34, 20, 20) };
            Controls.Add(left);
            PictureBox logo = new PictureBox { Left = 24, Top = 20, Width = 220, Height = 88, SizeMode = PictureBoxSizeMode.Zoom, BackColor = Navy };
            // A missing or unreadable logo just leaves the picture box empty.
            try { logo.Image = Image.FromFile(Path.Combine(root, "assets", "logo.png")); } catch { }
            left.Controls.Add(logo);
            left.Controls.Add(new Label { Text = "SAMSUNG TV INSTALLER", ForeColor = Gold, Font = new Font("Segoe UI", 9F, FontStyle.Bold), AutoSize = true, Left = 48, Top = 108 });
            string[] labels = { "Welcome", "Prepare TV", "Connect", "Certificate", "Install", "Complete" };
            for (int i = 0; i < labels.Length; i++)
            {
                // Labels stack 52 pixels apart from 145; for example, the third step (i = 2) sits
                // at Top 249.
                Label stepLabel = new Label { Text = (i + 1) + "   " + labels[i], ForeColor = Color.FromArgb(145, 161, 193), Font = new Font("Segoe UI", 11F, FontStyle.Bold), AutoSize = false, Width = 220, Height = 38, Left = 28, Top = 145 + i * 52, TextAlign = ContentAlignment.MiddleLeft, Padding = new Padding(8, 0, 0, 0) };
                left.Controls.Add(stepLabel);
                stepLabels.Add(stepLabel);
            }
            // Top is taken from the form height at build time (720 - 145 = 575), and the bottom
            // anchor keeps that distance to the bottom edge as the window is resized.
            Label note = new Label { Text = "Certificates and passwords stay on this PC.\r\nThe installer never records passwords.", ForeColor = Color.FromArgb(125, 143, 177), AutoSize = false, Width = 220, Height = 70, Left = 30, Anchor = AnchorStyles.Bottom | AnchorStyles.Left, Top = Height - 145 };
            left.Controls.Add(note);
            // Placed by hand beside the 280-pixel side bar and anchored on all four sides, so it
            // grows and shrinks with the window.
            Panel main = new Panel { Left = 280, Top = 0, Width = ClientSize.Width - 280, Height = ClientSize.Height, Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right, BackColor = Color.FromArgb(241, 245, 252), Padding = new Padding(42, 34, 42, 28) };
            Controls.Add(main);
            Panel header = new Panel { Dock = DockStyle.Top, Height = 100 };
            main.Controls.Add(header);
            title = new Label { Font = new Font("Segoe UI", 24F, FontStyle.Bold), ForeColor = Navy, AutoSize = true, Left = 0, Top = 0 };
            subtitle = new Label { Font = new Font("Segoe UI", 10.5F), ForeColor = Muted, AutoSize = false, Left = 2, Top = 52, Width = 690, Height = 44 };
            header.Controls.Add(title);
            header.Controls.Add(subtitle);
            content = new Panel { Dock = DockStyle.Fill, AutoScroll = true, BackColor = Surface, Padding = new Padding(30), Margin = new Padding(0) };
            main.Controls.Add(content);
            // Docking is laid out from the back of the z-order forward, so bringing the fill panel
            // to the front makes it laid out last, filling only what the header and footer leave.
            content.BringToFront();
            footerPanel = new Panel { Dock = DockStyle.Bottom, Height = 86, Padding = new Padding(0, 18, 0, 0) };
            main.Controls.Add(footerPanel);
            status = new Label { Text = "Ready", ForeColor = Muted, AutoSize = false, Width = 370, Height = 30, Left = 0, Top = 27 };
            progress = new ProgressBar { Width = 240, Height = 8, Left = 0, Top = 55, Style = ProgressBarStyle.Marquee, Visible = false };
            backButton = Button("←  Back", Color.FromArgb(232, 238, 249), Navy, 112);
            secondaryButton = Button("", Color.White, Navy, 150);
            nextButton = Button("Continue", Blue, Color.White, 145);
            nextButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            secondaryButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            backButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            // These fixed positions only hold until LayoutFooterButtons runs at the end of this
            // method and on every footer resize.
            nextButton.Left = 695;
            nextButton.Top = 18;
            secondaryButton.Left = 530;
            secondaryButton.Top = 18;
            secondaryButton.Visible = false;
            backButton.Left = 415;
            backButton.Top = 18;
            // Going back only changes the page; state such as serial and the selected profile is
            // kept.
            backButton.Click += delegate { if (step > 0) ShowStep(step - 1); };
            // Advance catches its own exceptions and reports them, so nothing escapes this async
            // handler.
            nextButton.Click += async delegate { await Advance(); };
            footerPanel.Controls.Add(status);
            footerPanel.Controls.Add(progress);
            footerPanel.Controls.Add(backButton);
            footerPanel.Controls.Add(secondaryButton);
            footerPanel.Controls.Add(nextButton);
            footerPanel.Resize += delegate { LayoutFooterButtons(); };
            LayoutFooterButtons();
        }

        /// <summary>
        /// White buttons get a 1-pixel border and fixed light hover and press colors; colored
        /// buttons are borderless and use lightened and darkened versions of their own color.
        /// </summary>
        private Button Button(string text, Color bg, Color fg, int width)
        {
            Button button = new Button { Text = text, Width = width, Height = 46, FlatStyle = FlatStyle.Flat, BackColor = bg, ForeColor = fg, Font = new Font("Segoe UI", 10.5F, FontStyle.Bold), Cursor = Cursors.Hand, UseVisualStyleBackColor = false, TextAlign = ContentAlignment.MiddleCenter, AutoEllipsis = false, TabStop = true };
            button.FlatAppearance.BorderColor = Color.FromArgb(211, 219, 234);
            button.FlatAppearance.BorderSize = bg == Color.White ? 1 : 0;
            button.FlatAppearance.MouseOverBackColor = bg == Color.White ? Color.FromArgb(244, 247, 252) : ControlPaint.Light(bg);
            button.FlatAppearance.MouseDownBackColor = bg == Color.White ? Color.FromArgb(228, 234, 246) : ControlPaint.Dark(bg);
            return button;
        }

        /// <summary>
        /// Right-aligns the buttons with 12-pixel gaps. For a footer 700 wide: Continue at 555, the
        /// secondary button at 393 when visible, and Back at 269; with the secondary hidden, Back
        /// moves to 431.
        /// </summary>
        private void LayoutFooterButtons()
        {
            // The resize event can fire before the shell is fully built, so it does nothing until
            // the buttons exist.
            if (footerPanel == null || nextButton == null) return;
            nextButton.Left = Math.Max(0, footerPanel.ClientSize.Width - nextButton.Width);
            int right = nextButton.Left - 12;
            if (secondaryButton.Visible)
            {
                secondaryButton.Left = right - secondaryButton.Width;
                right = secondaryButton.Left - 12;
            }
            backButton.Left = right - backButton.Width;
        }

        /// <summary>
        /// Clamps the target page, clears the content panel and resets the footer to defaults, then
        /// lets the page builder override text and visibility. Layout runs last because Certificate
        /// shows the secondary button.
        /// </summary>
        private void ShowStep(int value)
        {
            step = Math.Max(0, Math.Min(5, value));
            content.Controls.Clear();
            secondaryButton.Visible = false;
            // Removing a handler that is not attached has no effect. Pairing this with the += in
            // Certificate keeps at most one subscription, however often that page is revisited.
            secondaryButton.Click -= SecondaryOpenCertificate;
            // Back is hidden on the first and last pages.
            backButton.Visible = step > 0 && step < 5;
            backButton.Text = "←  Back";
            nextButton.Enabled = true;
            for (int i = 0; i < stepLabels.Count; i++)
            {
                stepLabels[i].BackColor = i == step ? Navy2 : Navy;
                // The current page is white on the lighter navy, finished pages are gold and later
                // pages are grey.
                stepLabels[i].ForeColor = i == step ? Color.White : (i < step ? Gold : Color.FromArgb(145, 161, 193));
            }
            if (step == 0) Welcome();
            else if (step == 1) PrepareTv();
            else if (step == 2) ConnectTv();
            else if (step == 3) Certificate();
            else if (step == 4) Install();
            else Complete();
            LayoutFooterButtons();
            content.HorizontalScroll.Visible = false;
        }

        /// <summary>
        /// Status only reports the tool check; Advance repeats it and refuses to continue when
        /// tools are missing.
        /// </summary>
        private void Welcome()
        {
            title.Text = "Install JALLEMEX TV on Samsung TV";
            subtitle.Text = "A guided installer for Samsung Tizen TVs. Keep this folder together when running it from a pen drive.";
            AddHero("One installer. Every required step.", "The wizard checks the PC, prepares the TV connection, opens Samsung's secure certificate login, signs JALLEMEX TV for the selected TV and installs it.");
            AddChecklist(190, new string[] { "Supports Samsung Tizen TV 2.3 through 10.0 (2015-2026 target range)", "Windows 10 or Windows 11 PC", "Samsung TV and PC connected to the same router", "TV remote and Internet access available" });
            nextButton.Text = "Start setup";
            // ToolsReady needs all three tool paths resolved.
            status.Text = ToolsReady() ? "Portable Samsung tools ready" : "Samsung tools need attention";
        }

        /// <summary>
        /// Shows every usable local IPv4 address, because the TV's Developer Mode must be given the
        /// PC's address.
        /// </summary>
        private void PrepareTv()
        {
            title.Text = "Prepare the TV";
            subtitle.Text = "Enable Developer Mode and authorize this Windows PC before connecting.";
            string ips = string.Join("   |   ", GetLocalIPv4());
            // An empty join means GetLocalIPv4 found no qualifying adapter, so a message is shown
            // in place of the list.
            AddCard(10, "PC IP address", string.IsNullOrEmpty(ips) ? "No active IPv4 address detected" : ips, Gold);
            AddNumbered(115, new string[] { "Connect the TV and this PC to the same network.", "On the TV, open Apps and keep the Apps screen focused.", "Press 1 2 3 4 5 on the remote to open Developer Mode.", "Turn Developer Mode ON and enter the PC IP shown above.", "Confirm, then fully restart the TV. Reopen Apps after restart." });
            nextButton.Text = "TV is ready";
            status.Text = "Complete these steps on the TV";
        }

        /// <summary>
        /// The text box starts empty on each visit; the status line still shows an earlier
        /// successful connection.
        /// </summary>
        private void ConnectTv()
        {
            title.Text = "Connect to the TV";
            subtitle.Text = "Enter the TV IPv4 address. The installer uses Samsung SDB on port 26101.";
            AddInputLabel("TV IP address", 28);
            tvIpBox = Input("192.168.1.50", 70);
            AddInfo(145, "Find it on the TV", "Settings > Network > Network Status > IP Settings. Keep Developer Mode enabled. This installer targets Samsung Tizen TV 2.3-10.0, model years 2015-2026. Pre-2015 Samsung Orsay TVs are not supported.");
            nextButton.Text = "Connect TV";
            status.Text = serial == null ? "Waiting for TV address" : "Connected: " + serial;
        }

        /// <summary>
        /// The profile combo must exist before RefreshProfiles, which does nothing while profileBox
        /// is null. DropDown style lets the user type a name that is not in the list.
        /// </summary>
        private void Certificate()
        {
            title.Text = "Authorize this TV";
            subtitle.Text = "Samsung signs developer apps for specific TV DUIDs. Certificate Manager handles the secure Samsung account login.";
            AddInputLabel("Detected / registered DUID", 20);
            duidBox = Input("Certificate Manager will detect the connected TV", 62);
            // Prefills the DUID box with the newest test device found in the certificate folders,
            // or leaves it empty.
            duidBox.Text = FindKnownDuid();
            AddInputLabel("Certificate profile", 130);
            profileBox = new ComboBox { Left = 30, Top = 172, Width = Math.Max(450, content.ClientSize.Width - 90), Height = 38, DropDownStyle = ComboBoxStyle.DropDown, Font = new Font("Segoe UI", 11F) };
            content.Controls.Add(profileBox);
            RefreshProfiles();
            AddInfo(235, "Certificate Manager steps", "Choose Samsung > create/import the author certificate > create a Public distributor certificate. The connected TV should appear in the DUID list; select it, complete Samsung account login, finish, and make the profile active. If 2015 device detection fails, enter the Unique Device ID shown under Support > Contact Samsung.");
            secondaryButton.Text = "Open Certificate Manager";
            secondaryButton.Visible = true;
            // Subscribed here and removed by ShowStep, so the secondary button only opens
            // Certificate Manager on this page.
            secondaryButton.Click += SecondaryOpenCertificate;
            nextButton.Text = "Refresh & continue";
            status.Text = "Complete Samsung certificate authorization";
        }

        /// <summary>
        /// certManagerPath is null when ResolveTools found no copy; File.Exists returns false for
        /// null, so that case reaches the error dialog. The tool is started through the shell and
        /// not waited for.
        /// </summary>
        private void SecondaryOpenCertificate(object sender, EventArgs e)
        {
            try
            {
                if (!File.Exists(certManagerPath)) throw new FileNotFoundException("Certificate Manager was not found.");
                Process.Start(new ProcessStartInfo { FileName = certManagerPath, WorkingDirectory = Path.GetDirectoryName(certManagerPath), UseShellExecute = true });
                status.Text = "Certificate Manager opened";
            }
            catch (Exception ex) { MessageBox.Show(ex.Message, "Certificate Manager", MessageBoxButtons.OK, MessageBoxIcon.Error); }
        }

        /// <summary>
        /// Lays out the summary, the list of stages and a log box; assigning logBox makes Log
        /// mirror its lines into the page while InstallAsync runs.
        /// </summary>
        private void Install()
        {
            title.Text = "Build and install JALLEMEX TV";
            subtitle.Text = "The original JALLEMEX TV Tizen 2.3 application will be validated, signed for this TV and installed.";
            AddInstallSummary();
            AddChecklist(126, new string[] { "Validate JALLEMEX TV source", "Build the Tizen web package", "Sign with the selected Samsung profile", "Permit installation on the TV", "Install and verify completion", "Launch JALLEMEX TV" }, 38);
            // Top 365 clears the checklist, whose six rows at 38-pixel spacing from 126 end at
            // 348.
            logBox = new RichTextBox { Left = 30, Top = 365, Width = Math.Max(420, content.ClientSize.Width - 90), Height = 92, ReadOnly = true, BackColor = Color.FromArgb(247, 249, 253), ForeColor = Navy, BorderStyle = BorderStyle.FixedSingle, Font = new Font("Consolas", 8.5F), ScrollBars = RichTextBoxScrollBars.Vertical };
            content.Controls.Add(logBox);
            nextButton.Text = "Install JALLEMEX TV";
            status.Text = "Ready to install";
        }

        /// <summary>
        /// Splits the panel into two equal columns with a 56-pixel allowance for padding; at the
        /// minimum width of 560, each column is 252 wide and the profile column starts at 288.
        /// </summary>
        private void AddInstallSummary()
        {
            int width = Math.Max(560, content.ClientSize.Width - 90);
            int columnWidth = (width - 56) / 2;
            Panel panel = new Panel { Left = 30, Top = 12, Width = width, Height = 92, BackColor = Color.FromArgb(248, 250, 254) };
            panel.Controls.Add(new Panel { Left = 0, Top = 0, Width = 6, Height = 92, BackColor = Color.FromArgb(255, 205, 91) });
            panel.Controls.Add(new Label { Text = "CONNECTED TV", ForeColor = Muted, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold), AutoSize = true, Left = 24, Top = 18 });
            panel.Controls.Add(new Label { Text = string.IsNullOrEmpty(serial) ? "Not connected" : serial, ForeColor = Navy, Font = new Font("Segoe UI", 12F, FontStyle.Bold), AutoSize = false, Left = 24, Top = 45, Width = columnWidth, Height = 30, AutoEllipsis = true });
            int profileLeft = 36 + columnWidth;
            panel.Controls.Add(new Label { Text = "CERTIFICATE PROFILE", ForeColor = Muted, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold), AutoSize = true, Left = profileLeft, Top = 18 });
            panel.Controls.Add(new Label { Text = SelectedProfile(), ForeColor = Navy, Font = new Font("Segoe UI", 12F, FontStyle.Bold), AutoSize = false, Left = profileLeft, Top = 45, Width = columnWidth, Height = 30, AutoEllipsis = true });
            content.Controls.Add(panel);
        }

        /// <summary>
        /// Hides both navigation buttons, so Finish (which closes the form) is the only way
        /// forward.
        /// </summary>
        private void Complete()
        {
            title.Text = "Installation complete";
            subtitle.Text = "JALLEMEX TV is installed on the Samsung TV.";
            AddSuccess();
            AddInfo(235, "Open the app", "Open Apps > My Apps > JALLEMEX TV. To keep it on the launcher, highlight it, press Up and choose Add to Home.");
            backButton.Visible = false;
            secondaryButton.Visible = false;
            nextButton.Text = "Finish";
            status.Text = "Successfully installed";
        }

        /// <summary>
        /// Each branch checks that its page's work is done before calling ShowStep. Any exception
        /// is logged and shown with the log path, and because ShowStep is then never reached, the
        /// user stays on the same page to retry.
        /// </summary>
        private async Task Advance()
        {
            try
            {
                if (step == 0)
                {
                    if (!ToolsReady()) throw new InvalidOperationException("Portable Samsung tools are incomplete. Recopy the complete installer folder.");
                    ShowStep(1);
                }
                else if (step == 1) ShowStep(2);
                else if (step == 2)
                {
                    string ip = tvIpBox.Text.Trim();
                    IPAddress address;
                    // Only IPv4 is accepted: an IPv6 literal such as ::1 parses but is rejected by
                    // the family check.
                    if (!IPAddress.TryParse(ip, out address) || address.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork) throw new InvalidOperationException("Enter a valid TV IPv4 address.");
                    await Busy("Connecting to Samsung TV...", async () => {
                        // A stale session is dropped first; both disconnect and connect may fail
                        // without stopping, because success is judged only from the devices
                        // listing below.
                        await Run(sdbPath, "disconnect " + Q(ip), root, true);
                        await Run(sdbPath, "connect " + Q(ip + ":26101"), root, true);
                        CommandResult result = await Run(sdbPath, "devices", root, false);
                        // The devices listing must hold a line whose serial is exactly ip:26101 and
                        // whose state is "device".
                        if (!result.Output.Split('\n').Select(l => l.Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries)).Any(f => f.Length > 1 && f[0] == ip + ":26101" && string.Equals(f[1], "device", StringComparison.OrdinalIgnoreCase)))
                            throw new InvalidOperationException("TV connection failed. Check Developer Mode, Host PC IP, TV restart, network and firewall.");
                        // Set only after the listing check passes; every later tizen command
                        // targets this serial.
                        serial = ip + ":26101";
                    });
                    ShowStep(3);
                }
                else if (step == 3)
                {
                    // Re-reads the profile files so a profile created in Certificate Manager after
                    // the page opened is picked up.
                    RefreshProfiles();
                    // Stops only when nothing is listed and nothing was typed; a typed name that
                    // is not listed is let through here and checked later by
                    // ActivateProfileSource.
                    if (profileBox.Items.Count == 0 && string.IsNullOrWhiteSpace(profileBox.Text)) throw new InvalidOperationException("Create and activate a Samsung certificate profile first, then click Refresh & continue.");
                    if (string.IsNullOrWhiteSpace(profileBox.Text) && profileBox.Items.Count > 0) profileBox.SelectedIndex = 0;
                    ShowStep(4);
                }
                else if (step == 4)
                {
                    // Busy disables the buttons for the whole build-and-install sequence; the
                    // Complete page is shown only if InstallAsync finishes without throwing.
                    await Busy("Building, signing and installing JALLEMEX TV...", InstallAsync);
                    ShowStep(5);
                }
                else Close();
            }
            catch (Exception ex)
            {
                Log("ERROR: " + ex.Message);
                MessageBox.Show(ex.Message + "\r\n\r\nLog: " + logFile, "JALLEMEX TV Installer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                status.Text = "Action needs attention";
            }
        }

        /// <summary>
        /// Disables all footer buttons and shows the marquee while the operation runs. The finally
        /// block restores them even on failure, and the exception still propagates to Advance's
        /// handler.
        /// </summary>
        private async Task Busy(string message, Func<Task> operation)
        {
            UseWaitCursor = true; nextButton.Enabled = false; backButton.Enabled = false; secondaryButton.Enabled = false; progress.Visible = true; status.Text = message;
            try { await operation(); }
            finally { UseWaitCursor = false; nextButton.Enabled = true; backButton.Enabled = true; secondaryButton.Enabled = true; progress.Visible = false; }
        }

        /// <summary>
        /// Each tool is looked for first in the bundled runtime\sdk tree and then in the user's
        /// .tizen-extension-platform tree; a path stays null when neither exists.
        /// </summary>
        private void ResolveTools()
        {
            string sdk = Path.Combine(root, "runtime", "sdk");
            sdbPath = FirstExisting(Path.Combine(sdk, "tools", "sdb.exe"), Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".tizen-extension-platform", "server", "sdktools", "data", "tools", "sdb.exe"));
            tizenPath = FirstExisting(Path.Combine(sdk, "tools", "ide", "bin", "tizen.bat"), Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".tizen-extension-platform", "server", "sdktools", "data", "tools", "ide", "bin", "tizen.bat"));
            certManagerPath = FirstExisting(Path.Combine(sdk, "tools", "certificate-manager", "certificate-manager.exe"), Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".tizen-extension-platform", "server", "sdktools", "data", "tools", "certificate-manager", "certificate-manager.exe"));
            PreparePortableSdkInfo();
        }

        /// <summary>
        /// Only acts when a bundled SDK is present. It creates the sdk-data folders, seeds an empty
        /// profiles.xml with no active profile, writes sdk.info pointing at the bundled SDK and its
        /// jdk, and sets default.profiles.path in the CLI config. It runs at startup, before
        /// install and before every command, so the config always follows activeProfilesPath. Any
        /// failure is ignored.
        /// </summary>
        private void PreparePortableSdkInfo()
        {
            try
            {
                string sdk = Path.Combine(root, "runtime", "sdk");
                if (!Directory.Exists(sdk)) return;
                string dataRoot = Path.Combine(root, "runtime", "sdk-data");
                Directory.CreateDirectory(dataRoot);
                Directory.CreateDirectory(Path.Combine(dataRoot, "cli", "logs"));
                string profilePath = Path.Combine(dataRoot, "profile");
                Directory.CreateDirectory(profilePath);
                string portableProfile = Path.Combine(profilePath, "profiles.xml");
                // Written only when absent, so an existing portable profile file is never reset
                // here.
                if (!File.Exists(portableProfile)) File.WriteAllText(portableProfile, "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"no\"?>" + Environment.NewLine + "<profiles active=\"\" version=\"3.1\"/>" + Environment.NewLine);
                // Uses the profile file made by ActivateProfileSource once it exists, otherwise
                // the portable default.
                string effectiveProfile = !string.IsNullOrWhiteSpace(activeProfilesPath) && File.Exists(activeProfilesPath) ? activeProfilesPath : portableProfile;
                File.WriteAllText(Path.Combine(sdk, "sdk.info"), "TIZEN_SDK_INSTALLED_PATH=" + sdk + Environment.NewLine + "TIZEN_SDK_DATA_PATH=" + dataRoot + Environment.NewLine + "JDK_PATH=" + Path.Combine(sdk, "jdk") + Environment.NewLine);
                string cliCfg = Path.Combine(sdk, "tools", ".tizen-cli-config");
                // Escapes for the properties-style config: C:\x\profiles.xml becomes
                // C\:\\x\\profiles.xml once backslashes are doubled and the colon is escaped.
                string portableValue = effectiveProfile.Replace("\\", "\\\\").Replace(":", "\\:");
                string cli = File.Exists(cliCfg) ? File.ReadAllText(cliCfg) : "# Generated by JALLEMEX TV Portable Installer" + Environment.NewLine;
                string entry = "default.profiles.path=" + portableValue;
                // Multiline anchors replace every existing default.profiles.path line in place;
                // when there is none, the entry is appended.
                if (System.Text.RegularExpressions.Regex.IsMatch(cli, "(?m)^default\\.profiles\\.path=.*$")) cli = System.Text.RegularExpressions.Regex.Replace(cli, "(?m)^default\\.profiles\\.path=.*$", entry);
                else cli += Environment.NewLine + entry + Environment.NewLine;
                File.WriteAllText(cliCfg, cli);
            }
            catch { }
        }

        /// <summary>
        /// A null path from ResolveTools makes File.Exists return false, so any unresolved tool
        /// makes this false.
        /// </summary>
        private bool ToolsReady() { return File.Exists(sdbPath) && File.Exists(tizenPath) && File.Exists(certManagerPath); }
        /// <summary>
        /// Returns the first path that exists, or null when none do.
        /// </summary>
        private string FirstExisting(params string[] paths) { return paths.FirstOrDefault(File.Exists); }

        /// <summary>
        /// Empty until the Certificate page has created the combo; otherwise the trimmed text,
        /// which may be a typed name that is not listed.
        /// </summary>
        private string SelectedProfile() { return profileBox == null ? "" : (profileBox.Text ?? "").Trim(); }

        /// <summary>
        /// Rebuilds the list and profileSources from every profile file, keeping only named
        /// profiles whose key and password files exist, then picks a selection and records it in
        /// refreshedProfile.
        /// </summary>
        private void RefreshProfiles()
        {
            if (profileBox == null) return;
            // The text before clearing is kept, so the user's choice can survive the rebuild.
            string previous = profileBox.Text, activeName = null;
            profileBox.Items.Clear();
            profileSources.Clear();
            foreach (string file in ProfileFiles())
            {
                try
                {
                    // A file that fails to load or parse is skipped by the catch below, and the
                    // remaining files are still read.
                    var doc = XDocument.Load(file);
                    string active = (string)doc.Root.Attribute("active") ?? "";
                    foreach (var profile in doc.Root.Elements("profile"))
                    {
                        string name = (string)profile.Attribute("name") ?? "";
                        // Profiles with missing certificate or password files are left out
                        // entirely, so they can never be selected from the list.
                        if (string.IsNullOrWhiteSpace(name) || !ProfileKeysExist(profile)) continue;
                        // Later files overwrite the source for a repeated name, but the name is
                        // listed only once.
                        profileSources[name] = file;
                        if (!profileBox.Items.Contains(name)) profileBox.Items.Add(name);
                    }
                    // Files are read in ProfileFiles order, so the last file that names an active
                    // profile wins.
                    if (!string.IsNullOrWhiteSpace(active)) activeName = active;
                }
                catch { }
            }
            // A non-empty active name replaces the previous one, unless the user picked a listed
            // profile since the last refresh.
            if (!string.IsNullOrWhiteSpace(activeName) && (previous == refreshedProfile || !profileSources.ContainsKey(previous ?? ""))) previous = activeName;
            // For example, if the last refresh selected A, the user has not changed it and a file
            // marks B active, B is selected. A listed name the user picked is kept; with no usable
            // name, the last listed profile is chosen, or the box is left blank when the list is
            // empty.
            if (!string.IsNullOrEmpty(previous) && profileSources.ContainsKey(previous)) profileBox.Text = previous;
            else if (profileBox.Items.Count > 0) profileBox.SelectedIndex = profileBox.Items.Count - 1;
            else profileBox.Text = "";
            // Lets the next refresh tell whether the user changed the selection in between.
            refreshedProfile = profileBox.Text;
            // The DUID box is refreshed too, because Certificate Manager may have registered a
            // device since the last look.
            if (duidBox != null) duidBox.Text = FindKnownDuid();
        }

        /// <summary>
        /// Three candidate profiles.xml locations in a fixed order (portable sdk-data, the
        /// extension platform's data, tizen-studio-data); that order decides which file wins for
        /// the active name and for repeated profile names. Only existing files are returned, once
        /// each, ignoring case.
        /// </summary>
        private IEnumerable<string> ProfileFiles()
        {
            string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string[] paths = {
                Path.Combine(root, "runtime", "sdk-data", "profile", "profiles.xml"),
                Path.Combine(home, ".tizen-extension-platform", "server", "sdktools", "sdk-data", "profile", "profiles.xml"),
                Path.Combine(home, "tizen-studio-data", "profile", "profiles.xml")
            };
            return paths.Where(File.Exists).Distinct(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Requires a profileitem with distributor 0 (author) and one with distributor 1, each with
        /// key and password attributes naming existing files. A missing attribute casts to null,
        /// which File.Exists treats as absent.
        /// </summary>
        private bool ProfileKeysExist(XElement profile)
        {
            XElement author = profile.Elements("profileitem").FirstOrDefault(x => (string)x.Attribute("distributor") == "0");
            XElement distributor = profile.Elements("profileitem").FirstOrDefault(x => (string)x.Attribute("distributor") == "1");
            return author != null && distributor != null && File.Exists((string)author.Attribute("key")) && File.Exists((string)author.Attribute("password")) && File.Exists((string)distributor.Attribute("key")) && File.Exists((string)distributor.Attribute("password"));
        }

        /// <summary>
        /// Finds the file that defined the profile, refreshing once if the mapping is missing or
        /// stale, and checks its key files again. It then writes a profiles.xml in the portable
        /// sdk-data holding only a copy of that profile, marked active, and records it in
        /// activeProfilesPath for PreparePortableSdkInfo.
        /// </summary>
        private void ActivateProfileSource(string profile)
        {
            string sourcePath;
            if (!profileSources.TryGetValue(profile, out sourcePath) || !File.Exists(sourcePath))
            {
                RefreshProfiles();
                if (!profileSources.TryGetValue(profile, out sourcePath) || !File.Exists(sourcePath)) throw new InvalidOperationException("The selected certificate profile is not registered with Samsung Certificate Manager. Reopen Certificate Manager, finish the author and distributor certificate steps, then click Refresh & continue.");
            }
            var doc = XDocument.Load(sourcePath);
            // Matches the name ignoring case, like profileSources, so a typed name that differs
            // only in case still finds the element.
            var profileElement = doc.Root.Elements("profile").FirstOrDefault(x => string.Equals((string)x.Attribute("name"), profile, StringComparison.OrdinalIgnoreCase));
            if (profileElement == null || !ProfileKeysExist(profileElement)) throw new InvalidOperationException("The selected certificate profile is incomplete. Its author/distributor certificate or password file is missing.");
            string dataRoot = Path.Combine(root, "runtime", "sdk-data");
            string target = Path.Combine(dataRoot, "profile", "profiles.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            // The source may be this same portable file; it is fully loaded above, so the Save
            // replaces it with a file containing only the chosen profile.
            new XDocument(new XDeclaration("1.0", "UTF-8", "no"), new XElement("profiles", new XAttribute("active", profile), new XAttribute("version", "3.1"), new XElement(profileElement))).Save(target);
            activeProfilesPath = target;
            Log("Signing profile activated for the portable runtime: " + profile);
        }

        /// <summary>
        /// Searches the SamsungCertificate folder under the user profile for device-profile.xml
        /// files, newest first, and returns the first TestDevice value found, trimmed. Unreadable
        /// files are skipped, and the result is empty when nothing matches.
        /// </summary>
        private string FindKnownDuid()
        {
            string certRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "SamsungCertificate");
            if (!Directory.Exists(certRoot)) return "";
            foreach (string file in Directory.GetFiles(certRoot, "device-profile.xml", SearchOption.AllDirectories).OrderByDescending(File.GetLastWriteTimeUtc))
            {
                try { var match = System.Text.RegularExpressions.Regex.Match(File.ReadAllText(file), "<TestDevice>([^<]+)</TestDevice>"); if (match.Success) return match.Groups[1].Value.Trim(); } catch { }
            }
            return "";
        }

        /// <summary>
        /// Checks that every listed file exists under the app folder, that config.xml contains the
        /// expected required version, package id and name text, and that icon.png is exactly 117 by
        /// 117. The first failure throws and stops the install before any build.
        /// </summary>
        private void ValidateSource(string app)
        {
            string[] files = { "config.xml", "index.html", "css\\app.css", "js\\app.js", "images\\logo.png", "icon.png" };
            foreach (string file in files) if (!File.Exists(Path.Combine(app, file))) throw new InvalidOperationException("Bundled application file is missing: " + file);
            string config = File.ReadAllText(Path.Combine(app, "config.xml"));
            if (config.IndexOf("required_version=\"2.3\"", StringComparison.OrdinalIgnoreCase) < 0 || config.IndexOf("SHAHTV2026.SHAHTV", StringComparison.Ordinal) < 0 || config.IndexOf("<name>JALLEMEX TV</name>", StringComparison.Ordinal) < 0)
                throw new InvalidOperationException("Bundled JALLEMEX TV identity or Tizen 2.3 target is invalid.");
            // The using block disposes the image, so the icon file is released before the build
            // reads the folder.
            using (Image icon = Image.FromFile(Path.Combine(app, "icon.png"))) if (icon.Width != 117 || icon.Height != 117) throw new InvalidOperationException("Legacy Samsung icon must be 117x117 pixels.");
            Log("Source validation passed: JALLEMEX TV, Tizen 2.3+, 117x117 launcher icon.");
        }

        /// <summary>
        /// Opens the .wgt as a zip and requires author-signature.xml, signature1.xml and config.xml
        /// as top-level entries; FullName includes any folder prefix, so copies inside subfolders
        /// do not count.
        /// </summary>
        private void VerifySignedPackage(string package)
        {
            using (ZipArchive archive = ZipFile.OpenRead(package))
            {
                bool author = archive.Entries.Any(e => e.FullName.Equals("author-signature.xml", StringComparison.OrdinalIgnoreCase));
                bool distributor = archive.Entries.Any(e => e.FullName.Equals("signature1.xml", StringComparison.OrdinalIgnoreCase));
                bool config = archive.Entries.Any(e => e.FullName.Equals("config.xml", StringComparison.OrdinalIgnoreCase));
                if (!author || !distributor || !config) throw new InvalidOperationException("Signed package verification failed. Author or distributor signature is missing.");
            }
            Log("Signed WGT verification passed: author and distributor signatures present.");
        }

        /// <summary>
        /// Collects IPv4 addresses of adapters that are up, skipping loopback, tunnels and 169.254
        /// link-local addresses, without duplicates; the list is empty when none qualify.
        /// </summary>
        private List<string> GetLocalIPv4()
        {
            List<string> addresses = new List<string>();
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adapter.OperationalStatus != OperationalStatus.Up || adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback || adapter.NetworkInterfaceType == NetworkInterfaceType.Tunnel) continue;
                foreach (UnicastIPAddressInformation info in adapter.GetIPProperties().UnicastAddresses)
                {
                    if (info.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && !info.Address.ToString().StartsWith("169.254.")) addresses.Add(info.Address.ToString());
                }
            }
            return addresses.Distinct().ToList();
        }

        /// <summary>
        /// Runs in a fixed order: check inputs, activate the profile, rewrite the SDK config to
        /// point at it, validate the source, clear old build output and packages, build, package
        /// with signing, rename, verify signatures, then permit, install and launch on the TV. Any
        /// throw ends the sequence.
        /// </summary>
        private async Task InstallAsync()
        {
            string app = Path.Combine(root, "apps", "legacy");
            string output = Path.Combine(root, "output");
            string profile = SelectedProfile();
            if (!Directory.Exists(app) || !File.Exists(Path.Combine(app, "config.xml"))) throw new InvalidOperationException("Bundled JALLEMEX TV application source is missing.");
            if (string.IsNullOrWhiteSpace(profile)) throw new InvalidOperationException("Select a certificate profile.");
            // Must come before PreparePortableSdkInfo, so the CLI config is written with the newly
            // activated profile file.
            ActivateProfileSource(profile);
            PreparePortableSdkInfo();
            ValidateSource(app);
            string buildResult = Path.Combine(app, ".buildResult");
            // Old build output and packages are removed so that the checks and the newest-file
            // pick below can only see files from this run.
            if (Directory.Exists(buildResult)) Directory.Delete(buildResult, true);
            foreach (string old in Directory.GetFiles(output, "*.wgt")) File.Delete(old);
            // A non-zero exit code throws inside Run, so a failed build stops here.
            await Run(tizenPath, "build-web -- .", app, false);
            if (!File.Exists(Path.Combine(buildResult, "config.xml"))) throw new InvalidOperationException("Tizen build output is incomplete.");
            await Run(tizenPath, "package -t wgt -s " + Q(profile) + " -o " + Q(output) + " -- " + Q(buildResult), app, false);
            // Picks the most recent package, which after the cleanup above is the one this run
            // produced.
            string package = Directory.GetFiles(output, "*.wgt").OrderByDescending(File.GetLastWriteTimeUtc).FirstOrDefault();
            if (package == null) throw new InvalidOperationException("The signed WGT package was not created. Check the certificate profile and password.");
            string stable = Path.Combine(output, "SHAHTV-Legacy.wgt");
            // The package is renamed to a fixed name; an existing file of that name is deleted
            // first, because File.Move throws when the destination exists.
            if (!string.Equals(package, stable, StringComparison.OrdinalIgnoreCase)) { if (File.Exists(stable)) File.Delete(stable); File.Move(package, stable); }
            VerifySignedPackage(stable);
            // Permission failures are tolerated; the install result below decides success.
            await Run(tizenPath, "install-permit -s " + Q(serial), root, true);
            CommandResult result = await Run(tizenPath, "install -n " + Q(Path.GetFileName(stable)) + " -s " + Q(serial) + " -- " + Q(output), root, false);
            // Success needs a zero exit code (checked in Run) and one of the two completion
            // phrases in the output.
            if (result.Output.IndexOf("install completed", StringComparison.OrdinalIgnoreCase) < 0 && result.Output.IndexOf("successfully installed", StringComparison.OrdinalIgnoreCase) < 0) throw new InvalidOperationException("Samsung CLI did not confirm installation completion.");
            // A failed launch is tolerated, since the app is already installed.
            await Run(tizenPath, "run -p SHAHTV2026.SHAHTV -s " + Q(serial), root, true);
        }

        /// <summary>
        /// Runs the tool on a pool thread after refreshing the SDK config, logs the command line,
        /// and captures stdout then stderr joined by a newline and trimmed. A non-zero exit throws
        /// with the last non-empty output line unless allowFailure is set.
        /// </summary>
        private Task<CommandResult> Run(string file, string arguments, string working, bool allowFailure)
        {
            return Task.Run(() =>
            {
                PreparePortableSdkInfo();
                Log("> " + file + " " + arguments);
                var psi = new ProcessStartInfo { FileName = file, Arguments = arguments, WorkingDirectory = working, UseShellExecute = false, CreateNoWindow = true, RedirectStandardOutput = true, RedirectStandardError = true };
                using (Process process = Process.Start(psi))
                {
                    // Stderr is drained alongside stdout, so a tool that fills one pipe cannot
                    // block while the other is read.
                    Task<string> errors = process.StandardError.ReadToEndAsync();
                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    string text = (output + Environment.NewLine + errors.Result).Trim();
                    Log(text);
                    // With allowFailure, the caller gets the exit code and output and decides what
                    // they mean.
                    if (!allowFailure && process.ExitCode != 0) throw new InvalidOperationException("Command failed (" + process.ExitCode + "). " + LastUsefulLine(text));
                    return new CommandResult { ExitCode = process.ExitCode, Output = text };
                }
            });
        }

        /// <summary>
        /// Appends a timestamped line (sortable date-time format) to the log file and, when the
        /// install page's log box exists, adds the text there too.
        /// </summary>
        private void Log(string text)
        {
            string line = "[" + DateTime.Now.ToString("s") + "] " + text + Environment.NewLine;
            // Run logs from pool threads, so appends to the file are serialized.
            lock (this) File.AppendAllText(logFile, line);
            // The box belongs to the UI thread, so the update is queued there with BeginInvoke and
            // then scrolls to the end.
            if (logBox != null && !logBox.IsDisposed) BeginInvoke((Action)delegate { logBox.AppendText(text + Environment.NewLine); logBox.SelectionStart = logBox.TextLength; logBox.ScrollToCaret(); });
        }

        /// <summary>
        /// Wraps a command argument in double quotes after removing any quotes inside it, so a"b
        /// becomes "ab".
        /// </summary>
        private string Q(string value) { return "\"" + value.Replace("\"", "") + "\""; }
        /// <summary>
        /// Gives the last non-empty output line for error messages, or a pointer to the log when
        /// there is no output.
        /// </summary>
        private string LastUsefulLine(string text) { string line = (text ?? "").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault(); return line == null ? "See the installation log." : line; }

        /// <summary>
        /// Width is the content width minus 90 but never below 560; for a 700-wide panel that is
        /// 610.
        /// </summary>
        private void AddHero(string heading, string text)
        {
            Panel p = new Panel { Left = 30, Top = 20, Width = Math.Max(560, content.ClientSize.Width - 90), Height = 140, BackColor = Navy, Padding = new Padding(26) };
            p.Controls.Add(new Label { Text = heading, ForeColor = Color.White, Font = new Font("Segoe UI", 18F, FontStyle.Bold), AutoSize = true, Left = 25, Top = 24 });
            p.Controls.Add(new Label { Text = text, ForeColor = Color.FromArgb(193, 207, 232), Font = new Font("Segoe UI", 10.5F), AutoSize = false, Left = 27, Top = 65, Width = p.Width - 55, Height = 58 });
            content.Controls.Add(p);
        }
        private void AddCard(int top, string small, string big, Color accent)
        {
            Panel p = new Panel { Left = 30, Top = top, Width = Math.Max(560, content.ClientSize.Width - 90), Height = 82, BackColor = Color.FromArgb(248, 250, 254), Padding = new Padding(20) };
            p.Controls.Add(new Panel { Left = 0, Top = 0, Width = 6, Height = 82, BackColor = accent });
            p.Controls.Add(new Label { Text = small.ToUpperInvariant(), ForeColor = Muted, Font = new Font("Segoe UI", 8.5F, FontStyle.Bold), AutoSize = true, Left = 22, Top = 14 });
            p.Controls.Add(new Label { Text = big, ForeColor = Navy, Font = new Font("Segoe UI", 14F, FontStyle.Bold), AutoSize = true, Left = 22, Top = 38 });
            content.Controls.Add(p);
        }
        /// <summary>
        /// Uses the default spacing of 42 pixels between rows.
        /// </summary>
        private void AddChecklist(int top, string[] items) { AddChecklist(top, items, 42); }
        /// <summary>
        /// Each row is a tick at x 40 and text at x 74, stepping down by spacing; text width is the
        /// content width minus 145, never below 280.
        /// </summary>
        private void AddChecklist(int top, string[] items, int spacing)
        {
            int width = Math.Max(280, content.ClientSize.Width - 145);
            int y = top;
            foreach (string item in items)
            {
                content.Controls.Add(new Label { Text = "✓", ForeColor = Color.FromArgb(13, 153, 110), Font = new Font("Segoe UI", 12F, FontStyle.Bold), Left = 40, Top = y, AutoSize = true });
                content.Controls.Add(new Label { Text = item, ForeColor = Navy, Font = new Font("Segoe UI", 10.5F), Left = 74, Top = y + 2, Width = width, Height = 30 });
                y += spacing;
            }
        }
        /// <summary>
        /// Blue numbered badges stacked 52 pixels apart; five items from 115 put the last row at
        /// 323.
        /// </summary>
        private void AddNumbered(int top, string[] items)
        {
            int width = Math.Max(260, content.ClientSize.Width - 155);
            int y = top;
            for (int i = 0; i < items.Length; i++)
            {
                content.Controls.Add(new Label { Text = (i + 1).ToString(), ForeColor = Color.White, BackColor = Blue, Font = new Font("Segoe UI", 10F, FontStyle.Bold), Left = 38, Top = y, Width = 30, Height = 30, TextAlign = ContentAlignment.MiddleCenter });
                content.Controls.Add(new Label { Text = items[i], ForeColor = Navy, Font = new Font("Segoe UI", 10.5F), Left = 84, Top = y + 4, Width = width, Height = 34 });
                y += 52;
            }
        }
        private void AddInputLabel(string text, int top) { content.Controls.Add(new Label { Text = text, ForeColor = Navy, Font = new Font("Segoe UI", 10F, FontStyle.Bold), Left = 30, Top = top, AutoSize = true }); }
        /// <summary>
        /// Adds an empty text box at the given top, at least 500 wide, keeping the hint string in
        /// Tag.
        /// </summary>
        private TextBox Input(string placeholder, int top)
        {
            TextBox box = new TextBox { Left = 30, Top = top, Width = Math.Max(500, content.ClientSize.Width - 90), Height = 38, Font = new Font("Segoe UI", 12F), Text = "" };
            box.Tag = placeholder; content.Controls.Add(box); return box;
        }
        /// <summary>
        /// A fixed 145-pixel panel whose body text gets 85 pixels of height below the heading.
        /// </summary>
        private void AddInfo(int top, string heading, string text)
        {
            Panel p = new Panel { Left = 30, Top = top, Width = Math.Max(560, content.ClientSize.Width - 90), Height = 145, BackColor = Color.FromArgb(238, 244, 255), Padding = new Padding(22) };
            p.Controls.Add(new Label { Text = heading, ForeColor = Blue, Font = new Font("Segoe UI", 11F, FontStyle.Bold), AutoSize = true, Left = 20, Top = 18 });
            p.Controls.Add(new Label { Text = text, ForeColor = Navy, Font = new Font("Segoe UI", 10F), AutoSize = false, Left = 20, Top = 48, Width = p.Width - 45, Height = 85 });
            content.Controls.Add(p);
        }
        /// <summary>
        /// Success banner with a large tick beside the confirmation text.
        /// </summary>
        private void AddSuccess()
        {
            Panel p = new Panel { Left = 30, Top = 20, Width = Math.Max(560, content.ClientSize.Width - 90), Height = 180, BackColor = Color.FromArgb(231, 249, 241) };
            p.Controls.Add(new Label { Text = "✓", ForeColor = Color.White, BackColor = Color.FromArgb(13, 153, 110), Font = new Font("Segoe UI", 24F, FontStyle.Bold), Left = 30, Top = 46, Width = 70, Height = 70, TextAlign = ContentAlignment.MiddleCenter });
            p.Controls.Add(new Label { Text = "JALLEMEX TV installed successfully", ForeColor = Navy, Font = new Font("Segoe UI", 18F, FontStyle.Bold), AutoSize = true, Left = 128, Top = 48 });
            p.Controls.Add(new Label { Text = "The signed application is ready under My Apps on the TV.", ForeColor = Muted, Font = new Font("Segoe UI", 10.5F), AutoSize = true, Left = 130, Top = 88 });
            content.Controls.Add(p);
        }
    }
}
