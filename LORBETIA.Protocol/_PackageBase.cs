/*
 * Defines the contract every package type follows: parse device bytes, serialize pending data,
 * report pending changes and build write commands. It also provides the shared prefix and a helper
 * that pads ASCII text with zero bytes to a fixed length for the subclasses' data fields.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LORBETIA.Protocol
{
    public abstract class _PackageBase
    {
        internal readonly byte[] _PackagePrefixBytes = new byte[] { 0x4B, 0x4C, 0x4D, 0x5F }; // KLM_

        public abstract void SetPackageDataFromBytes(byte[] packageBytes);

        public abstract byte[] GetPackageDataBytes();

        public abstract bool HasAnyChanges();

        // WRITE
        public abstract byte[] GetSerialWriteCommandBytes();

        public abstract byte[] GetTcpWriteCommandBytes();

        /// <summary>
        /// Encodes value as ASCII and appends zero bytes up to length. For example, "abc" with
        /// length 5 gives 61 62 63 00 00. A value already at or above length is returned unpadded
        /// and untruncated.
        /// </summary>
        internal byte[] GetDataBytes(string value, int length)
        {
            List<byte> DataBytes = new List<byte>();

            // Encoding.ASCII writes '?' for any character outside ASCII, and it throws when value
            // is null.
            byte[] ValueBytes = Encoding.ASCII.GetBytes(value);

            DataBytes.AddRange(ValueBytes);

            if (ValueBytes.Length < length)
            {
                int size = (length - ValueBytes.Length);

                while (size-- > 0)
                {
                    DataBytes.Add(0);
                }
            }

            return DataBytes.ToArray();
        }
    }
}
