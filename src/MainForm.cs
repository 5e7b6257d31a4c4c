using FlexLib;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FlexButtons
{
    /// <summary>
    /// The button window: the current layout's buttons, each running its Action on the radio or
    /// on one of the helpers, and a right-click menu for layouts and settings. The statics are
    /// shared with the spot sources.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Shared with the spot sources: set to "CWSKIMMER" while that source is in use, and
        /// cleared on shutdown.
        /// </summary>
        public static string ActivePartner = "";
        /// <summary>
        /// The spot sources append here. Entries from index spotsSent on have not yet been handed
        /// to the radio.
        /// </summary>
        public static List<SpotEntry> Spots = new List<SpotEntry>();
        public static bool SpotsActive;
        /// <summary>
        /// Set by a spot source when a spot is clicked. HandleSpots tunes to it once, then clears
        /// it.
        /// </summary>
        public static SpotEntry QsyEntry;

        private readonly RegInfo regInfo = new RegInfo();
        /// <summary>
        /// A Forms timer ticks on the UI thread, so HandleSpots touches the radio on the same
        /// thread as the buttons.
        /// </summary>
        private readonly Timer spotTimer = new Timer { Interval = 500 };
        private int spotsSent;
        /// <summary>
        /// Null until the first Winkeyer action opens the keyer. Later actions keep that port.
        /// </summary>
        private string winkeyerPort;

        public Radio Radio { get; private set; }

        public MainForm()
        {
            Text = "FlexButtons";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.Manual;
            ContextMenuStrip = new ContextMenuStrip();

            // The registry is read first because ShowLayout builds everything from regInfo.
            regInfo.ReadRegistry();
            ShowLayout();
            // Attached after ShowLayout, so placing the window from the registry does not count as
            // a move. Every later move saves the position.
            Move += (s, e) => regInfo.WritePosition(Location);
            FormClosing += (s, e) => Shutdown();

            API.ProgramName = "FlexButtons";
            // The handler is attached before Init, so a radio found during Init is not missed.
            API.RadioAdded += RadioAdded;
            API.Init();

            if (regInfo.UseN1mm)
                N1mm.Init();

            // Spots already in the shared list, for example from an earlier form in this process,
            // are not sent again.
            spotsSent = Spots.Count;
            if (regInfo.Spots == "CWSKIMMER")
            {
                ActivePartner = "CWSKIMMER";
                // This needs Radio to be set by Init already. The slice frequencies are in MHz and
                // the skimmer gets kHz, so 14.1 becomes 14100.
                CwSkimmerInterface.EstablishConnection(Radio.ActiveSlice.Freq * 1000, Radio.ActiveSlice.Panadapter.CenterFreq * 1000,
                    "127.0.0.1", regInfo.CwSkimmerPort);
            }
            else if (regInfo.Spots.Contains(":"))
            {
                var hostPort = regInfo.Spots.Split(':');
                SpotsActive = true;
                SpotClusterInterface.EstablishConnection(regInfo.Callsign, hostPort[0], int.Parse(hostPort[1]));
            }
            // The timer runs whichever spot source is chosen, even none.
            spotTimer.Tick += (s, e) => HandleSpots();
            spotTimer.Start();
            Disposed += (s, e) => spotTimer.Dispose();
        }

        private void RadioAdded(Radio radio)
        {
            // Only the first radio found is used. Later ones are ignored.
            if (Radio != null)
                return;
            Radio = radio;
            Radio.Connect();
        }

        private void Shutdown()
        {
            // Stopped first, so no tick reaches the radio during shutdown.
            spotTimer.Stop();
            SpotsActive = false;
            ActivePartner = "";
            if (winkeyerPort != null)
                Winkeyer.CloseConnection();
            regInfo.WritePosition(Location);
        }

        //======================================================================
        // Lays out the current layout's buttons and rebuilds the menu
        private void ShowLayout()
        {
            SuspendLayout();
            // Runs again on every layout switch, so the old buttons are removed first.
            Controls.Clear();
            for (int i = 0; i < regInfo.Names.Length; i++)
            {
                // Every per-button array must have at least Names.Length entries. Buttons fill the
                // grid row by row: with 4 columns of 70 by 40, button i = 5 sits at (70, 40).
                // Colours are ARGB hex such as "FFF0F0F0". Font sizes parse with a point in every
                // culture.
                var button = new Button
                {
                    Text = regInfo.Names[i],
                    Tag = regInfo.Actions[i],
                    Bounds = new Rectangle(i % regInfo.Columns * regInfo.ButtonWidth, i / regInfo.Columns * regInfo.ButtonHeight,
                        regInfo.ButtonWidth, regInfo.ButtonHeight),
                    BackColor = Color.FromArgb(int.Parse(regInfo.Colors[i], NumberStyles.HexNumber)),
                    ForeColor = Color.FromArgb(int.Parse(regInfo.FontColors[i], NumberStyles.HexNumber)),
                    Font = new Font(regInfo.FontNames[i], float.Parse(regInfo.FontSizes[i], CultureInfo.InvariantCulture),
                        (FontStyle)Enum.Parse(typeof(FontStyle), regInfo.FontStyles[i])),
                    ContextMenuStrip = ContextMenuStrip,
                };
                // The action is read from Tag when the button is clicked.
                button.Click += (s, e) => RunAction((string)((Button)s).Tag);
                Controls.Add(button);
            }
            // Rounds up, so 5 buttons in 4 columns take 2 rows and 4 take 1.
            int rows = (regInfo.Names.Length + regInfo.Columns - 1) / regInfo.Columns;
            ClientSize = new Size(regInfo.Columns * regInfo.ButtonWidth, rows * regInfo.ButtonHeight);
            Location = new Point(regInfo.X, regInfo.Y);
            TopMost = regInfo.OnTop;
            ResumeLayout();

            var items = ContextMenuStrip.Items;
            // Rebuilt on every ShowLayout, so the menu does not keep the old items.
            items.Clear();
            foreach (var layout in regInfo.Layouts)
            {
                // Compared case-insensitively because Layouts may hold the name in lower case.
                var item = new ToolStripMenuItem(layout) { Checked = SameName(layout, regInfo.Layout) };
                item.Click += (s, e) => SwitchLayout(layout);
                items.Add(item);
            }
            items.Add(new ToolStripSeparator());
            items.Add("Add layout…", null, (s, e) =>
            {
                var name = new TextBox { Name = "Name", Width = 150 };
                // A blank or all-space name adds nothing.
                if (Ask("Add layout", name) && name.Text.Trim() != "")
                    AddLayout(name.Text.Trim());
            });
            // Default cannot be deleted from the menu.
            items.Add("Delete layout", null, (s, e) => DeleteLayout()).Enabled = !SameName(regInfo.Layout, "Default");
            items.Add("Export…", null, (s, e) =>
            {
                using (var dialog = new SaveFileDialog { Filter = LayoutFiles, FileName = regInfo.Layout + ".txt" })
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                        ExportLayout(dialog.FileName);
            });
            items.Add("Import…", null, (s, e) =>
            {
                using (var dialog = new OpenFileDialog { Filter = LayoutFiles })
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                        ImportLayouts(dialog.FileName);
            });
            items.Add("Settings…", null, (s, e) => ShowSettings());
            items.Add(new ToolStripSeparator());
            items.Add("Exit", null, (s, e) => Close());
        }

        private const string LayoutFiles = "Button layouts (*.txt)|*.txt|All files (*.*)|*.*";

        // Registry key names are not case sensitive, and Mono lists them in lower case.
        private static bool SameName(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        internal void SwitchLayout(string layout)
        {
            regInfo.WriteLayout(layout);
            regInfo.ReadRegistry();
            ShowLayout();
        }

        // The current buttons are saved under the new name, which then becomes the current layout.
        internal void AddLayout(string layout)
        {
            regInfo.AddLayout(layout);
            SwitchLayout(layout);
        }

        internal void DeleteLayout()
        {
            // The name is matched as it is stored in Layouts, which may differ in case. First
            // throws if there is no match.
            regInfo.DeleteLayout(regInfo.Layouts.First(l => SameName(l, regInfo.Layout)));
            ShowLayout();
        }

        internal void ExportLayout(string file)
        {
            ButtonLayout.Export(regInfo.GetButtonLayout(), file);
        }

        // Each layout in the file is added; the last one is shown.
        internal void ImportLayouts(string file)
        {
            foreach (var layout in ButtonLayout.Import(file))
            {
                regInfo.PutButtonLayout(layout);
                regInfo.AddLayout(layout.Name);
            }
            // The registry is read again, so the imported buttons are shown.
            SwitchLayout(regInfo.Layout);
        }

        internal void ShowSettings()
        {
            var onTop = new CheckBox { Name = "OnTop", Checked = regInfo.OnTop };
            var sidetone = new CheckBox { Name = "Sidetone", Checked = regInfo.Sidetone };
            // Maximum is assigned before Value. The default maximum of 100 would make a larger
            // Value throw.
            var sidetoneHz = new NumericUpDown { Name = "SidetoneHz", Maximum = 10000, Value = regInfo.SidetoneHz };
            var useN1mm = new CheckBox { Name = "UseN1mm", Checked = regInfo.UseN1mm };
            var skipTgxl = new CheckBox { Name = "SkipTgxlDiscovery", Checked = regInfo.SkipTgxlDiscovery };
            var skimmerPort = new NumericUpDown { Name = "CwSkimmerPort", Maximum = 65535, Value = regInfo.CwSkimmerPort };
            // An editable box, so "host:port" can be typed as well as picked.
            var spots = new ComboBox { Name = "Spots", Width = 150, Text = regInfo.Spots };
            spots.Items.AddRange(new object[] { "None", "CWSKIMMER" });
            var callsign = new TextBox { Name = "Callsign", Text = regInfo.Callsign };
            // Cancel leaves every setting as it was.
            if (!Ask("Settings", onTop, sidetone, sidetoneHz, useN1mm, skipTgxl, skimmerPort, spots, callsign))
                return;

            regInfo.OnTop = onTop.Checked;
            regInfo.Sidetone = sidetone.Checked;
            regInfo.SidetoneHz = (int)sidetoneHz.Value;
            regInfo.UseN1mm = useN1mm.Checked;
            regInfo.SkipTgxlDiscovery = skipTgxl.Checked;
            regInfo.CwSkimmerPort = (int)skimmerPort.Value;
            regInfo.Spots = spots.Text;
            regInfo.Callsign = callsign.Text;
            // Spot source, N1MM and port take effect at the next start, because only the
            // constructor reads them. TopMost takes effect at once.
            regInfo.WriteRegistry();
            TopMost = regInfo.OnTop;
        }

        // A plain dialog: each control on a row after a label of its Name, then OK and Cancel.
        private bool Ask(string title, params Control[] controls)
        {
            var table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Padding = new Padding(8) };
            foreach (var control in controls)
            {
                // The label shows the Name, which is also the key for finding the control.
                table.Controls.Add(new Label { Text = control.Name, AutoSize = true, Anchor = AnchorStyles.Left });
                table.Controls.Add(control);
            }
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            table.Controls.Add(ok);
            table.Controls.Add(cancel);
            // Not disposed here: the caller reads the controls after it closes.
            var dialog = new Form
            {
                Text = title,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterParent,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                MinimizeBox = false,
                MaximizeBox = false,
                AcceptButton = ok,
                CancelButton = cancel,
            };
            dialog.Controls.Add(table);
            return dialog.ShowDialog(this) == DialogResult.OK;
        }

        //======================================================================
        // Runs a button's Action: «group¦function¦slice or target¦value¦value 2¦»
        internal void RunAction(string action)
        {
            // "«CWX¦Send¦Active¦K1/P )¦¦»" gives CWX, Send, Active, "K1/P )", "", "". With fewer
            // than two fields, f[1] throws.
            var f = action.Trim('«', '»').Split('¦');
            switch (f[0] + "¦" + f[1])
            {
                case "RF-Slice¦WNB":
                    Radio.ActiveSlice.WNBOn = !Radio.ActiveSlice.WNBOn;
                    break;
                case "AF¦Mute":
                    Radio.ActiveSlice.Mute = !Radio.ActiveSlice.Mute;
                    break;
                case "Frequency¦BandMode":
                    // Frequency in MHz with a point, such as "14.225". f[4] is the mode, such as
                    // "USB".
                    Radio.ActiveSlice.Freq = double.Parse(f[3], CultureInfo.InvariantCulture);
                    Radio.ActiveSlice.DemodMode = f[4];
                    break;
                case "CWX¦Send":
                    SendCw(f[3]);
                    break;
                case "CWX¦Stop":
                    // Both the radio's buffer and the local sidetone are stopped.
                    Radio.GetCWX().ClearBuffer();
                    MorseCodePlayer.Stop();
                    break;
                case "RTTY¦Send":
                    SendRtty(f[3]);
                    break;
                case "Winkeyer¦Send":
                    // f[2] is the keyer's port. Only the first port opened is used.
                    OpenWinkeyer(f[2]);
                    Winkeyer.SendText(f[3]);
                    break;
                case "Winkeyer¦Speed":
                    OpenWinkeyer(f[2]);
                    Winkeyer.SetSpeed(int.Parse(f[3]));
                    break;
                case "Winkeyer¦Stop":
                    OpenWinkeyer(f[2]);
                    Winkeyer.CancelSend();
                    break;
                case "N1MM¦Keys":
                    // Ignored unless N1MM is present. f[2] is the vfo.
                    if (N1mm.N1mmPresent)
                        N1mm.SendText(f[3], int.Parse(f[2]));
                    break;
                default:
                    // «N1MM¦F<n>¦<vfo>¦<CW or Digi>¦¦» sends function key n's macro
                    if (f[0] == "N1MM" && N1mm.N1mmPresent)
                    {
                        // "F3" gives macro index 2.
                        var text = N1mm.ParseMacro(int.Parse(f[1].Substring(1)) - 1, N1mm.N1mmCall, N1mm.N1mmExchange,
                            int.Parse(f[2]), f[3]);
                        // Anything other than "CW" is sent as RTTY.
                        if (f[3] == "CW")
                            SendCw(text);
                        else
                            SendRtty(text);
                    }
                    break;
            }
        }

        // CWX sends the text; the sidetone plays it here, a word space one unit shorter with
        // N1MM's contest word spacing.
        private void SendCw(string text)
        {
            var cwx = Radio.GetCWX();
            cwx.Send(text);
            if (regInfo.Sidetone)
                MorseCodePlayer.Send(text, cwx.Speed, regInfo.SidetoneHz, N1mm.N1mmKeying ? 3 : 4);
        }

        private static void SendRtty(string text)
        {
            // Runs off the UI thread, so the buttons stay responsive while RTTY is sent.
            Task.Run(() => Rtty.Send(text));
        }

        // The keyer is opened on the first action that names its port.
        private void OpenWinkeyer(string port)
        {
            if (winkeyerPort != null)
                return;
            Winkeyer.OpenConnection(port);
            // Set only after OpenConnection returns, so a failed open is tried again on the next
            // action.
            winkeyerPort = port;
        }

        //======================================================================
        // Hands new spots to the radio, and tunes the active slice to a clicked one
        internal void HandleSpots()
        {
            // spotsSent moves past each spot as it is handed over, so each spot is sent once.
            for (; spotsSent < Spots.Count; spotsSent++)
            {
                var spot = Spots[spotsSent];
                Radio.RequestSpotAdd(new Spot { Callsign = spot.Call, RXFrequency = spot.Freq, Comment = spot.Text, Source = spot.Src });
            }
            if (QsyEntry == null)
                return;
            Radio.ActiveSlice.Freq = QsyEntry.Freq;
            if (N1mm.N1mmPresent)
                N1mm.SetCall(QsyEntry.Call, 0);
            // Cleared, so one click tunes only once.
            QsyEntry = null;
        }
    }
}
