/*
 * Holds the APN password read from a device package and produces the serial command that replaces
 * it. Parsing fills the stored password and the pending password from the same 32-byte ASCII field
 * and cuts it at the first NUL. A later SetApnUserPassword only changes the pending copy.
 * GetSerialWriteCommandBytes puts that pending copy between the shared prefix, a four-byte header
 * and trailing checksum bytes. HasAnyChanges reports whether the two copies differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LORBETIA.Protocol
{
    public class ApnUserPasswordConfigurationPackage : _PackageBase
    {
        /// <summary>
        /// Password as last read from the device.
        /// </summary>
        private string _ApnUserPassword;

        /// <summary>
        /// Password that will be sent; if it is set to null, GetDataBytes throws when the command
        /// is built.
        /// </summary>
        private string _NewApnUserPassword;

        public string GetApnUserPassword()
        {
            return this._ApnUserPassword;
        }

        public void SetApnUserPassword(string newApnUserPassword)
        {
            this._NewApnUserPassword = newApnUserPassword;
        }

        public ApnUserPasswordConfigurationPackage()

            : base()
        {
            this._ApnUserPassword = "";

            this._NewApnUserPassword = this._ApnUserPassword;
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

            // Reads the same field position as the other APN packages: 32 ASCII bytes starting at
            // offset 8.
            this._ApnUserPassword = Encoding.ASCII.GetString(packageBytes, 8, 32);

            if (this._ApnUserPassword.IndexOf("\0") > -1)
            {
                // Drops the zero padding, so a password of 6 characters comes back as exactly
                // those 6 characters.
                this._ApnUserPassword = this._ApnUserPassword.Split(new string[] { "\0" }, StringSplitOptions.None)[0];
            }

            // Discards any pending edit, so the object matches the device after every read.
            this._NewApnUserPassword = this._ApnUserPassword;
        }

        public override byte[] GetPackageDataBytes()
        {
            // The value is right-padded with zero bytes to 31 bytes.
            return GetDataBytes(this._NewApnUserPassword, 31);
        }

        public override bool HasAnyChanges()
        {
            return (this._ApnUserPassword != this._NewApnUserPassword);
        }

        // WRITE
        public override byte[] GetSerialWriteCommandBytes()
        {
            List<byte> Packet = new List<byte>();

            Packet.AddRange(_PackagePrefixBytes);

            // 0x03 in the first header byte selects the password field.
            Packet.AddRange(new byte[] { 0x03, 0x00, 0xC2, 0xA2 });

            Packet.AddRange(GetPackageDataBytes());

            // Must follow the data, because the checksum is computed over every byte already in
            // Packet.
            Packet.AddRange(Crc16.ComputeChecksumBytes(Packet));

            return Packet.ToArray();
        }

        public override byte[] GetTcpWriteCommandBytes()
        {
            throw new NotImplementedException();
        }
    }
}
