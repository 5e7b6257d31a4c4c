// Stand-in for FlexRadio's FlexLib and the radio it talks to (the library is served by no
// registry, and the radio is a device). It "discovers" one radio in-process, with one active
// slice on one panadapter, and prints each change that the program makes to standard output, so
// that a run shows what the radio was told. Only the members that FlexButtons calls are here.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace FlexLib
{
    public delegate void RadioAddedEventHandler(Radio radio);

    public static class API
    {
        public static string ProgramName;

        public static event RadioAddedEventHandler RadioAdded;

        /// <summary>
        /// Discovery: the one stand-in radio is found at once, on the caller's thread.
        /// </summary>
        public static void Init()
        {
            RadioAdded?.Invoke(new Radio());
        }

        internal static void Print(string change)
        {
            Console.WriteLine("radio: " + change);
        }
    }

    public class Radio
    {
        private readonly CWX cwx = new CWX();

        public Slice ActiveSlice { get; } = new Slice();
        public List<Spot> SpotsList { get; } = new List<Spot>();

        public void Connect()
        {
            API.Print("connected to " + API.ProgramName);
        }

        public CWX GetCWX()
        {
            return cwx;
        }

        public void RequestSpotAdd(Spot spot)
        {
            SpotsList.Add(spot);
            API.Print(string.Format(CultureInfo.InvariantCulture, "spot {0} at {1:0.000} MHz \"{2}\" from {3}",
                spot.Callsign, spot.RXFrequency, spot.Comment, spot.Source));
        }
    }

    public class Slice
    {
        private double freq = 14.1;
        private string demodMode = "USB";
        private bool mute;
        private bool wnbOn;

        public Panadapter Panadapter { get; } = new Panadapter();

        /// <summary>
        /// In MHz. The panadapter recentres on a frequency outside its span.
        /// </summary>
        public double Freq
        {
            get { return freq; }
            set
            {
                freq = value;
                if (Math.Abs(value - Panadapter.CenterFreq) > Panadapter.Bandwidth / 2)
                    Panadapter.CenterFreq = value;
                API.Print(string.Format(CultureInfo.InvariantCulture, "slice A frequency {0:0.000000} MHz", value));
            }
        }

        public string DemodMode
        {
            get { return demodMode; }
            set { demodMode = value; API.Print("slice A mode " + value); }
        }

        public bool Mute
        {
            get { return mute; }
            set { mute = value; API.Print("slice A mute " + (value ? "on" : "off")); }
        }

        public bool WNBOn
        {
            get { return wnbOn; }
            set { wnbOn = value; API.Print("slice A WNB " + (value ? "on" : "off")); }
        }
    }

    public class Panadapter
    {
        public double CenterFreq { get; internal set; } = 14.1;
        public double Bandwidth { get; } = 0.2;
    }

    public class CWX
    {
        public int Speed { get; } = 20;

        public void Send(string s)
        {
            API.Print("CWX send \"" + s + "\" at " + Speed + " wpm");
        }

        public void ClearBuffer()
        {
            API.Print("CWX cleared");
        }
    }

    public class Spot
    {
        public string Callsign { get; set; }
        public double RXFrequency { get; set; }
        public string Comment { get; set; }
        public string Source { get; set; }
    }
}
