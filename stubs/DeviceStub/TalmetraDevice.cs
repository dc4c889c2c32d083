// Stand-in for a TALMETRA device: answers the HTTP-style requests that
// TALMETRA.Communication.ConfigurationPackage builds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;
using TALMETRA.Communication;

namespace DeviceStub
{
    /// <summary>
    /// A request is "METHOD /path HTTP/1.1", header lines, a blank line and a JSON body; a reply is
    /// "HTTP/1.1 200 OK", Content-Type and Content-Length, a blank line and the JSON, or a non-OK
    /// status line and no body. Over the network each request needs Basic authorization for
    /// user:&lt;security password&gt;.
    /// </summary>
    class TalmetraDevice : IDevice
    {
        private const string DefaultSettings = "{\"serial\":{\"baudrate\":9600,\"parity\":\"none\",\"stopBits\":1}," +
            "\"operation\":{\"type\":\"serial-master\",\"reqTimeout\":1000,\"resTimeout\":1000,\"conversion\":\"modbus-rtu-tcp\",\"commTimeout\":100,\"serialIdleChar\":4,\"serialMaxPacketLength\":256}," +
            "\"role\":{\"type\":\"server\"," +
            "\"gateway\":{\"port\":502,\"allowedIps\":[\"\",\"\",\"\"],\"ipRestriction\":false,\"remoteIps\":[\"\",\"\",\"\"],\"retryInterval\":30}," +
            "\"communication\":{\"port\":8080,\"allowedIps\":[\"\",\"\",\"\"],\"ipRestriction\":false,\"remoteIps\":[\"\",\"\",\"\"],\"retryInterval\":30}}," +
            "\"apn\":{\"apn\":\"internet\",\"userName\":\"\",\"password\":\"\"}," +
            "\"sms\":{\"status\":\"disabled\",\"numberRestrictionMode\":\"none\",\"allowedNumbers\":[\"\",\"\",\"\"],\"serviceNumber\":\"\",\"serviceType\":\"none\"}," +
            "\"security\":{\"password\":\"admin\"}}";

        private readonly JavaScriptSerializer _json = new JavaScriptSerializer();
        private readonly Dictionary<string, object> _settings;
        private readonly AllInfoData _info = new AllInfoData
        {
            serialNumber = "TM00004321", companyName = "Embedded", deviceName = "TALMETRA", orderNumber = "ORD-0002",
            firmwareVersion = "2.0.1", pcbVersion = "REV-C", buildDate = "2026-01-15", buildTime = "09:30",
            imei = "356938035643810", operatorName = "LoopbackNet", rssi = 18, ber = 0, gprsIp = "127.0.0.1"
        };

        /// <summary>
        /// The log settings: "log" for the general ones, "q1" to "q10" for the queries.
        /// </summary>
        private readonly Dictionary<string, string> _logSettings = new Dictionary<string, string>
        {
            { "log", "{\"ntpServerAddress\":\"localhost\",\"ntpServerPort\":123,\"serialTimeout\":1000,\"period\":60}" },
            { "q1", "{\"type\":\"holding\",\"slaveAddress\":1,\"function\":3,\"startingAddress\":0,\"numberOfPoints\":4}" },
        };

        /// <summary>
        /// The log itself, as read from the data file: query, then date, then its records.
        /// </summary>
        private readonly Dictionary<string, object> _log;

        public TalmetraDevice(string log)
        {
            _settings = (Dictionary<string, object>)_json.DeserializeObject(DefaultSettings);
            _log = (Dictionary<string, object>)_json.DeserializeObject(log);
        }

        public string SerialNumber
        {
            get { return _info.serialNumber; }
        }

        public string Password
        {
            get { lock (this) { return (string)((Dictionary<string, object>)_settings["security"])["password"]; } }
        }

        public int Handle(List<byte> buffer, bool network, out byte[] reply)
        {
            reply = null;
            string text = Encoding.ASCII.GetString(buffer.ToArray());
            int end = text.IndexOf("\r\n\r\n");
            if (end < 0)
            {
                return 0;
            }

            string[] lines = text.Substring(0, end).Split(new[] { "\r\n" }, StringSplitOptions.None);
            var headers = lines.Skip(1).Select(line => line.Split(new[] { ": " }, 2, StringSplitOptions.None))
                .Where(pair => pair.Length == 2).ToDictionary(pair => pair[0], pair => pair[1]);

            // A body is as long as its Content-Length says; without one there is none.
            int start = end + 4;
            string contentLength;
            int length = headers.TryGetValue(HTTPHeader.CONTENT_LENGTH, out contentLength) ? int.Parse(contentLength) : 0;
            if (text.Length < start + length)
            {
                return 0;
            }

            string[] request = lines[0].Split(' ');
            lock (this)
            {
                reply = Encoding.ASCII.GetBytes(Answer(request[0], request.Length > 1 ? request[1] : "", headers, text.Substring(start, length), network));
            }

            return start + length;
        }

        private string Answer(string method, string path, Dictionary<string, string> headers, string body, bool network)
        {
            string authorization;
            var security = (Dictionary<string, object>)_settings["security"];
            if (network && !(headers.TryGetValue(HTTPHeader.AUTHORIZATION, out authorization)
                && authorization == HTTPHeader.BASIC + " " + Convert.ToBase64String(Encoding.UTF8.GetBytes("user:" + security["password"]))))
            {
                return Status("401 Unauthorized");
            }

            string[] parts = path.Trim('/').Split('/');

            if (path == "/settings" && method == HTTPHeader.METHOD_GET)
            {
                return Ok(_json.Serialize(_settings));
            }

            if (path == "/settings" && method == HTTPHeader.METHOD_PUT)
            {
                Merge(_settings, (Dictionary<string, object>)_json.DeserializeObject(body));
                return Ok("");
            }

            if (path == "/info" && method == HTTPHeader.METHOD_GET)
            {
                return Ok(_json.Serialize(_info));
            }

            if (path == "/command" && method == HTTPHeader.METHOD_POST && body != "" && _json.Deserialize<Command>(body).command == "save-config")
            {
                return Ok("");
            }

            if (parts[0] == HTTPHeader.SETTINGS && parts.Length > 1 && parts[1] == HTTPHeader.LOG && parts.Length <= 3)
            {
                string key = parts.Length == 3 ? parts[2] : "log";
                if (key != "log" && !IsQuery(key))
                {
                    return Status("404 Not Found");
                }

                string settings;
                if (method == HTTPHeader.METHOD_GET)
                {
                    return _logSettings.TryGetValue(key, out settings) ? Ok(settings) : Status("404 Not Found");
                }

                if (method == HTTPHeader.METHOD_POST)
                {
                    _logSettings[key] = body;
                }
                else if (method == HTTPHeader.METHOD_DELETE)
                {
                    _logSettings.Remove(key);
                }

                return Ok("");
            }

            if (method == HTTPHeader.METHOD_GET && parts[0] == HTTPHeader.LOG)
            {
                // /log/dates/qN, /log/qN/DATE/stats and /log/qN/DATE/rR
                object dates;
                string query = parts.Length == 3 && parts[1] == HTTPHeader.DATES ? parts[2] : parts.Length == 4 ? parts[1] : "";
                if (IsQuery(query) && _log.TryGetValue(query, out dates))
                {
                    var byDate = (Dictionary<string, object>)dates;
                    object records;
                    if (parts.Length == 3)
                    {
                        return Ok(_json.Serialize(new LogDates { dates = byDate.Keys.ToArray() }));
                    }

                    if (byDate.TryGetValue(parts[2], out records))
                    {
                        var list = ((object[])records).Cast<Dictionary<string, object>>().ToList();
                        int recordNr;
                        if (parts[3] == "stats")
                        {
                            return Ok(_json.Serialize(Stats(parts[2], list)));
                        }

                        if (parts[3].StartsWith("r") && int.TryParse(parts[3].Substring(1), out recordNr) && recordNr >= 1 && recordNr <= list.Count)
                        {
                            return Ok(_json.Serialize(list[recordNr - 1]));
                        }
                    }
                }
            }

            return Status("404 Not Found");
        }

        private static LogDateInfo Stats(string date, List<Dictionary<string, object>> records)
        {
            Func<string, int> count = state => records.Count(record => (string)record["state"] == state);
            return new LogDateInfo
            {
                date = date,
                recordCount = records.Count,
                successCount = count("success"),
                timeoutCount = count("timeout"),
                checksumErrorCount = count("checksum-error"),
                firstRecordTime = records.Count > 0 ? (string)records.First()["time"] : "",
                lastRecordTime = records.Count > 0 ? (string)records.Last()["time"] : "",
            };
        }

        private static bool IsQuery(string key)
        {
            int queryNr;
            return key.StartsWith("q") && int.TryParse(key.Substring(1), out queryNr) && queryNr >= 1 && queryNr <= 10;
        }

        /// <summary>
        /// A PUT changes only the fields it carries.
        /// </summary>
        private static void Merge(Dictionary<string, object> into, Dictionary<string, object> from)
        {
            foreach (var pair in from)
            {
                object current;
                if (pair.Value is Dictionary<string, object> && into.TryGetValue(pair.Key, out current) && current is Dictionary<string, object>)
                {
                    Merge((Dictionary<string, object>)current, (Dictionary<string, object>)pair.Value);
                }
                else
                {
                    into[pair.Key] = pair.Value;
                }
            }
        }

        private static string Ok(string json)
        {
            return ConfigurationPackage.HTTP_STATUS_OK + "\r\n" + HTTPHeader.CONTENT_TYPE + ": " + HTTPHeader.APPLICATION_JSON + "\r\n" +
                HTTPHeader.CONTENT_LENGTH + ": " + json.Length + "\r\n\r\n" + json;
        }

        private static string Status(string status)
        {
            return HTTPHeader.HTTP_VERSION + " " + status + "\r\n" + HTTPHeader.CONTENT_LENGTH + ": 0\r\n\r\n";
        }
    }
}
