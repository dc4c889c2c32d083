/*
 * Handles the APN user name in the same way as the APN name package. It parses a 32-byte ASCII
 * field from a 42-byte package and keeps a separate pending copy that the setter changes. It then
 * serializes that copy into a CRC-terminated serial write command. A parse overwrites any pending
 * edit, so SetApnUserName has to come after SetPackageDataFromBytes for the edit to take effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LORBETIA.Protocol
{
    public class ApnUserNameConfigurationPackage : _PackageBase
    {
        /// <summary>
        /// User name as reported by the device, with trailing NUL padding removed.
        /// </summary>
        private string _ApnUserName;

        /// <summary>
        /// Pending user name; HasAnyChanges is true only while it differs from _ApnUserName.
        /// </summary>
        private string _NewApnUserName;

        public string GetApnUserName()
        {
            return this._ApnUserName;
        }

        public void SetApnUserName(string newApnUserName)
        {
            this._NewApnUserName = newApnUserName;
        }

        public ApnUserNameConfigurationPackage()

            : base()
        {
            this._ApnUserName = "";

            this._NewApnUserName = this._ApnUserName;
        }

        public override void SetPackageDataFromBytes(byte[] packageBytes)
        {
            if (packageBytes == null)
            {
                throw new ArgumentNullException("Package data is null!");
            }

            if (packageBytes.Length != 42)
            {
                throw new ArgumentNullException("Package data is corrupted!");
            }

            // Takes bytes 8 to 39; the length check above guarantees that range exists.
            this._ApnUserName = Encoding.ASCII.GetString(packageBytes, 8, 32);

            if (this._ApnUserName.IndexOf("\0") > -1)
            {
                // Split at the first NUL and take the part before it; the IndexOf test skips the
                // split when there is no padding.
                this._ApnUserName = this._ApnUserName.Split(new string[] { "\0" }, StringSplitOptions.None)[0];
            }

            this._NewApnUserName = this._ApnUserName;
        }

        public override byte[] GetPackageDataBytes()
        {
            // A 10-character user name gives 10 ASCII bytes plus 21 zero bytes, 31 in total. A
            // name longer than 31 bytes is kept whole and makes the command longer.
            return GetDataBytes(this._NewApnUserName, 31);
        }

        public override bool HasAnyChanges()
        {
            return (this._ApnUserName != this._NewApnUserName);
        }

        // WRITE
        public override byte[] GetSerialWriteCommandBytes()
        {
            List<byte> Packet = new List<byte>();

            Packet.AddRange(_PackagePrefixBytes);

            // 0x02 in the first header byte marks the user name field.
            Packet.AddRange(new byte[] { 0x02, 0x00, 0xC2, 0xA2 });

            Packet.AddRange(GetPackageDataBytes());

            // The checksum is computed over the prefix, header and data bytes added so far.
            Packet.AddRange(Crc16.ComputeChecksumBytes(Packet));

            return Packet.ToArray();
        }

        public override byte[] GetTcpWriteCommandBytes()
        {
            throw new NotImplementedException();
        }
    }
}
