/*
 * Builds a device window in code from FormLayout rows, keeps at most one open link in _Link, and
 * runs every button through FormLayout.Run, so a thrown error ends as a message box. Connect
 * replaces any earlier link with a serial or a TCP one, and ShowConnectionState sets the buttons
 * after each change of link. ReadDevice fills nine package objects from the device's responses and
 * copies their values into the boxes. WriteDevice parses the editable boxes back into six of those
 * packages, sends the changed ones, saves and reads again. The package objects are created once
 * and reused by every read and write.
 */
using System;
using System.Net;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using LORBETIA.Communication;
using LORBETIA.Protocol;
using static LORBETIA.FormLayout;

namespace LORBETIA
{
    /// <summary>
    /// Reads a LORBETIA device over USB (serial port) or GPRS (TCP, with the device password),
    /// shows every block, and writes the changed settings over USB, then saves them.
    /// </summary>
    public class FrmLorbetiaApp : XtraForm
    {
        /// <summary>
        /// _Usb and _Gprs choose how Connect builds the link; both sit in the same table, so
        /// WinForms keeps exactly one of them checked.
        /// </summary>
        internal readonly RadioButton _Usb, _Gprs;
        /// <summary>
        /// _SerialPort is used for USB; the other three are used for GPRS, where _DevicePassword is
        /// handed to GprsReadCommands.
        /// </summary>
        internal readonly TextBox _SerialPort, _IpAddress, _TcpPort, _DevicePassword;
        internal readonly TextBox _CompanyName, _DeviceName, _SerialNumber, _OrderNumber;
        internal readonly TextBox _FirmwareVersion, _PcbVersion, _BuildDate, _BuildTime;
        internal readonly TextBox _Imei, _OperatorName, _Rssi, _Ber, _GprsIp;
        internal readonly ProgressBar _SignalLevel;
        /// <summary>
        /// The editable settings, which WriteDevice parses back into the packages; the boxes above
        /// them are read-only.
        /// </summary>
        internal readonly TextBox _BaudRate, _Parity, _StopBit;
        internal readonly TextBox _GatewayPort, _RequestTimeout, _ResponseTimeout, _RequestType, _ResponseType, _Mode, _IpRestriction, _AllowedIp1, _AllowedIp2, _AllowedIp3;
        internal readonly TextBox _ApnName, _ApnUserName, _ApnUserPassword, _SecurityPassword;
        private readonly Button _Connect, _Disconnect, _Read, _Write;

        /// <summary>
        /// Null while no link is open; Read, ReadDevice and WriteDevice use it without a check, and
        /// their buttons are enabled only while it is connected.
        /// </summary>
        private ICommunication _Link = null;

        /// <summary>
        /// The three information packages are only read; the six below them are also written by
        /// WriteDevice.
        /// </summary>
        private readonly ProductInformationPackage _ProductInformation = new ProductInformationPackage();
        private readonly ProductionInformationPackage _ProductionInformation = new ProductionInformationPackage();
        private readonly GsmInformationPackage _GsmInformation = new GsmInformationPackage();
        private readonly SerialConfigurationPackage _SerialConfiguration = new SerialConfigurationPackage();
        private readonly GatewayConfigurationPackage _GatewayConfiguration = new GatewayConfigurationPackage();
        private readonly ApnNameConfigurationPackage _ApnNameConfiguration = new ApnNameConfigurationPackage();
        private readonly ApnUserNameConfigurationPackage _ApnUserNameConfiguration = new ApnUserNameConfigurationPackage();
        private readonly ApnUserPasswordConfigurationPackage _ApnUserPasswordConfiguration = new ApnUserPasswordConfigurationPackage();
        private readonly SecurityConfigurationPackage _SecurityConfiguration = new SecurityConfigurationPackage();

        public FrmLorbetiaApp()
        {
            Text = "LORBETIA";
            Size = new System.Drawing.Size(1100, 760);

            var connection = NewTable();
            // USB is checked at start, so Connect opens a serial link unless GPRS is picked.
            _Usb = AddRow(connection, "LBL_Usb", new RadioButton { Checked = true });
            _SerialPort = AddTextRow(connection, "LBL_SerialPort");
            _Gprs = AddRow(connection, "LBL_Gprs", new RadioButton());
            _IpAddress = AddTextRow(connection, "LBL_IpAddress");
            _TcpPort = AddTextRow(connection, "LBL_Port");
            _DevicePassword = AddTextRow(connection, "LBL_DevicePassword");

            var buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.TopDown };
            buttons.Controls.Add(_Connect = NewButton("BTN_Connect", Connect));
            buttons.Controls.Add(_Disconnect = NewButton("BTN_Disconnect", Disconnect));
            buttons.Controls.Add(_Read = NewButton("BTN_Read", ReadDevice));
            buttons.Controls.Add(_Write = NewButton("BTN_Write", WriteDevice));

            var information = NewTable();
            _CompanyName = AddTextRow(information, "LBL_CompanyName", true);
            _DeviceName = AddTextRow(information, "LBL_DeviceName", true);
            _SerialNumber = AddTextRow(information, "LBL_SerialNumber", true);
            _OrderNumber = AddTextRow(information, "LBL_OrderNumber", true);
            _FirmwareVersion = AddTextRow(information, "LBL_FirmwareVersion", true);
            _PcbVersion = AddTextRow(information, "LBL_PcbVersion", true);
            _BuildDate = AddTextRow(information, "LBL_BuildDate", true);
            _BuildTime = AddTextRow(information, "LBL_BuildTime", true);
            _Imei = AddTextRow(information, "LBL_IMEI", true);
            _OperatorName = AddTextRow(information, "LBL_OperatorName", true);
            _Rssi = AddTextRow(information, "LBL_RSSI", true);
            _Ber = AddTextRow(information, "LBL_BER", true);
            _SignalLevel = AddRow(information, "LBL_SignalLevel", new ProgressBar { Maximum = 4, Width = 200 });
            _GprsIp = AddTextRow(information, "LBL_GprsIp", true);

            var settings = NewTable();
            _BaudRate = AddTextRow(settings, "LBL_BaudRate");
            _Parity = AddTextRow(settings, "LBL_Parity");
            _StopBit = AddTextRow(settings, "LBL_StopBit");
            _GatewayPort = AddTextRow(settings, "LBL_GatewayPort");
            _RequestTimeout = AddTextRow(settings, "LBL_RequestTimeout");
            _ResponseTimeout = AddTextRow(settings, "LBL_ResponseTimeout");
            _RequestType = AddTextRow(settings, "LBL_RequestType");
            _ResponseType = AddTextRow(settings, "LBL_ResponseType");
            _Mode = AddTextRow(settings, "LBL_Mode");
            _IpRestriction = AddTextRow(settings, "LBL_IpRestriction");
            _AllowedIp1 = AddTextRow(settings, "LBL_AllowedIp1");
            _AllowedIp2 = AddTextRow(settings, "LBL_AllowedIp2");
            _AllowedIp3 = AddTextRow(settings, "LBL_AllowedIp3");
            _ApnName = AddTextRow(settings, "LBL_ApnName");
            _ApnUserName = AddTextRow(settings, "LBL_ApnUserName");
            _ApnUserPassword = AddTextRow(settings, "LBL_ApnUserPassword");
            _SecurityPassword = AddTextRow(settings, "LBL_SecurityPassword");

            // The four groups flow side by side and wrap, with scroll bars when the window is too
            // small.
            var window = new FlowLayoutPanel { Dock = DockStyle.Fill, AutoScroll = true };
            window.Controls.AddRange(new Control[] { connection, buttons, information, settings });
            Controls.Add(window);
            // Closing the window closes any open link.
            FormClosed += (sender, e) => Disconnect();
            // With _Link still null, this leaves only Connect enabled.
            ShowConnectionState();
        }

        internal void Connect()
        {
            // Any previous link is closed first, so a second Connect replaces the link rather than
            // adding one.
            Disconnect();
            if (_Usb.Checked)
            {
                _Link = new SerialAccessLayer(_SerialPort.Text);
            }
            else
            {
                // The password is handed to GprsReadCommands before the link exists, because the
                // GPRS request builders that Read calls later take no password argument.
                GprsReadCommands.SetDevicePassword(_DevicePassword.Text);
                // IPAddress.Parse and int.Parse throw on bad text before any link is stored, and
                // the exception reaches Run.
                _Link = new TcpAccessLayer(IPAddress.Parse(_IpAddress.Text), int.Parse(_TcpPort.Text));
            }

            // The finally block sets the buttons whether or not Connect succeeds; a failure still
            // propagates to Run.
            try
            {
                _Link.Connect();
            }
            finally
            {
                ShowConnectionState();
            }
        }

        internal void Disconnect()
        {
            if (_Link != null)
            {
                _Link.Disconnect();
                // Cleared after Disconnect so that ShowConnectionState sees no link.
                _Link = null;
            }
            ShowConnectionState();
        }

        private bool IsUsb()
        {
            // Chooses the request form in Read and gates the Write button; a TcpAccessLayer link
            // counts as GPRS.
            return _Link is SerialAccessLayer;
        }

        private void ShowConnectionState()
        {
            // IsConnected is checked as well as null, so a link whose Connect failed leaves the
            // buttons in the disconnected state.
            bool connected = _Link != null && _Link.IsConnected();
            _Connect.Enabled = !connected;
            _Disconnect.Enabled = _Read.Enabled = connected;
            // The packages build no TCP write, so settings are written over USB only.
            _Write.Enabled = connected && IsUsb();
        }

        /// <summary>
        /// Only the builder for the current link is invoked, and the response is parsed into the
        /// package in place; an exception from either step leaves the rest of ReadDevice's packages
        /// unread.
        /// </summary>
        private void Read(_PackageBase package, Func<byte[]> usbCommand, Func<byte[]> gprsCommand)
        {
            package.SetPackageDataFromBytes(_Link.SendRequest(IsUsb() ? usbCommand() : gprsCommand()));
        }

        internal void ReadDevice()
        {
            // All nine packages are read before any box is filled, so a failing request leaves
            // every box as it was.
            Read(_ProductInformation, UsbReadCommands.GetProductInformation, GprsReadCommands.GetProductInformation);
            Read(_ProductionInformation, UsbReadCommands.GetProductionInformation, GprsReadCommands.GetProductionInformation);
            Read(_GsmInformation, UsbReadCommands.GetGSMInformation, GprsReadCommands.GetGsmInformation);
            Read(_SerialConfiguration, UsbReadCommands.GetSerialConfiguration, GprsReadCommands.GetSerialConfiguration);
            Read(_GatewayConfiguration, UsbReadCommands.GetGatewayConfiguration, GprsReadCommands.GetGatewayConfiguration);
            Read(_ApnNameConfiguration, UsbReadCommands.GetApnName, GprsReadCommands.GetApnName);
            Read(_ApnUserNameConfiguration, UsbReadCommands.GetApnUserName, GprsReadCommands.GetApnUserName);
            Read(_ApnUserPasswordConfiguration, UsbReadCommands.GetApnUserPassword, GprsReadCommands.GetApnUserPassword);
            Read(_SecurityConfiguration, UsbReadCommands.GetSecurityConfiguration, GprsReadCommands.GetSecurityConfiguration);

            _CompanyName.Text = _ProductInformation.GetCompanyName();
            _DeviceName.Text = _ProductInformation.GetDeviceName();
            _SerialNumber.Text = _ProductInformation.GetSerialNumber();
            _OrderNumber.Text = _ProductInformation.GetOrderNumber();
            _FirmwareVersion.Text = _ProductionInformation.GetFirmwareVersion();
            _PcbVersion.Text = _ProductionInformation.GetPcbVersion();
            _BuildDate.Text = _ProductionInformation.GetBuildDate();
            _BuildTime.Text = _ProductionInformation.GetBuildTime();
            _Imei.Text = _GsmInformation.GetIMEI();
            _OperatorName.Text = _GsmInformation.GetOperatorName();
            _Rssi.Text = _GsmInformation.GetRSSI();
            _Ber.Text = _GsmInformation.GetBER();
            // The bar runs from 0 to 4, so GetRSSIOnLedCount must fall in that range, or setting
            // Value throws ArgumentOutOfRangeException.
            _SignalLevel.Value = _GsmInformation.GetRSSIOnLedCount();
            _GprsIp.Text = _GsmInformation.GetGprsIp();
            // Numeric settings are shown as text; WriteDevice parses these same boxes back with
            // the types its setters take.
            _BaudRate.Text = _SerialConfiguration.GetBaudRate().ToString();
            _Parity.Text = _SerialConfiguration.GetParity().ToString();
            _StopBit.Text = _SerialConfiguration.GetStopBit().ToString();
            _GatewayPort.Text = _GatewayConfiguration.GetPort().ToString();
            _RequestTimeout.Text = _GatewayConfiguration.GetRequestTimeout().ToString();
            _ResponseTimeout.Text = _GatewayConfiguration.GetResponseTimeout().ToString();
            _RequestType.Text = _GatewayConfiguration.GetRequestType().ToString();
            _ResponseType.Text = _GatewayConfiguration.GetResponseType().ToString();
            _Mode.Text = _GatewayConfiguration.GetMode().ToString();
            _IpRestriction.Text = _GatewayConfiguration.GetServerModeIpRestriction().ToString();
            _AllowedIp1.Text = _GatewayConfiguration.GetServerModeAllowedIp1();
            _AllowedIp2.Text = _GatewayConfiguration.GetServerModeAllowedIp2();
            _AllowedIp3.Text = _GatewayConfiguration.GetServerModeAllowedIp3();
            _ApnName.Text = _ApnNameConfiguration.GetApnName();
            _ApnUserName.Text = _ApnUserNameConfiguration.GetApnUserName();
            _ApnUserPassword.Text = _ApnUserPasswordConfiguration.GetApnUserPassword();
            _SecurityPassword.Text = _SecurityConfiguration.GetPassword();
        }

        /// <summary>
        /// Sends each package that the window's values change, saves, and reads the device again.
        /// </summary>
        internal void WriteDevice()
        {
            // Every box is parsed before anything is sent, so bad text throws FormatException or
            // OverflowException (e.g. 256 in the byte-parsed Parity box) and no request reaches
            // the device.
            _SerialConfiguration.SetBaudRate(int.Parse(_BaudRate.Text));
            _SerialConfiguration.SetParity(byte.Parse(_Parity.Text));
            _SerialConfiguration.SetStopBit(byte.Parse(_StopBit.Text));
            _GatewayConfiguration.SetPort(int.Parse(_GatewayPort.Text));
            _GatewayConfiguration.SetRequestTimeout(int.Parse(_RequestTimeout.Text));
            _GatewayConfiguration.SetResponseTimeout(int.Parse(_ResponseTimeout.Text));
            _GatewayConfiguration.SetRequestType(uint.Parse(_RequestType.Text));
            _GatewayConfiguration.SetResponseType(uint.Parse(_ResponseType.Text));
            _GatewayConfiguration.SetMode(uint.Parse(_Mode.Text));
            _GatewayConfiguration.SetServerModeIpRestriction(uint.Parse(_IpRestriction.Text));
            _GatewayConfiguration.SetServerModeAllowedIp1(_AllowedIp1.Text);
            _GatewayConfiguration.SetServerModeAllowedIp2(_AllowedIp2.Text);
            _GatewayConfiguration.SetServerModeAllowedIp3(_AllowedIp3.Text);
            _ApnNameConfiguration.SetApnName(_ApnName.Text);
            _ApnUserNameConfiguration.SetApnUserName(_ApnUserName.Text);
            _ApnUserPasswordConfiguration.SetApnUserPassword(_ApnUserPassword.Text);
            _SecurityConfiguration.SetPassword(_SecurityPassword.Text);

            // The six writable packages go in this fixed order, and those whose HasAnyChanges is
            // false are skipped, so with none changed only the save request goes out.
            foreach (_PackageBase package in new _PackageBase[] { _SerialConfiguration, _GatewayConfiguration, _ApnNameConfiguration, _ApnUserNameConfiguration, _ApnUserPasswordConfiguration, _SecurityConfiguration })
            {
                if (package.HasAnyChanges())
                {
                    // Always the serial form of the write, which matches the Write button being
                    // enabled only on USB.
                    _Link.SendRequest(package.GetSerialWriteCommandBytes());
                }
            }

            // Saving comes after every write; ReadDevice then refills the packages and the boxes
            // from the device.
            _Link.SendSaveRequest();
            ReadDevice();
        }
    }
}
