/*
 * Builds a device window in code around one ConfigurationPackage, which builds every request,
 * parses every response and holds both the values read and the editable copies the property grids
 * show. Connect opens a serial, TCP or listening link into _Link, and Send then picks the serial
 * or the network form of each request from the link's type. ReadDevice fills the grids, and
 * WriteDevice sends what changed and saves. ReadLogDates lists the dates for the picked query, and
 * ReadLogRecords fetches the picked date's records into _Responses, which ShowRecords renders with
 * the decoder picked from _Decoders. Each button runs through FormLayout.Run, so a thrown message
 * key becomes a localized message box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using SerialAccessLayer = LORBETIA.Communication.SerialAccessLayer;
using TALMETRA.Communication;
using static LORBETIA.FormLayout;

namespace LORBETIA
{
    /// <summary>
    /// Reads, changes and saves a TALMETRA device's settings and log settings over a serial port,
    /// over TCP, or through a device that calls in to a listen port, and shows the records its log
    /// holds.
    /// </summary>
    public class FrmTalmetraApp : XtraForm
    {
        /// <summary>
        /// The three modes sit in one table, so WinForms keeps one checked; Listen reuses _TcpPort
        /// as the port to listen on, together with _DeviceSerialNumber, _Password and
        /// _ListenTimeout.
        /// </summary>
        internal readonly RadioButton _Serial, _Tcp, _Listen;
        internal readonly TextBox _SerialPort, _IpAddress, _TcpPort, _Password, _DeviceSerialNumber, _ListenTimeout;
        /// <summary>
        /// A PropertyGrid edits its selected object in place, so WriteDevice finds the user's edits
        /// in _Package without copying anything back from these grids.
        /// </summary>
        internal readonly PropertyGrid _Settings, _Information, _LogSettings, _QuerySettings, _DateInfo;
        internal readonly ComboBox _Query, _LogDate, _Decoder;
        internal readonly DataGridView _Records;
        private readonly Button _Connect, _Disconnect, _Read, _Write, _ReadDates, _ReadRecords;

        /// <summary>
        /// The Utility methods a record's response can be decoded with, and the bytes each reads.
        /// </summary>
        private static readonly Dictionary<string, Tuple<int, Func<byte[], int, long>>> _Decoders = new Dictionary<string, Tuple<int, Func<byte[], int, long>>>
        {
            { nameof(Utility.GetIntValueFromTwoByte), Tuple.Create(2, (Func<byte[], int, long>)((b, i) => Utility.GetIntValueFromTwoByte(b, i))) },
            { nameof(Utility.GetIntValueFromTwoByte2), Tuple.Create(2, (Func<byte[], int, long>)((b, i) => Utility.GetIntValueFromTwoByte2(b, i))) },
            { nameof(Utility.GetIntValueFromFourByte), Tuple.Create(4, (Func<byte[], int, long>)((b, i) => Utility.GetIntValueFromFourByte(b, i))) },
            { nameof(Utility.GetIntValueFromFourByte2), Tuple.Create(4, (Func<byte[], int, long>)((b, i) => Utility.GetIntValueFromFourByte2(b, i))) },
            { nameof(Utility.GetIntValueFromFourByte3), Tuple.Create(4, (Func<byte[], int, long>)((b, i) => Utility.GetIntValueFromFourByte3(b, i))) },
            { nameof(Utility.GetIntValueFromFourByte4), Tuple.Create(4, (Func<byte[], int, long>)((b, i) => Utility.GetIntValueFromFourByte4(b, i))) },
            { nameof(Utility.GetLongValueFromTwoByte), Tuple.Create(2, (Func<byte[], int, long>)Utility.GetLongValueFromTwoByte) },
            { nameof(Utility.GetLongValueFromTwoByte2), Tuple.Create(2, (Func<byte[], int, long>)Utility.GetLongValueFromTwoByte2) },
            { nameof(Utility.GetLongValueFromFourByte), Tuple.Create(4, (Func<byte[], int, long>)Utility.GetLongValueFromFourByte) },
            { nameof(Utility.GetLongValueFromFourByte2), Tuple.Create(4, (Func<byte[], int, long>)Utility.GetLongValueFromFourByte2) },
            { nameof(Utility.GetLongValueFromFourByte3), Tuple.Create(4, (Func<byte[], int, long>)Utility.GetLongValueFromFourByte3) },
            { nameof(Utility.GetLongValueFromFourByte4), Tuple.Create(4, (Func<byte[], int, long>)Utility.GetLongValueFromFourByte4) },
            { nameof(Utility.GetLongValueFromEightByte), Tuple.Create(8, (Func<byte[], int, long>)Utility.GetLongValueFromEightByte) },
            { nameof(Utility.GetLongValueFromEightByte2), Tuple.Create(8, (Func<byte[], int, long>)Utility.GetLongValueFromEightByte2) },
            { nameof(Utility.GetLongValueFromEightByte3), Tuple.Create(8, (Func<byte[], int, long>)Utility.GetLongValueFromEightByte3) },
            { nameof(Utility.GetLongValueFromEightByte4), Tuple.Create(8, (Func<byte[], int, long>)Utility.GetLongValueFromEightByte4) },
            { nameof(Utility.GetLongValueMod10FromTwoByte), Tuple.Create(4, (Func<byte[], int, long>)Utility.GetLongValueMod10FromTwoByte) },
            { nameof(Utility.GetLongValueMod10FromTreeByte), Tuple.Create(6, (Func<byte[], int, long>)Utility.GetLongValueMod10FromTreeByte) },
            { nameof(Utility.GetLongValueMod10FromFourByte), Tuple.Create(8, (Func<byte[], int, long>)Utility.GetLongValueMod10FromFourByte) },
        };

        /// <summary>
        /// The records of the date last read, as the device stored them.
        /// </summary>
        private readonly List<ModBusQueryResponse> _Responses = new List<ModBusQueryResponse>();

        /// <summary>
        /// Created once; every read, write and log request goes through it, and its fields hold the
        /// results that the grids and the record list show.
        /// </summary>
        internal readonly ConfigurationPackage _Package = new ConfigurationPackage();
        /// <summary>
        /// Null while no link is open; the buttons that use it are enabled only while it is
        /// connected.
        /// </summary>
        private ICommunication _Link = null;

        static FrmTalmetraApp()
        {
            // The settings' nested objects open up in the grid.
            foreach (Type type in new[] { typeof(SerialData), typeof(OperationData), typeof(RoleData), typeof(RoleLinkData), typeof(ApnData), typeof(SmsData), typeof(SecurityData) })
            {
                // The attribute is registered on the types themselves, so it applies process-wide;
                // the static constructor does this once, before the first window is built.
                TypeDescriptor.AddAttributes(type, new TypeConverterAttribute(typeof(ExpandableObjectConverter)));
            }
        }

        public FrmTalmetraApp()
        {
            Text = "TALMETRA";
            Size = new System.Drawing.Size(1100, 760);

            var connection = NewTable();
            _Serial = AddRow(connection, "LBL_Serial", new RadioButton { Checked = true });
            _SerialPort = AddTextRow(connection, "LBL_SerialPort");
            _Tcp = AddRow(connection, "LBL_Tcp", new RadioButton());
            _Listen = AddRow(connection, "LBL_Listen", new RadioButton());
            _IpAddress = AddTextRow(connection, "LBL_IpAddress");
            _TcpPort = AddTextRow(connection, "LBL_Port");
            _Password = AddTextRow(connection, "LBL_DevicePassword");
            _DeviceSerialNumber = AddTextRow(connection, "LBL_SerialNumber");
            _ListenTimeout = AddTextRow(connection, "LBL_ListenTimeout");
            // Default text for the timeout that Connect parses with int.Parse in listen mode.
            _ListenTimeout.Text = "60";

            var buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.TopDown };
            buttons.Controls.Add(_Connect = NewButton("BTN_Connect", Connect));
            buttons.Controls.Add(_Disconnect = NewButton("BTN_Disconnect", Disconnect));
            buttons.Controls.Add(_Read = NewButton("BTN_Read", ReadDevice));
            buttons.Controls.Add(_Write = NewButton("BTN_Write", WriteDevice));

            _Settings = new PropertyGrid { Width = 340, Height = 480, ToolbarVisible = false };
            // Disabled, as the device information is shown but never written.
            _Information = new PropertyGrid { Width = 300, Height = 480, ToolbarVisible = false, Enabled = false };

            var log = NewTable();
            _LogSettings = AddRow(log, "LBL_LogSettings", new PropertyGrid { Width = 300, Height = 200, ToolbarVisible = false, HelpVisible = false });
            _Query = AddRow(log, "LBL_Query", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList });
            // Items q1 to q10: index 0 is query 1, and the handlers add one to the index to get
            // the query number.
            _Query.Items.AddRange(Enumerable.Range(1, 10).Select(queryNr => "q" + queryNr).ToArray());
            _QuerySettings = AddRow(log, "LBL_QuerySettings", new PropertyGrid { Width = 300, Height = 200, ToolbarVisible = false, HelpVisible = false });
            _ReadDates = AddRow(log, "LBL_LogDate", NewButton("BTN_ReadDates", ReadLogDates));
            _LogDate = AddRow(log, "", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 });
            _ReadRecords = AddRow(log, "LBL_DateInfo", NewButton("BTN_ReadRecords", ReadLogRecords));
            _DateInfo = AddRow(log, "", new PropertyGrid { Width = 300, Height = 180, ToolbarVisible = false, HelpVisible = false, Enabled = false });
            _Decoder = AddRow(log, "LBL_Decoder", new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 300 });
            _Decoder.Items.AddRange(_Decoders.Keys.ToArray());
            // Selected before the handler two lines below is attached, so ShowRecords always finds
            // a decoder key and does not run during setup.
            _Decoder.SelectedIndex = 0;
            // Shows the picked query's editable settings and empties the date list, whose dates
            // belonged to the previous query; the first selection made by ReadDevice also runs
            // this.
            _Query.SelectedIndexChanged += (sender, e) => { _QuerySettings.SelectedObject = _Package._NewDeviceLogQueryInfo[_Query.SelectedIndex]; _LogDate.Items.Clear(); };
            // Only re-renders the records already in _Responses; nothing is read from the device.
            _Decoder.SelectedIndexChanged += (sender, e) => ShowRecords();

            // AllowUserToAddRows is off, so the grid holds only record rows.
            _Records = new DataGridView { Width = 1000, Height = 300, ReadOnly = true, AllowUserToAddRows = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
            foreach (string column in new[] { "recordNo", "time", "state", "response", "LBL_Values" })
            {
                // The column names are the keys themselves; only the headers are localized.
                _Records.Columns.Add(column, Localized(column));
            }

            var window = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };
            window.Controls.AddRange(new Control[] { connection, buttons, _Settings, _Information, log, _Records });
            Controls.Add(window);
            // Closing the window closes any open link.
            FormClosed += (sender, e) => Disconnect();
            // With no link yet, only Connect is enabled.
            ShowConnectionState();
        }

        internal void Connect()
        {
            // Any earlier link is closed first, so Connect replaces it.
            Disconnect();
            if (_Serial.Checked)
            {
                _Link = new SerialAccessLayer(_SerialPort.Text);
                _Link.Connect();
            }
            else if (_Tcp.Checked)
            {
                _Link = new TcpAccessLayer(IPAddress.Parse(_IpAddress.Text), int.Parse(_TcpPort.Text));
                _Link.Connect();
            }
            else
            {
                // Listen mode builds a TcpAccessLayer from a port alone and waits for a device to
                // call in, passing the serial number, the password and the parsed timeout.
                var listener = new TcpAccessLayer(int.Parse(_TcpPort.Text));
                if (!listener.Listen(_DeviceSerialNumber.Text, _Password.Text, int.Parse(_ListenTimeout.Text)))
                {
                    // A false result throws a message key, which Run shows localized; the listener
                    // is then not stored as _Link.
                    throw new Exception("MSG_ERR_NoDeviceCalledIn");
                }
                _Link = listener;
            }
            ShowConnectionState();
        }

        internal void Disconnect()
        {
            if (_Link != null)
            {
                _Link.Disconnect();
                _Link = null;
            }
            ShowConnectionState();
        }

        private void ShowConnectionState()
        {
            // IsConnected is checked as well as null.
            bool connected = _Link != null && _Link.IsConnected();
            _Connect.Enabled = !connected;
            // Every device action, writes included, is enabled for all three link kinds.
            _Disconnect.Enabled = _Read.Enabled = _Write.Enabled = _ReadDates.Enabled = _ReadRecords.Enabled = connected;
        }

        /// <summary>
        /// Sends a request in its serial form, or over the network in the form with the password
        /// and Host (the address and port).
        /// </summary>
        private byte[] Send(Func<byte[]> serialRequest, Func<string, string, byte[]> networkRequest)
        {
            // A listen link also counts as network, so a device that called in gets the password
            // form.
            bool network = !(_Link is SerialAccessLayer);
            // Host is the two boxes joined by a colon, address first; only the builder for the
            // chosen form is invoked.
            return _Link.SendRequest(network ? networkRequest(_Password.Text, _IpAddress.Text + ":" + _TcpPort.Text) : serialRequest());
        }

        /// <summary>
        /// Reads the settings, the device information and the log settings with their ten queries,
        /// all of which HasAnyChanges compares.
        /// </summary>
        internal void ReadDevice()
        {
            // Each pair passes one method group to both delegates, and the delegate type picks the
            // overload: the parameterless one for serial and the (password, host) one for network.
            _Package.SetReadConfigurationDataFromBytes(Send(_Package.GetReadConfigurationCommandBytes, _Package.GetReadConfigurationCommandBytes));
            _Package.SetReadInfoDataFromBytes(Send(_Package.GetReadInfoCommandBytes, _Package.GetReadInfoCommandBytes));
            _Package.SetLogInfoDataFromBytes(Send(_Package.GetLogInfoCommandBytes, _Package.GetLogInfoCommandBytes));
            for (int queryNr = 1; queryNr <= 10; queryNr++)
            {
                // Send invokes the lambdas before the loop advances, so each request carries the
                // current query number.
                _Package.SetLogQueryInfoDataFromBytes(Send(() => _Package.GetLogQueryInfoCommandBytes(queryNr), (password, host) => _Package.GetLogQueryInfoCommandBytes(queryNr, password, host)), queryNr);
            }

            _Settings.SelectedObject = _Package._NewDeviceData;
            _Information.SelectedObject = _Package._DeviceInfo;
            _LogSettings.SelectedObject = _Package._NewDeviceLogInfo;
            // SelectedIndex is -1 until something is picked; Math.Max raises that to 0 (q1) so the
            // indexer below gets a valid index, and it leaves any user pick as it is.
            _Query.SelectedIndex = Math.Max(_Query.SelectedIndex, 0);
            _QuerySettings.SelectedObject = _Package._NewDeviceLogQueryInfo[_Query.SelectedIndex];
        }

        /// <summary>
        /// When anything changed: the settings, each changed log setting or query (posted when
        /// active, deleted when not), then save-config, then a new read.
        /// </summary>
        internal void WriteDevice()
        {
            // With nothing changed, nothing is sent, not even the save.
            if (!_Package.HasAnyChanges())
            {
                return;
            }

            // Once anything has changed, the general settings are always sent, even when only the
            // log settings differ.
            Send(_Package.GetWriteConfigurationCommandBytes, _Package.GetWriteConfigurationCommandBytes);

            if (_Package.HasAnyChangesLogGeneralConfiguration())
            {
                // An active log is written; an inactive one is deleted instead.
                if (_Package._NewDeviceLogInfo.active)
                {
                    Send(_Package.GetWriteLogConfigurationCommandBytes, _Package.GetWriteLogConfigurationCommandBytes);
                }
                else
                {
                    Send(_Package.GetDeleteLogCommandBytes, _Package.GetDeleteLogCommandBytes);
                }
            }

            // These take the 0-based index, where the reads take the 1-based query number.
            for (int queryIndex = 0; queryIndex < 10; queryIndex++)
            {
                if (!_Package.HasAnyChangesLogQueryConfiguration(queryIndex))
                {
                    continue;
                }

                // The same choice is made for each query: an active query has its configuration
                // written, and an inactive one is deleted.
                if (_Package._NewDeviceLogQueryInfo[queryIndex].active)
                {
                    Send(() => _Package.GetWriteLogQueryConfigurationCommandBytes(queryIndex), (password, host) => _Package.GetWriteLogQueryConfigurationCommandBytes(queryIndex, password, host));
                }
                else
                {
                    Send(() => _Package.GetDeleteLogQueryCommandBytes(queryIndex), (password, host) => _Package.GetDeleteLogQueryCommandBytes(queryIndex, password, host));
                }
            }

            // The save follows every write; an exception from any Send ends the method before it.
            Send(_Package.GetSaveConfigBytes, _Package.GetSaveConfigBytes);
            // The new read points the grids at the package's values as read back from the device.
            ReadDevice();
        }

        /// <summary>
        /// The dates the picked query holds records for.
        /// </summary>
        internal void ReadLogDates()
        {
            // The query number comes from the list index: q3 at index 2 gives 3, whose dates land
            // at index 2 of _DeviceLogQueryDates.
            int queryNr = _Query.SelectedIndex + 1;
            _Package.SetLogQueryDatesDataFromBytes(Send(() => _Package.GetLogQueryDatesCommandBytes(queryNr), (password, host) => _Package.GetLogQueryDatesCommandBytes(queryNr, password, host)), queryNr);
            // Cleared before filling, so only the picked query's dates are listed.
            _LogDate.Items.Clear();
            _LogDate.Items.AddRange(_Package._DeviceLogQueryDates[queryNr - 1].dates);
            if (_LogDate.Items.Count > 0)
            {
                // The first date is picked so that ReadLogRecords has one; with no dates the list
                // stays empty.
                _LogDate.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The picked date's statistics, then its records 1 to recordCount.
        /// </summary>
        internal void ReadLogRecords()
        {
            int queryNr = _Query.SelectedIndex + 1;
            // The items are the date strings that ReadLogDates added.
            string logDate = (string)_LogDate.SelectedItem;
            // The date's statistics come first because their recordCount bounds the record loop.
            _Package.SetLogQueryDateInfoDataFromBytes(Send(() => _Package.GetLogQueryDateInfoCommandBytes(queryNr, logDate), (password, host) => _Package.GetLogQueryDateInfoCommandBytes(queryNr, logDate, password, host)));
            _DateInfo.SelectedObject = _Package._DeviceLogDateInfo;

            // Cleared so that the list holds only this date's records.
            _Responses.Clear();
            // Records are numbered from 1; a count of 0 sends no requests and leaves the grid
            // empty.
            for (int recordNr = 1; recordNr <= _Package._DeviceLogDateInfo.recordCount; recordNr++)
            {
                // The package keeps each record's text at index recordNr - 1, which the next line
                // reads.
                _Package.SetLogQueryDateRecordDataFromBytes(Send(() => _Package.GetLogQueryDateRecordCommandBytes(queryNr, logDate, recordNr), (password, host) => _Package.GetLogQueryDateRecordCommandBytes(queryNr, logDate, recordNr, password, host)), recordNr);
                // That text is JSON, which is parsed into a LogRecord with JavaScriptSerializer.
                LogRecord record = new JavaScriptSerializer().Deserialize<LogRecord>(_Package._DeviceLogQueryRecordStr[recordNr - 1]);
                // The response elements are cast to byte to give the raw bytes that the decoders
                // read.
                _Responses.Add(new ModBusQueryResponse { recordNo = record.recordNo, time = record.time, state = record.state, response = record.response.Select(value => (byte)value).ToArray() });
            }
            ShowRecords();
        }

        /// <summary>
        /// Each record with its response's values, decoded by the picked Utility method.
        /// </summary>
        private void ShowRecords()
        {
            // The decoder list always has a selection, set in the constructor.
            Tuple<int, Func<byte[], int, long>> decoder = _Decoders[(string)_Decoder.SelectedItem];
            _Records.Rows.Clear();
            foreach (ModBusQueryResponse response in _Responses)
            {
                // Values are taken in steps of the decoder's byte count, and any remainder is not
                // decoded: a 10-byte response with a 4-byte decoder gives 10 / 4 = 2 values, at
                // offsets 0 and 4.
                var values = Enumerable.Range(0, response.response.Length / decoder.Item1).Select(index => decoder.Item2(response.response, index * decoder.Item1));
                // The response also appears as hyphenated hex, such as 01-0A-FF, and the decoded
                // values are joined by spaces.
                _Records.Rows.Add(response.recordNo, response.time, response.state, BitConverter.ToString(response.response), string.Join(" ", values));
            }
        }
    }
}
