/*
 * Extends NAudio's WaveFormat with up to 100 bytes of format-specific extra data. The extra bytes
 * are read from the same reader right after the base fields and are written back after them on
 * serialization. The buffer is laid out as a fixed 100 bytes for marshalling.
 */
using NAudio.Wave;

namespace FlexButtons
{
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 2)]
    public class WaveFormatExtraData : WaveFormat
    {
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 100)]
        private byte[] extraData = new byte[100];

        public WaveFormatExtraData(System.IO.BinaryReader reader)
            : base(reader)
        {
            this.ReadExtraData(reader);
        }

        internal void ReadExtraData(System.IO.BinaryReader reader)
        {
            if (this.extraSize > 0)
                reader.Read(this.extraData, 0, this.extraSize); // read the extra data bytes
        }

        public override void Serialize(System.IO.BinaryWriter writer)
        {
            base.Serialize(writer);
            if (this.extraSize > 0)
                writer.Write(this.extraData, 0, this.extraSize); // write the extra data bytes
        }

        /// <summary>
        /// The full 100-byte array is returned; only the first extraSize bytes come from the
        /// stream.
        /// </summary>
        public byte[] ExtraData
        {
            get { return this.extraData; }
        }
    }
}
