using System;
using Xunit;

namespace LORBETIA.Tests
{
    public class TalmetraWindowTests
    {
        private static FrmTalmetraApp TcpWindow(string password)
        {
            StartTests.Start();
            var window = new FrmTalmetraApp();
            window._Tcp.Checked = true;
            window._IpAddress.Text = "127.0.0.1";
            window._TcpPort.Text = Stand_in.Get("TALMETRA_TCP_PORT");
            window._Password.Text = password;
            window.Connect();
            return window;
        }

        [Fact]
        public void WindowWritesOverTcpAndReadsBackOverSerial()
        {
            using (var window = TcpWindow("admin"))
            {
                window.ReadDevice();
                Assert.Same(window._Package._NewDeviceData, window._Settings.SelectedObject);
                Assert.Equal("TM00004321", window._Package._DeviceInfo.serialNumber);
                Assert.False(window._Package.HasAnyChanges());

                int baudrate = window._Package._NewDeviceData.serial.baudrate == 38400 ? 57600 : 38400;
                window._Package._NewDeviceData.serial.baudrate = baudrate;
                window.WriteDevice();
                Assert.Equal(baudrate, window._Package._DeviceData.serial.baudrate);
                window.Disconnect();

                window._Serial.Checked = true;
                window._SerialPort.Text = Stand_in.Get("TALMETRA_SERIAL");
                window.Connect();
                window.ReadDevice();
                Assert.Equal(baudrate, window._Package._DeviceData.serial.baudrate);
                Assert.Equal("internet", window._Package._DeviceData.apn.apn);
                window.Disconnect();
            }
        }

        [Fact]
        public void WrongPasswordEndsInTheParsersError()
        {
            using (var window = TcpWindow("wrong"))
            {
                var ex = Assert.Throws<ArgumentException>(() => window.ReadDevice());
                Assert.Equal("Response Error! 13 - HTTP/1.1 401 Unauthorized", ex.Message);
                window.Disconnect();
            }
        }
    }
}
