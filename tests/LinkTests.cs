using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using LORBETIA.Communication;
using LORBETIA.Protocol;
using TALMETRA.Communication;
using Xunit;

// The tests share the device stand-ins that stubs/start.sh runs, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LORBETIA.Tests
{
    public static class Stand_in
    {
        /// <summary>
        /// Empty counts as unset, so a variable exported blank fails here instead of later as a
        /// confusing connection error.
        /// </summary>
        public static string Get(string name)
        {
            string value = Environment.GetEnvironmentVariable(name);
            if (string.IsNullOrEmpty(value))
            {
                throw new InvalidOperationException(name + " is not set: run the tests under stubs/start.sh");
            }
            return value;
        }

        /// <summary>
        /// int.Parse throws FormatException for a non-numeric value and OverflowException past int
        /// range; neither is caught here.
        /// </summary>
        public static int Port(string name)
        {
            return int.Parse(Get(name));
        }
    }

    public class LinkTests
    {
        [Fact]
        public void LorbetiaBlockIsReadOverUsb()
        {
            var link = new SerialAccessLayer(Stand_in.Get("LORBETIA_USB"));
            Assert.True(link.Connect());
            try
            {
                var package = new ProductInformationPackage();
                package.SetPackageDataFromBytes(link.SendRequest(UsbReadCommands.GetProductInformation()));
                Assert.Equal("LB00001234", package.GetSerialNumber());
            }
            finally
            {
                link.Disconnect();
            }
        }

        [Fact]
        public void LorbetiaBlockIsReadOverGprsOnlyWithThePassword()
        {
            var link = new LORBETIA.Communication.TcpAccessLayer(IPAddress.Loopback, Stand_in.Port("LORBETIA_GPRS_PORT"));
            Assert.True(link.Connect());
            try
            {
                // The password is static state on GprsReadCommands and is picked up by every later
                // frame it builds. The finally block resets it to empty so later tests, such as
                // the frame-layout ones, don't inherit it.
                GprsReadCommands.SetDevicePassword("1234");
                var package = new GatewayConfigurationPackage();
                package.SetPackageDataFromBytes(link.SendRequest(GprsReadCommands.GetGatewayConfiguration()));
                Assert.Equal(502, package.GetPort());

                GprsReadCommands.SetDevicePassword("wrong");
                // Assert.Throws matches the exact type, so the refusal must surface as a plain
                // Exception carrying the message key, not as a SocketException or another subtype.
                var ex = Assert.Throws<Exception>(() => link.SendRequest(GprsReadCommands.GetGatewayConfiguration()));
                Assert.Equal("MSG_ERR_SocketException", ex.Message);
            }
            finally
            {
                GprsReadCommands.SetDevicePassword("");
                link.Disconnect();
            }
        }

        [Fact]
        public void TalmetraSettingsAreReadOverTcpOnlyWithThePassword()
        {
            int port = Stand_in.Port("TALMETRA_TCP_PORT");
            // Passed to the command builders below alongside the user password.
            string host = "127.0.0.1:" + port;
            var link = new TALMETRA.Communication.TcpAccessLayer(IPAddress.Loopback, port);
            Assert.True(link.Connect());
            try
            {
                var package = new ConfigurationPackage();
                package.SetReadConfigurationDataFromBytes(link.SendRequest(package.GetReadConfigurationCommandBytes("admin", host)));
                Assert.Equal("serial-master", package._DeviceData.operation.type);

                // A refused request still comes back as bytes without throwing; only parsing them
                // raises the error. The same open link carries the second request after the first.
                byte[] refused = link.SendRequest(package.GetReadConfigurationCommandBytes("wrong", host));
                var ex = Assert.Throws<ArgumentException>(() => package.SetReadConfigurationDataFromBytes(refused));
                Assert.Equal("Response Error! 13 - HTTP/1.1 401 Unauthorized", ex.Message);
            }
            finally
            {
                link.Disconnect();
            }
        }

        [Fact]
        public void TalmetraReplyIsReadWholeWhenItComesInPieces()
        {
            // Two hundred quoted ten-character dates joined by commas, inside the wrapper, give
            // 200×12 + 199 + 12 = 2611 characters. That is far more than the 100 bytes sent first.
            string json = "{\"dates\":[" + string.Join(",", Enumerable.Range(0, 200).Select(day => "\"" + new DateTime(2026, 1, 1).AddDays(day).ToString("yyyy-MM-dd") + "\"")) + "]}";
            byte[] reply = TalmetraPackageTests.Reply(json);
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint
            // below.
            var device = new TcpListener(IPAddress.Loopback, 0);
            device.Start();
            Task.Run(() =>
            {
                using (Socket peer = device.AcceptSocket())
                {
                    // The request is read once and thrown away; its arrival only triggers the
                    // reply.
                    peer.Receive(new byte[2048]);
                    peer.Send(reply, 0, 100, SocketFlags.None);
                    // The pause between the two sends means the reply must be gathered across
                    // separate arrivals. A link that returned only the first 100 bytes would fail
                    // the count of 200 dates.
                    Thread.Sleep(1500);
                    peer.Send(reply, 100, reply.Length - 100, SocketFlags.None);
                }
            });
            var link = new TALMETRA.Communication.TcpAccessLayer(IPAddress.Loopback, ((IPEndPoint)device.LocalEndpoint).Port);
            try
            {
                Assert.True(link.Connect());
                var package = new ConfigurationPackage();
                package.SetLogQueryDatesDataFromBytes(link.SendRequest(package.GetLogQueryDatesCommandBytes(1, "admin", "device")), 1);
                Assert.Equal(200, package._DeviceLogQueryDates[0].dates.Length);
            }
            finally
            {
                link.Disconnect();
                device.Stop();
            }
        }

        [Fact]
        public void ListenTakesTheDeviceThatCallsInWithItsSerialNumberAndPassword()
        {
            var link = new TALMETRA.Communication.TcpAccessLayer(Stand_in.Port("TALMETRA_CALL_IN_PORT"));
            try
            {
                // The same listening link first refuses a call-in with the wrong password, then
                // accepts one with the right password. After that it sends requests like a
                // connected link.
                Assert.False(link.Listen("TM00004321", "wrong", 2));
                Assert.True(link.Listen("TM00004321", "admin", 10));
                var package = new ConfigurationPackage();
                package.SetReadInfoDataFromBytes(link.SendRequest(package.GetReadInfoCommandBytes("admin", "device")));
                Assert.Equal("TM00004321", package._DeviceInfo.serialNumber);
            }
            finally
            {
                link.Disconnect();
            }
        }
    }
}
