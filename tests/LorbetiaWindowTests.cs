using System;
using System.Linq;
using LORBETIA.Protocol;
using Xunit;

namespace LORBETIA.Tests
{
    public class LorbetiaWindowTests
    {
        [Fact]
        public void WindowReadsOverUsbWritesAndReadsBackOverGprs()
        {
            StartTests.Start();
            using (var window = new FrmLorbetiaApp())
            {
                window._SerialPort.Text = Stand_in.Get("LORBETIA_USB");
                window.Connect();
                window.ReadDevice();
                Assert.Equal("LB00001234", window._SerialNumber.Text);
                Assert.Equal("-73 dBm", window._Rssi.Text);
                Assert.Equal(4, window._SignalLevel.Value);
                Assert.Equal("127.0.0.2", window._AllowedIp2.Text);
                // The password control's container must lie within its parent's display area, so
                // that it is not laid out of view.
                Assert.True(window._SecurityPassword.Parent.Parent.DisplayRectangle.Contains(window._SecurityPassword.Parent.Bounds));

                window._BaudRate.Text = "19200";
                window._AllowedIp1.Text = "127.0.0.9";
                window.WriteDevice();
                window.Disconnect();
            }

            using (var window = new FrmLorbetiaApp())
            {
                window._Gprs.Checked = true;
                window._IpAddress.Text = "127.0.0.1";
                window._TcpPort.Text = Stand_in.Get("LORBETIA_GPRS_PORT");
                window._DevicePassword.Text = "1234";
                window.Connect();
                window.ReadDevice();
                Assert.Equal("19200", window._BaudRate.Text);
                Assert.Equal("127.0.0.9", window._AllowedIp1.Text);
                // The second allowed address was not edited and must survive the write unchanged.
                Assert.Equal("127.0.0.2", window._AllowedIp2.Text);
                Assert.Equal("1234", window._SecurityPassword.Text);
                window.Disconnect();
            }
        }

        [Fact]
        public void GatewayAddressesKeepTheDeviceOrderThroughAWrite()
        {
            // Eight header bytes, then seven four-byte integers in the machine's byte order, then
            // three four-byte addresses and two trailing bytes. Each address is stored with its
            // octets reversed, so 4,3,2,1 reads as 1.2.3.4.
            var reply = new byte[] { 0x4B, 0x4C, 0x4D, 0x5F, 0x00, 0x00, 0x56, 0x33 }
                .Concat(new[] { 502, 1000, 2000, 1, 1, 0, 1 }.SelectMany(BitConverter.GetBytes))
                .Concat(new byte[] { 4, 3, 2, 1, 8, 7, 6, 5, 0, 0, 0, 0, 0, 0 }).ToArray();
            var package = new GatewayConfigurationPackage();
            package.SetPackageDataFromBytes(reply);
            Assert.Equal("1.2.3.4", package.GetServerModeAllowedIp1());

            package.SetServerModeAllowedIp1("1.2.3.4");
            Assert.False(package.HasAnyChanges());

            package.SetServerModeAllowedIp3("9.10.11.12");
            Assert.True(package.HasAnyChanges());
            Assert.Equal(new byte[] { 4, 3, 2, 1, 8, 7, 6, 5, 12, 11, 10, 9 }, package.GetPackageDataBytes().Skip(28).ToArray());
        }
    }
}
