/*
 * Keeps the gateway settings read from the device next to a pending copy that the setters change,
 * and builds the serial packet that writes the pending copy back. SetPackageDataFromBytes fills
 * the read values from a 50-byte packet and resets every pending value to match, so any edits made
 * earlier are lost. HasAnyChanges compares the two copies. GetSerialWriteCommandBytes wraps the 40
 * bytes from GetPackageDataBytes with a prefix, four command bytes and a CRC16. The getters return
 * only read values, so a Set followed by a Get still returns the old value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LORBETIA.Protocol
{
    /// <summary>
    /// Holds seven 32-bit settings and three IPv4 addresses, each as a read value and a pending
    /// edited value.
    /// </summary>
    public class GatewayConfigurationPackage : _PackageBase
    {
        /// <summary>
        /// Read values from the last SetPackageDataFromBytes, or zero before any read; only the
        /// getters and HasAnyChanges use them.
        /// </summary>
        private int _Port;
        private int _RequestTimeout;
        private int _ResponseTimeout;
        private uint _RequestType;
        private uint _ResponseType;
        private uint _Mode;
        private uint _ServerModeIpRestriction;
        private byte[] _ServerModeAllowedIp1;
        private byte[] _ServerModeAllowedIp2;
        private byte[] _ServerModeAllowedIp3;

        /// <summary>
        /// Pending values: setters write only these, and GetPackageDataBytes serializes only these.
        /// </summary>
        private int _NewPort;
        private int _NewRequestTimeout;
        private int _NewResponseTimeout;
        private uint _NewRequestType;
        private uint _NewResponseType;
        private uint _NewMode;
        private uint _NewServerModeIpRestriction;
        private byte[] _NewServerModeAllowedIp1;
        private byte[] _NewServerModeAllowedIp2;
        private byte[] _NewServerModeAllowedIp3;

        public int GetPort()
        {
            return this._Port;
        }

        public int GetRequestTimeout()
        {
            return this._RequestTimeout;
        }

        public int GetResponseTimeout()
        {
            return this._ResponseTimeout;
        }

        public uint GetRequestType()
        {
            return this._RequestType;
        }

        public uint GetResponseType()
        {
            return this._ResponseType;
        }

        public uint GetMode()
        {
            return this._Mode;
        }

        public uint GetServerModeIpRestriction()
        {
            return this._ServerModeIpRestriction;
        }

        public string GetServerModeAllowedIp1()
        {
            return string.Format("{0}.{1}.{2}.{3}", this._ServerModeAllowedIp1[3], this._ServerModeAllowedIp1[2], this._ServerModeAllowedIp1[1], this._ServerModeAllowedIp1[0]);
        }

        public string GetServerModeAllowedIp2()
        {
            return string.Format("{0}.{1}.{2}.{3}", this._ServerModeAllowedIp2[3], this._ServerModeAllowedIp2[2], this._ServerModeAllowedIp2[1], this._ServerModeAllowedIp2[0]);
        }
        public string GetServerModeAllowedIp3()
        {
            return string.Format("{0}.{1}.{2}.{3}", this._ServerModeAllowedIp3[3], this._ServerModeAllowedIp3[2], this._ServerModeAllowedIp3[1], this._ServerModeAllowedIp3[0]);
        }

        public void SetPort(int newPort)
        {
            this._NewPort = newPort;
        }

        public void SetRequestTimeout(int newRequestTimeout)
        {
            this._NewRequestTimeout = newRequestTimeout;
        }

        public void SetResponseTimeout(int newResponseTimeout)
        {
            this._NewResponseTimeout = newResponseTimeout;
        }

        public void SetRequestType(uint newRequestType)
        {
            this._NewRequestType = newRequestType;
        }

        public void SetResponseType(uint newResponseType)
        {
            this._NewResponseType = newResponseType;
        }

        public void SetMode(uint newMode)
        {
            this._NewMode = newMode;
        }

        public void SetServerModeIpRestriction(uint newServerModeIpRestriction)
        {
            this._NewServerModeIpRestriction = newServerModeIpRestriction;
        }

        /// <summary>
        /// Held in the device's order, as read: the text's first octet goes last.
        /// </summary>
        public void SetServerModeAllowedIp1(string newServerModeAllowedIp1)
        {
            this._NewServerModeAllowedIp1 = GetIpAddressStringBytes(newServerModeAllowedIp1).Reverse().ToArray();
        }

        public void SetServerModeAllowedIp2(string newServerModeAllowedIp2)
        {
            // A new array replaces the pending one, so the read array is never written through
            // this setter even while the two were shared.
            this._NewServerModeAllowedIp2 = GetIpAddressStringBytes(newServerModeAllowedIp2).Reverse().ToArray();
        }

        public void SetServerModeAllowedIp3(string newServerModeAllowedIp3)
        {
            this._NewServerModeAllowedIp3 = GetIpAddressStringBytes(newServerModeAllowedIp3).Reverse().ToArray();
        }

        /// <summary>
        /// A fresh instance has all settings at zero and the pending copy equal to them, so
        /// HasAnyChanges returns false until a setter changes something.
        /// </summary>
        public GatewayConfigurationPackage()

            : base()
        {
            this._Port = 0;

            this._RequestTimeout = 0;

            this._ResponseTimeout = 0;
            
            this._RequestType = 0;
            
            this._ResponseType = 0;

            this._Mode = 0;

            this._ServerModeIpRestriction = 0;

            // Each address starts as four zero bytes so the getters and GetPackageDataBytes never
            // index a null array.
            this._ServerModeAllowedIp1 = new byte[4];

            this._ServerModeAllowedIp2 = new byte[4];

            this._ServerModeAllowedIp3 = new byte[4];

            // Pending copies start equal to the read values; without this a new instance would
            // report changes it never had.
            this._NewPort = this._Port;

            this._NewRequestTimeout = this._RequestTimeout;

            this._NewResponseTimeout = this._ResponseTimeout;

            this._NewRequestType = this._RequestType;

            this._NewResponseType = this._ResponseType;

            this._NewMode = this._Mode;

            this._NewServerModeIpRestriction = this._ServerModeIpRestriction;

            // The pending arrays share the same instances as the read arrays until a setter
            // replaces them.
            this._NewServerModeAllowedIp1 = this._ServerModeAllowedIp1;

            this._NewServerModeAllowedIp2 = this._ServerModeAllowedIp2;

            this._NewServerModeAllowedIp3 = this._ServerModeAllowedIp3;
        }

        public override void SetPackageDataFromBytes(byte[] packageBytes)
        {
            if (packageBytes == null)
            {
                throw new ArgumentNullException("Package data is null!");
            }

            // A read packet is 50 bytes: 8-byte prefix and header, seven 4-byte settings from
            // offset 8, three 4-byte addresses from offset 36, then 2 trailing bytes.
            if (packageBytes.Length != 50)
            {
                throw new ArgumentNullException("Package data is corrupted!");
            }

            // BitConverter uses the machine's byte order, little-endian on the usual .NET
            // platforms.
            this._Port = BitConverter.ToInt32(packageBytes, 8);

            // Each setting takes 4 bytes in a fixed order from offset 8; for example, bytes F6 01
            // 00 00 at offset 8 give port 502.
            this._RequestTimeout = BitConverter.ToInt32(packageBytes, 12);

            this._ResponseTimeout = BitConverter.ToInt32(packageBytes, 16);

            this._RequestType = BitConverter.ToUInt32(packageBytes, 20);

            this._ResponseType = BitConverter.ToUInt32(packageBytes, 24);

            this._Mode = BitConverter.ToUInt32(packageBytes, 28);

            this._ServerModeIpRestriction = BitConverter.ToUInt32(packageBytes, 32);

            // Copied into the existing arrays, so any pending array still shared with them changes
            // too.
            Buffer.BlockCopy(packageBytes, 36, this._ServerModeAllowedIp1, 0, 4);

            Buffer.BlockCopy(packageBytes, 40, this._ServerModeAllowedIp2, 0, 4);

            Buffer.BlockCopy(packageBytes, 44, this._ServerModeAllowedIp3, 0, 4);

            // Every pending value is overwritten with what was just read, so edits made before a
            // read are discarded.
            this._NewPort = this._Port;

            this._NewRequestTimeout = this._RequestTimeout;

            this._NewResponseTimeout = this._ResponseTimeout;

            this._NewRequestType = this._RequestType;

            this._NewResponseType = this._ResponseType;

            this._NewMode = this._Mode;

            this._NewServerModeIpRestriction = this._ServerModeIpRestriction;

            // Re-sharing the arrays makes HasAnyChanges report no address change right after a
            // read.
            this._NewServerModeAllowedIp1 = this._ServerModeAllowedIp1;

            this._NewServerModeAllowedIp2 = this._ServerModeAllowedIp2;

            this._NewServerModeAllowedIp3 = this._ServerModeAllowedIp3;
        }

        /// <summary>
        /// Produces 40 bytes: seven 4-byte settings in read order, then the three addresses in the
        /// device's order, as read.
        /// </summary>
        public override byte[] GetPackageDataBytes()
        {
            // Data order must match the read layout from offset 8, so the device sees the same
            // field positions it sends; for example, port 502 becomes F6 01 00 00.
            List<byte> DataBytes = new List<byte>();

            DataBytes.AddRange(BitConverter.GetBytes(this._NewPort));

            DataBytes.AddRange(BitConverter.GetBytes(this._NewRequestTimeout));

            DataBytes.AddRange(BitConverter.GetBytes(this._NewResponseTimeout));

            DataBytes.AddRange(BitConverter.GetBytes(this._NewRequestType));

            DataBytes.AddRange(BitConverter.GetBytes(this._NewResponseType));

            DataBytes.AddRange(BitConverter.GetBytes(this._NewMode));

            DataBytes.AddRange(BitConverter.GetBytes(this._NewServerModeIpRestriction));

            // Each address array holds 4 bytes, from either the constructor, a read copy or
            // GetIpAddressStringBytes, so the result is always 28 + 12 = 40 bytes.
            DataBytes.AddRange(this._NewServerModeAllowedIp1);

            DataBytes.AddRange(this._NewServerModeAllowedIp2);

            DataBytes.AddRange(this._NewServerModeAllowedIp3);

            return DataBytes.ToArray();
        }

        public override bool HasAnyChanges()
        {
            return !(
                this._Port == this._NewPort
                && this._RequestTimeout == this._NewRequestTimeout
                && this._ResponseTimeout == this._NewResponseTimeout
                && this._RequestType == this._NewRequestType
                && this._ResponseType == this._NewResponseType
                && this._Mode == this._NewMode
                && this._ServerModeIpRestriction == this._NewServerModeIpRestriction
                && this.ByteArraysEqualTo(this._ServerModeAllowedIp1, this._NewServerModeAllowedIp1)
                && this.ByteArraysEqualTo(this._ServerModeAllowedIp2, this._NewServerModeAllowedIp2)
                && this.ByteArraysEqualTo(this._ServerModeAllowedIp3, this._NewServerModeAllowedIp3)
                );
        }

        // WRITE
        public override byte[] GetSerialWriteCommandBytes()
        {
            // Packet layout: prefix, four command bytes, 40 data bytes, then the checksum.
            List<byte> Packet = new List<byte>();

            Packet.AddRange(_PackagePrefixBytes);

            Packet.AddRange(new byte[] { 0x00, 0x00, 0x56, 0xA2 });

            Packet.AddRange(GetPackageDataBytes());

            // The checksum is computed over the list before it is appended, so it covers the
            // prefix, the command bytes and the data but not itself.
            Packet.AddRange(Crc16.ComputeChecksumBytes(Packet));

            return Packet.ToArray();
        }

        public override byte[] GetTcpWriteCommandBytes()
        {
            throw new NotImplementedException();
        }

        public byte[] GetIpAddressStringBytes(string value)
        {
            string[] IpBytes = value.Split('.');

            if (IpBytes.Length == 4)
            {
                byte[] Bytes = new byte[4];

                Bytes[0] = Convert.ToByte(IpBytes[0]);

                Bytes[1] = Convert.ToByte(IpBytes[1]);

                Bytes[2] = Convert.ToByte(IpBytes[2]);

                Bytes[3] = Convert.ToByte(IpBytes[3]);

                return Bytes;
            }
            else
            {
                return new byte[4];
            }
        }

        /// <summary>
        /// Two null arrays fall through to the length check and throw there.
        /// </summary>
        public bool ByteArraysEqualTo(byte[] firstArray, byte[] secondArray)
        {
            // Exactly one null array means the arrays differ, so this returns false before any
            // length is read.
            if ((firstArray == null && secondArray != null) || (firstArray != null && secondArray == null))
            {
                return false;
            }

            // Arrays of different lengths are unequal without comparing any elements.
            if (firstArray.Length != secondArray.Length)
            {
                return false;
            }

            // With equal lengths, the first differing element decides the result; for example, {1,
            // 2, 3, 4} against {1, 2, 9, 4} returns false at index 2.
            for (int i = 0; i < firstArray.Length; i++)
            {
                if (firstArray[i] != secondArray[i])
                {
                    return false;
                }
            }

            return true;
        }
    }
}
