/*
 * Holds the device password read from the device and a pending replacement for it.
 * SetPackageDataFromBytes fills both from an 18-byte reply. SetPassword changes only the pending
 * value, and HasAnyChanges reports whether the two differ. GetSerialWriteCommandBytes builds a
 * checksummed write frame that carries the pending password.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace LORBETIA.Protocol
{
    /// <summary>
    /// Represents package data for security information.
    /// </summary>
    public class SecurityConfigurationPackage : _PackageBase
    {
        /// <summary>
        /// Gets current device password.
        /// </summary>
        /// <returns>Device password.</returns>
        public string GetPassword()
        {
            return _Password;
        }

        /// <summary>
        /// Sets device password to a new one.
        /// </summary>
        /// <param name="newPassword">New password for device.</param>
        public void SetPassword(string newPassword)
        {
            // Null, empty and whitespace-only values are ignored, so the previously pending
            // password stays.
            if (!(string.IsNullOrWhiteSpace(newPassword)))
            {
                _NewPassword = newPassword;
            }
        }

        private string _Password;
        private string _NewPassword;

        /// <summary>
        /// Default contructor.
        /// </summary>
        public SecurityConfigurationPackage()
            : base()
        {
            _Password = "";
            _NewPassword = _Password;
        }

        public override void SetPackageDataFromBytes(byte[] packageBytes)
        {
            if (packageBytes == null)
            {
                throw new ArgumentNullException("Package data is null!");
            }
            else if (packageBytes.Length != 18)
            {
                throw new ArgumentNullException("Package data is corrupted!");
            }

            // The password comes from bytes 8 to 15. Whitespace is trimmed first, then the text is
            // cut at the first NUL.
            _Password = Encoding.ASCII.GetString(packageBytes, 8, 8).Trim();
            if (_Password.IndexOf("\0") > -1)
            {
                _Password = _Password.Split(new string[] { "\0" }, StringSplitOptions.None)[0];
            }
            // The pending value is reset to match, so HasAnyChanges returns false straight after a
            // read.
            _NewPassword = _Password;
        }

        public override byte[] GetPackageDataBytes()
        {
            return GetDataBytes(_NewPassword, 8);
        }

        public override bool HasAnyChanges()
        {
            if(_Password != _NewPassword)
            {
                return true;
            }
            return false;
        }

        public override byte[] GetSerialWriteCommandBytes()
        {
            var __packageBytes = new List<byte>();
            __packageBytes.AddRange(_PackagePrefixBytes);
            // The frame is the prefix, then these four command bytes, then the password data. A
            // CRC-16 computed over all the preceding bytes is appended last.
            __packageBytes.AddRange(new byte[] { 0x00, 0x00, 0x48, 0xA2 });
            __packageBytes.AddRange(GetPackageDataBytes());
            __packageBytes.AddRange(Crc16.ComputeChecksumBytes(__packageBytes));
            return __packageBytes.ToArray();
        }

        public override byte[] GetTcpWriteCommandBytes()
        {
            throw new NotImplementedException();
        }
    }
}
