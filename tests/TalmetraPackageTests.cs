/*
 * Checks ConfigurationPackage parsing and serialization without a device, using HTTP replies built
 * in memory. Reply wraps a JSON body in a 200 response, and SettingsJson is a full settings
 * document used as that body. One test edits the parsed settings and compares the JSON written
 * back. The other feeds a 404 log reply and checks the defaults it leaves.
 */
using System.Text;
using TALMETRA.Communication;
using Xunit;

namespace LORBETIA.Tests
{
    public class TalmetraPackageTests
    {
        public const string SettingsJson = "{\"serial\":{\"baudrate\":9600,\"parity\":\"none\",\"stopBits\":1}," +
            "\"operation\":{\"type\":\"serial-master\",\"reqTimeout\":1000,\"resTimeout\":2000,\"conversion\":\"rtu-tcp\",\"commTimeout\":5,\"serialIdleChar\":3,\"serialMaxPacketLength\":256}," +
            "\"role\":{\"type\":\"server\"," +
            "\"gateway\":{\"port\":502,\"allowedIps\":[\"1.2.3.4\",\"\",\"\"],\"ipRestriction\":true,\"remoteIps\":[\"5.6.7.8\",\"\",\"\"],\"retryInterval\":30}," +
            "\"communication\":{\"port\":8080,\"allowedIps\":[\"\",\"\",\"\"],\"ipRestriction\":false,\"remoteIps\":[\"\",\"\",\"\"],\"retryInterval\":30}}," +
            "\"apn\":{\"apn\":\"internet\",\"userName\":\"u\",\"password\":\"p\"}," +
            "\"sms\":{\"status\":\"enabled\",\"numberRestrictionMode\":\"none\",\"allowedNumbers\":[\"\",\"\",\"\"],\"serviceNumber\":\"\",\"serviceType\":\"none\"}," +
            "\"security\":{\"password\":\"admin\"}}";

        public static byte[] Reply(string json)
        {
            // Content-Length uses the character count, which equals the byte count because ASCII
            // encodes one byte per character.
            return Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/json\r\nContent-Length: " + json.Length + "\r\n\r\n" + json);
        }

        [Fact]
        public void SettingsReplyIsWrittenBackWithTheOtherModesFieldsCut()
        {
            var package = new ConfigurationPackage();
            package.SetReadConfigurationDataFromBytes(Reply(SettingsJson));
            // The reply fills both _DeviceData and _NewDeviceData; the edit below goes only to
            // _NewDeviceData.
            Assert.Equal(9600, package._NewDeviceData.serial.baudrate);
            Assert.Equal("1.2.3.4", package._DeviceData.role.gateway.allowedIps[0]);

            package._NewDeviceData.serial.baudrate = 19200;
            // The written JSON carries the edited baud rate. It leaves out commTimeout,
            // serialIdleChar, serialMaxPacketLength, remoteIps, retryInterval and the whole apn
            // section, all present in the input.
            Assert.Equal("{\"serial\":{\"baudrate\":19200,\"parity\":\"none\",\"stopBits\":1}," +
                "\"operation\":{\"type\":\"serial-master\",\"reqTimeout\":1000,\"resTimeout\":2000,\"conversion\":\"rtu-tcp\"}," +
                "\"role\":{\"type\":\"server\"," +
                "\"gateway\":{\"port\":502,\"allowedIps\":[\"1.2.3.4\",\"\",\"\"],\"ipRestriction\":true}," +
                "\"communication\":{\"port\":8080,\"allowedIps\":[\"\",\"\",\"\"],\"ipRestriction\":false}}," +
                "\"sms\":{\"status\":\"enabled\",\"numberRestrictionMode\":\"none\",\"allowedNumbers\":[\"\",\"\",\"\"],\"serviceNumber\":\"\",\"serviceType\":\"none\"}," +
                "\"security\":{\"password\":\"admin\"}}", package.GetConfigurationData(false));
        }

        [Fact]
        public void LogReplyWithNonOkStatusGivesInactiveDefaults()
        {
            var package = new ConfigurationPackage();
            package.SetLogInfoDataFromBytes(Encoding.ASCII.GetBytes("HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\n\r\n"));
            Assert.False(package._NewDeviceLogInfo.active);
            Assert.False(package.HasAnyChangesLogGeneralConfiguration());
            // All ten query slots, indexes 0 to 9, must come back inactive and unchanged.
            for (int i = 0; i < 10; i++)
            {
                Assert.False(package._DeviceLogQueryInfo[i].active);
                Assert.False(package.HasAnyChangesLogQueryConfiguration(i));
            }
        }
    }
}
