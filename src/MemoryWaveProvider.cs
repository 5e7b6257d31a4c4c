/*
 * Wraps an in-memory stream of raw audio bytes as an NAudio wave source, reporting a
 * caller-supplied format that is never checked against the bytes.
 */
using NAudio.Wave;
using System.IO;

namespace FlexButtons
{
    public class MemoryWaveProvider : IWaveProvider
    {
        private readonly MemoryStream waveStream;
        private readonly WaveFormat waveFormat;

        public MemoryWaveProvider(WaveFormat f, MemoryStream s) // Construct a MemoryWaveProvider
        {
            this.waveFormat = f;
            this.waveStream = s;
        }

        public WaveFormat WaveFormat
        {
            get { return this.waveFormat; }
        }

        /// <summary>
        /// Each read advances the stream's position; a null stream returns 0, as at the end of
        /// data.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            int read = 0;
            if (this.waveStream != null)
                read = this.waveStream.Read(buffer, offset, count); // read our buffer
            return read;
        }
    }
}
