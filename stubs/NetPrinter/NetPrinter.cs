// Stand-in for a network label printer, so that the library's network jobs can run here. It is a
// plain program, not a printer: it prints nothing, and answers only the exchanges that
// PrintUtility starts. Print data port 9100: each connection is read to its end and appended to
// the log file; a "<set><device netip=P tcpip=H" message names where tag reads are answered, a
// "\r\nP,H\r\n" line where the next print job is acknowledged; a "<read>" message is answered with
// the tag value (nothing when none is set), and a print job (it holds ^XA) with "ok" where an
// acknowledgement waits. Status port 59100: each query is answered with the status byte.
//
//   NetPrinter --log FILE [--address 127.0.0.1] [--tag VALUE] [--status 0]
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace NetPrinter
{
    public class Printer
    {
        public const int PrintPort = 9100;
        public const int StatusPort = 59100;

        private readonly TcpListener print;
        private readonly TcpListener status;
        private IPEndPoint readReply;
        private IPEndPoint printAcknowledgement;

        public string LogPath;
        /// <summary>The tag value a read is answered with; none is sent when it is empty.</summary>
        public string Tag;
        /// <summary>The byte a status query is answered with.</summary>
        public char Status = '0';

        public Printer(IPAddress address, string logPath)
        {
            LogPath = logPath;
            print = new TcpListener(address, PrintPort);
            status = new TcpListener(address, StatusPort);
        }

        public void Start()
        {
            print.Start();
            status.Start();
            new Thread(() => Serve(print, HandlePrintData)) { IsBackground = true }.Start();
            new Thread(() => Serve(status, HandleStatusQuery)) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            print.Stop();
            status.Stop();
        }

        private static void Serve(TcpListener listener, Action<TcpClient> handle)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    using (client)
                    {
                        handle(client);
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("NetPrinter: " + e.Message);
                }
            }
        }

        private void HandlePrintData(TcpClient client)
        {
            MemoryStream data = new MemoryStream();
            client.GetStream().CopyTo(data);
            using (FileStream log = new FileStream(LogPath, FileMode.Append))
            {
                data.WriteTo(log);
            }
            string text = Encoding.UTF8.GetString(data.ToArray());
            Match set = Regex.Match(text, "<set><device netip=\"(\\d+)\" tcpip=\"([^\"]+)\"");
            if (set.Success)
            {
                readReply = new IPEndPoint(IPAddress.Parse(set.Groups[2].Value), int.Parse(set.Groups[1].Value));
            }
            Match acknowledge = Regex.Match(text, "^\r\n(\\d+),([^\r\n]+)\r\n$");
            if (acknowledge.Success)
            {
                printAcknowledgement = new IPEndPoint(IPAddress.Parse(acknowledge.Groups[2].Value), int.Parse(acknowledge.Groups[1].Value));
            }
            if (text.Contains("<read>") && readReply != null)
            {
                Send(readReply, Tag ?? "");
            }
            if (text.Contains("^XA") && printAcknowledgement != null)
            {
                Send(printAcknowledgement, "ok");
                printAcknowledgement = null;
            }
        }

        private void HandleStatusQuery(TcpClient client)
        {
            byte[] query = new byte[1024];
            client.GetStream().Read(query, 0, query.Length);
            client.GetStream().WriteByte((byte)Status);
        }

        private static void Send(IPEndPoint to, string message)
        {
            using (TcpClient client = new TcpClient())
            {
                client.Connect(to);
                byte[] bytes = Encoding.UTF8.GetBytes(message);
                client.GetStream().Write(bytes, 0, bytes.Length);
            }
        }

        public static int Main(string[] args)
        {
            string address = "127.0.0.1", log = null, tag = null, statusByte = "0";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--address": address = args[i + 1]; break;
                    case "--log": log = args[i + 1]; break;
                    case "--tag": tag = args[i + 1]; break;
                    case "--status": statusByte = args[i + 1]; break;
                }
            }
            if (log == null || statusByte.Length != 1)
            {
                Console.Error.WriteLine("usage: NetPrinter --log FILE [--address 127.0.0.1] [--tag VALUE] [--status 0]");
                return 2;
            }
            Printer printer = new Printer(IPAddress.Parse(address), log) { Tag = tag, Status = statusByte[0] };
            printer.Start();
            Console.WriteLine("NetPrinter: print data on " + address + ":" + PrintPort + ", status on " + address + ":" + StatusPort + ", log " + log);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
