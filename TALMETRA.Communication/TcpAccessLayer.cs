/*
 * Provides a TCP link that works as a client or as a server. In client mode, Connect opens an IPv4
 * connection to a fixed endpoint. In server mode, Listen waits for a peer whose first message
 * carries the expected serial number and password. Both modes store the live connection in
 * _tcpSocket, which SendRequest uses and Disconnect closes and clears. SendRequest sends, waits,
 * then reads an HTTP-style reply until its header and declared body have arrived. Failures reach
 * callers as message keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Diagnostics;

namespace TALMETRA.Communication
{
    public class TcpAccessLayer : ICommunication
    {
        Socket _tcpSocket = null;

        IPAddress _remoteIPAddress = null;
        int _remotePort = 0;
        int _listenPort = 0;

        /// <summary>
        /// The delay in milliseconds that SendRequest sleeps after sending when the caller gives
        /// none; SetReadTimeout changes it for later calls.
        /// </summary>
        int _readAfterWriteTimeout = 1000;
        int _socketSendReceiveTimeout = 5000;


        //client
        public TcpAccessLayer(IPAddress remoteAddress, int remotePort)
        {
            _remoteIPAddress = remoteAddress;
            _remotePort = remotePort;
        }

        //server
        public TcpAccessLayer(int listenPort)
        {
            // The server constructor leaves the remote address null, so Connect fails on such an
            // instance and ends as MSG_ERR_SocketException; Listen is how it gets its link.
            _listenPort = listenPort;
        }

        public void SetReadTimeout(int newReadTimeout)
        {
            _readAfterWriteTimeout = newReadTimeout;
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
                    _tcpSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    _tcpSocket.ReceiveBufferSize = 2048;
                    _tcpSocket.SendBufferSize = 2048;
                    _tcpSocket.ReceiveTimeout = _socketSendReceiveTimeout; // 5 seconds receive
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

        // Listen: TCP Server
        public bool Listen(string DeviceSerialNr, string Password, int ListenTimeout)
        {
            // Any earlier link is dropped first, so a Listen that finds no match leaves the layer
            // disconnected.
            Disconnect();
            _tcpSocket = null;
            // ListenTimeout is in whole seconds: 30 gives a 30 s window, measured by the stopwatch
            // below.
            TimeSpan ts = new TimeSpan(0, 0, 0, ListenTimeout, 0);
            TcpListener server = null;
            try
            {
                server = new TcpListener(IPAddress.Any, _listenPort);
                server.Start();

                Stopwatch sw = new Stopwatch();
                sw.Start();
                // Enter the listening loop.
                while (sw.Elapsed < ts)
                {
                        // Accept a pending request.
                        if (server.Pending())
                        {

                            // Pending lets the loop poll without blocking in AcceptSocket, so the
                            // deadline is checked about once a millisecond.
                            Socket AcceptSocket = server.AcceptSocket();
                            // This timeout stays on the socket, so SendRequest reads on an
                            // accepted link wait up to 15 s instead of the 5 s a Connect socket
                            // has.
                            AcceptSocket.ReceiveTimeout = 15000;
                            Byte[] bytes = new Byte[2048];
                            int i = 0;

                            // Receive the data sent by the client.
                            try
                            {
                                // Only one Receive is made; a timeout or error is swallowed,
                                // leaves i at 0, and the socket is closed below.
                                i = AcceptSocket.Receive(bytes);
                            }
                            catch
                            {
                            }
                            if (i > 0)
                            {
                                // Translate data bytes to a UTF-8 string.
                                String data = System.Text.Encoding.UTF8.GetString(bytes);
                                // Both pairs must appear as quoted JSON with no spaces around the
                                // colon. This first message is used up here and never reaches
                                // SendRequest.
                                if (data.Contains("\"serialNumber\":\"" + DeviceSerialNr + "\"") && data.Contains("\"password\":\"" + Password + "\""))
                                {
                                    // A matching peer becomes the link and ends the wait; one that
                                    // does not match is closed and the loop waits for another
                                    // until the deadline.
                                    _tcpSocket = AcceptSocket;
                                    break;
                                }
                                else
                                {
                                    AcceptSocket.Close();
                                    AcceptSocket = null;
                                }                                
                            }
                            else
                            {
                                AcceptSocket.Close();
                                AcceptSocket = null;
                            }
                        }
                        Thread.Sleep(1);
                }
            }
            catch (Exception e)
            {
                // An error in the listener ends the wait early; it is only written to the console,
                // and Listen returns false.
                Console.WriteLine("SocketException: {0}", e);
            }
            finally
            {
                // Stop listening for new clients.
                if (server != null)
                {
                    server.Stop();
                }
            }
            return _tcpSocket != null;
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
            }
            // Closed whether or not the peer is still there.
            if (_tcpSocket != null)
            {
                _tcpSocket.Close();
            }
            _tcpSocket = null;
            // Always true, because the socket is released and cleared whatever Shutdown did.
            return true;
        }

        public byte[] SendRequest(byte[] requestPackage, int readTimeout = -1)
        {
            try
            {
                if (IsConnected())
                {
                    _tcpSocket.Send(requestPackage, 0, requestPackage.Length, SocketFlags.None);

                    // -1 means the caller gave no delay, so the instance default applies; any
                    // other value is the sleep in milliseconds for this call only.
                    if (readTimeout == -1)
                    { System.Threading.Thread.Sleep(_readAfterWriteTimeout); }
                    else
                    { System.Threading.Thread.Sleep(readTimeout); }

                    if (IsConnected())
                    {
                        byte[] buffer = new byte[2048];
                        List<byte> replyBytes = new List<byte>();
                        string reply;
                        int headerEnd;
                        string contentLength;

                        // A reply may come in several pieces: read on until its header and the
                        // Content-Length characters of its body are in.
                        do
                        {
                            int noOfBytes = _tcpSocket.Receive(buffer);
                            // Zero bytes means the peer closed the connection, so the reply can
                            // never be completed.
                            if (noOfBytes == 0)
                            {
                                throw new OperationCanceledException("MSG_ERR_ConnectionLost");
                            }
                            replyBytes.AddRange(buffer.Take(noOfBytes));

                            // The whole collected reply is decoded again on each pass. For
                            // example, with the blank line at index 40 and a declared length of
                            // 10, reading stops once the text is 54 characters long.
                            reply = Encoding.UTF8.GetString(replyBytes.ToArray());
                            headerEnd = reply.IndexOf("\r\n\r\n");
                            // Only the lines before the blank line are searched; a reply without
                            // this header ends as soon as the blank line arrives.
                            contentLength = headerEnd < 0 ? null : reply.Substring(0, headerEnd).Split(new[] { "\r\n" }, StringSplitOptions.None)
                                .FirstOrDefault(line => line.StartsWith(HTTPHeader.CONTENT_LENGTH + ":"));
                        } while (headerEnd < 0 || (contentLength != null && reply.Length - headerEnd - 4 < int.Parse(contentLength.Substring(HTTPHeader.CONTENT_LENGTH.Length + 1))));

                        // Returns every byte read, header included, along with anything that
                        // arrived past the declared body.
                        return replyBytes.ToArray();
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
                // The ConnectionLost exceptions thrown above are caught here too, so callers only
                // ever see this key.
                throw new Exception("MSG_ERR_SocketException");
            }
        }

        public bool IsConnected()
        {
            if (_tcpSocket != null)
            { return _tcpSocket.Connected; }
            return false;
        }
    }
}
