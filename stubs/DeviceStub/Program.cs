// Stand-in for a LORBETIA and a TALMETRA device on this machine, so that the program and its tests
// have a device to talk to. Each device holds its settings in memory: a read answers what a write
// stored. Every port is bound on loopback; start it with stubs/start.sh.
//   --lorbetia-gprs PORT    LORBETIA over GPRS (frames carry the device password)
//   --lorbetia-usb PORT     LORBETIA's USB line, joined to a pty by socat
//   --talmetra-tcp PORT     TALMETRA over the network (Basic authorization)
//   --talmetra-serial PORT  TALMETRA's serial line, joined to a pty by socat
//   --talmetra-call-in PORT the TALMETRA device calls in to this port (TcpAccessLayer.Listen)
//   --log FILE              the TALMETRA log served: {"qN":{"DATE":[LogRecord, ...]}}
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DeviceStub
{
    /// <summary>
    /// One device behind a byte stream: Handle takes the first complete request from the buffer and
    /// gives how many bytes it used (0 while the request is incomplete) and the reply (null: none).
    /// </summary>
    interface IDevice
    {
        int Handle(List<byte> buffer, bool network, out byte[] reply);
    }

    static class Program
    {
        static void Main(string[] args)
        {
            var options = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                options[args[i].TrimStart('-')] = args[i + 1];
            }

            string log;
            var lorbetia = new LorbetiaDevice();
            var talmetra = new TalmetraDevice(options.TryGetValue("log", out log) ? File.ReadAllText(log) : "{}");

            Serve(options, "lorbetia-gprs", lorbetia, true);
            Serve(options, "lorbetia-usb", lorbetia, false);
            Serve(options, "talmetra-tcp", talmetra, true);
            Serve(options, "talmetra-serial", talmetra, false);

            string callIn;
            if (options.TryGetValue("talmetra-call-in", out callIn))
            {
                new Thread(() => CallIn(talmetra, int.Parse(callIn))) { IsBackground = true }.Start();
            }

            Thread.Sleep(Timeout.Infinite);
        }

        private static void Serve(Dictionary<string, string> options, string name, IDevice device, bool network)
        {
            string port;
            if (!options.TryGetValue(name, out port))
            {
                return;
            }

            var listener = new TcpListener(IPAddress.Loopback, int.Parse(port));
            listener.Start();
            Console.WriteLine(name + " listens on 127.0.0.1:" + port);

            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => { using (client) { Session(client.GetStream(), device, network); } }) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Connects to the program's listen port, says who it is and its password, and serves that
        /// socket; once it is closed or refused, calls again half a second later.
        /// </summary>
        private static void CallIn(TalmetraDevice device, int port)
        {
            while (true)
            {
                try
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect(IPAddress.Loopback, port);
                        byte[] hello = Encoding.ASCII.GetBytes("{\"serialNumber\":\"" + device.SerialNumber + "\",\"password\":\"" + device.Password + "\"}");
                        client.GetStream().Write(hello, 0, hello.Length);
                        Session(client.GetStream(), device, true);
                    }
                }
                catch (SocketException)
                {
                }

                Thread.Sleep(500);
            }
        }

        private static void Session(Stream stream, IDevice device, bool network)
        {
            var buffer = new List<byte>();
            var chunk = new byte[4096];

            try
            {
                int read;
                while ((read = stream.Read(chunk, 0, chunk.Length)) > 0)
                {
                    for (int i = 0; i < read; i++)
                    {
                        buffer.Add(chunk[i]);
                    }

                    int used;
                    byte[] reply;
                    while (buffer.Count > 0 && (used = device.Handle(buffer, network, out reply)) > 0)
                    {
                        buffer.RemoveRange(0, used);
                        if (reply != null)
                        {
                            stream.Write(reply, 0, reply.Length);
                        }
                    }
                }
            }
            catch (IOException)
            {
            }
        }
    }
}
