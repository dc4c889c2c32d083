/*
 * Exchanges byte packages with a device over one TCP connection to a fixed address and port.
 * Connect replaces a socket that is missing or no longer connected. SendRequest writes the
 * request, pauses, then takes a single receive of up to 512 bytes. Disconnect shuts down and
 * closes the socket. Both sending methods need Connect first and report a closed connection
 * through exceptions carrying message keys. The parameterless save request is refused; the
 * overload embeds the device password and appends a checksum.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace LORBETIA.Communication
{
    public class TcpAccessLayer : ICommunication
    {
        private Socket _tcpSocket = null;
        private IPAddress _remoteIPAddress = null;
        private int _remotePort = 0;

        /// <summary>
        /// Milliseconds paused between sending a request and reading the reply.
        /// </summary>
        private int _readAfterWriteTimeout = 500;
        /// <summary>
        /// Milliseconds applied as the socket's send and receive timeouts; a Receive that gets no
        /// data in time throws and is reported as MSG_ERR_SocketException.
        /// </summary>
        private int _socketSendReceiveTimeout = 5000;

        public TcpAccessLayer(IPAddress remoteAddress, int remotePort)
        {
            _remoteIPAddress = remoteAddress;
            _remotePort = remotePort;
        }

        public bool Connect()
        {
            try
            {
                if (_tcpSocket == null || !_tcpSocket.Connected)
                {
                    // A socket whose peer dropped or whose connect failed is closed before a new
                    // one takes its place.
                    Disconnect();
                    // An InterNetwork socket, so _remoteIPAddress must be an IPv4 address.
                    _tcpSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    // These sizes match the 512-byte buffer that SendRequest receives into.
                    _tcpSocket.ReceiveBufferSize = 512;
                    _tcpSocket.SendBufferSize = 512;
                    _tcpSocket.ReceiveTimeout = _socketSendReceiveTimeout;
                    _tcpSocket.SendTimeout = _socketSendReceiveTimeout;
                    _tcpSocket.Connect(_remoteIPAddress, _remotePort);
                }

                return _tcpSocket.Connected;
            }
            catch (Exception)
            {
                throw new Exception("MSG_ERR_SocketException");
            }
        }

        public bool Disconnect()
        {
            try
            {
                if (_tcpSocket != null && _tcpSocket.Connected)
                {
                    _tcpSocket.Shutdown(SocketShutdown.Both);
                }
            }
            catch (Exception)
            {
                // Just to catch the case where the socket cannot be shut down; it is closed below
                // all the same, connected or not.
            }
            // Close runs even when Shutdown failed or the socket never connected, so its handle is
            // always released.
            if (_tcpSocket != null)
            {
                _tcpSocket.Close();
            }
            return _tcpSocket == null || !_tcpSocket.Connected;
        }


        public byte[] SendRequest(byte[] requestPackage)
        {
            try
            {
                if (IsConnected())
                {
                    _tcpSocket.Send(requestPackage, 0, requestPackage.Length, SocketFlags.None);

                    // The device gets this pause to answer before the read starts.
                    System.Threading.Thread.Sleep(_readAfterWriteTimeout);

                    if (IsConnected())
                    {

                        byte[] buffer = new Byte[512];
                        // Receive returns what has arrived, up to 512 bytes. A longer reply, or
                        // one split over segments, leaves the rest for the next call. A peer that
                        // closed gracefully yields 0 bytes, so the result is an empty array.
                        int read = _tcpSocket.Receive(buffer);
                        byte[] resp = new byte[read];
                        // The result is trimmed so its length equals the bytes actually received.
                        Buffer.BlockCopy(buffer, 0, resp, 0, read);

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
                throw new Exception("MSG_ERR_SocketException");
            }
        }


        public void SendSaveRequest()
        {
            // Callers must use the overload that takes the device password.
            throw new NotSupportedException();
        }

        public void SendSaveRequest(byte[] devicePasswordBytes)
        {
            try
            {
                if (IsConnected())
                {
                    // The frame is a 4-byte header, then the password bytes, then 4 more bytes,
                    // with the checksum last. Example: a 2-byte password gives 10 bytes covered by
                    // the checksum. A null password makes AddRange throw, which is rethrown.
                    List<byte> requestBytesList = new List<byte>();

                    // The save request contains the current device password
                    byte[] headerBytes = { 0x4B, 0x4C, 0x4D, 0x5F };
                    requestBytesList.AddRange(headerBytes);
                    requestBytesList.AddRange(devicePasswordBytes);
                    byte[] sessionNumberAndCommand = { 0x01, 0x00, 0xB7, 0x89 };
                    requestBytesList.AddRange(sessionNumberAndCommand);

                    // The checksum covers every byte added so far, so it must be computed after
                    // the password and command bytes are in place.
                    byte[] checksum = Crc16.ComputeChecksumBytes(requestBytesList.ToArray());
                    requestBytesList.AddRange(checksum);
                    
                    // Only the frame is sent; unlike SendRequest, no reply is read here.
                    _tcpSocket.Send(requestBytesList.ToArray());
                    
                    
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
            return _tcpSocket != null && _tcpSocket.Connected;
        }
    }
}
