/*
 * Reads the APN name out of a 42-byte device package and builds a serial command that writes a new
 * name back. The name as read and the name to be written are kept in separate fields. SetApnName
 * changes only the second one, HasAnyChanges compares the two, and each parse sets both to the
 * parsed text. The write command is the shared prefix, a four-byte header, the new name padded by
 * GetDataBytes, and then checksum bytes over all of that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LORBETIA.Protocol
{
    public class ApnNameConfigurationPackage : _PackageBase
    {
        /// <summary>
        /// Name as last parsed from the device; an empty string until SetPackageDataFromBytes runs.
        /// </summary>
        private string _ApnName;

        /// <summary>
        /// Name that GetSerialWriteCommandBytes writes; it matches _ApnName until SetApnName is
        /// called.
        /// </summary>
        private string _NewApnName;

        public string GetApnName()
        {
            return this._ApnName;
        }

        public void SetApnName(string newApnName)
        {
            this._NewApnName = newApnName;
        }

        public ApnNameConfigurationPackage()

            : base()
        {
            this._ApnName = "";

            this._NewApnName = this._ApnName;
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

            // The name is the 32 bytes at offsets 8 to 39, read as ASCII.
            this._ApnName = Encoding.ASCII.GetString(packageBytes, 8, 32);

            if (this._ApnName.IndexOf("\0") > -1)
            {
                // Keeps only the text before the first NUL, so "internet" followed by 24 zero
                // bytes becomes "internet".
                this._ApnName = this._ApnName.Split(new string[] { "\0" }, StringSplitOptions.None)[0];
            }

            // Syncing the new name here makes HasAnyChanges return false straight after a read.
            this._NewApnName = this._ApnName;
        }

        public override byte[] GetPackageDataBytes()
        {
            return GetDataBytes(this._NewApnName, 31);
        }

        public override bool HasAnyChanges()
        {
            return (this._ApnName != this._NewApnName);
        }

        // WRITE
        public override byte[] GetSerialWriteCommandBytes()
        {
            List<byte> Packet = new List<byte>();

            Packet.AddRange(_PackagePrefixBytes);

            // Only the first header byte differs between the name (0x01), user name (0x02) and
            // password (0x03) packages.
            Packet.AddRange(new byte[] { 0x01, 0x00, 0xC2, 0xA2 });

            Packet.AddRange(GetPackageDataBytes());

            // The checksum covers prefix, header and data, so it has to be appended last.
            Packet.AddRange(Crc16.ComputeChecksumBytes(Packet));

            return Packet.ToArray();
        }

        public override byte[] GetTcpWriteCommandBytes()
        {
            throw new NotImplementedException();
        }
    }
}
