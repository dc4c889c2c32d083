using System;
using System.ComponentModel;
using System.Net;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using SerialAccessLayer = LORBETIA.Communication.SerialAccessLayer;
using TALMETRA.Communication;
using static LORBETIA.FormLayout;

namespace LORBETIA
{
    /// <summary>
    /// Reads, changes and saves a TALMETRA device's settings over a serial port, over TCP, or
    /// through a device that calls in to a listen port.
    /// </summary>
    public class FrmTalmetraApp : XtraForm
    {
        internal readonly RadioButton _Serial, _Tcp, _Listen;
        internal readonly TextBox _SerialPort, _IpAddress, _TcpPort, _Password, _DeviceSerialNumber, _ListenTimeout;
        internal readonly PropertyGrid _Settings, _Information;
        private readonly Button _Connect, _Disconnect, _Read, _Write;

        internal readonly ConfigurationPackage _Package = new ConfigurationPackage();
        private ICommunication _Link = null;

        static FrmTalmetraApp()
        {
            // The settings' nested objects open up in the grid.
            foreach (Type type in new[] { typeof(SerialData), typeof(OperationData), typeof(RoleData), typeof(RoleLinkData), typeof(ApnData), typeof(SmsData), typeof(SecurityData) })
            {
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
            _ListenTimeout.Text = "60";

            var buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.TopDown };
            buttons.Controls.Add(_Connect = NewButton("BTN_Connect", Connect));
            buttons.Controls.Add(_Disconnect = NewButton("BTN_Disconnect", Disconnect));
            buttons.Controls.Add(_Read = NewButton("BTN_Read", ReadDevice));
            buttons.Controls.Add(_Write = NewButton("BTN_Write", WriteDevice));

            _Settings = new PropertyGrid { Width = 340, Height = 640, ToolbarVisible = false };
            _Information = new PropertyGrid { Width = 300, Height = 640, ToolbarVisible = false, Enabled = false };

            var window = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };
            window.Controls.AddRange(new Control[] { connection, buttons, _Settings, _Information });
            Controls.Add(window);
            FormClosed += (sender, e) => Disconnect();
            ShowConnectionState();
        }

        internal void Connect()
        {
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
                var listener = new TcpAccessLayer(int.Parse(_TcpPort.Text));
                if (!listener.Listen(_DeviceSerialNumber.Text, _Password.Text, int.Parse(_ListenTimeout.Text)))
                {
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
            bool connected = _Link != null && _Link.IsConnected();
            _Connect.Enabled = !connected;
            _Disconnect.Enabled = _Read.Enabled = _Write.Enabled = connected;
        }

        /// <summary>
        /// Sends a request in its serial form, or over the network in the form with the password
        /// and Host (the address and port).
        /// </summary>
        private byte[] Send(Func<byte[]> serialRequest, Func<string, string, byte[]> networkRequest)
        {
            bool network = !(_Link is SerialAccessLayer);
            return _Link.SendRequest(network ? networkRequest(_Password.Text, _IpAddress.Text + ":" + _TcpPort.Text) : serialRequest());
        }

        /// <summary>
        /// Reads the settings, the device information and the log settings with their ten queries,
        /// all of which HasAnyChanges compares.
        /// </summary>
        internal void ReadDevice()
        {
            _Package.SetReadConfigurationDataFromBytes(Send(_Package.GetReadConfigurationCommandBytes, _Package.GetReadConfigurationCommandBytes));
            _Package.SetReadInfoDataFromBytes(Send(_Package.GetReadInfoCommandBytes, _Package.GetReadInfoCommandBytes));
            _Package.SetLogInfoDataFromBytes(Send(_Package.GetLogInfoCommandBytes, _Package.GetLogInfoCommandBytes));
            for (int queryNr = 1; queryNr <= 10; queryNr++)
            {
                _Package.SetLogQueryInfoDataFromBytes(Send(() => _Package.GetLogQueryInfoCommandBytes(queryNr), (password, host) => _Package.GetLogQueryInfoCommandBytes(queryNr, password, host)), queryNr);
            }

            _Settings.SelectedObject = _Package._NewDeviceData;
            _Information.SelectedObject = _Package._DeviceInfo;
        }

        /// <summary>
        /// When anything changed: the settings, then save-config, then a new read.
        /// </summary>
        internal void WriteDevice()
        {
            if (!_Package.HasAnyChanges())
            {
                return;
            }

            Send(_Package.GetWriteConfigurationCommandBytes, _Package.GetWriteConfigurationCommandBytes);
            Send(_Package.GetSaveConfigBytes, _Package.GetSaveConfigBytes);
            ReadDevice();
        }
    }
}
