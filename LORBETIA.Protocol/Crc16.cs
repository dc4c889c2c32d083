using System.Collections.Generic;

namespace LORBETIA
{
    /// <summary>
    /// CRC-16/MODBUS of the KLM_ frames: reflected polynomial 0xA001, start value 0xFFFF.
    /// </summary>
    public static class Crc16
    {
        private const ushort _Polynomial = 0xA001;

        public static ushort ComputeChecksum(IEnumerable<byte> bytes)
        {
            ushort crc = 0xFFFF;

            foreach (byte bt in bytes)
            {
                crc ^= bt;

                for (int i = 0; i < 8; i++)
                {
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ _Polynomial : crc >> 1);
                }
            }

            return crc;
        }

        /// <summary>
        /// The checksum as it goes on the wire, low byte first.
        /// </summary>
        public static byte[] ComputeChecksumBytes(IEnumerable<byte> bytes)
        {
            ushort crc = ComputeChecksum(bytes);

            return new byte[] { (byte)(crc & 0xFF), (byte)(crc >> 8) };
        }
    }
}
