using System.Collections.Generic;
using System.Linq;

namespace LORBETIA.Protocol
{
    /// <summary>
    /// Provides commands bytes to read data via USB port.
    /// </summary>
    public static class UsbReadCommands
    {
        /// <summary>
        /// Must stay equal to the prefix in GprsReadCommands, because both build frames for the
        /// same device protocol.
        /// </summary>
        private static readonly byte[] _PackagePrefixBytes = { 0x4B, 0x4C, 0x4D, 0x5F };

        /// <summary>
        /// Gets serial configuration bytes for device platform.
        /// </summary>
        /// <returns></returns>
        public static byte[] GetSerialConfiguration()
        {
            // USB frames leave out the password field: 4 prefix bytes, 4 command bytes, then the
            // CRC. The command bytes match the GPRS ones for the same read.
            var __packageBytes = new List<byte>();
            __packageBytes.AddRange(_PackagePrefixBytes);
            __packageBytes.AddRange(new byte[] { 0x00, 0x00, 0xFC, 0x33 });
            // The CRC is computed over prefix plus command, so it has to be appended after both.
            __packageBytes.AddRange(Crc16.ComputeChecksumBytes(__packageBytes));
            return __packageBytes.ToArray();
        }

        /// <summary>
        /// Gets APN name bytes for device platform.
        /// </summary>
        /// <returns></returns>
        public static byte[] GetApnName()
        {
            var __packageBytes = new List<byte>();
            __packageBytes.AddRange(_PackagePrefixBytes);
            // These differ from the other APN reads only in the first byte (0x01, 0x02, 0x03).
            __packageBytes.AddRange(new byte[] { 0x01, 0x00, 0xC2, 0x33 });
            __packageBytes.AddRange(Crc16.ComputeChecksumBytes(__packageBytes));
            return __packageBytes.ToArray();
        }

        /// <summary>
        /// Gets APN user name bytes.
        /// </summary>
        /// <returns></returns>
        public static byte[] GetApnUserName()
        {
            var __packageBytes = new List<byte>();
            __packageBytes.AddRange(_PackagePrefixBytes);
            __packageBytes.AddRange(new byte[] { 0x02, 0x00, 0xC2, 0x33 });
            __packageBytes.AddRange(Crc16.ComputeChecksumBytes(__packageBytes));
            return __packageBytes.ToArray();
        }

        /// <summary>
        /// Gets APN user password bytes.
        /// </summary>
        /// <returns></returns>
        public static byte[] GetApnUserPassword()
        {
            var __packageBytes = new List<byte>();
            __packageBytes.AddRange(_PackagePrefixBytes);
            __packageBytes.AddRange(new byte[] { 0x03, 0x00, 0xC2, 0x33 });
            __packageBytes.AddRange(Crc16.ComputeChecksumBytes(__packageBytes));
            return __packageBytes.ToArray();
        }

        /// <summary>
        /// Gets gateway configuration for device platform.
        /// </summary>
        /// <returns></returns>
        public static byte[] GetGatewayConfiguration()
        {
            var __packageBytes = new List<byte>();
            __packageBytes.AddRange(_PackagePrefixBytes);
            __packageBytes.AddRange(new byte[] { 0x00, 0x00, 0x56, 0x33 });
            __packageBytes.AddRange(Crc16.ComputeChecksumBytes(__packageBytes));
            return __packageBytes.ToArray();
        }

        /// <summary>
        /// Gets product information for device platform.
        /// </summary>
        /// <returns></returns>
        public static byte[] GetProductInformation()
        {
            var __packageBytes = new List<byte>();
            __packageBytes.AddRange(_PackagePrefixBytes);
            __packageBytes.AddRange(new byte[] { 0x00, 0x00, 0x6C, 0x33 });
            __packageBytes.AddRange(Crc16.ComputeChecksumBytes(__packageBytes));
            return __packageBytes.ToArray();
        }

        /// <summary>
        /// Gets production information bytes for device platform.
        /// </summary>
        /// <returns></returns>
        public static byte[] GetProductionInformation()
        {
            var __packageBytes = new List<byte>();
            __packageBytes.AddRange(_PackagePrefixBytes);
            __packageBytes.AddRange(new byte[] { 0x00, 0x00, 0xDB, 0x33 });
            __packageBytes.AddRange(Crc16.ComputeChecksumBytes(__packageBytes));
            return __packageBytes.ToArray();
        }

        /// <summary>
        /// Gets security configuration bytes for device platform.
        /// </summary>
        /// <returns></returns>
        public static byte[] GetSecurityConfiguration()
        {
            var __packageBytes = new List<byte>();
            __packageBytes.AddRange(_PackagePrefixBytes);
            __packageBytes.AddRange(new byte[] { 0x00, 0x00, 0x48, 0x33 });
            __packageBytes.AddRange(Crc16.ComputeChecksumBytes(__packageBytes));
            return __packageBytes.ToArray();
        }

        /// <summary>
        /// Gets gsm information for device platform.
        /// </summary>
        /// <returns></returns>
        public static byte[] GetGSMInformation()
        {
            var __packageBytes = new List<byte>();
            __packageBytes.AddRange(_PackagePrefixBytes);
            __packageBytes.AddRange(new byte[] { 0x00, 0x00, 0x7E, 0x33 });
            __packageBytes.AddRange(Crc16.ComputeChecksumBytes(__packageBytes));
            return __packageBytes.ToArray();
        }
    }
}
