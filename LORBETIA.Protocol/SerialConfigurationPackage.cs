/*
 * Holds the serial port settings read from the device, namely baud rate, parity, stop bits and
 * TX/RX enable bytes, each beside a pending "new" copy. SetPackageDataFromBytes fills both copies
 * from an 18-byte reply. The setters change only the pending copies, and HasAnyChanges compares
 * the two sets. GetSerialWriteCommandBytes packs the pending values into a checksummed frame, so a
 * read should come first or the frame carries zeros for the unset values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LORBETIA.Protocol
{
    /// <summary>
    /// Represents product serial configuration.
    /// </summary>
    public class SerialConfigurationPackage : _PackageBase
    {
        /// <summary>
        /// Returns baudRate.
        /// </summary>
        /// <returns></returns>
        public int GetBaudRate()
        {
            return _BaudRate;
        }

        /// <summary>
        /// Returns parity.
        /// </summary>
        /// <returns></returns>
        public int GetParity()
        {
            return _Parity;
        }

        /// <summary>
        /// Returns stopBit.
        /// </summary>
        /// <returns></returns>
        public int GetStopBit()
        {
            return _StopBit;
        }

        /// <summary>
        /// Sets baud rate to a new one.
        /// </summary>
        /// <param name="newBaudRate">New baud rate.</param>
        public void SetBaudRate(int newBaudRate)
        {
            // No range check is done here. Whatever value is passed ends up in the frame.
            _NewBaudRate = newBaudRate;
        }

        /// <summary>
        /// Sets parity to a new one.
        /// </summary>
        /// <param name="newParity">New parity.</param>
        public void SetParity(byte newParity)
        {
            _NewParity = newParity;
        }

        /// <summary>
        /// Sets stopBit to a new one.
        /// </summary>
        /// <param name="newStopBit">New stopBit.</param>
        public void SetStopBit(byte newStopBit)
        {
            _NewStopBit = newStopBit;
        }

        private int _BaudRate;
        private byte _Parity;
        private byte _StopBit;
        /// <summary>
        /// No setters exist for the TX/RX enable bytes, so a write sends back the values that were
        /// last read.
        /// </summary>
        private byte _TxEnable;
        private byte _RxEnable;

        private int _NewBaudRate;
        private byte _NewParity;
        private byte _NewStopBit;
        private byte _NewTxEnable;
        private byte _NewRxEnable;

        public SerialConfigurationPackage()
            : base()
        {
            _BaudRate = 0;
            _Parity = 0;
            _StopBit = 0;
            _TxEnable = 0;
            _RxEnable = 0;

            _NewBaudRate = _BaudRate;
            _NewParity = _Parity;
            _NewStopBit = _StopBit;
            _NewTxEnable = _TxEnable;
            _NewRxEnable = _RxEnable;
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

            // The baud rate is a 4-byte integer at offset 8, read by BitConverter in host byte
            // order. On a little-endian machine, bytes 00 96 00 00 give 38400. Bytes 12 to 15 are
            // parity, stop bits, TX enable and RX enable, in that order.
            _BaudRate = BitConverter.ToInt32(packageBytes, 8);
            _Parity = packageBytes[12];
            _StopBit = packageBytes[13];
            _TxEnable = packageBytes[14];
            _RxEnable = packageBytes[15];

            // The pending copies are reset to the values just read, so HasAnyChanges returns false
            // until a setter changes something.
            _NewBaudRate = _BaudRate;
            _NewParity = _Parity;
            _NewStopBit = _StopBit;
            _NewTxEnable = _TxEnable;
            _NewRxEnable = _RxEnable;
        }

        public override byte[] GetPackageDataBytes()
        {
            var __bytes = new List<byte>();
            // The 8 data bytes use the same layout as offsets 8 to 15 of the reply: a 4-byte baud
            // rate followed by four single bytes.
            __bytes.AddRange(BitConverter.GetBytes(_NewBaudRate));
            __bytes.Add(_NewParity);
            __bytes.Add(_NewStopBit);
            __bytes.Add(_NewTxEnable);
            __bytes.Add(_NewRxEnable);
            return __bytes.ToArray();
        }

        public override bool HasAnyChanges()
        {
            // Only baud rate, stop bits and parity are compared. The TX/RX bytes cannot differ
            // anyway, because they have no setters.
            if ((_BaudRate != _NewBaudRate || _StopBit != _NewStopBit) || _Parity != _NewParity)
            {
                return true;
            }
            return false;
        }

        public override byte[] GetSerialWriteCommandBytes()
        {
            var __packageBytes = new List<byte>();
            __packageBytes.AddRange(_PackagePrefixBytes);
            // The frame is the prefix, then these four command bytes, then the 8 data bytes. A
            // CRC-16 over everything before it comes last.
            __packageBytes.AddRange(new byte[] { 0x00, 0x00, 0xFC, 0xA2 });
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
