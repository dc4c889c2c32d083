/*
 * Holds settings, query parameters, per-date tallies and per-record results as plain mutable
 * objects. Each class only keeps values in private fields behind public get/set properties and
 * applies no checks, so negative or out-of-range numbers pass through unchanged. Until set,
 * strings and the array are null and numbers are 0.
 */
using System.Web.Script.Serialization;
using System.Timers;

namespace TALMETRA.Communication {
    /// <summary>
    /// Nothing here ties period or serialTimeout to a unit or range; the code that reads them
    /// decides both.
    /// </summary>
    public class LogGeneralData {

        private bool active_;
        private string ntpServerAddress_;
        private int ntpServerPort_;
        private int serialTimeout_;
        private int period_;
        public bool active { get { return active_; } set { active_ = value; } }
        public string ntpServerAddress { get { return ntpServerAddress_; } set { ntpServerAddress_ = value; } }
        public int ntpServerPort { get { return ntpServerPort_; } set { ntpServerPort_ = value; } }
        public int serialTimeout { get { return serialTimeout_; } set { serialTimeout_ = value; } }
        public int period { get { return period_; } set { period_ = value; } }

    }

    /// <summary>
    /// type is a free string, and no member limits it to a set of known values.
    /// </summary>
    public class LogQueryData {

        private bool active_;
        private string type_;
        private int slaveAddress_;
        private int function_;
        private int startingAddress_;
        private int numberOfPoints_;
        public bool active { get { return active_; } set { active_ = value; } }
        public string type { get { return type_; } set { type_ = value; } }
        public int slaveAddress { get { return slaveAddress_; } set { slaveAddress_ = value; } }
        public int function { get { return function_; } set { function_ = value; } }
        public int startingAddress { get { return startingAddress_; } set { startingAddress_ = value; } }
        public int numberOfPoints { get { return numberOfPoints_; } set { numberOfPoints_ = value; } }

    }

    /// <summary>
    /// Each count is set on its own, so nothing keeps successCount, timeoutCount and
    /// checksumErrorCount adding up to recordCount.
    /// </summary>
    public class LogDateInfo {

        private string date_;
        private int recordCount_;
        private int successCount_;
        private int timeoutCount_;
        private int checksumErrorCount_;
        /// <summary>
        /// The two record times are stored as strings with no format check, so comparing or
        /// ordering them is left to the code that uses them.
        /// </summary>
        private string firstRecordTime_;
        private string lastRecordTime_;
        public string date { get { return date_; } set { date_ = value; } }
        public int recordCount { get { return recordCount_; } set { recordCount_ = value; } }
        public int successCount { get { return successCount_; } set { successCount_ = value; } }
        public int timeoutCount { get { return timeoutCount_; } set { timeoutCount_ = value; } }
        public int checksumErrorCount { get { return checksumErrorCount_; } set { checksumErrorCount_ = value; } }
        public string firstRecordTime { get { return firstRecordTime_; } set { firstRecordTime_ = value; } }
        public string lastRecordTime { get { return lastRecordTime_; } set { lastRecordTime_ = value; } }

    }

    public class LogRecord {
        private int recordNo_;
        private string time_;
        private string state_;
        private int[] response_;
        public int recordNo { get { return recordNo_; } set { recordNo_ = value; } }
        public string time { get { return time_; } set { time_ = value; } }
        public string state { get { return state_; } set { state_ = value; } }
        /// <summary>
        /// The getter returns the stored array itself rather than a copy, so any change made
        /// through it alters this record.
        /// </summary>
        public int[] response { get { return response_; } set { response_ = value; } }

    }
}
