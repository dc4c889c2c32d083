/*
 * Checks byte-level frames of the LORBETIA protocol. The tests cover a USB read command, a GPRS
 * read command with the password inserted, parsing of a device reply along with rejection of a bad
 * one, and a serial write frame built from a changed package.
 */
using System;
using LORBETIA.Protocol;
using Xunit;

namespace LORBETIA.Tests
{
    public class ProtocolTests
    {
        [Fact]
        public void UsbReadFrameIsPrefixCommandAndModbusCrc()
        {
            Assert.Equal(new byte[] { 0x4B, 0x4C, 0x4D, 0x5F, 0x00, 0x00, 0xFC, 0x33, 0x12, 0x89 }, UsbReadCommands.GetSerialConfiguration());
        }

        [Fact]
        public void GprsReadFrameCarriesThePaddedPassword()
        {
            GprsReadCommands.SetDevicePassword("pass");
            try
            {
                // Compared with the USB frame, the two zero bytes after the prefix widen to ten:
                // the four password bytes padded with six zeros. The same command and CRC layout
                // follows.
                Assert.Equal(new byte[] { 0x4B, 0x4C, 0x4D, 0x5F, 0x70, 0x61, 0x73, 0x73, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x56, 0x33, 0x5A, 0x31 }, GprsReadCommands.GetGatewayConfiguration());
            }
            finally
            {
                GprsReadCommands.SetDevicePassword("");
            }
        }

        [Fact]
        public void DeviceReplyIsParsedAndACorruptedOneRefused()
        {
            var package = new SerialConfigurationPackage();
            package.SetPackageDataFromBytes(new byte[] { 0x4B, 0x4C, 0x4D, 0x5F, 0x00, 0x00, 0xFC, 0x33, 0x80, 0x25, 0x00, 0x00, 0x02, 0x01, 0x01, 0x01, 0x74, 0x97 });
            // The four bytes after the command, 0x80 0x25 0x00 0x00, read little-endian as 0x2580
            // = 9600. The next byte gives parity 2.
            Assert.Equal(9600, package.GetBaudRate());
            Assert.Equal(2, package.GetParity());
            Assert.False(package.HasAnyChanges());

            // A zeroed 17-byte array, one short of the valid reply above, must be refused with an
            // ArgumentNullException whose message mentions corruption.
            var ex = Assert.Throws<ArgumentNullException>(() => package.SetPackageDataFromBytes(new byte[17]));
            Assert.Contains("corrupted", ex.Message);
        }

        [Fact]
        public void SerialWriteFrameEndsInTheCrcOfItsData()
        {
            var package = new SecurityConfigurationPackage();
            package.SetPassword("secret");
            Assert.True(package.HasAnyChanges());
            // Six password bytes padded with two zeros fill an eight-byte field, followed by two
            // CRC bytes.
            Assert.Equal(new byte[] { 0x4B, 0x4C, 0x4D, 0x5F, 0x00, 0x00, 0x48, 0xA2, 0x73, 0x65, 0x63, 0x72, 0x65, 0x74, 0x00, 0x00, 0x62, 0x30 }, package.GetSerialWriteCommandBytes());
        }
    }
}
