using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace LORBETIA.Protocol
{
    /// <summary>
    /// Provides commands bytes to read data on GPRS platform.
    /// </summary>
    public static class GprsReadCommands
    {
        /// <summary>
        /// Every frame starts with these four bytes, and the CRC is computed over them too, so
        /// changing them changes every checksum.
        /// </summary>
        private static readonly byte[] _PackagePrefixBytes = { 0x4B, 0x4C, 0x4D, 0x5F };
        /// <summary>
        /// Starts empty, so until SetDevicePassword is called the password field goes out as eight
        /// zero bytes.
        /// </summary>
        private static string _devicePassword = "";

        /// <summary>
        /// Sets device password with given one.
        /// </summary>
        /// <param name="password">Password.</param>
        public static void SetDevicePassword(string password)
        {
            // The value is stored in a static field, so it is shared by every caller and applies
            // to all frames built afterwards. A null value makes GetDataBytes throw when the next
            // frame is built.
            _devicePassword = password;
        }

        /// <summary>
        /// Gets all bytes for device platform.
        /// </summary>
        /// <returns></returns>
        public static byte[] GetAll()
        {
            // GPRS frame layout: 4 prefix bytes, 8 password bytes, 4 command bytes, then the CRC
            // bytes. With a 2-byte CRC, a password of up to eight ASCII characters gives an
            // 18-byte frame.
            var __packageBytes = new List<byte>();
            __packageBytes.AddRange(_PackagePrefixBytes);
            // The password is padded with zeros to eight bytes but never cut, so a longer password
            // widens the field and shifts the command bytes.
            __packageBytes.AddRange(GetDataBytes(_devicePassword, 8));
            __packageBytes.AddRange(new byte[] { 0x00, 0x00, 0xAE, 0x33 });
            // The checksum covers everything added so far, so it must be appended last.
            __packageBytes.AddRange(Crc16.ComputeChecksumBytes(__packageBytes));
            return __packageBytes.ToArray();
        }

        /// <summary>
        /// Gets serial configuration bytes for device platform.
        /// </summary>
        /// <returns></returns>
        public static byte[] GetSerialConfiguration()
        {
            var __packageBytes = new List<byte>();
            __packageBytes.AddRange(_PackagePrefixBytes);
            __packageBytes.AddRange(GetDataBytes(_devicePassword, 8));
            __packageBytes.AddRange(new byte[] { 0x00, 0x00, 0xFC, 0x33 });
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
            __packageBytes.AddRange(GetDataBytes(_devicePassword, 8));
            // The first command byte picks the APN field: 0x01 name, 0x02 user name, 0x03 user
            // password, all with the same 0xC2 0x33 tail.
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
            __packageBytes.AddRange(GetDataBytes(_devicePassword, 8));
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
            __packageBytes.AddRange(GetDataBytes(_devicePassword, 8));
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
            __packageBytes.AddRange(GetDataBytes(_devicePassword, 8));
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
            __packageBytes.AddRange(GetDataBytes(_devicePassword, 8));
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
            __packageBytes.AddRange(GetDataBytes(_devicePassword, 8));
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
            __packageBytes.AddRange(GetDataBytes(_devicePassword, 8));
            __packageBytes.AddRange(new byte[] { 0x00, 0x00, 0x48, 0x33 });
            __packageBytes.AddRange(Crc16.ComputeChecksumBytes(__packageBytes));
            return __packageBytes.ToArray();
        }

        /// <summary>
        /// Gets gsm information for device platform.
        /// </summary>
        /// <returns></returns>
        public static byte[] GetGsmInformation()
        {
            var __packageBytes = new List<byte>();
            __packageBytes.AddRange(_PackagePrefixBytes);
            __packageBytes.AddRange(GetDataBytes(_devicePassword, 8));
            __packageBytes.AddRange(new byte[] { 0x00, 0x00, 0x7E, 0x33 });
            __packageBytes.AddRange(Crc16.ComputeChecksumBytes(__packageBytes));
            return __packageBytes.ToArray();
        }

        /// <summary>
        /// Fills given value with null bytes if it is shorter than desired length.
        /// </summary>
        /// <param name="value">Data text to process.</param>
        /// <param name="length">Desired length.</param>
        /// <returns></returns>
        private static byte[] GetDataBytes(string value, int length)
        {
            // Output length is max(value length, length). For example, "abc" with length 8 gives
            // 61 62 63 00 00 00 00 00, and a 10-character value gives 10 bytes.
            var __packageBytes = new List<byte>();
            // Encoding.ASCII replaces characters above 0x7F with '?', so each character always
            // yields one byte.
            var __bytesValue = Encoding.ASCII.GetBytes(value);
            __packageBytes.AddRange(__bytesValue);
            if (__bytesValue.Length < length)
            {
                int __PaddingCount = length - __bytesValue.Length;
                while (__PaddingCount-- > 0)
                {
                    __packageBytes.Add(0x00);
                }
            }
            return __packageBytes.ToArray();
        }
    }
}
