/*
 * Holds one record of four values (an int record number, a time and state kept as strings, and a
 * raw byte array), each behind a plain get/set property with no checks.
 */
namespace LORBETIA
{
    class ModBusQueryResponse
    {
        private int _recordNo;
        private string _time;
        private string _state;
        private byte[] _response;

        public int recordNo
        {
            get { return _recordNo; }
            set { _recordNo = value; }
        }

        public string time
        {
            get { return _time; }
            set { _time = value; }
        }

        public string state
        {
            get { return _state; }
            set { _state = value; }
        }

        /// <summary>
        /// The array reference is stored and returned as is, so changing its elements through the
        /// getter or the assigned array also changes this record's data.
        /// </summary>
        public byte[] response
        {
            get { return _response; }
            set { _response = value; }
        }
    }
}
