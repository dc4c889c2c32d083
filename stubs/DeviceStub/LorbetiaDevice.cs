// Stand-in for a LORBETIA device: answers the KLM_ frames that LORBETIA.Protocol builds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LORBETIA;

namespace DeviceStub
{
    /// <summary>
    /// A request is KLM_, the 8-byte password (GPRS only), 4 command bytes (APN field, 0, block,
    /// 0x33 read or 0xA2 write), a write's data, then the CRC-16/MODBUS. A read is answered with
    /// KLM_, the command bytes, the block's data and the CRC; a write stores its data and is
    /// acknowledged; the save request and a frame with a wrong CRC or password get no answer.
    /// </summary>
    class LorbetiaDevice : IDevice
    {
        private const byte BlockSerial = 0xFC, BlockApn = 0xC2, BlockGateway = 0x56, BlockProduct = 0x6C, BlockProduction = 0xDB, BlockSecurity = 0x48, BlockGsm = 0x7E;

        private static readonly byte[] _Prefix = Encoding.ASCII.GetBytes("KLM_");
        private static readonly byte[] _Save = { 0x01, 0x00, 0xB7, 0x89 };
        private static readonly Dictionary<byte, int> _WriteLength = new Dictionary<byte, int> { { BlockSerial, 8 }, { BlockApn, 31 }, { BlockGateway, 40 }, { BlockSecurity, 8 } };

        /// <summary>
        /// The blocks' data, keyed by APN field * 256 + block.
        /// </summary>
        private readonly Dictionary<int, byte[]> _blocks = new Dictionary<int, byte[]>();

        public LorbetiaDevice()
        {
            Set(0, BlockProduct, Text("Embedded", 12), Text("LORBETIA", 12), Text("LB00001234", 12), Text("ORD-0001", 12));
            Set(0, BlockProduction, Text("1.2.0", 12), Text("REV-B", 12), Text("Mar  5 2021", 12), Text("14:07:33", 12), new byte[4]);
            Set(0, BlockGsm, Text("356938035643809", 16), Text("LoopbackNet", 16), BitConverter.GetBytes(20u), BitConverter.GetBytes(1u), new byte[] { 1, 0, 0, 127 });
            Set(0, BlockSerial, BitConverter.GetBytes(9600), new byte[] { 0, 1, 1, 1 });
            Set(1, BlockApn, Text("internet", 32));
            Set(2, BlockApn, Text("user", 32));
            Set(3, BlockApn, Text("pass", 32));
            Set(0, BlockGateway, BitConverter.GetBytes(502), BitConverter.GetBytes(1000), BitConverter.GetBytes(2000), BitConverter.GetBytes(1), BitConverter.GetBytes(1), BitConverter.GetBytes(0), BitConverter.GetBytes(1),
                new byte[] { 1, 0, 0, 127 }, new byte[] { 2, 0, 0, 127 }, new byte[4]);
            Set(0, BlockSecurity, Text("1234", 8));
        }

        public int Handle(List<byte> buffer, bool gprs, out byte[] reply)
        {
            reply = null;
            for (int i = 0; i < Math.Min(buffer.Count, _Prefix.Length); i++)
            {
                if (buffer[i] != _Prefix[i])
                {
                    return 1;
                }
            }

            int header = gprs ? 16 : 8;
            if (buffer.Count < header)
            {
                return 0;
            }

            byte[] command = buffer.GetRange(header - 4, 4).ToArray();
            int dataLength = command[3] == 0xA2 && _WriteLength.ContainsKey(command[2]) ? _WriteLength[command[2]] : 0;
            int length = header + dataLength + 2;
            if (buffer.Count < length)
            {
                return 0;
            }

            byte[] frame = buffer.GetRange(0, length).ToArray();
            int key = command[0] << 8 | command[2];

            lock (_blocks)
            {
                if (!Crc16.ComputeChecksumBytes(frame.Take(length - 2)).SequenceEqual(frame.Skip(length - 2))
                    || (gprs && !frame.Skip(4).Take(8).SequenceEqual(_blocks[BlockSecurity]))
                    || command.SequenceEqual(_Save) || !_blocks.ContainsKey(key))
                {
                    return length;
                }

                if (command[3] == 0x33)
                {
                    reply = Frame(command, _blocks[key]);
                }
                else if (dataLength > 0)
                {
                    var data = new byte[_blocks[key].Length];
                    Buffer.BlockCopy(frame, header, data, 0, dataLength);
                    _blocks[key] = data;
                    reply = Frame(command, new byte[0]);
                }
            }

            return length;
        }

        private void Set(int field, byte block, params byte[][] parts)
        {
            _blocks[field << 8 | block] = parts.SelectMany(part => part).ToArray();
        }

        private static byte[] Text(string value, int length)
        {
            var bytes = new byte[length];
            Encoding.ASCII.GetBytes(value, 0, value.Length, bytes, 0);
            return bytes;
        }

        private static byte[] Frame(byte[] command, byte[] data)
        {
            var frame = new List<byte>(_Prefix);
            frame.AddRange(command);
            frame.AddRange(data);
            frame.AddRange(Crc16.ComputeChecksumBytes(frame));
            return frame.ToArray();
        }
    }
}
