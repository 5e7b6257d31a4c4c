/*
 * Turns button layouts into text and back for a layout file. Compress flattens each Fbutton into
 * seven fields joined by the ® character and puts © between buttons. ButtonLayout.Export puts five
 * layout fields joined by £ in front of that button text and writes a header line and one data
 * line. Import reads the file back: it skips the first line and turns each later line into one
 * layout through Expand. Field values must not contain the three separator characters, because
 * nothing escapes them.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace FlexButtons
{
    //===============================================================
    // Single Button Information
    public class Fbutton
    {
        /// <summary>
        /// FontSize is not assigned here, so it stays at the int default of 0.
        /// </summary>
        public Fbutton()
        {
            Name = null; Action = null; Color = null;
            FontName = null; FontColor = null; FontStyle = 0;
        }
        public Fbutton(String n, String a, String c, String fn, int fs, String fc, int fst)
        {
            Name = n; Action = a; Color = c;
            FontName = fn; FontSize = fs; FontColor = fc; FontStyle = fst;
        }
        private static readonly String EOB = "©";
        private static readonly String EOI = "®";
        private static readonly String EOL = "£";

        public String Name;
        public String Action;
        public String Color;
        public String FontName;
        /// <summary>
        /// Font size in hundredths of a point, so 8.25 is held as 825. RegInfo.GetButtonLayout and
        /// PutButtonLayout convert between this and the text form.
        /// </summary>
        public int FontSize;
        public String FontColor;
        /// <summary>
        /// The System.Drawing.FontStyle flag bits as an int: 1 Bold, 2 Italic, 4 Underline, 8
        /// Strikeout, 0 Regular.
        /// </summary>
        public int FontStyle;

        /// <summary>
        /// Every button, the last included, gets a trailing ©, and the final Substring removes that
        /// one character. The list must therefore hold at least one button.
        /// </summary>
        public static String Compress(List<Fbutton> list)
        {
            var retVal = "";
            foreach (Fbutton b in list)
            {
                retVal += b.Name + EOI + b.Action + EOI + b.Color + EOI +
                    b.FontName + EOI + b.FontSize.ToString() + EOI + b.FontColor + EOI + b.FontStyle.ToString() + EOB;
            }
            retVal = retVal.Substring(0, retVal.Length - 1);
            return retVal;
        }

        /// <summary>
        /// Splits on © to get one token per button, then splits each token on ® into the seven
        /// fields in Compress order. Example: "A®x®c®f®825®k®1" gives one button with FontSize 825
        /// and FontStyle 1 (Bold). Non-numeric text in the size or style field makes int.Parse
        /// throw.
        /// </summary>
        public static List<Fbutton> Expand(String src)
        {
            String[] tokens = src.Split(EOB[0]);
            var retVal = new List<Fbutton>();

            for (int i = 0; i < tokens.Length; i++)
            {
                var b = tokens[i].Split(EOI[0]);
                var newButton = new Fbutton(b[0], b[1], b[2], b[3], int.Parse(b[4]), b[5], int.Parse(b[6]));
                retVal.Add(newButton);
            }
            return retVal;
        }
    }

    public class ButtonLayout
    {
        public ButtonLayout()
        {
            Name = "";
            // These defaults apply only to layouts built with this constructor. RegInfo fills
            // layouts through the other constructor.
            Height = 30;
            Width = 60;
            CwxPads = 0;
            Columns = 10;
            Buttons = new List<Fbutton>();
        }

        public ButtonLayout(String n, int h, int w, int cw, int c, List<Fbutton> f)
        {
            Name = n;
            Height = h;
            Width = w;
            CwxPads = cw;
            Columns = c;
            Buttons = f;
        }

        private static readonly String EOB = "©";
        private static readonly String EOI = "®";
        private static readonly String EOL = "£";

        public String Name;
        public int Height;
        public int Width;
        public int CwxPads;
        public int Columns;
        public List<Fbutton> Buttons;

        public static void Export(ButtonLayout l, String filename)
        {
            String[] lines = new String[2];
            lines[0] = "FlexButtons Button Layout V" + Assembly.GetExecutingAssembly().GetName().Version.ToString();
            lines[1] = l.Name + EOL + l.Height.ToString() + EOL + l.Width.ToString() + EOL + l.CwxPads.ToString() + EOL + l.Columns.ToString() + EOL + Fbutton.Compress(l.Buttons);
            System.IO.File.WriteAllLines(filename, lines);
        }

        /// <summary>
        /// Every line after the header becomes one layout, so a file with several data lines yields
        /// several layouts. Field 5 is the button text that goes to Expand.
        /// </summary>
        public static ButtonLayout[] Import(String filename)
        {
            String[] bls = System.IO.File.ReadAllLines(filename);
            var retVal = new List<ButtonLayout>();

            for (int i = 1; i < bls.Length; i++)
            {
                var bl = bls[i].Split(EOL[0]);
                var newButtonLayout = new ButtonLayout(bl[0], int.Parse(bl[1]), int.Parse(bl[2]), int.Parse(bl[3]), int.Parse(bl[4]), Fbutton.Expand(bl[5]));
                retVal.Add(newButtonLayout);
            }
            return retVal.ToArray();
        }
    }
}
