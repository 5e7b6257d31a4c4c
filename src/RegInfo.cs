/*
 * Stores the program's settings in the current user's registry and mirrors them in public fields.
 * Global settings are values on RootPath. Each layout is a subkey under it that holds button data
 * as parallel multi-string arrays, where index i of Names, Actions, Colors and the font arrays
 * describes button i, along with size, column and position values. ReadRegistry first calls
 * UpdateRegistry, which writes fresh defaults through InitRegistry when the stored data is missing
 * or too old, and then loads the fields. WriteRegistry stores the fields back. GetButtonLayout and
 * PutButtonLayout convert between the fields and a ButtonLayout for file export and import.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace FlexButtons
{
    public class RegInfo
    {
        public readonly String RootPath = @"HKEY_CURRENT_USER\SOFTWARE\ZALMETRO\FlexButtons";

        /// <summary>
        /// The active layout name. It is also the name of the subkey under RootPath that every
        /// per-layout read and write uses.
        /// </summary>
        public String Layout;
        public bool OnTop;
        public bool SkipTgxlDiscovery;
        /// <summary>
        /// The subkey names under RootPath, as returned by ReadLayouts. It is null when that key
        /// cannot be read.
        /// </summary>
        public String[] Layouts;
        /// <summary>
        /// GetButtonLayout loops over Names.Length and indexes every other per-button array with
        /// the same index, so each array must be at least that long.
        /// </summary>
        public String[] Names;
        public String[] Actions;
        public String[] Colors;
        public String[] FontNames;
        /// <summary>
        /// Point sizes as invariant-culture text, such as "8.25".
        /// </summary>
        public String[] FontSizes;
        /// <summary>
        /// FontStyle enum names as text, such as "Regular" or "Bold, Italic".
        /// </summary>
        public String[] FontStyles;
        public String[] FontColors;
        public int ButtonWidth;
        public int ButtonHeight;
        public int Columns;
        public int CWXPadCount;
        public bool Sidetone;
        public int SidetoneHz;
        public bool UseN1mm;
        public int CwSkimmerPort;
        public String Spots;
        public String Callsign;
        public int X;
        public int Y;

        /// <summary>
        /// Erases every stored layout and writes factory defaults with a single Default layout of
        /// four buttons. DeleteSubKeyTree is called with false, so a missing tree raises no error.
        /// Registry.SetValue creates any missing keys as it writes.
        /// </summary>
        public void InitRegistry()
        {
            var rk = Registry.CurrentUser.OpenSubKey(@"SOFTWARE", true);
            var keyNames = rk.GetValueNames().ToList<string>();
            // GetValueNames lists values rather than subkeys, so this test does not see an
            // existing ZALMETRO key; CreateSubKey opens the key if it already exists.
            if (!keyNames.Contains("ZALMETRO"))
            {
                rk.CreateSubKey("ZALMETRO");
                rk.Close();
            }
            rk = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\ZALMETRO", true);
            rk.DeleteSubKeyTree("FlexButtons", false);
            rk.Close();
            var regCoreKey = RootPath;

            //======================================================================
            // Initialize the Core keys
            Registry.SetValue(regCoreKey, "Layout", "Default");
            // UpdateRegistry later reads this stored version to decide whether to reset.
            Registry.SetValue(regCoreKey, "Version", Assembly.GetExecutingAssembly().GetName().Version.ToString());
            // Booleans are stored as the text "False" or "True". ReadRegistry treats any text
            // other than "False" as true.
            Registry.SetValue(regCoreKey, "OnTop", "False");
            Registry.SetValue(regCoreKey, "Sidetone", "False");
            Registry.SetValue(regCoreKey, "SidetoneHz", 700);
            Registry.SetValue(regCoreKey, "UseN1mm", "False");
            // The port is written here as a string, but WriteRegistry writes it as an int.
            // ReadRegistry accepts both because it calls ToString and then int.Parse.
            Registry.SetValue(regCoreKey, "CwSkimmerPort", "7301");
            Registry.SetValue(regCoreKey, "Spots", "None");
            Registry.SetValue(regCoreKey, "Callsign", "");

            //======================================================================
            // Initialize the Buttons Sub-key to some reasonable defaults
            var regSubKey = regCoreKey + '\\' + "Default";
            // String arrays are stored as multi-string values, and ReadRegistry casts them back to
            // string[]. All the arrays of one layout must keep the same length.
            Registry.SetValue(regSubKey, "Names", new String[4]
            { "Mute", "WNB", "20M USB", "40M CW" });
            Registry.SetValue(regSubKey, "Actions", new String[4]
                { "«AF¦Mute¦Active¦Toggle¦¦»", "«RF-Slice¦WNB¦Active¦Toggle¦¦»",
                "«Frequency¦BandMode¦Active¦14.225¦USB¦»", "«Frequency¦BandMode¦Active¦7.040¦CW¦»"});
            Registry.SetValue(regSubKey, "Colors", new String[4]
                { "FFF0F0F0", "FFF0F0F0", "FFF0F0F0", "FFF0F0F0"});
            Registry.SetValue(regSubKey, "FontNames", new String[4]
                { "Microsoft Sans Serif", "Microsoft Sans Serif", "Microsoft Sans Serif", "Microsoft Sans Serif"});
            Registry.SetValue(regSubKey, "FontSizes", new String[4]
                { "8.25", "8.25", "8.25", "8.25"});
            Registry.SetValue(regSubKey, "FontStyles", new String[4]
                { "Regular", "Regular", "Regular", "Regular"});
            Registry.SetValue(regSubKey, "FontColors", new String[4]
                { "FF000000", "FF000000", "FF000000", "FF000000"});
            Registry.SetValue(regSubKey, "ButtonHeight", 40);
            Registry.SetValue(regSubKey, "ButtonWidth", 70);
            Registry.SetValue(regSubKey, "Columns", 4);
            Registry.SetValue(regSubKey, "CWXPads", 0);
            
            Registry.SetValue(regSubKey, "X", 100);
            Registry.SetValue(regSubKey, "Y", 100);
        }

        //======================================================================
        /// <summary>
        /// Update Registry according to current version
        /// </summary>
        public void UpdateRegistry()
        {
            var rk = Registry.CurrentUser.OpenSubKey(@"SOFTWARE");
            rk = rk.OpenSubKey("ZALMETRO");
            if (rk == null)
            {
                InitRegistry();
                return;
            }
            // This key is opened writable because the final SetValue writes through this handle.
            // The parent keys are only opened for reading.
            rk = rk.OpenSubKey("FlexButtons", true);
            if (rk == null)
            {
                InitRegistry();
                return;
            }
            if (rk.GetValue("Version") == null)
            {
                InitRegistry();
                return;
            }

            int majorVersion = int.Parse(rk.GetValue("Version").ToString().Split('.')[0]);
            if (majorVersion < 2)
            {
                InitRegistry();
                return;
            }

            if (rk.GetValue("Layout").ToString() == "")
            {
                InitRegistry();
                return;
            }
            rk.SetValue("Version", Assembly.GetExecutingAssembly().GetName().Version.ToString());
        }

        //======================================================================
        // Write the core registry info to the Registry
        public void WriteRegistry()
        {
            // Booleans are written as "True" or "False" text to match what InitRegistry writes and
            // ReadRegistry expects.
            var ot1 = "False";
            if (OnTop)
                ot1 = "True";
            Registry.SetValue(RootPath, "OnTop", ot1);

            ot1 = "False";
            if (Sidetone)
                ot1 = "True";
            Registry.SetValue(RootPath, "Sidetone", ot1);

            Registry.SetValue(RootPath, "SidetoneHz", SidetoneHz);

            ot1 = "False";
            if (UseN1mm)
                ot1 = "True";
            Registry.SetValue(RootPath, "UseN1mm", ot1);

            ot1 = "False";
            if (SkipTgxlDiscovery)
                ot1 = "True";
            Registry.SetValue(RootPath, "SkipTgxlDiscovery", ot1);

            Registry.SetValue(RootPath, "CwSkimmerPort", this.CwSkimmerPort);

            Registry.SetValue(RootPath, "Spots", this.Spots);

            Registry.SetValue(RootPath, "Callsign", this.Callsign);

            // Per-layout data goes to the subkey named by Layout, and Registry.SetValue creates
            // that subkey if it is absent. AddLayout depends on this to create a new layout.
            String regSubKey = RootPath + '\\' + this.Layout;
            Registry.SetValue(regSubKey, "Names", this.Names);
            Registry.SetValue(regSubKey, "Actions", this.Actions);
            Registry.SetValue(regSubKey, "Colors", this.Colors);
            Registry.SetValue(regSubKey, "FontNames", this.FontNames);
            Registry.SetValue(regSubKey, "FontSizes", this.FontSizes);
            Registry.SetValue(regSubKey, "FontStyles", this.FontStyles);
            Registry.SetValue(regSubKey, "FontColors", this.FontColors);
            Registry.SetValue(regSubKey, "ButtonWidth", this.ButtonWidth);
            Registry.SetValue(regSubKey, "ButtonHeight", this.ButtonHeight);
            Registry.SetValue(regSubKey, "Columns", this.Columns);
            Registry.SetValue(regSubKey, "CWXPads", this.CWXPadCount);
            Registry.SetValue(regSubKey, "X", this.X);
            Registry.SetValue(regSubKey, "Y", this.Y);
        }

        //======================================================================
        // Read the core registry info
        public void ReadRegistry()
        {
            // Runs first so the root key and its Version value are present, or freshly reset,
            // before any value is read.
            UpdateRegistry();

            // Layout has to be read before the per-layout values, because it names the subkey they
            // come from.
            this.Layout = Registry.GetValue(RootPath, "Layout", "Default").ToString();
            this.Layouts = this.ReadLayouts();

            var otf = Registry.GetValue(RootPath, "OnTop", "False").ToString();
            // Any stored text other than "False", for example "True" or "1", sets the flag.
            OnTop = otf != null && otf != "False";

            otf = Registry.GetValue(RootPath, "Sidetone", "False").ToString();
            Sidetone = otf != null && otf != "False";

            otf = Registry.GetValue(RootPath, "SidetoneHz", 700).ToString();
            // Numeric settings are accepted as either a DWORD or a string value, since both are
            // turned into text and then parsed. Text that is not an integer makes int.Parse throw.
            this.SidetoneHz = (otf == null || otf.Length == 0) ? 700 : int.Parse(otf);

            otf = Registry.GetValue(RootPath, "UseN1mm", "False").ToString();
            UseN1mm = otf != null && otf != "False";

            otf = Registry.GetValue(RootPath, "SkipTgxlDiscovery", "False").ToString();
            SkipTgxlDiscovery = otf != null && otf != "False";

            otf = Registry.GetValue(RootPath, "CwSkimmerPort", "7301").ToString();
            this.CwSkimmerPort = (otf == null || otf.Length == 0) ? 7301 : int.Parse(otf);

            otf = Registry.GetValue(RootPath, "Spots", "None").ToString();
            this.Spots = (otf == null || otf.Length == 0) ? "None" : otf;

            otf = Registry.GetValue(RootPath, "Callsign", "").ToString();
            this.Callsign = (otf == null || otf.Length == 0) ? "" : otf;

            // Registry.GetValue returns the default given as its third argument only when the
            // subkey exists but lacks that value.
            String regSubKey = RootPath + '\\' + this.Layout;
            // These fallback arrays match the Default layout that InitRegistry writes.
            this.Names = (string[])Registry.GetValue(regSubKey, "Names",
                new string[4] { "Mute", "WNB", "20M USB", "40M CW" });
            this.Actions = (string[])Registry.GetValue(regSubKey, "Actions",
                new string[4] { "«AF¦Mute¦Active¦Toggle¦¦»", "«RF-Slice¦WNB¦Active¦Toggle¦¦»", "«Frequency¦BandMode¦Active¦14.225¦USB¦»", "«Frequency¦BandMode¦Active¦7.040¦CW¦»" });
            this.Colors = (string[])Registry.GetValue(regSubKey, "Colors",
                new string[4] { "FFF0F0F0", "FFF0F0F0", "FFF0F0F0", "FFF0F0F0" });
            this.FontNames = (string[])Registry.GetValue(regSubKey, "FontNames",
                new string[4] { "Microsoft Sans Serif", "Microsoft Sans Serif", "Microsoft Sans Serif", "Microsoft Sans Serif" });
            this.FontSizes = (string[])Registry.GetValue(regSubKey, "FontSizes",
                new string[4] { "8.25", "8.25", "8.25", "8.25" });
            this.FontStyles = (string[])Registry.GetValue(regSubKey, "FontStyles",
                new string[4] { "Regular", "Regular", "Regular", "Regular" });
            this.FontColors = (string[])Registry.GetValue(regSubKey, "FontColors",
                new string[4] { "FF000000", "FF000000", "FF000000", "FF000000" });
            otf = Registry.GetValue(regSubKey, "ButtonHeight", 40).ToString();
            this.ButtonHeight = (otf == null || otf.Length == 0) ? 40 : int.Parse(otf);
            otf = Registry.GetValue(regSubKey, "ButtonWidth", 60).ToString();
            this.ButtonWidth = (otf == null || otf.Length == 0) ? 60 : int.Parse(otf);
            otf = Registry.GetValue(regSubKey, "Columns", 4).ToString();
            this.Columns = (otf == null || otf.Length == 0) ? 4 : int.Parse(otf);
            otf = Registry.GetValue(regSubKey, "CWXPads", 0).ToString();
            this.CWXPadCount = (otf == null || otf.Length == 0) ? 0 : int.Parse(otf);
            otf = Registry.GetValue(regSubKey, "X", 100).ToString();
            this.X = (otf == null || otf.Length == 0) ? 100 : int.Parse(otf);
            otf = Registry.GetValue(regSubKey, "Y", 100).ToString();
            this.Y = (otf == null || otf.Length == 0) ? 100 : int.Parse(otf);
        }

        /// <summary>
        /// Stores the window position only in the active layout's subkey, so each layout remembers
        /// its own X and Y.
        /// </summary>
        public void WritePosition(Point location)
        {
            var s = RootPath + '\\' + Layout;
            X = location.X;
            Y = location.Y;
            Registry.SetValue(s, "X", X);
            Registry.SetValue(s, "Y", Y);
        }

        /// <summary>
        /// Changes only the active name, in the field and in the registry. The button fields keep
        /// the previous layout's values until ReadRegistry runs.
        /// </summary>
        public void WriteLayout(String layout)
        {
            this.Layout = layout;
            Registry.SetValue(RootPath, "Layout", this.Layout);
        }

        /// <summary>
        /// Layout names are the subkey names under the application key. If that key cannot be
        /// opened, OpenSubKey gives null, the call on it throws, and the catch returns null.
        /// </summary>
        public String[] ReadLayouts()
        {
            try
            {
                using (var rk = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\ZALMETRO\FlexButtons"))
                    return rk.GetSubKeyNames();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Creates a layout that copies the current settings. WriteRegistry writes all current
        /// fields under the new name, which creates the subkey, and the list is then read again so
        /// it includes the new name.
        /// </summary>
        public void AddLayout(String layout)
        {
            Layout = layout;
            WriteRegistry();
            this.Layouts = this.ReadLayouts();
        }

        /// <summary>
        /// The new array assumes that layout occurs exactly once in Layouts; if it is absent, the
        /// last element overflows tmp and throws. Layout switches to "Default" before the subkey is
        /// deleted, so the reload that follows never reads the deleted key; Default itself, which
        /// every other layout falls back to, is never deleted.
        /// </summary>
        public void DeleteLayout(String layout)
        {
            if (String.Equals(layout, "Default", StringComparison.OrdinalIgnoreCase))
                return;
            // Names are compared case-sensitively here, unlike the Default check above.
            var tmp = new String[Layouts.Length - 1];
            int j = 0;
            for (int i = 0; i < Layouts.Length; i++)
            {
                if (Layouts[i] != layout)
                {
                    tmp[j] = Layouts[i];
                    j++;
                }
            }
            Layouts = tmp;
            // Makes Default the active layout in both the field and the registry.
            WriteLayout("Default");

            var rk = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\ZALMETRO\FlexButtons", true);
            rk.DeleteSubKey(layout);
            rk.Close();

            // Loads Default's values into every field and replaces Layouts with the registry's own
            // subkey list, so tmp is only used until then.
            this.ReadRegistry();
        }

        /// <summary>
        /// Builds a ButtonLayout from the parallel arrays and converts the font text to ints.
        /// Example: "8.25" parses to 8.25 and becomes 825 hundredths, and "Bold, Italic" parses to
        /// FontStyle 3. If either parse fails, the value stays 0, which means size 0 and Regular.
        /// Sizes are parsed with the invariant culture, so a decimal point works under any system
        /// locale.
        /// </summary>
        public ButtonLayout GetButtonLayout()
        {
            var f = new List<Fbutton>();
            for (int i = 0; i < Names.Length; i++)
            {
                Single fsize;
                Single.TryParse(FontSizes[i], NumberStyles.Float, CultureInfo.InvariantCulture, out fsize);
                FontStyle fstyle;
                Enum.TryParse(FontStyles[i], out fstyle);
                Fbutton newButton = new Fbutton(Names[i], Actions[i], Colors[i], FontNames[i], (int)(fsize * 100), FontColors[i], (int)fstyle);
                f.Add(newButton);
            }

            return new ButtonLayout(Layout, ButtonHeight, ButtonWidth, CWXPadCount, Columns, f);
        }

        /// <summary>
        /// Does the reverse of GetButtonLayout but only fills the fields. Nothing reaches the
        /// registry until WriteRegistry runs. Example: FontSize 825 becomes "8.25".
        /// </summary>
        public void PutButtonLayout(ButtonLayout bl)
        {
            String[] names = new String[bl.Buttons.Count];
            String[] actions = new String[bl.Buttons.Count];
            String[] colors = new String[bl.Buttons.Count];
            String[] fontnames = new String[bl.Buttons.Count];
            String[] fontsizes = new String[bl.Buttons.Count];
            String[] fontstyles = new String[bl.Buttons.Count];
            String[] fontcolors = new String[bl.Buttons.Count];

            for (int i = 0; i < bl.Buttons.Count; i++)
            {
                names[i] = bl.Buttons[i].Name;
                actions[i] = bl.Buttons[i].Action;
                colors[i] = bl.Buttons[i].Color;
                fontnames[i] = bl.Buttons[i].FontName;
                fontsizes[i] = ((float)(bl.Buttons[i].FontSize) / 100).ToString(CultureInfo.InvariantCulture);
                fontcolors[i] = bl.Buttons[i].FontColor;

                // Rebuilds the enum text from the flag bits, in the order and with the ", "
                // separators that FontStyle.ToString uses, so Enum.TryParse in GetButtonLayout can
                // read it back. Example: 5 builds "Bold, Underline, ", and dropping the last two
                // characters gives "Bold, Underline". A value of 0 gives "Regular".
                int fstyle = bl.Buttons[i].FontStyle;
                String s = "";
                if ((fstyle & 1) != 0)
                    s += "Bold, ";
                if ((fstyle & 2) != 0)
                    s += "Italic, ";
                if ((fstyle & 4) != 0)
                    s += "Underline, ";
                if ((fstyle & 8) != 0)
                    s += "Strikeout, ";
                if (s == "")
                    s = "Regular";
                else
                    s = s.Substring(0, s.Length - 2);
                fontstyles[i] = s;
            }

            ButtonHeight = bl.Height;
            ButtonWidth = bl.Width;
            this.Columns = bl.Columns;
            this.CWXPadCount = bl.CwxPads;
            // Layout takes the imported layout's name, so a following WriteRegistry stores the
            // buttons under that subkey.
            this.Layout = bl.Name;
            this.Names = names;
            this.Actions = actions;
            this.Colors = colors;
            this.FontNames = fontnames;
            this.FontSizes = fontsizes;
            FontStyles = fontstyles;
            FontColors = fontcolors;
        }
    }
}
