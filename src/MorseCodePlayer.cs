/*
 * Turns text into Morse code audio and plays it. Each character becomes a list of timed units, and
 * the units are rendered as a stereo, 16-bit, 44.1 kHz sine-wave WAV file in memory. That file is
 * played through a shared static SoundPlayer, which Stop can halt.
 */
using FlexLib;
using System;
using System.Media;
using System.IO;
using System.Collections.Generic;

namespace FlexButtons
{
    public class MorseCodePlayer
    {
        /// <summary>
        /// Holds the most recent player so Stop can reach it; each Send replaces it.
        /// </summary>
        public static SoundPlayer Player;
        public static void Send(string s, int wpm, int pitch, int spacing)
        {
            // Lowercasing lets uppercase letters match the alphabet.
            string buf = s.ToLower();
            // Length of one unit, a dit, in ms. For example, 20 wpm gives 60 ms, so samplesPerDit is
            // 2646.
            double dit = 1200d / wpm;
            int sampleRate = 44100, channels = 2, bitsPerSample = 16;
            string alphabet = "abcdefghijklmnopqrstuvwxyz0123456789&'@)(:,=!.-+\"?/";
            // Indexed in step with alphabet. lengths gives the element count, and codes bit x
            // (lowest first) set means dah. Other characters are dropped.
            int[] codes = { 2, 1, 5, 1, 0, 4, 3, 0, 0, 14, 5, 2, 3, 1, 7, 6, 11, 2, 0, 1, 4, 8, 6, 9, 13, 3, 31, 30, 28, 24, 16, 0, 1, 3, 7, 15, 2, 30, 22, 45, 13, 7, 51, 17, 53, 42, 33, 10, 18, 12, 9 };
            int[] lengths = { 2, 4, 4, 3, 1, 4, 3, 4, 2, 4, 3, 4, 2, 2, 3, 4, 4, 3, 3, 1, 3, 4, 3, 4, 4, 4, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 5, 6, 6, 6, 5, 6, 6, 5, 6, 6, 6, 5, 6, 6, 5 };
            int index;
            // Header words for a 44-byte WAV file, written little-endian by BinaryWriter; the two
            // zero size fields are filled in once the data length is known.
            int[] fmt = { 0x46464952, // RIFF
                      0x00000000, // The file size, n-8
                      0x45564157, // wave
                      0x20746D66, //fmt
                      16, //fmt chunk size
                      1 | (channels << 16), //PCM channels
                      sampleRate, //sample rate
                      sampleRate * bitsPerSample * channels / 8, //byte rate
                      bitsPerSample << 16 | (bitsPerSample * channels / 8), //byte stuff
                      0x61746164, //data
                      0x00000000 
            };
            MemoryStream outs;
            BinaryWriter writer;
            int samplesPerDit = (int)(sampleRate * dit / 1000);
            // Phase step per sample, in radians, for the requested tone frequency.
            double f = 2 * System.Math.PI * pitch / sampleRate;

            List<int> elements = new List<int>(); // 1=dit 3=dah 0=gap
            for (int i = 0; i < buf.Length; i++) // Convert the message into a List of 1,3
            {
                if (buf[i] == ' ')
                {
                    // A space adds this many silent units, on top of the three units of gap that
                    // already follow the previous character.
                    for (int x = 0; x < spacing; x++)
                        elements.Add(0);
                }
                else
                {
                    index = alphabet.IndexOf(buf[i]);
                    if (index != -1) // We found the character
                    {
                        for (int x = 0; x < lengths[index]; x++) // for each dot and dash
                        {
                            if ((codes[index] & (int)System.Math.Pow(2.0, x)) != 0) // is the bit 1
                            {
                                elements.Add(3);
                            }
                            else
                            {
                                elements.Add(1);
                            }
                            // One unit of silence follows every dit or dah; the two more added
                            // after the character make the gap between characters three units.
                            elements.Add(0);
                        }
                        elements.Add(0);
                        elements.Add(0);
                    }
                }
            }
            // Each entry lasts one unit except a dah, which lasts three, so each dah adds two; for
            // example, elements 3,0,1,0,0,0 give 6+2=8 units.
            int unitCount = elements.Count;
            for (int i = 0; i < elements.Count; i++)
            {
                if (elements[i] == 3) unitCount += 2;
            }

            // Bytes of sample data, at two bytes per sample per channel; at 20 wpm one unit is
            // 2646*2*2 = 10584 bytes.
            int dataLength = unitCount * samplesPerDit * 2 * channels;
            outs = new MemoryStream(44 + dataLength);
            writer = new BinaryWriter(outs);
            // The RIFF size counts everything after its first 8 bytes: the 36 remaining header
            // bytes plus the data.
            fmt[1] = dataLength + 36;
            fmt[10] = dataLength;
            for (int i = 0; i < 44 / 4; i++) writer.Write(fmt[i]);

            // About a tenth of full 16-bit scale, roughly 3276.
            double amplitude = System.Math.Pow(2.0, 15) / 10 - 1;
            for (int i = 0; i < elements.Count; i++)
            {
                if (elements[i] == 0)
                {
                    Int16 sample1 = 0;
                    for (int x = 0; x < samplesPerDit; x++)
                    {
                        writer.Write(sample1);
                        writer.Write(sample1);
                    }
                }
                else
                {
                    // The sine restarts at phase zero for each mark, and each value is written
                    // twice, once per stereo channel.
                    for (int x = 0; x < samplesPerDit * elements[i]; x++)
                    {
                        Int16 sample1 = Convert.ToInt16(amplitude * System.Math.Sin(f * x));
                        writer.Write(sample1);
                        writer.Write(sample1);
                    }
                }

            }
            writer.Flush();
            // Rewind so the player reads the file from its header rather than from the end, where
            // writing stopped.
            outs.Seek(0, SeekOrigin.Begin);
            Player = new SoundPlayer(outs);
            // Play returns at once and plays on another thread, so Send does not wait for the
            // message to finish.
            Player.Play();
        }
        public static void Stop()
        {
            if (Player != null)
                Player.Stop();
        }
    }
}
