using FlexLib;
using System;
using System.Media;
using System.IO;
using System.Collections.Generic;

namespace FlexButtons
{
    public class MorseCodePlayer
    {
        public static SoundPlayer Player;
        public static void Send(string s, int wpm, int pitch, int spacing)
        {
            string buf = s.ToLower();
            // Length of one unit in ms. For example, 20 wpm gives 60 ms, so samplesPerDah is 2646.
            double dah = 1200d / wpm;
            int sampleRate = 44100, channels = 2, bitsPerSample = 16;
            int tone = pitch;
            string alphabet = "abcdefghijklmnopqrstuvwxyz0123456789&'@)(:,=!.-+\"?/";
            // Indexed in step with alphabet. o_codes gives the element count, and codes bit x
            // (lowest first) set means dah. Other characters are dropped.
            int[] codes = { 2, 1, 5, 1, 0, 4, 3, 0, 0, 14, 5, 2, 3, 1, 7, 6, 11, 2, 0, 1, 4, 8, 6, 9, 13, 3, 31, 30, 28, 24, 16, 0, 1, 3, 7, 15, 2, 30, 22, 45, 13, 7, 51, 17, 53, 42, 33, 10, 18, 12, 9 };
            int[] o_codes = { 2, 4, 4, 3, 1, 4, 3, 4, 2, 4, 3, 4, 2, 2, 3, 4, 4, 3, 3, 1, 3, 4, 3, 4, 4, 4, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 6, 6, 6, 5, 6, 6, 5, 6, 6, 6, 5, 6, 6, 5 };
            int index;
            // 44-byte WAVE header written as little-endian ints. The size fields are filled in
            // later.
            int[] fmt = { 0x46464952, // RIFF
                      0x00000000, // The file size, n-8
                      0x45564157, // wave
                      0x20746D66, //fmt
                      16, //fmt chunk size
                      1 | (channels << 16), //PCM channels
                      sampleRate, //sample rate
                      sampleRate * bitsPerSample * channels / 8, //byte rate
                      bitsPerSample << 16 | (bitsPerSample * channels / 8), //byte stuff
                      (int)0x61746164, //data
                      0x00000000 
            };
            MemoryStream outs;
            BinaryWriter writer;
            int samplesPerDah = (int)((double)(sampleRate * dah / 1000));
            double f = 2 * System.Math.PI * tone / sampleRate;

            List<int> s1 = new List<int>(); // 1=dit 3=dah 0=gap
            for (int i = 0; i < buf.Length; i++) // Convert the message into a List of 1,3
            {
                if (buf[i] == ' ')
                {
                    for (int x = 0; x < spacing; x++)
                        s1.Add(0);
                }
                else
                {
                    index = alphabet.IndexOf(buf[i]);
                    if (index != -1) // We found the character
                    {
                        for (int x = 0; x < o_codes[index]; x++) // for each dot and dash
                        {
                            if ((codes[index] & (int)System.Math.Pow(2.0, x)) != 0) // is the bit 1
                            {
                                s1.Add(3);
                            }
                            else
                            {
                                s1.Add(1);
                            }
                            s1.Add(0);
                        }
                        // With the gap after the last element, this makes three units between
                        // letters.
                        s1.Add(0);
                        s1.Add(0);
                    }
                }
            }
            int SampleCount = s1.Count;
            for (int i = 0; i < s1.Count; i++)
            {
                // A dah entry spans three units, not one.
                if (s1[i] == 3) SampleCount += 2;
            }

            // Byte count: 2 bytes per 16-bit sample, times 2 identical channels.
            int truelen = SampleCount * samplesPerDah * 2 * channels;
            outs = new MemoryStream(44 + truelen);
            writer = new BinaryWriter(outs);
            // The RIFF size excludes the first 8 bytes, and the data size excludes all 44.
            fmt[1] = truelen + 36;
            fmt[10] = truelen;
            for (int i = 0; i < 44 / 4; i++) writer.Write(fmt[i]);

            // Amplitude of about a tenth of full scale (3275.8).
            double ramp = System.Math.Pow(2.0, 15) / 10 - 1;
            for (int i = 0; i < s1.Count; i++)
            {
                if (s1[i] == 0)
                {
                    Int16 sample1 = 0;
                    for (int x = 0; x < samplesPerDah; x++)
                    {
                        writer.Write(sample1);
                        writer.Write(sample1);
                    }
                }
                else
                {
                    // x restarts at 0, so every tone begins at zero phase.
                    for (int x = 0; x < samplesPerDah * s1[i]; x++)
                    {
                        Int16 sample1 = Convert.ToInt16(ramp * System.Math.Sin(f * x));
                        writer.Write(sample1);
                        writer.Write(sample1);
                    }
                }

            }
            writer.Flush();
            // Rewind so the player reads from the header.
            outs.Seek(0, SeekOrigin.Begin);
            // Play returns at once. Stop reaches only the latest Player.
            Player = new SoundPlayer(outs);
            Player.Play();
        }
        public static void Stop()
        {
            if (Player != null)
                Player.Stop();
        }
    }
}
