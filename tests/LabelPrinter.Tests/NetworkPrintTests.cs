using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LabelPrinter;
using LabelPrinter.Properties;
using NetPrinter;
using Xunit;

namespace LabelPrinter.Tests
{
    /// <summary>The stand-in printer on 127.0.0.1, shared by the tests that use its ports.</summary>
    public class PrinterFixture : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates the file at once, so LogLength can be read before anything
        /// arrives.
        /// </summary>
        public readonly string Log = Path.GetTempFileName();
        public readonly Printer Printer;

        public PrinterFixture()
        {
            Printer = new Printer(IPAddress.Loopback, Log);
            Printer.Start();
        }

        public long LogLength
        {
            // A length in bytes; Received uses it as a character offset, which matches because
            // code page 28591 turns each byte into one character.
            get { return new FileInfo(Log).Length; }
        }

        /// <summary>What the printer has logged since from, once it holds the text looked for.</summary>
        public string Received(long from, string lookFor)
        {
            // Polls every 50 ms; after 5 s it returns whatever has arrived, so a test fails on its
            // assert instead of hanging.
            Stopwatch wait = Stopwatch.StartNew();
            while (true)
            {
                byte[] log = File.ReadAllBytes(Log);
                // Code page 28591 (ISO-8859-1) maps every byte to exactly one character, so
                // graphic data survives byte for byte and the string length equals the byte count.
                string text = Encoding.GetEncoding(28591).GetString(log, (int)from, log.Length - (int)from);
                if (text.Contains(lookFor) || wait.ElapsedMilliseconds > 5000)
                {
                    return text;
                }
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            Printer.Stop();
            File.Delete(Log);
        }
    }

    /// <summary>
    /// xUnit creates the fixture once for every class marked [Collection("printer")] and disposes
    /// it after the last of them.
    /// </summary>
    [CollectionDefinition("printer")]
    public class PrinterCollection : ICollectionFixture<PrinterFixture>
    {
    }

    [Collection("printer")]
    public class NetworkPrintTests
    {
        private readonly PrinterFixture fixture;
        private readonly ZMLabel label = new ZMLabel { labelwidth = 50, labelheight = 30 };

        public NetworkPrintTests(PrinterFixture fixture)
        {
            this.fixture = fixture;
            // The printer is shared, so the tag and status set by an earlier test are reset here;
            // status '0' reads as code 0.
            fixture.Printer.Tag = null;
            fixture.Printer.Status = '0';
        }

        private static ZMPrinter NetPrinter()
        {
            // A new object on each call, so a change such as the switch to RFID_NET does not carry
            // over into other tests.
            return new ZMPrinter { printerinterface = PrinterStyle.NET, printernetip = "127.0.0.1" };
        }

        /// <summary>
        /// An empty text object whose single variable is linked through datachild_IDs; objects with
        /// the same sharename receive the same value.
        /// </summary>
        private static LabelObject Shared(string name, int id, int type, string sharename)
        {
            LabelObject o = Templates.Text(name, "", 2, 2);
            o.datachild_IDs = id.ToString();
            o.Variables.Add(new CommonClass.Variable { id = id, type = type, sharename = sharename });
            return o;
        }

        [Fact]
        public void PrintLabel_OnNet_SendsTheLabelDataWithTheDatesFilledIn()
        {
            LabelObject date = Templates.Text("text:1", "", 2, 2);
            date.datachild_IDs = "1";
            // As the assertion below shows, datetimetype 3 yields year-month-day without zero
            // padding.
            date.Variables.Add(new CommonClass.Variable { id = 1, type = (int)VariableType.DateTime, datetimetype = 3 });
            List<LabelObject> objects = new List<LabelObject> { date };
            // The command is built separately so its length can be compared with what the printer
            // logs.
            int expectedLength = new PrintUtility().CreateLabelCommand(NetPrinter(), label, objects).Length;
            long from = fixture.LogLength;

            string result = new PrintUtility().PrintLabel(NetPrinter(), label, objects, true, true);

            // No RFID object is present, so this resource message comes back even though the label
            // data was sent.
            Assert.Equal(Resources.PrintUtility_PrintLabel_没有找到可用的RFID数据, result);
            DateTime now = DateTime.Now;
            Assert.Equal(now.Year + "-" + now.Month + "-" + now.Day, date.Variables[0].data);
            string sent = fixture.Received(from, "^PQ1,1^FS~DG");
            // A 50 by 30 label becomes ^PW400 and ^LL240, 8 dots per unit (50 × 8 = 400, 30 × 8 =
            // 240).
            Assert.StartsWith("^XA^XFE:ZM_AUTO.ZPL^FS^PR8,8^MD10^FS^PW400^FS^LL240^MNY^MMC^POI^FS\r\n", sent);
            Assert.Equal(expectedLength, sent.Length);
            // The graphic inside the sent data measures 400 by 240, the label's size in dots.
            Assert.Equal(new[] { 400, 240 }, CreateLabelCommandTests.CheckPcx(Encoding.GetEncoding(28591).GetBytes(sent)));
        }

        [Fact]
        public void PrintLabel_ReadsAnRfidTagSharesItsValueAndReportsRepeats()
        {
            LabelObject rfid = Shared("RFID_1", 1, (int)VariableType.RFID, "serial");
            rfid.ReadIDOnly = true;
            rfid.ReadIDProcess = 3;
            rfid.ReadIDStringSplit = 8;
            rfid.ReadIDRepeatedlyReport = true;
            LabelObject text = Shared("text:2", 5, 0, "serial");
            List<LabelObject> objects = new List<LabelObject> { rfid, text };
            ZMPrinter printer = NetPrinter();
            PrintUtility print = new PrintUtility();
            // The tag the printer reports on its next read.
            fixture.Printer.Tag = "AAAA4E61BC00";
            long from = fixture.LogLength;

            string result = print.PrintLabel(printer, label, objects, true, true);

            // The last 8 characters, their bytes reversed, read as hexadecimal.
            Assert.Equal(Resources.PrintUtility_PrintLabel____实际写入数据 + "12345678", result);
            // Reading a tag switches the interface from NET to RFID_NET.
            Assert.Equal(PrinterStyle.RFID_NET, printer.printerinterface);
            Assert.Equal("12345678", rfid.Variables[0].data);
            // The value read is copied to every object sharing the name "serial".
            Assert.Equal("12345678", text.Variables[0].data);
            string sent = fixture.Received(from, "^PQ1~DG");
            Assert.Contains(",1,1^FS\r\n^PQ1~DG", sent);
            Assert.Contains("<read><uhf serialadd=\"0\" length=\"0\" cardtype=\"2\" /></read>", sent);
            Assert.Matches("\r\n\\d+,127\\.0\\.0\\.1\r\n\\^XA\\^XFE", sent);

            // The same PrintUtility remembers the last tag, so with ReadIDRepeatedlyReport set an
            // identical read is reported as a repeat with both values.
            Assert.Equal("本次读取数据与上次读取重复\r\n本次读取数据：AAAA4E61BC00\r\n上次读取数据：AAAA4E61BC00\r\n", print.PrintLabel(printer, label, objects, true, true));
            fixture.Printer.Tag = "AAAA4E61BC0001";
            // A tag of another length is reported as a length difference, compared with the last
            // tag read.
            Assert.Equal("本次读取数据长度与上次读取数据长度不同\r\n本次读取数据：AAAA4E61BC0001\r\n上次读取数据：AAAA4E61BC00\r\n", print.PrintLabel(printer, label, objects, true, true));
        }

        [Fact]
        public void PrintLabel_CountsFailedRfidReads()
        {
            // Tag is still null from the constructor, so every read fails.
            LabelObject rfid = new LabelObject { ObjectName = "RFID_1", ReadIDOnly = true };
            List<LabelObject> objects = new List<LabelObject> { rfid };
            ZMPrinter printer = NetPrinter();
            PrintUtility print = new PrintUtility();
            long from = fixture.LogLength;

            Assert.Equal("读取失败，请检查标签是否摆放正确!", print.PrintLabel(printer, label, objects, true, true));
            Assert.Contains("^N^A0,0,0,&@,\"@\"^Q400,240,1^N^@", fixture.Received(from, "^N^@"));
            // A second failure on the same PrintUtility gives a message that carries the count 2.
            Assert.Equal("读取失败2次\r\n已录入2数据！", print.PrintLabel(printer, label, objects, true, true));
        }

        [Fact]
        public void PrinterStatus_IsReadFromTheStatusPort()
        {
            // Status '0' yields code 0.
            Assert.Equal(0, new PrintUtility().getPrinterStatusCode(NetPrinter()));

            fixture.Printer.Status = 'X';
            ZMPrinter printer = NetPrinter();
            printer.printerinterface = PrinterStyle.RFID_NET;
            long from = fixture.LogLength;
            Assert.Equal(Resources.PrintUtility_PrintLabel_打印机暂停, new PrintUtility().PrintLabel(printer, label, new List<LabelObject> { Templates.Text("text:1", "x", 1, 1) }, true, true));
            // The unchanged log length shows that nothing was sent once the status reported a
            // pause.
            Assert.Equal(from, fixture.LogLength);
        }

        [Fact]
        public void GetHFTagData_OnNet_ReversesTheTagsByteOrder()
        {
            fixture.Printer.Tag = "A1B2C3D4";
            long from = fixture.LogLength;
            // A1 B2 C3 D4 comes back as D4 C3 B2 A1, and the arguments 2, 3 and 4 appear as
            // serialadd, length and cardtype in the request.
            Assert.Equal("D4C3B2A1", new PrintUtility().GetHFTagData(NetPrinter(), label, 1, 2, 3, 4, 1000));
            Assert.Contains("<read><rfid serialadd=\"2\" length=\"3\" cardtype=\"4\" /></read>", fixture.Received(from, "<read>"));
        }

        [Fact]
        public void TagReads_GiveUpWhenThePrinterNeverCallsBack()
        {
            // Nothing listens on 127.0.0.2, so no printer calls back.
            ZMPrinter printer = new ZMPrinter { printerinterface = PrinterStyle.NET, printernetip = "127.0.0.2" };
            PrintUtility print = new PrintUtility();
            // Running on a task with a 5 s wait turns a read that never returns into a failed
            // assert instead of a hung test run.
            Task<string> uhf = Task.Run(() => print.GetUHFTagData(printer, label, 1, 2, 3, 500));
            Assert.True(uhf.Wait(5000));
            Assert.Equal("", uhf.Result);
            Task<string> hf = Task.Run(() => print.GetHFTagData(printer, label, 1, 2, 3, 4, 500));
            Assert.True(hf.Wait(5000));
            Assert.Equal("", hf.Result);
        }

        [Fact]
        public void PrintaBlankpage_SendsAnEmptyFormat()
        {
            long from = fixture.LogLength;
            new PrintUtility().PrintaBlankpage(NetPrinter(), label, 1);
            Assert.Equal("^XA^PW400^LL240^LH0,0^LS0^MNY^XZ", fixture.Received(from, "^XZ"));

            from = fixture.LogLength;
            ZMPrinter printer = NetPrinter();
            printer.labelhavegap = false;
            new PrintUtility().PrintaBlankpage(printer, label, 0);
            // With labelhavegap false, ^MNY becomes ^MNN^MMP; everything else stays the same.
            Assert.Equal("^XA^PW400^LL240^LH0,0^LS0^MNN^MMP^XZ", fixture.Received(from, "^XZ"));
        }
    }
}
