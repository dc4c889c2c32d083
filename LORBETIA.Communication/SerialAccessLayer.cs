/*
 * Opens a serial port on demand and exchanges raw byte packages with a device. A request is
 * written, the thread then waits a fixed time, and whatever bytes have arrived by then are read as
 * the response. Connect must come before SendRequest or SendSaveRequest, since both check
 * IsConnected and fail on a closed port. The wait length is the shared field _readTimeout:
 * SetReadTimeout changes it for all later calls, and the TALMETRA interface form overrides it for
 * one call. Failures reach callers as exceptions whose message is a key such as
 * "MSG_ERR_SerialPortException".
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace LORBETIA.Communication
{
    /// <summary>
    /// Serial implementation of ICommunication: 115200 baud, 8N1, RTS and DTR raised, fixed wait
    /// between write and read. It is a TALMETRA device's serial link too.
    /// </summary>
    public class SerialAccessLayer : ICommunication, TALMETRA.Communication.ICommunication
    {
        private SerialPort _serialPort = null;
        private string _comPort = "";
        /// <summary>
        /// Milliseconds slept between write and read; the SerialPort's own ReadTimeout is never set
        /// here.
        /// </summary>
        private int _readTimeout = 1000;

        public SerialAccessLayer(string comPort)
        {
            _comPort = comPort;
        }   

        public void SetReadTimeout(int newReadTimeout)
        {
            _readTimeout = newReadTimeout;
        }

        public bool Connect()
        {
            try
            {
                // An open port is reused, so a second Connect changes nothing; a missing or closed
                // port is replaced by a fresh SerialPort.
                if (_serialPort==null || !_serialPort.IsOpen)
                {
                    _serialPort = new SerialPort(_comPort, 115200, Parity.None, 8, StopBits.One);
                    _serialPort.RtsEnable = true;
                    _serialPort.DtrEnable = true;
                    _serialPort.Open();
                    // Stale bytes are dropped so that the first read holds only the reply to the
                    // first request.
                    _serialPort.DiscardInBuffer();
                    _serialPort.DiscardOutBuffer();
                }
                
                return _serialPort.IsOpen;
            }
            catch (Exception)
            {
                // Any failure while creating or opening the port reaches the caller only as this
                // message key.
                throw new Exception("MSG_ERR_SerialPortException");
            }
        }

        public bool Disconnect()
        {	
			try
			{
				if (_serialPort!=null && _serialPort.IsOpen)
				{
					_serialPort.Close();
				}
			}
			catch (Exception)
			{
				// Just to catch the case where the serialport cannot be closed.
				// In that case, the Dispose eventually will address last close
				// attempt.
			}

            // True when no port exists or it is now closed; false only when Close failed and the
            // port stays open.
            return _serialPort == null || !_serialPort.IsOpen;
        }

        public byte[] SendRequest(byte[] requestPackage)
        {
            try
            {
                if (IsConnected())
                {
                    _serialPort.Write(requestPackage, 0, requestPackage.Length);
                    Log(ByteArrayToString(requestPackage));
					
                    // The reply must arrive within this pause. Bytes arriving later stay in the
                    // input buffer and are read as part of the next call's response.
                    Thread.Sleep(_readTimeout);

                    if (IsConnected())
                    {
                        // Reads exactly the bytes available at this moment; if none arrived, the
                        // result is an empty array.
                        int bytes = _serialPort.BytesToRead;
                        byte[] resp = new byte[bytes];
                        _serialPort.Read(resp, 0, bytes);
                        Log(ByteArrayToString(resp), true);
                        return resp;
                    }
                    else
                    {
                        throw new OperationCanceledException("MSG_ERR_ConnectionLost");
                    }
                }
                else
                {
                    throw new OperationCanceledException("MSG_ERR_ConnectionLost");
                }
            }
            catch (Exception)
            {
                // The connection-lost exceptions above are caught here too, so callers see this
                // single message key.
                throw new Exception("MSG_ERR_SerialPortException");
            }
        }

        /// <summary>
        /// TALMETRA's form: a readTimeout other than -1 replaces the wait for this call only.
        /// </summary>
        byte[] TALMETRA.Communication.ICommunication.SendRequest(byte[] requestPackage, int readTimeout)
        {
            // Example: with a default of 1000, a call with 3000 sleeps 3000 ms and then restores
            // 1000 in the finally block, even if SendRequest throws. A value of -1 keeps the
            // current wait.
            int defaultReadTimeout = _readTimeout;
            _readTimeout = readTimeout == -1 ? _readTimeout : readTimeout;
            try
            {
                return SendRequest(requestPackage);
            }
            finally
            {
                _readTimeout = defaultReadTimeout;
            }
        }

        public void SendSaveRequest()
        {
            try
            {
                if (IsConnected())
                {
                    // A fixed frame is sent as is, and no response is read.
                    Byte[] request = {0x4B, 0x4C, 0x4D, 0x5F, 0x01, 0x00, 0xB7, 0x89, 0xA4, 0x36};

                    _serialPort.Write(request, 0, request.Length);

                    Log(ByteArrayToString(request));
                }
                else
                {
                    throw new OperationCanceledException("MSG_ERR_ConnectionLost");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public bool IsConnected()
        {
            return _serialPort != null && _serialPort.IsOpen;
        }

        private void Log(String message, bool isReceived = false)
        {
        }

        private string ByteArrayToString(byte[] byteArray)
        {
            // Each byte becomes "0x", two uppercase hex digits and a space, so {0x0A, 0xFF} gives
            // "0x0A 0xFF ".
            var hex = new StringBuilder(byteArray.Length * 2);

            foreach (var bt in byteArray)
            {
                var st = String.Format("{0:x2}", bt); 
                hex.AppendFormat("0x{0} ", st.ToUpperInvariant());
            }
            return hex.ToString();
        }
    }
}
