/*
 * Plain data classes that JavaScriptSerializer turns into and out of the device's JSON. Each
 * public property's name, with its lowercase first letter as in stopBits, is the JSON key, and
 * every getter and setter only reads or writes its private backing field. AllConfigurationData
 * nests one object per settings section, and RoleData holds two RoleLinkData links, gateway and
 * communication; AllInfoData, LogDates and Command stand alone. A key missing from the JSON leaves
 * its property at the field's initial value: null for strings, arrays and sections, 0 for ints and
 * false for the flag.
 */
namespace TALMETRA.Communication {
    /// <summary>
    /// The device settings as JavaScriptSerializer reads and writes them. GetConfigurationData cuts
    /// fields out of the serialized text by literal substrings, so the order and types of these
    /// properties must stay as they are.
    /// </summary>
    public class AllConfigurationData {

        /// <summary>
        /// Each section starts null, so code that reads a deserialized object has to check for a
        /// section the JSON did not carry before it reaches into that section's fields.
        /// </summary>
        private SerialData serial_;
        private OperationData operation_;
        private RoleData role_;
        private ApnData apn_;
        private SmsData sms_;
        private SecurityData security_;
        public SerialData serial { get { return serial_; } set { serial_ = value; } }
        public OperationData operation { get { return operation_; } set { operation_ = value; } }
        public RoleData role { get { return role_; } set { role_ = value; } }
        public ApnData apn { get { return apn_; } set { apn_ = value; } }
        public SmsData sms { get { return sms_; } set { sms_ = value; } }
        public SecurityData security { get { return security_; } set { security_ = value; } }

    }

    public class SerialData {

        /// <summary>
        /// Nothing here limits baudrate, parity or stopBits to values a serial line can use;
        /// whatever the setter gets is serialized as is, for example
        /// {"baudrate":9600,"parity":"none","stopBits":1}.
        /// </summary>
        private int baudrate_;
        private string parity_;
        private int stopBits_;
        public int baudrate { get { return baudrate_; } set { baudrate_ = value; } }
        public string parity { get { return parity_; } set { parity_ = value; } }
        public int stopBits { get { return stopBits_; } set { stopBits_ = value; } }

    }

    /// <summary>
    /// reqTimeout, resTimeout and conversion apply to "serial-master", the last three to
    /// "transparent".
    /// </summary>
    public class OperationData {

        /// <summary>
        /// All seven fields are serialized whatever type holds, so the fields of the mode not
        /// chosen still go out with their current values, which are 0 or null if they were never
        /// set.
        /// </summary>
        private string type_;
        private int reqTimeout_;
        private int resTimeout_;
        private string conversion_;
        private int commTimeout_;
        private int serialIdleChar_;
        private int serialMaxPacketLength_;
        public string type { get { return type_; } set { type_ = value; } }
        public int reqTimeout { get { return reqTimeout_; } set { reqTimeout_ = value; } }
        public int resTimeout { get { return resTimeout_; } set { resTimeout_ = value; } }
        public string conversion { get { return conversion_; } set { conversion_ = value; } }
        public int commTimeout { get { return commTimeout_; } set { commTimeout_ = value; } }
        public int serialIdleChar { get { return serialIdleChar_; } set { serialIdleChar_ = value; } }
        public int serialMaxPacketLength { get { return serialMaxPacketLength_; } set { serialMaxPacketLength_ = value; } }

    }

    public class RoleData {

        /// <summary>
        /// type decides which fields of a RoleLinkData count; gateway and communication have the
        /// same shape, each with its own port.
        /// </summary>
        private string type_;
        private RoleLinkData gateway_;
        private RoleLinkData communication_;
        public string type { get { return type_; } set { type_ = value; } }
        public RoleLinkData gateway { get { return gateway_; } set { gateway_ = value; } }
        public RoleLinkData communication { get { return communication_; } set { communication_ = value; } }

    }

    /// <summary>
    /// allowedIps and ipRestriction apply to the "server" role, remoteIps and retryInterval to
    /// "client". The arrays hold three entries.
    /// </summary>
    public class RoleLinkData {

        /// <summary>
        /// The setters keep the array that is passed in, not a copy, so changing its entries
        /// afterwards changes what this object serializes. The three-entry count is not checked
        /// here, so an array of any length is sent as it stands.
        /// </summary>
        private int port_;
        private string[] allowedIps_;
        private bool ipRestriction_;
        private string[] remoteIps_;
        private int retryInterval_;
        public int port { get { return port_; } set { port_ = value; } }
        public string[] allowedIps { get { return allowedIps_; } set { allowedIps_ = value; } }
        public bool ipRestriction { get { return ipRestriction_; } set { ipRestriction_ = value; } }
        public string[] remoteIps { get { return remoteIps_; } set { remoteIps_ = value; } }
        public int retryInterval { get { return retryInterval_; } set { retryInterval_ = value; } }

    }

    public class ApnData {

        /// <summary>
        /// This password belongs to the APN login and is separate from SecurityData.password; both
        /// are carried in the JSON as ordinary string values.
        /// </summary>
        private string apn_;
        private string userName_;
        private string password_;
        public string apn { get { return apn_; } set { apn_ = value; } }
        public string userName { get { return userName_; } set { userName_ = value; } }
        public string password { get { return password_; } set { password_ = value; } }

    }

    /// <summary>
    /// allowedNumbers holds three entries.
    /// </summary>
    public class SmsData {

        /// <summary>
        /// status, numberRestrictionMode and serviceType are free strings that nothing here checks,
        /// and allowedNumbers, like the arrays in RoleLinkData, is kept by reference.
        /// </summary>
        private string status_;
        private string numberRestrictionMode_;
        private string[] allowedNumbers_;
        private string serviceNumber_;
        private string serviceType_;
        public string status { get { return status_; } set { status_ = value; } }
        public string numberRestrictionMode { get { return numberRestrictionMode_; } set { numberRestrictionMode_ = value; } }
        public string[] allowedNumbers { get { return allowedNumbers_; } set { allowedNumbers_ = value; } }
        public string serviceNumber { get { return serviceNumber_; } set { serviceNumber_ = value; } }
        public string serviceType { get { return serviceType_; } set { serviceType_ = value; } }

    }

    public class SecurityData {

        /// <summary>
        /// Although the section has only one field, it still nests in the JSON, as
        /// "security":{"password":"..."}.
        /// </summary>
        private string password_;
        public string password { get { return password_; } set { password_ = value; } }

    }

    /// <summary>
    /// What the device reports of itself: its serial number, then the same product, production and
    /// GSM facts that the LORBETIA information packages carry.
    /// </summary>
    public class AllInfoData {

        /// <summary>
        /// Every field except rssi and ber is a string, so versions, the build date and time, the
        /// IMEI and the IP address are kept exactly as they appear in the JSON, with no parsing.
        /// rssi and ber are ints.
        /// </summary>
        private string serialNumber_;
        private string companyName_;
        private string deviceName_;
        private string orderNumber_;
        private string firmwareVersion_;
        private string pcbVersion_;
        private string buildDate_;
        private string buildTime_;
        private string imei_;
        private string operatorName_;
        private int rssi_;
        private int ber_;
        private string gprsIp_;
        public string serialNumber { get { return serialNumber_; } set { serialNumber_ = value; } }
        public string companyName { get { return companyName_; } set { companyName_ = value; } }
        public string deviceName { get { return deviceName_; } set { deviceName_ = value; } }
        public string orderNumber { get { return orderNumber_; } set { orderNumber_ = value; } }
        public string firmwareVersion { get { return firmwareVersion_; } set { firmwareVersion_ = value; } }
        public string pcbVersion { get { return pcbVersion_; } set { pcbVersion_ = value; } }
        public string buildDate { get { return buildDate_; } set { buildDate_ = value; } }
        public string buildTime { get { return buildTime_; } set { buildTime_ = value; } }
        public string imei { get { return imei_; } set { imei_ = value; } }
        public string operatorName { get { return operatorName_; } set { operatorName_ = value; } }
        public int rssi { get { return rssi_; } set { rssi_ = value; } }
        public int ber { get { return ber_; } set { ber_ = value; } }
        public string gprsIp { get { return gprsIp_; } set { gprsIp_ = value; } }

    }

    /// <summary>
    /// The dates a log query holds records for; empty when the device answers non-OK.
    /// </summary>
    public class LogDates {

        /// <summary>
        /// The field starts as an empty array rather than null. A LogDates that was never filled,
        /// or whose JSON has no dates key, therefore still gives a zero-length list to loop over.
        /// </summary>
        private string[] dates_ = new string[0];
        public string[] dates { get { return dates_; } set { dates_ = value; } }

    }

    public class Command {

        /// <summary>
        /// Serializes as a one-key object, for example {"command":"save-config"} when command holds
        /// save-config.
        /// </summary>
        private string command_;
        public string command { get { return command_; } set { command_ = value; } }

    }
}
