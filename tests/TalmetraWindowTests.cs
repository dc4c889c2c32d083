using System;
using System.Linq;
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
                // The settings grid edits the package's _NewDeviceData object itself, so changes
                // made through the grid are what WriteDevice sends.
                Assert.Same(window._Package._NewDeviceData, window._Settings.SelectedObject);
                Assert.Equal("TM00004321", window._Package._DeviceInfo.serialNumber);
                Assert.False(window._Package.HasAnyChanges());

                // Picks a value different from the current one so that the write is visible: 38400
                // becomes 57600, and anything else becomes 38400.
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
                // ReadDevice lets the parser's ArgumentException through rather than handling it.
                var ex = Assert.Throws<ArgumentException>(() => window.ReadDevice());
                Assert.Equal("Response Error! 13 - HTTP/1.1 401 Unauthorized", ex.Message);
                window.Disconnect();
            }
        }

        [Fact]
        public void LogQueryIsWrittenAndItsRecordsShownDecoded()
        {
            using (var window = TcpWindow("admin"))
            {
                window.ReadDevice();
                window._Query.SelectedIndex = 1;
                var query = (TALMETRA.Communication.LogQueryData)window._QuerySettings.SelectedObject;
                query.active = true;
                query.type = "input";
                query.slaveAddress = 7;
                query.numberOfPoints = 2;
                window.WriteDevice();
                Assert.True(window._Package._DeviceLogQueryInfo[1].active);
                Assert.Equal(7, window._Package._DeviceLogQueryInfo[1].slaveAddress);

                window._Package._NewDeviceLogQueryInfo[1].active = false;
                window.WriteDevice();
                // Once the query is deactivated and written, the read-back slot has its slave
                // address reset to 0.
                Assert.Equal(0, window._Package._DeviceLogQueryInfo[1].slaveAddress);
                Assert.False(window._Package._DeviceLogQueryInfo[1].active);

                window._Query.SelectedIndex = 0;
                window.ReadLogDates();
                Assert.Equal(new object[] { "2026-12-01", "2026-12-02" }, window._LogDate.Items.Cast<object>());
                window._Decoder.SelectedItem = "GetLongValueMod10FromFourByte";
                window.ReadLogRecords();
                var stats = window._Package._DeviceLogDateInfo;
                Assert.Equal(new object[] { 3, 2, 1, "2026-12-01 00:02:00" }, new object[] { stats.recordCount, stats.successCount, stats.timeoutCount, stats.lastRecordTime });
                Assert.Equal(3, window._Records.Rows.Count);
                Assert.Equal("00-01-00-02-00-03-00-04", window._Records.Rows[0].Cells[3].Value);
                // The four 16-bit words 1, 2, 3, 4 combine in base 10000 with the last word most
                // significant: 4·10^12 + 3·10^8 + 2·10^4 + 1 = 4000300020001.
                Assert.Equal("4000300020001", window._Records.Rows[0].Cells[4].Value);
                Assert.Equal("timeout", window._Records.Rows[1].Cells[2].Value);

                // Changing the decoder re-renders the records already shown, without another read.
                window._Decoder.SelectedItem = "GetIntValueFromTwoByte";
                Assert.Equal("4660 22136 0 1", window._Records.Rows[2].Cells[4].Value);
                window.Disconnect();
            }
        }
    }
}
