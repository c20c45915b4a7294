using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;

namespace LabelPrinter
{
    /// <summary>
    /// Sends data to a printer and reads its replies: over the network to its print port,
    /// straight to its USB device through ReadFromUSBClass, or as a RAW job through the Windows
    /// spooler.
    /// </summary>
    public static class PrinterClass
    {
        private const int PrintPort = 9100;
        private const int ReplyBufferSize = 512;
        private const int SendTimeout = 10000;
        private const int StatusTimeout = 10000;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class DOCINFO
        {
            public string pDocName;
            public string pOutputFile;
            public string pDataType;
        }

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool OpenPrinter(string pPrinterName, out IntPtr phPrinter, IntPtr pDefault);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool StartDocPrinter(IntPtr hPrinter, int Level, [In] DOCINFO pDocInfo);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool StartPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool WritePrinter(IntPtr hPrinter, byte[] pBuf, int cbBuf, out int pcWritten);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndDocPrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr hPrinter);

        /// <summary>Connects to the printer's print port, sends the bytes and closes; false when it cannot.</summary>
        public static bool SendBytestoPrinterByNet(string ip, byte[] bytes)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(ip, PrintPort);
                    client.GetStream().Write(bytes, 0, bytes.Length);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Writes the bytes to the USB device; false when there is no device path or the write fails.</summary>
        /// <param name="reserved">The callers pass false; nothing depends on it.</param>
        public static bool SendBytestoPrinterNoDriver(string devpath, byte[] bytes, bool reserved)
        {
            if (string.IsNullOrEmpty(devpath))
            {
                return false;
            }
            try
            {
                new ReadFromUSBClass(devpath).Send(bytes, SendTimeout);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>The printer's reply on the USB device, empty when none came.</summary>
        public static byte[] ReadDataFromPrinterNoDriver(string devpath, int timeout)
        {
            string reply = new ReadFromUSBClass(devpath).Read(ReplyBufferSize, timeout);
            return reply == null ? new byte[0] : Encoding.UTF8.GetBytes(reply);
        }

        /// <summary>Reads a UHF tag over USB: the read message ReadResponseOverNet sends, then the reply.</summary>
        public static string ReadUHFDataFromPrinterNoDriver(string devpath, int sa, int l, int c, int t)
        {
            return Query(devpath, "<read><uhf serialadd=\"" + sa.ToString() + "\" length=\"" + l.ToString() + "\" cardtype=\"" + c.ToString() + "\" /></read>", t) ?? "";
        }

        /// <summary>Reads an HF tag over USB: the read message ReadReversedHexOverNet sends, then the reply.</summary>
        public static string ReadHFDataFromPrinterNoDriver(string devpath, int sa, int l, int c, int t, int to)
        {
            return Query(devpath, "<read><rfid serialadd=\"" + l.ToString() + "\" length=\"" + c.ToString() + "\" cardtype=\"" + t.ToString() + "\" /></read>", to) ?? "";
        }

        /// <summary>
        /// The status byte over USB, read as GetPrinterStatusbyNet reads it: 1 when there is no
        /// device, 4 when the query gets no reply.
        /// </summary>
        public static int GetPrinterStatusNoDriver(string devpath)
        {
            if (string.IsNullOrEmpty(devpath))
            {
                return 1;
            }
            string reply = Query(devpath, StringTable.StringTable.Get(31536), StatusTimeout);
            if (string.IsNullOrEmpty(reply))
            {
                return 4;
            }
            try
            {
                return int.Parse(reply.Substring(0, 1));
            }
            catch
            {
                return reply[0];
            }
        }

        private static string Query(string devpath, string message, int timeout)
        {
            ReadFromUSBClass usb = new ReadFromUSBClass(devpath);
            try
            {
                usb.Send(message);
            }
            catch (Exception)
            {
                return null;
            }
            return usb.Read(ReplyBufferSize, timeout);
        }

        /// <summary>Prints the bytes as a RAW job on the Windows printer; false on any failure.</summary>
        /// <param name="reserved">The callers pass false; nothing depends on it.</param>
        public static bool SendBytesToPrinter(string printername, byte[] bytes, string docname, bool reserved)
        {
            IntPtr printer = IntPtr.Zero;
            try
            {
                if (!OpenPrinter(printername, out printer, IntPtr.Zero))
                {
                    return false;
                }
                bool written = false;
                if (StartDocPrinter(printer, 1, new DOCINFO { pDocName = docname, pDataType = "RAW" }))
                {
                    if (StartPagePrinter(printer))
                    {
                        written = WritePrinter(printer, bytes, bytes.Length, out int count) && count == bytes.Length;
                        EndPagePrinter(printer);
                    }
                    EndDocPrinter(printer);
                }
                return written;
            }
            catch (Exception)
            {
                // winspool.drv does not load off Windows.
                return false;
            }
            finally
            {
                if (printer != IntPtr.Zero)
                {
                    ClosePrinter(printer);
                }
            }
        }
    }
}
