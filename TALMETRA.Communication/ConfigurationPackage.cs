/*
 * Builds raw HTTP/1.1 request bytes for a device's settings, info, log, log-query and command
 * endpoints, and parses the device's raw responses into typed objects kept in public fields. Most
 * requests come in two forms: a bare one with only a content-type header, and one that adds Host,
 * Basic authorization, User-Agent and Accept headers. A settings read fills a pair of objects, the
 * values as read and an editable copy, and the log reads fill similar pairs. HasAnyChanges and its
 * two helpers compare each pair field by field, and the Get...ConfigurationData methods serialize
 * the editable copy into the JSON body of a write. A read must come before the matching compare or
 * write, because those paths use the objects the read stored.
 */
using System;
using System.Web.Script.Serialization;
using System.Security.Cryptography;

namespace TALMETRA.Communication
{
    /// <summary>
    /// Device state lives between calls in these public fields: parse methods write them,
    /// HasAnyChanges reads them, and the Get...Data methods both read and rewrite the editable
    /// copies.
    /// </summary>
    public class ConfigurationPackage
    {
        /// <summary>
        /// Configuration exactly as last parsed from the device and the baseline HasAnyChanges
        /// compares against; only SetReadConfigurationDataFromBytes assigns it in this class.
        /// </summary>
        public AllConfigurationData _DeviceData;
        /// <summary>
        /// Editable copy, deserialized separately from the same response body so edits leave
        /// _DeviceData untouched; GetConfigurationData serializes it for writes and also overwrites
        /// some of its fields.
        /// </summary>
        public AllConfigurationData _NewDeviceData;

        /// <summary>
        /// Device info from the last successful SetReadInfoDataFromBytes; it has no editable copy
        /// and takes no part in any change check.
        /// </summary>
        public AllInfoData _DeviceInfo;

        /// <summary>
        /// Log settings as read; active is not taken from the response but set from serialTimeout
        /// during parsing.
        /// </summary>
        public LogGeneralData _DeviceLogInfo;
        /// <summary>
        /// Editable log settings, sent by the log write requests with the active property removed
        /// from the JSON.
        /// </summary>
        public LogGeneralData _NewDeviceLogInfo;

        /// <summary>
        /// Ten log-query slots as read, indexed 0 to 9; the parsers store the device's 1-based
        /// query number n at index n - 1, so query 1 lands in slot 0.
        /// </summary>
        public LogQueryData[] _DeviceLogQueryInfo = new LogQueryData[10];
        /// <summary>
        /// Editable counterparts of the query slots, compared by HasAnyChangesLogQueryConfiguration
        /// and serialized by GetLogQueryConfigurationData using the same 0-based index.
        /// </summary>
        public LogQueryData[] _NewDeviceLogQueryInfo = new LogQueryData[10];

        /// <summary>
        /// Per-query date lists, one per slot, filled by SetLogQueryDatesDataFromBytes at index
        /// queryNr - 1.
        /// </summary>
        public LogDates[] _DeviceLogQueryDates = new LogDates[10];

        /// <summary>
        /// Statistics for one query and date, replaced on each date-info read; a non-OK response
        /// resets it to a new empty object instead of throwing.
        /// </summary>
        public LogDateInfo _DeviceLogDateInfo;

        /// <summary>
        /// Raw JSON body of each log record, kept as text rather than deserialized; record number
        /// recordNr is stored at index recordNr - 1, so usable numbers run from 1 to 1440.
        /// </summary>
        public string[] _DeviceLogQueryRecordStr = new string[1440];

        /// <summary>
        /// Last command object built by GetSaveConfigBytes; each call replaces it.
        /// </summary>
        public Command _Command;

        /// <summary>
        /// Compared for exact string equality with the first response line, so any other status
        /// text or version, e.g. "HTTP/1.0 200 OK", is treated as not OK.
        /// </summary>
        public static string HTTP_STATUS_OK = "HTTP/1.1 200 OK";

        /// <summary>
        /// Joins a fixed user name "user" and the password with a colon, encodes the result as
        /// UTF-8 and then Base64; e.g. password "abc" becomes the Base64 of "user:abc". Each
        /// authenticated request puts this after the scheme word in its Authorization header.
        /// </summary>
        private string GetPasswordEncoded(string Password)
        {
            return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("user:" + Password));
        }

        /// <summary>
        /// Compares the five general log settings between the read and editable copies and returns
        /// true on any difference. active is included, so toggling that client-side flag counts as
        /// a change even though GetLogConfigurationData drops it from the sent JSON.
        /// </summary>
        public bool HasAnyChangesLogGeneralConfiguration()
        {
            if (_DeviceLogInfo.active != _NewDeviceLogInfo.active ||
                _DeviceLogInfo.ntpServerAddress != _NewDeviceLogInfo.ntpServerAddress ||
                _DeviceLogInfo.ntpServerPort != _NewDeviceLogInfo.ntpServerPort ||
                _DeviceLogInfo.serialTimeout != _NewDeviceLogInfo.serialTimeout ||
                _DeviceLogInfo.period != _NewDeviceLogInfo.period)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Same comparison for one query slot, where queryNr is the 0-based slot index 0 to 9; any
        /// index outside that range throws IndexOutOfRangeException at the array access.
        /// </summary>
        public bool HasAnyChangesLogQueryConfiguration(int queryNr)
        {
            if (_DeviceLogQueryInfo[queryNr].active != _NewDeviceLogQueryInfo[queryNr].active ||
                _DeviceLogQueryInfo[queryNr].type != _NewDeviceLogQueryInfo[queryNr].type ||
                _DeviceLogQueryInfo[queryNr].slaveAddress != _NewDeviceLogQueryInfo[queryNr].slaveAddress ||
                _DeviceLogQueryInfo[queryNr].function != _NewDeviceLogQueryInfo[queryNr].function ||
                _DeviceLogQueryInfo[queryNr].startingAddress != _NewDeviceLogQueryInfo[queryNr].startingAddress ||
                _DeviceLogQueryInfo[queryNr].numberOfPoints != _NewDeviceLogQueryInfo[queryNr].numberOfPoints)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns true at the first differing field. It checks, in order, the settings compared in
        /// every mode, then the fields that apply only to the current operation type and role, then
        /// the general log settings, then all ten query slots. It returns false only after every
        /// group has matched.
        /// </summary>
        public bool HasAnyChanges()
        {
            int _i;

            // allowedNumbers is compared only at indexes 0 to 2, so both arrays need at least
            // three entries, and any further entries are ignored.
            if (_DeviceData.serial.baudrate != _NewDeviceData.serial.baudrate ||
                _DeviceData.serial.parity != _NewDeviceData.serial.parity ||
                _DeviceData.serial.stopBits != _NewDeviceData.serial.stopBits ||
                _DeviceData.operation.type != _NewDeviceData.operation.type ||
                _DeviceData.role.type != _NewDeviceData.role.type ||
                _DeviceData.role.gateway.port != _NewDeviceData.role.gateway.port ||
                _DeviceData.role.communication.port != _NewDeviceData.role.communication.port ||
                _DeviceData.apn.apn != _NewDeviceData.apn.apn ||
                _DeviceData.apn.userName != _NewDeviceData.apn.userName ||
                _DeviceData.apn.password != _NewDeviceData.apn.password ||
                _DeviceData.sms.status != _NewDeviceData.sms.status ||
                _DeviceData.sms.numberRestrictionMode != _NewDeviceData.sms.numberRestrictionMode ||
                _DeviceData.sms.allowedNumbers[0] != _NewDeviceData.sms.allowedNumbers[0] ||
                _DeviceData.sms.allowedNumbers[1] != _NewDeviceData.sms.allowedNumbers[1] ||
                _DeviceData.sms.allowedNumbers[2] != _NewDeviceData.sms.allowedNumbers[2] ||
                _DeviceData.sms.serviceNumber != _NewDeviceData.sms.serviceNumber ||
                _DeviceData.sms.serviceType != _NewDeviceData.sms.serviceType ||
                _DeviceData.security.password != _NewDeviceData.security.password)
                return true;
            else
            {
                // operation.type and role.type were both compared above, so reaching this point
                // means the two copies share them, and testing the read copy's type also selects
                // the editable copy's mode. The serial-master fields checked here are the ones
                // GetConfigurationData clears for transparent mode, and the reverse holds for the
                // next block.
                if (_DeviceData.operation.type == "serial-master")
                {
                    if (_DeviceData.operation.reqTimeout != _NewDeviceData.operation.reqTimeout ||
                        _DeviceData.operation.resTimeout != _NewDeviceData.operation.resTimeout ||
                        _DeviceData.operation.conversion != _NewDeviceData.operation.conversion)
                        return true;
                }

                // Transparent-mode fields; an operation type other than these two compares neither
                // group.
                if (_DeviceData.operation.type == "transparent")
                {
                    if (_DeviceData.operation.commTimeout != _NewDeviceData.operation.commTimeout ||
                        _DeviceData.operation.serialIdleChar != _NewDeviceData.operation.serialIdleChar ||
                        _DeviceData.operation.serialMaxPacketLength != _NewDeviceData.operation.serialMaxPacketLength)
                        return true;
                }

                // The server role compares allowed-IP lists (indexes 0 to 2) and restriction flags
                // on both the gateway and the communication channel; remote-IP fields are not
                // consulted for this role.
                if (_DeviceData.role.type == "server")
                {
                    if (_DeviceData.role.gateway.allowedIps[0] != _NewDeviceData.role.gateway.allowedIps[0] ||
                        _DeviceData.role.gateway.allowedIps[1] != _NewDeviceData.role.gateway.allowedIps[1] ||
                        _DeviceData.role.gateway.allowedIps[2] != _NewDeviceData.role.gateway.allowedIps[2] ||
                        _DeviceData.role.gateway.ipRestriction != _NewDeviceData.role.gateway.ipRestriction ||
                        _DeviceData.role.communication.allowedIps[0] != _NewDeviceData.role.communication.allowedIps[0] ||
                        _DeviceData.role.communication.allowedIps[1] != _NewDeviceData.role.communication.allowedIps[1] ||
                        _DeviceData.role.communication.allowedIps[2] != _NewDeviceData.role.communication.allowedIps[2] ||
                        _DeviceData.role.communication.ipRestriction != _NewDeviceData.role.communication.ipRestriction)
                        return true;
                }

                // The client role compares remote IPs and retry intervals instead, which are the
                // fields GetConfigurationData keeps for clients.
                if (_DeviceData.role.type == "client")
                {
                    if (_DeviceData.role.gateway.remoteIps[0] != _NewDeviceData.role.gateway.remoteIps[0] ||
                        _DeviceData.role.gateway.remoteIps[1] != _NewDeviceData.role.gateway.remoteIps[1] ||
                        _DeviceData.role.gateway.remoteIps[2] != _NewDeviceData.role.gateway.remoteIps[2] ||
                        _DeviceData.role.gateway.retryInterval != _NewDeviceData.role.gateway.retryInterval ||
                        _DeviceData.role.communication.remoteIps[0] != _NewDeviceData.role.communication.remoteIps[0] ||
                        _DeviceData.role.communication.remoteIps[1] != _NewDeviceData.role.communication.remoteIps[1] ||
                        _DeviceData.role.communication.remoteIps[2] != _NewDeviceData.role.communication.remoteIps[2] ||
                        _DeviceData.role.communication.retryInterval != _NewDeviceData.role.communication.retryInterval)
                        return true;
                }

                // Reached only when every configuration field matches; the general log settings
                // come next, then each query slot.
                if(HasAnyChangesLogGeneralConfiguration())
                    return true;

                // Slot indexes here are 0-based and cover the whole array, unlike the 1-based
                // queryNr the parsers take.
                for (_i = 0; _i < 10; _i++)
                {
                    if(HasAnyChangesLogQueryConfiguration(_i))
                        return true;
                }
            }

            return false;
        }

        // 
        // READ CONFIGURATION
        //
        public byte[] GetReadConfigurationCommandBytes()
        {
            // Bare request: request line and content-type only, with no Host or authorization; the
            // empty line ends the header block and there is no body.
            string _command;

            _command = HTTPHeader.METHOD_GET + " /" + HTTPHeader.SETTINGS + " " + HTTPHeader.HTTP_VERSION + "\r\n" +
                       HTTPHeader.CONTENT_TYPE + ": " + HTTPHeader.APPLICATION_JSON + "\r\n" +
                       "\r\n";
            // ASCII encoding replaces any non-ASCII character with "?", so header values must be
            // plain ASCII to arrive unchanged.
            return System.Text.Encoding.ASCII.GetBytes(_command);
        }

        public byte[] GetReadConfigurationCommandBytes(string Password, string Host)
        {
            string _command;

            _command = HTTPHeader.METHOD_GET + " /" + HTTPHeader.SETTINGS + " " + HTTPHeader.HTTP_VERSION + "\r\n" +
                       HTTPHeader.HOST + ": " + Host + "\r\n" +
                       HTTPHeader.AUTHORIZATION + ": " + HTTPHeader.BASIC + " " + GetPasswordEncoded(Password) + "\r\n" +
                       HTTPHeader.USER_AGENT + ": DraverixWeb\r\n" +
                       HTTPHeader.CONTENT_TYPE + ": " + HTTPHeader.APPLICATION_JSON + "\r\n" +
                       HTTPHeader.ACCEPT + ": */*\r\n" +
                       "\r\n";
            return System.Text.Encoding.ASCII.GetBytes(_command);
        }

        /// <summary>
        /// Parses a settings response and, only when every check passes, fills both _DeviceData and
        /// _NewDeviceData. A wrong shape, status or length throws ArgumentException with code 11,
        /// 12, 13 or 14, and a null argument throws ArgumentNullException carrying code 15.
        /// </summary>
        public void SetReadConfigurationDataFromBytes(byte[] packageBytes)
        {
            string _responseMessage;
            string[] _split, _header;

            if (packageBytes == null)
            {
                throw new ArgumentNullException("Package data is null! 15");
            }

            // The bytes are decoded as UTF-8, so non-ASCII text in the body reaches the
            // deserializer intact.
            _responseMessage = System.Text.Encoding.UTF8.GetString(packageBytes);
            // Splitting on the blank line must yield exactly two parts, headers and body. A body
            // that itself contains a blank line yields three parts and is rejected with code 11,
            // while an empty body still yields two parts.
            _split = _responseMessage.Split(new[] { "\r\n\r\n" }, StringSplitOptions.None);

            if (_split.Length == 2)
            {
                _header = _split[0].Split(new[] { "\r\n" }, StringSplitOptions.None);

                // Accepts the status line plus one or two header lines; any other count, such as a
                // status line followed by four headers, is rejected with code 12.
                if (_header.Length == 2 || _header.Length == 3)
                {
                    // A non-OK status is an error here (code 13), while the log parsers below do
                    // not throw for it and reset their data instead.
                    if (_header[0].Equals(ConfigurationPackage.HTTP_STATUS_OK))
                    {
                        // The body length is checked only by looking for its decimal digits inside
                        // the last header line, the third or, with two, the second. For example, a
                        // 57-character body passes when that line contains "57".
                        if (_header[_header.Length - 1].Contains(_split[1].Length.ToString()))
                        {
                            // The body is deserialized twice rather than copied, which gives two
                            // independent objects, so edits to _NewDeviceData cannot reach the
                            // baseline HasAnyChanges uses.
                            _DeviceData = new JavaScriptSerializer().Deserialize<AllConfigurationData>(_split[1]);
                            _NewDeviceData = new JavaScriptSerializer().Deserialize<AllConfigurationData>(_split[1]);
                        }
                        else
                        {
                            // The trailing number in this message is _split.Length, which is
                            // always 2 at this point.
                            throw new ArgumentException("Response Data Length Error! 14 - " + _header[_header.Length - 1] + " - " + _split.Length.ToString());
                        }
                    }
                    else
                    {
                        throw new ArgumentException("Response Error! 13 - " + _header[0]);
                    }
                }
                else
                {
                    throw new ArgumentException("Package data corrupted! 12");
                }
            }
            else
            {
                throw new ArgumentException("Package data corrupted! 11");
            }
        }

        /// <summary>
        /// Produces the JSON body for a settings write from _NewDeviceData. It first overwrites
        /// fields that do not belong to the current operation type and role, and the APN values
        /// when forSerialCommunication is false, with zero, null, false or empty. It then
        /// serializes and cuts those exact serialized fragments out of the text. The overwrites
        /// stay in _NewDeviceData after the call, so a later HasAnyChanges compares against the
        /// cleared values.
        /// </summary>
        public string GetConfigurationData(bool forSerialCommunication)
        {
            string _command;

            // serial-master does not use the transparent timing fields; zeroing them makes their
            // serialized text match the fragment removed below.
            if (_NewDeviceData.operation.type == "serial-master")
            {
                _NewDeviceData.operation.commTimeout = 0;
                _NewDeviceData.operation.serialIdleChar = 0;
                _NewDeviceData.operation.serialMaxPacketLength = 0;
            }

            // transparent does not use the request and response timeouts or conversion, so they
            // are cleared for the same reason.
            if (_NewDeviceData.operation.type == "transparent")
            {
                _NewDeviceData.operation.reqTimeout = 0;
                _NewDeviceData.operation.resTimeout = 0;
                _NewDeviceData.operation.conversion = null;
            }

            // A server keeps its allowed-IP settings and drops remote IPs and retry intervals on
            // both channels.
            if (_NewDeviceData.role.type == "server")
            {
                _NewDeviceData.role.gateway.remoteIps = null;
                _NewDeviceData.role.gateway.retryInterval = 0;
                _NewDeviceData.role.communication.remoteIps = null;
                _NewDeviceData.role.communication.retryInterval = 0;
            }

            // A client keeps remote IPs and retry intervals and drops allowed IPs and the IP
            // restriction on both channels.
            if (_NewDeviceData.role.type == "client")
            {
                _NewDeviceData.role.gateway.allowedIps = null;
                _NewDeviceData.role.gateway.ipRestriction = false;
                _NewDeviceData.role.communication.allowedIps = null;
                _NewDeviceData.role.communication.ipRestriction = false;
            }

            // The authenticated write passes false, so it blanks the APN name, user and password
            // here and removes the whole apn object below; the bare write passes true and sends
            // them.
            if (!forSerialCommunication)
            {
                _NewDeviceData.apn.apn = "";
                _NewDeviceData.apn.userName = "";
                _NewDeviceData.apn.password = "";
            }

            // The Replace calls below rely on the serializer writing each cleared group
            // adjacently, in the order given in the patterns, and never as the first property of
            // its object, because every fragment begins with a comma. If the order changes, a
            // fragment no longer matches and the cleared values are sent as they are.
            _command = new JavaScriptSerializer().Serialize(_NewDeviceData);

            if (_NewDeviceData.operation.type == "serial-master")
            {
                // Removes the three zeroed transparent fields; e.g.
                // ...,"commTimeout":0,"serialIdleChar":0,"serialMaxPacketLength":0} becomes ...}.
                _command = _command.Replace(",\"commTimeout\":0,\"serialIdleChar\":0,\"serialMaxPacketLength\":0", "");
            }

            if (_NewDeviceData.operation.type == "transparent")
            {
                _command = _command.Replace(",\"reqTimeout\":0,\"resTimeout\":0,\"conversion\":null", "");
            }

            if (_NewDeviceData.role.type == "server")
            {
                // Replace removes every match, so one call strips the fragment from both the
                // gateway and the communication objects.
                _command = _command.Replace(",\"remoteIps\":null,\"retryInterval\":0", "");
            }

            if (_NewDeviceData.role.type == "client")
            {
                // Same two-channel removal for the client role, cutting the cleared allowed-IP
                // list and restriction flag.
                _command = _command.Replace(",\"allowedIps\":null,\"ipRestriction\":false", "");
            }

            if (!forSerialCommunication)
            {
                // Removes the apn property as a whole, together with its leading comma, so the
                // device receives no APN object at all.
                _command = _command.Replace(",\"apn\":{\"apn\":\"\",\"userName\":\"\",\"password\":\"\"}", "");
            }

            return _command;
        }

        /// <summary>
        /// Bare settings write: a PUT whose body is GetConfigurationData(true), so the APN values
        /// are included.
        /// </summary>
        public byte[] GetWriteConfigurationCommandBytes()
        {
            string _configurationData = GetConfigurationData(true);
            string _command;

            // Content-Length is the body's character count; for ASCII text this equals the byte
            // count the ASCII encoding below produces.
            _command = HTTPHeader.METHOD_PUT + " /" + HTTPHeader.SETTINGS + " " + HTTPHeader.HTTP_VERSION + "\r\n" +
                       HTTPHeader.CONTENT_TYPE + ": " + HTTPHeader.APPLICATION_JSON + "\r\n" +
                       HTTPHeader.CONTENT_LENGTH + ": " + _configurationData.Length + "\r\n" +
                       "\r\n" +
                       _configurationData;
            return System.Text.Encoding.ASCII.GetBytes(_command);
        }

        /// <summary>
        /// Authenticated settings write; it passes false, so the APN block is stripped from the
        /// body. Both write forms alter _NewDeviceData through GetConfigurationData.
        /// </summary>
        public byte[] GetWriteConfigurationCommandBytes(string Password, string Host)
        {
            string _configurationData = GetConfigurationData(false);
            string _command;

            _command = HTTPHeader.METHOD_PUT + " /" + HTTPHeader.SETTINGS + " " + HTTPHeader.HTTP_VERSION + "\r\n" +
                       HTTPHeader.HOST + ": " + Host + "\r\n" + 
                       HTTPHeader.AUTHORIZATION + ": " + HTTPHeader.BASIC + " " + GetPasswordEncoded(Password) + "\r\n" +
                       HTTPHeader.USER_AGENT + ": DraverixWeb\r\n" +
                       HTTPHeader.CONTENT_TYPE + ": " + HTTPHeader.APPLICATION_JSON + "\r\n" +
                       HTTPHeader.ACCEPT + ": */*\r\n" +
                       HTTPHeader.CONTENT_LENGTH + ": " + _configurationData.Length + "\r\n" +
                       "\r\n" +
                       _configurationData;
            return System.Text.Encoding.ASCII.GetBytes(_command);
        }

        // 
        // READ INFO
        //                       
        public byte[] GetReadInfoCommandBytes()
        {
            // Info endpoint GET with no body; its response goes to SetReadInfoDataFromBytes.
            string _command;

            _command = HTTPHeader.METHOD_GET + " /" + HTTPHeader.INFO + " " + HTTPHeader.HTTP_VERSION + "\r\n" +
                       HTTPHeader.CONTENT_TYPE + ": " + HTTPHeader.APPLICATION_JSON + "\r\n" +
                       "\r\n";

            return System.Text.Encoding.ASCII.GetBytes(_command);
        }

        /// <summary>
        /// Authenticated info GET, with the same extra headers as the other authenticated requests.
        /// </summary>
        public byte[] GetReadInfoCommandBytes(string Password, string Host)
        {
            string _command;

            _command = HTTPHeader.METHOD_GET + " /" + HTTPHeader.INFO + " " + HTTPHeader.HTTP_VERSION + "\r\n" +
                       HTTPHeader.HOST + ": " + Host + "\r\n" +
                       HTTPHeader.AUTHORIZATION + ": " + HTTPHeader.BASIC + " " + GetPasswordEncoded(Password) + "\r\n" +
                       HTTPHeader.USER_AGENT + ": DraverixWeb\r\n" +
                       HTTPHeader.CONTENT_TYPE + ": " + HTTPHeader.APPLICATION_JSON + "\r\n" +
                       HTTPHeader.ACCEPT + ": */*\r\n" +
                       "\r\n";

            return System.Text.Encoding.ASCII.GetBytes(_command);
        }

        /// <summary>
        /// Parses an info response into _DeviceInfo. It throws for a non-OK status (code 23) and
        /// for a length mismatch (code 24), and a null argument carries code 25.
        /// </summary>
        public void SetReadInfoDataFromBytes(byte[] packageBytes)
        {
            string _responseMessage;
            string[] _split, _header;

            if (packageBytes == null)
            {
                throw new ArgumentNullException("Package data is null! 25");
            }

            _responseMessage = System.Text.Encoding.UTF8.GetString(packageBytes);
            _split = _responseMessage.Split(new[] { "\r\n\r\n" }, StringSplitOptions.None);

            if (_split.Length == 2)
            {
                _header = _split[0].Split(new[] { "\r\n" }, StringSplitOptions.None);

                // Requires exactly three lines, the status line plus two headers; a response with
                // a single header, which the other parsers accept, is rejected here with code 22.
                if (_header.Length == 3)
                {
                    if (_header[0].Equals(ConfigurationPackage.HTTP_STATUS_OK))
                    {
                        if (_header[2].Contains(_split[1].Length.ToString()))
                        {
                            _DeviceInfo = new JavaScriptSerializer().Deserialize<AllInfoData>(_split[1]);
                        }
                        else
                        {
                            throw new ArgumentException("Response Data Length Error! 24 - " + _header[2] + " - " + _split.Length.ToString());
                        }
                    }
                    else
                    {
                        throw new ArgumentException("Response Error! 23 - " + _header[0]);
                    }
                }
                else
                {
                    throw new ArgumentException("Package data corrupted! 22");
                }
            }
            else
            {
                throw new ArgumentException("Package data corrupted! 21");
            }
        }

        // 
        // READ LOG INFO
        //
        public byte[] GetLogInfoCommandBytes()
        {
            // GET of the log settings, a sub-path of the settings endpoint.
            string _command;

            _command = HTTPHeader.METHOD_GET + " /" + HTTPHeader.SETTINGS + "/" + HTTPHeader.LOG + " " + HTTPHeader.HTTP_VERSION + "\r\n" +
                       HTTPHeader.CONTENT_TYPE + ": " + HTTPHeader.APPLICATION_JSON + "\r\n" +
                       "\r\n";
            return System.Text.Encoding.ASCII.GetBytes(_command);
        }

        /// <summary>
        /// Authenticated form of the log settings GET.
        /// </summary>
        public byte[] GetLogInfoCommandBytes(string Password, string Host)
        {
            string _command;

            _command = HTTPHeader.METHOD_GET + " /" + HTTPHeader.SETTINGS + "/" + HTTPHeader.LOG + " " + HTTPHeader.HTTP_VERSION + "\r\n" +
                       HTTPHeader.HOST + ": " + Host + "\r\n" +
                       HTTPHeader.AUTHORIZATION + ": " + HTTPHeader.BASIC + " " + GetPasswordEncoded(Password) + "\r\n" +
                       HTTPHeader.USER_AGENT + ": DraverixWeb\r\n" +
                       HTTPHeader.CONTENT_TYPE + ": " + HTTPHeader.APPLICATION_JSON + "\r\n" +
                       HTTPHeader.ACCEPT + ": */*\r\n" +
                       "\r\n";
            return System.Text.Encoding.ASCII.GetBytes(_command);
        }

        /// <summary>
        /// Parses the log settings response. A non-OK status does not throw: it resets the log
        /// settings to new inactive objects and resets all ten query slots to defaults. A wrong
        /// shape or a length mismatch still throws with code 31, 32 or 33, and a null argument
        /// carries code 35.
        /// </summary>
        public void SetLogInfoDataFromBytes(byte[] packageBytes)
        {
            string _responseMessage;
            string[] _split, _header;
            int _i;

            if (packageBytes == null)
            {
                throw new ArgumentNullException("Package data is null! 35");
            }

            _responseMessage = System.Text.Encoding.UTF8.GetString(packageBytes);
            _split = _responseMessage.Split(new[] { "\r\n\r\n" }, StringSplitOptions.None);

            if (_split.Length == 2)
            {
                _header = _split[0].Split(new[] { "\r\n" }, StringSplitOptions.None);

                if (_header.Length == 2 || _header.Length == 3)
                {
                    if (_header[0].Equals(ConfigurationPackage.HTTP_STATUS_OK))
                    {
                        if (_header[_header.Length - 1].Contains(_split[1].Length.ToString()))
                        {
                            _DeviceLogInfo = new JavaScriptSerializer().Deserialize<LogGeneralData>(_split[1]);
                            _NewDeviceLogInfo = new JavaScriptSerializer().Deserialize<LogGeneralData>(_split[1]);

                            // active is derived, not read: a serialTimeout of 1000 or more turns
                            // logging on, e.g. 1000 is active and 999 is not. Both copies get the
                            // same flag, so this derivation alone never registers as a change.
                            if (_DeviceLogInfo.serialTimeout >= 1000)
                            {
                                _DeviceLogInfo.active = true;
                                _NewDeviceLogInfo.active = true;
                            }
                            else
                            {
                                _DeviceLogInfo.active = false;
                                _NewDeviceLogInfo.active = false;
                            }
                        }
                        else
                        {
                            throw new ArgumentException("Response Data Length Error! 33 - " + _header[_header.Length - 1] + " - " + _split.Length.ToString());
                        }
                    }
                    else
                    {
                        // A non-OK status is treated as having no log configuration: both copies
                        // become new objects with default fields.
                        _DeviceLogInfo = new LogGeneralData();
                        _NewDeviceLogInfo = new LogGeneralData();

                        _DeviceLogInfo.active = false;
                        _NewDeviceLogInfo.active = false;

                        // Every query slot, indexes 0 to 9, is reset as well, through
                        // CreateDefaultLogQueryInfo.
                        for (_i = 0; _i < 10; _i++)
                        {
                            CreateDefaultLogQueryInfo(_i);
                        }
                    }
                }
                else
                {
                    throw new ArgumentException("Package data corrupted! 32");
                }
            }
            else
            {
                throw new ArgumentException("Package data corrupted! 31");
            }
        }

        // 
        // DELETE LOG
        //
        public byte[] GetDeleteLogCommandBytes()
        {
            // DELETE on the log settings path with no body; no parser for its response appears
            // here.
            string _command;

            _command = HTTPHeader.METHOD_DELETE + " /" + HTTPHeader.SETTINGS + "/" + HTTPHeader.LOG + " " + HTTPHeader.HTTP_VERSION + "\r\n" +
                       HTTPHeader.CONTENT_TYPE + ": " + HTTPHeader.APPLICATION_JSON + "\r\n" +
                       "\r\n";
            return System.Text.Encoding.ASCII.GetBytes(_command);
        }

        /// <summary>
        /// Authenticated form of the log delete.
        /// </summary>
        public byte[] GetDeleteLogCommandBytes(string Password, string Host)
        {
            string _command;

            _command = HTTPHeader.METHOD_DELETE + " /" + HTTPHeader.SETTINGS + "/" + HTTPHeader.LOG + " " + HTTPHeader.HTTP_VERSION + "\r\n" +
                       HTTPHeader.HOST + ": " + Host + "\r\n" +
                       HTTPHeader.AUTHORIZATION + ": " + HTTPHeader.BASIC + " " + GetPasswordEncoded(Password) + "\r\n" +
                       HTTPHeader.USER_AGENT + ": DraverixWeb\r\n" +
                       HTTPHeader.CONTENT_TYPE + ": " + HTTPHeader.APPLICATION_JSON + "\r\n" +
                       HTTPHeader.ACCEPT + ": */*\r\n" +
                       "\r\n";
            return System.Text.Encoding.ASCII.GetBytes(_command);
        }

        // 
        // WRITE LOG CONFIGURATION
        //
        public string GetLogConfigurationData()
        {
            string _command;

            // Serializes the editable log settings; active is a client-side flag derived during
            // parsing and is removed before sending.
            _command = new JavaScriptSerializer().Serialize(_NewDeviceLogInfo);

            // Each pattern includes the trailing comma, so it matches only when active is not the
            // last property; at most one of the two patterns can match.
            _command = _command.Replace("\"active\":true,", "");
            _command = _command.Replace("\"active\":false,", "");

            return _command;
        }

        /// <summary>
        /// POSTs the log settings body to the same path the log read and delete use, whereas the
        /// settings write uses PUT.
        /// </summary>
        public byte[] GetWriteLogConfigurationCommandBytes()
        {
            string _logConfigurationData = GetLogConfigurationData();
            string _command;

            _command = HTTPHeader.METHOD_POST + " /" + HTTPHeader.SETTINGS + "/" + HTTPHeader.LOG + " " + HTTPHeader.HTTP_VERSION + "\r\n" +
                       HTTPHeader.CONTENT_TYPE + ": " + HTTPHeader.APPLICATION_JSON + "\r\n" +
                       HTTPHeader.CONTENT_LENGTH + ": " + _logConfigurationData.Length + "\r\n" +
                       "\r\n" +
                       _logConfigurationData;
            return System.Text.Encoding.ASCII.GetBytes(_command);
        }

        /// <summary>
        /// Authenticated log settings write with the same body.
        /// </summary>
        public byte[] GetWriteLogConfigurationCommandBytes(string Password, string Host)
        {
            string _logConfigurationData = GetLogConfigurationData();
            string _command;

            _command = HTTPHeader.METHOD_POST + " /" + HTTPHeader.SETTINGS + "/" + HTTPHeader.LOG + " " + HTTPHeader.HTTP_VERSION + "\r\n" +
                       HTTPHeader.HOST + ": " + Host + "\r\n" +
                       HTTPHeader.AUTHORIZATION + ": " + HTTPHeader.BASIC + " " + GetPasswordEncoded(Password) + "\r\n" +
                       HTTPHeader.USER_AGENT + ": DraverixWeb\r\n" +
                       HTTPHeader.CONTENT_TYPE + ": " + HTTPHeader.APPLICATION_JSON + "\r\n" +
                       HTTPHeader.ACCEPT + ": */*\r\n" +
                       HTTPHeader.CONTENT_LENGTH + ": " + _logConfigurationData.Length + "\r\n" +
                       "\r\n" +
                       _logConfigurationData;
            return System.Text.Encoding.ASCII.GetBytes(_command);
        }

        // 
        // READ LOG QUERY INFO
        //                       
        public byte[] GetLogQueryInfoCommandBytes(int queryNr)
        {
            // queryNr goes into the path unchanged after "q", so this read takes the device's
            // 1-based query number; e.g. 3 gives a path ending in q3.
            string _command;

            _command = HTTPHeader.METHOD_GET + " /" + HTTPHeader.SETTINGS + "/" + HTTPHeader.LOG + "/q" + queryNr + " " + HTTPHeader.HTTP_VERSION + "\r\n" +
                       HTTPHeader.CONTENT_TYPE + ": " + HTTPHeader.APPLICATION_JSON + "\r\n" +
                       "\r\n";

            return System.Text.Encoding.ASCII.GetBytes(_command);
        }

        /// <summary>
        /// Authenticated form; queryNr is again the 1-based number.
        /// </summary>
        public byte[] GetLogQueryInfoCommandBytes(int queryNr, string Password, string Host)
        {
            string _command;

            _command = HTTPHeader.METHOD_GET + " /" + HTTPHeader.SETTINGS + "/" + HTTPHeader.LOG + "/q" + queryNr + " " + HTTPHeader.HTTP_VERSION + "\r\n" +
                       HTTPHeader.HOST + ": " + Host + "\r\n" +
                       HTTPHeader.AUTHORIZATION + ": " + HTTPHeader.BASIC + " " + GetPasswordEncoded(Password) + "\r\n" +
                       HTTPHeader.USER_AGENT + ": DraverixWeb\r\n" +
                       HTTPHeader.CONTENT_TYPE + ": " + HTTPHeader.APPLICATION_JSON + "\r\n" +
                       HTTPHeader.ACCEPT + ": */*\r\n" +
                       "\r\n";

            return System.Text.Encoding.ASCII.GetBytes(_command);
        }

        /// <summary>
        /// Resets one slot, given by its 0-based index, in both arrays to a new object with active
        /// false; every other field keeps its LogQueryData default.
        /// </summary>
        public void CreateDefaultLogQueryInfo(int queryNr)
        {
            _DeviceLogQueryInfo[queryNr] = new LogQueryData();
            _NewDeviceLogQueryInfo[queryNr] = new LogQueryData();

            _DeviceLogQueryInfo[queryNr].active = false;
            _NewDeviceLogQueryInfo[queryNr].active = false;
        }

        /// <summary>
        /// Parses one query's settings, where queryNr is 1-based and stored at index queryNr - 1.
        /// Error codes are 100 + queryNr * 10 plus an offset; e.g. for queryNr 3 a null argument
        /// reports 134 and a bad split reports 130. A non-OK status resets the slot instead of
        /// throwing.
        /// </summary>
        public void SetLogQueryInfoDataFromBytes(byte[] packageBytes, int queryNr)
        {
            string _responseMessage;
            string[] _split, _header;

            if (packageBytes == null)
            {
                throw new ArgumentNullException("Package data is null!" + (100 + queryNr * 10 + 4).ToString());
            }

            _responseMessage = System.Text.Encoding.UTF8.GetString(packageBytes);
            _split = _responseMessage.Split(new[] { "\r\n\r\n" }, StringSplitOptions.None);

            if (_split.Length == 2)
            {
                _header = _split[0].Split(new[] { "\r\n" }, StringSplitOptions.None);

                if (_header.Length == 2 || _header.Length == 3)
                {
                    if (_header[0].Equals(ConfigurationPackage.HTTP_STATUS_OK))
                    {
                        if (_header[_header.Length - 1].Contains(_split[1].Length.ToString()))
                        {
                            _DeviceLogQueryInfo[queryNr- 1] = new JavaScriptSerializer().Deserialize<LogQueryData>(_split[1]);
                            _NewDeviceLogQueryInfo[queryNr - 1] = new JavaScriptSerializer().Deserialize<LogQueryData>(_split[1]);

                            // A slaveAddress above 0 marks the query active and 0 leaves it
                            // inactive, on both copies.
                            if (_DeviceLogQueryInfo[queryNr - 1].slaveAddress > 0)
                            {
                                _DeviceLogQueryInfo[queryNr - 1].active = true;
                                _NewDeviceLogQueryInfo[queryNr - 1].active = true;
                            }
                            else
                            {
                                _DeviceLogQueryInfo[queryNr - 1].active = false;
                                _NewDeviceLogQueryInfo[queryNr - 1].active = false;
                            }
                        }
                        else
                        {
                            throw new ArgumentException("Response Data Length Error! " + (100 + queryNr * 10 + 1).ToString() + " - " + _header[_header.Length - 1] + " - " + _split.Length.ToString());
                        }
                    }
                    else
                    {
                        // Uses the same 1-based to 0-based conversion as the success path.
                        CreateDefaultLogQueryInfo(queryNr - 1);
                    }
                }
                else
                {
                    throw new ArgumentException("Package data corrupted! " + (100 + queryNr * 10 + 1).ToString());
                }
            }
            else
            {
                throw new ArgumentException("Package data corrupted! " + (100 + queryNr * 10).ToString());
            }
        }

        // 
        // DELETE LOG QUERY INFO
        //                       
        public byte[] GetDeleteLogQueryCommandBytes(int queryNr)
        {
            // Here queryNr is the 0-based slot index; adding 1 turns it into the device's query
            // number, e.g. slot 0 targets q1.
            string _command;

            _command = HTTPHeader.METHOD_DELETE + " /" + HTTPHeader.SETTINGS + "/" + HTTPHeader.LOG + "/q" + (queryNr + 1).ToString() + " " + HTTPHeader.HTTP_VERSION + "\r\n" +
                       HTTPHeader.CONTENT_TYPE + ": " + HTTPHeader.APPLICATION_JSON + "\r\n" +
                       "\r\n";

            return System.Text.Encoding.ASCII.GetBytes(_command);
        }

        /// <summary>
        /// Authenticated delete, with the same 0-based index converted to the 1-based number in the
        /// path.
        /// </summary>
        public byte[] GetDeleteLogQueryCommandBytes(int queryNr, string Password, string Host)
        {
            string _command;

            _command = HTTPHeader.METHOD_DELETE + " /" + HTTPHeader.SETTINGS + "/" + HTTPHeader.LOG + "/q" + (queryNr + 1).ToString() + " " + HTTPHeader.HTTP_VERSION + "\r\n" +
                       HTTPHeader.HOST + ": " + Host + "\r\n" +
                       HTTPHeader.AUTHORIZATION + ": " + HTTPHeader.BASIC + " " + GetPasswordEncoded(Password) + "\r\n" +
                       HTTPHeader.USER_AGENT + ": DraverixWeb\r\n" +
                       HTTPHeader.CONTENT_TYPE + ": " + HTTPHeader.APPLICATION_JSON + "\r\n" +
                       HTTPHeader.ACCEPT + ": */*\r\n" +
                       "\r\n";

            return System.Text.Encoding.ASCII.GetBytes(_command);
        }

        // 
        // WRITE LOG QUERY CONFIGURATION
        //
        public string GetLogQueryConfigurationData(int queryNr)
        {
            string _command;

            // queryNr is the 0-based slot index into _NewDeviceLogQueryInfo.
            _command = new JavaScriptSerializer().Serialize(_NewDeviceLogQueryInfo[queryNr]);

            // Drops active together with its trailing comma, as the log settings body does.
            _command = _command.Replace("\"active\":true,", "");
            _command = _command.Replace("\"active\":false,", "");

            return _command;
        }

        /// <summary>
        /// POSTs slot queryNr to query number queryNr + 1; e.g. slot 9 is written to q10.
        /// </summary>
        public byte[] GetWriteLogQueryConfigurationCommandBytes(int queryNr)
        {
            string _logQueryConfigurationData = GetLogQueryConfigurationData(queryNr);
            string _command;

            _command = HTTPHeader.METHOD_POST + " /" + HTTPHeader.SETTINGS + "/" + HTTPHeader.LOG + "/q" + (queryNr + 1).ToString() + " " + HTTPHeader.HTTP_VERSION + "\r\n" +
                       HTTPHeader.CONTENT_TYPE + ": " + HTTPHeader.APPLICATION_JSON + "\r\n" +
                       HTTPHeader.CONTENT_LENGTH + ": " + _logQueryConfigurationData.Length + "\r\n" +
                       "\r\n" +
                       _logQueryConfigurationData;
            return System.Text.Encoding.ASCII.GetBytes(_command);
        }

        /// <summary>
        /// Authenticated write of the same slot and body.
        /// </summary>
        public byte[] GetWriteLogQueryConfigurationCommandBytes(int queryNr, string Password, string Host)
        {
            string _logQueryConfigurationData = GetLogQueryConfigurationData(queryNr);
            string _command;

            _command = HTTPHeader.METHOD_POST + " /" + HTTPHeader.SETTINGS + "/" + HTTPHeader.LOG + "/q" + (queryNr + 1).ToString() + " " + HTTPHeader.HTTP_VERSION + "\r\n" +
                       HTTPHeader.HOST + ": " + Host + "\r\n" +
                       HTTPHeader.AUTHORIZATION + ": " + HTTPHeader.BASIC + " " + GetPasswordEncoded(Password) + "\r\n" +
                       HTTPHeader.USER_AGENT + ": DraverixWeb\r\n" +
                       HTTPHeader.CONTENT_TYPE + ": " + HTTPHeader.APPLICATION_JSON + "\r\n" +
                       HTTPHeader.ACCEPT + ": */*\r\n" +
                       HTTPHeader.CONTENT_LENGTH + ": " + _logQueryConfigurationData.Length + "\r\n" +
                       "\r\n" +
                       _logQueryConfigurationData;
            return System.Text.Encoding.ASCII.GetBytes(_command);
        }

        // 
        // READ LOG DATES
        //                       
        public byte[] GetLogQueryDatesCommandBytes(int queryNr)
        {
            // The dates path places the query number after the dates segment and uses queryNr
            // unchanged, so the caller passes the 1-based number.
            string _command;

            _command = HTTPHeader.METHOD_GET + " /" + HTTPHeader.LOG + "/" + HTTPHeader.DATES + "/q" + queryNr + " " + HTTPHeader.HTTP_VERSION + "\r\n" +
                       HTTPHeader.CONTENT_TYPE + ": " + HTTPHeader.APPLICATION_JSON + "\r\n" +
                       "\r\n";

            return System.Text.Encoding.ASCII.GetBytes(_command);
        }

        /// <summary>
        /// Authenticated form of the dates GET.
        /// </summary>
        public byte[] GetLogQueryDatesCommandBytes(int queryNr, string Password, string Host)
        {
            string _command;

            _command = HTTPHeader.METHOD_GET + " /" + HTTPHeader.LOG + "/" + HTTPHeader.DATES + "/q" + queryNr + " " + HTTPHeader.HTTP_VERSION + "\r\n" +
                       HTTPHeader.HOST + ": " + Host + "\r\n" +
                       HTTPHeader.AUTHORIZATION + ": " + HTTPHeader.BASIC + " " + GetPasswordEncoded(Password) + "\r\n" +
                       HTTPHeader.USER_AGENT + ": DraverixWeb\r\n" +
                       HTTPHeader.CONTENT_TYPE + ": " + HTTPHeader.APPLICATION_JSON + "\r\n" +
                       HTTPHeader.ACCEPT + ": */*\r\n" +
                       "\r\n";

            return System.Text.Encoding.ASCII.GetBytes(_command);
        }

        /// <summary>
        /// Stores the date list for the 1-based queryNr at index queryNr - 1. Codes use offsets 5
        /// to 9, e.g. queryNr 2 reports 125 for a bad split and 129 for null, and a non-OK status
        /// stores an empty LogDates.
        /// </summary>
        public void SetLogQueryDatesDataFromBytes(byte[] packageBytes, int queryNr)
        {
            string _responseMessage;
            string[] _split, _header;

            if (packageBytes == null)
            {
                throw new ArgumentNullException("Package data is null!" + (100 + queryNr * 10 + 9).ToString());
            }

            _responseMessage = System.Text.Encoding.UTF8.GetString(packageBytes);
            _split = _responseMessage.Split(new[] { "\r\n\r\n" }, StringSplitOptions.None);

            if (_split.Length == 2)
            {
                _header = _split[0].Split(new[] { "\r\n" }, StringSplitOptions.None);

                if (_header.Length == 2 || _header.Length == 3)
                {
                    if (_header[0].Equals(ConfigurationPackage.HTTP_STATUS_OK))
                    {
                        if (_header[_header.Length - 1].Contains(_split[1].Length.ToString()))
                        {
                            _DeviceLogQueryDates[queryNr - 1] = new JavaScriptSerializer().Deserialize<LogDates>(_split[1]);
                        }
                        else
                        {
                            throw new ArgumentException("Response Data Length Error! " + (100 + queryNr * 10 + 7).ToString() + " - " + _header[_header.Length - 1] + " - " + _split.Length.ToString());
                        }
                    }
                    else
                    {
                        _DeviceLogQueryDates[queryNr - 1] = new LogDates();
                    }
                }
                else
                {
                    throw new ArgumentException("Package data corrupted! " + (100 + queryNr * 10 + 6).ToString());
                }
            }
            else
            {
                throw new ArgumentException("Package data corrupted! " + (100 + queryNr * 10 + 5).ToString());
            }
        }

        // 
        // READ LOG DATE INFO
        //                       
        public byte[] GetLogQueryDateInfoCommandBytes(int queryNr, string logDate)
        {
            // logDate is placed in the path verbatim, between the query number and "stats", so its
            // text is sent exactly as given.
            string _command;

            _command = HTTPHeader.METHOD_GET + " /" + HTTPHeader.LOG + "/q" + queryNr + "/" + logDate + "/stats " + HTTPHeader.HTTP_VERSION + "\r\n" +
                       HTTPHeader.CONTENT_TYPE + ": " + HTTPHeader.APPLICATION_JSON + "\r\n" +
                       "\r\n";

            return System.Text.Encoding.ASCII.GetBytes(_command);
        }

        /// <summary>
        /// Authenticated form of the date-statistics GET.
        /// </summary>
        public byte[] GetLogQueryDateInfoCommandBytes(int queryNr, string logDate, string Password, string Host)
        {
            string _command;

            _command = HTTPHeader.METHOD_GET + " /" + HTTPHeader.LOG + "/q" + queryNr + "/" + logDate + "/stats " + HTTPHeader.HTTP_VERSION + "\r\n" +
                       HTTPHeader.HOST + ": " + Host + "\r\n" +
                       HTTPHeader.AUTHORIZATION + ": " + HTTPHeader.BASIC + " " + GetPasswordEncoded(Password) + "\r\n" +
                       HTTPHeader.USER_AGENT + ": DraverixWeb\r\n" +
                       HTTPHeader.CONTENT_TYPE + ": " + HTTPHeader.APPLICATION_JSON + "\r\n" +
                       HTTPHeader.ACCEPT + ": */*\r\n" +
                       "\r\n";

            return System.Text.Encoding.ASCII.GetBytes(_command);
        }

        /// <summary>
        /// Parses statistics for one query and date into _DeviceLogDateInfo, with codes 41 to 44
        /// for failures.
        /// </summary>
        public void SetLogQueryDateInfoDataFromBytes(byte[] packageBytes)
        {
            string _responseMessage;
            string[] _split, _header;

            if (packageBytes == null)
            {
                throw new ArgumentNullException("Package data is null! 44 - ");
            }

            _responseMessage = System.Text.Encoding.UTF8.GetString(packageBytes);
            _split = _responseMessage.Split(new[] { "\r\n\r\n" }, StringSplitOptions.None);

            if (_split.Length == 2)
            {
                _header = _split[0].Split(new[] { "\r\n" }, StringSplitOptions.None);

                if (_header.Length == 2 || _header.Length == 3)
                {
                    if (_header[0].Equals(ConfigurationPackage.HTTP_STATUS_OK))
                    {
                        if (_header[_header.Length - 1].Contains(_split[1].Length.ToString()))
                        {
                            _DeviceLogDateInfo = new JavaScriptSerializer().Deserialize<LogDateInfo>(_split[1]);
                        }
                        else
                        {
                            throw new ArgumentException("Response Data Length Error! 43 - " + _header[_header.Length - 1] + " - " + _split.Length.ToString());
                        }
                    }
                    else
                    {
                        _DeviceLogDateInfo = new LogDateInfo();
                    }
                }
                else
                {
                    throw new ArgumentException("Package data corrupted! 42");
                }
            }
            else
            {
                throw new ArgumentException("Package data corrupted! 41");
            }
        }

        // 
        // READ LOG DATE RECORD
        //                       
        public byte[] GetLogQueryDateRecordCommandBytes(int queryNr, string logDate, int recordNr)
        {
            string _command;

            // The record path runs query number, date, then "r" and recordNr; e.g. recordNr 7
            // gives a final segment r7.
            _command = HTTPHeader.METHOD_GET + " /" + HTTPHeader.LOG + "/q" + queryNr + "/" + logDate + "/r" + recordNr + " " + HTTPHeader.HTTP_VERSION + "\r\n" +
                       HTTPHeader.CONTENT_TYPE + ": " + HTTPHeader.APPLICATION_JSON + "\r\n" +
                       "\r\n";

            return System.Text.Encoding.ASCII.GetBytes(_command);
        }

        /// <summary>
        /// Authenticated form of the record GET.
        /// </summary>
        public byte[] GetLogQueryDateRecordCommandBytes(int queryNr, string logDate, int recordNr, string Password, string Host)
        {
            string _command;

            _command = HTTPHeader.METHOD_GET + " /" + HTTPHeader.LOG + "/q" + queryNr + "/" + logDate + "/r" + recordNr + " " + HTTPHeader.HTTP_VERSION + "\r\n" +
                       HTTPHeader.HOST + ": " + Host + "\r\n" + 
                       HTTPHeader.AUTHORIZATION + ": " + HTTPHeader.BASIC + " " + GetPasswordEncoded(Password) + "\r\n" +
                       HTTPHeader.USER_AGENT + ": DraverixWeb\r\n" +
                       HTTPHeader.CONTENT_TYPE + ": " + HTTPHeader.APPLICATION_JSON + "\r\n" +
                       HTTPHeader.ACCEPT + ": */*\r\n" +
                       "\r\n";

            return System.Text.Encoding.ASCII.GetBytes(_command);
        }

        /// <summary>
        /// Stores the body of record recordNr as raw text at index recordNr - 1, so record 1 goes
        /// to index 0. Error codes are recordNr * 10 plus 1, 2, 3 or 5, e.g. 121, 122, 123 or 125
        /// for record 12.
        /// </summary>
        public void SetLogQueryDateRecordDataFromBytes(byte[] packageBytes, int recordNr)
        {
            string _responseMessage;
            string[] _split, _header;

            if (packageBytes == null)
            {
                throw new ArgumentNullException("Package data is null!" + (recordNr * 10 + 5).ToString());
            }

            _responseMessage = System.Text.Encoding.UTF8.GetString(packageBytes);
            _split = _responseMessage.Split(new[] { "\r\n\r\n" }, StringSplitOptions.None);

            if (_split.Length == 2)
            {
                _header = _split[0].Split(new[] { "\r\n" }, StringSplitOptions.None);

                if (_header.Length == 2 || _header.Length == 3)
                {
                    if (_header[0].Equals(ConfigurationPackage.HTTP_STATUS_OK))
                    {
                        if (_header[_header.Length - 1].Contains(_split[1].Length.ToString()))
                        {
                            // The body is kept as unparsed JSON text.
                            _DeviceLogQueryRecordStr[recordNr - 1] = _split[1];
                        }
                        else
                        {
                            throw new ArgumentException("Response Data Length Error! " + (recordNr * 10 + 3).ToString() + " - " + _header[_header.Length - 1] + " - " + _split.Length.ToString());
                        }
                    }
                    else
                    {
                        _DeviceLogDateInfo = new LogDateInfo();
                    }
                }
                else
                {
                    throw new ArgumentException("Package data corrupted! " + (recordNr * 10 + 2).ToString());
                }
            }
            else
            {
                throw new ArgumentException("Package data corrupted! " + (recordNr * 10 + 1).ToString());
            }
        }

        //
        // SAVE CONFIG SERIAL
        //
        public byte[] GetSaveConfigBytes()
        {
            // The body comes from serializing a Command object whose command is "save-config"; the
            // object stays in _Command.
            _Command = new Command();
            _Command.command = "save-config";
            string _command = new JavaScriptSerializer().Serialize(_Command);

            string _sendCommand;

            // POST to the command endpoint, with Content-Length taken from the JSON's character
            // count.
            _sendCommand = HTTPHeader.METHOD_POST + " /" + HTTPHeader.COMMAND + " " + HTTPHeader.HTTP_VERSION + "\r\n" +
                           HTTPHeader.CONTENT_TYPE + ": " + HTTPHeader.APPLICATION_JSON + "\r\n" +
                           HTTPHeader.CONTENT_LENGTH + ": " + _command.Length + "\r\n" +
                           "\r\n" +
                           _command;

            return System.Text.Encoding.ASCII.GetBytes(_sendCommand);
        }

        //
        // SAVE CONFIG GPRS
        //
        public byte[] GetSaveConfigBytes(string Password, string Host)
        {
            // Same body as the bare form, sent with the authentication headers.
            _Command = new Command();
            _Command.command = "save-config";
            string _command = new JavaScriptSerializer().Serialize(_Command);

            string _sendCommand;

            _sendCommand = HTTPHeader.METHOD_POST + " /" + HTTPHeader.COMMAND + " " + HTTPHeader.HTTP_VERSION + "\r\n" +
                           HTTPHeader.HOST + ": " + Host + "\r\n" +
                           HTTPHeader.AUTHORIZATION + ": " + HTTPHeader.BASIC + " " + GetPasswordEncoded(Password) + "\r\n" +
                           HTTPHeader.USER_AGENT + ": DraverixWeb\r\n" +
                           HTTPHeader.CONTENT_TYPE + ": " + HTTPHeader.APPLICATION_JSON + "\r\n" +
                           HTTPHeader.ACCEPT + ": */*\r\n" +
                           HTTPHeader.CONTENT_LENGTH + ": " + _command.Length + "\r\n" +
                           "\r\n" +
                           _command;

            return System.Text.Encoding.ASCII.GetBytes(_sendCommand);
        }
    }
}
