/*
 * Tests of LSFUtility.OpenLabel, which fills a ZMPrinter, a ZMLabel and an object list from a
 * template and returns an error text. SampleTemplate builds one template with Templates.Build. The
 * success tests load it either from a temporary file or from a one-request HTTP server, both
 * through Open, and check all three results with AssertSample. The failure test checks that an
 * unreadable path gives a message naming the file, and that a broken parameter block or a changed
 * last byte gives the corrupt-file resource string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LabelPrinter;
using LabelPrinter.Properties;
using Xunit;

namespace LabelPrinter.Tests
{
    public class LSFUtilityTests
    {
        /// <summary>
        /// Each parameter gets a distinct value so AssertSample can tell every field apart; the DPI
        /// of 300 also differs from the 203 that a failed open leaves behind.
        /// </summary>
        private static byte[] SampleTemplate()
        {
            LabelParameter para = new LabelParameter
            {
                printerName = "ZM-400",
                printerDPI = 300,
                printSpeed = 6,
                printDarkness = 18,
                labelhavegap = false,
                pageDirection = 2,
                labelwidth = 60,
                labelheight = 40,
                labelcolumnnum = 2,
                labelcolumngap = 3,
                leftoffset = 1.5f,
                printnum = 5,
                copynum = 2,
                reverse = true
            };
            LabelObject text = Templates.Text("text:1", "fixed", 4, 6);
            text.datachild_IDs = "7";
            // The variable is linked to the text through datachild_IDs "7" matching id 7;
            // AssertSample checks that id, data, sharename and fixedlength all come back.
            text.Variables.Add(new CommonClass.Variable { id = 7, type = 0, data = "batch-42", sharename = "lot", fixedlength = 10 });
            LabelObject line = new LabelObject { ObjectName = "line:2", startXposition = 1, endXposition = 50, lineWidth = 0.5f };
            // Build writes the compressed object list last, after the header, a zero byte and the
            // parameter block, so the last byte of the result belongs to the object list.
            return Templates.Build(para, new List<LabelObject> { text, line });
        }

        /// <summary>
        /// The list starts with one placeholder object, so the count of 2 in AssertSample also
        /// shows the loaded list does not keep it.
        /// </summary>
        private static string Open(string path, out ZMPrinter printer, out ZMLabel label, out List<LabelObject> objects)
        {
            printer = new ZMPrinter();
            label = new ZMLabel();
            objects = new List<LabelObject> { new LabelObject() };
            return new LSFUtility().OpenLabel(path, ref printer, ref label, ref objects);
        }

        private static void AssertSample(string result, ZMPrinter printer, ZMLabel label, List<LabelObject> objects)
        {
            // OpenLabel reports success with an empty string and failure with a message.
            Assert.Equal("", result);
            Assert.Equal("ZM-400", printer.printername);
            Assert.Equal(300, printer.printerdpi);
            Assert.Equal(6, printer.printSpeed);
            Assert.Equal(18, printer.printDarkness);
            Assert.False(printer.labelhavegap);
            Assert.Equal(2, printer.pageDirection);
            Assert.Equal(5, printer.printnum);
            Assert.Equal(2, printer.copynum);
            Assert.True(printer.reverse);
            Assert.Equal(60, label.labelwidth);
            Assert.Equal(40, label.labelheight);
            Assert.Equal(2, label.labelcolumnnum);
            Assert.Equal(3, label.labelcolumngap);
            Assert.Equal(1.5f, label.leftoffset);
            // Two objects, not three: the placeholder from Open is gone.
            Assert.Equal(2, objects.Count);
            Assert.Equal("text:1", objects[0].ObjectName);
            Assert.Equal("fixed", objects[0].objectdata);
            Assert.Equal(4, objects[0].Xposition);
            CommonClass.Variable variable = Assert.Single(objects[0].Variables);
            Assert.Equal(7, variable.id);
            Assert.Equal("batch-42", variable.data);
            Assert.Equal("lot", variable.sharename);
            Assert.Equal(10, variable.fixedlength);
            Assert.Equal("line:2", objects[1].ObjectName);
            Assert.Equal(50, objects[1].endXposition);
        }

        [Fact]
        public void OpenLabel_ReadsPrinterLabelAndObjectsFromAFile()
        {
            // GetTempFileName creates an empty file, which WriteAllBytes then overwrites; the file
            // is deleted before the asserts so a failing assert does not leave it behind.
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, SampleTemplate());
            string result = Open(path, out ZMPrinter printer, out ZMLabel label, out List<LabelObject> objects);
            File.Delete(path);
            AssertSample(result, printer, label, objects);
        }

        [Fact]
        public void OpenLabel_ReadsATemplateOverHttp()
        {
            // Binding to port 0 makes the system pick a free port; the listener is stopped at once
            // so HttpListener can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            byte[] template = SampleTemplate();
            HttpListener http = new HttpListener();
            // HttpListener prefixes have to end with "/".
            http.Prefixes.Add("http://127.0.0.1:" + port + "/");
            http.Start();
            // GetContext blocks until a request arrives, so this thread serves exactly one request
            // and then closes the response.
            Thread server = new Thread(() =>
            {
                HttpListenerContext context = http.GetContext();
                context.Response.ContentLength64 = template.Length;
                context.Response.OutputStream.Write(template, 0, template.Length);
                context.Response.Close();
            });
            server.Start();
            string result = Open("http://127.0.0.1:" + port + "/label.lsf", out ZMPrinter printer, out ZMLabel label, out List<LabelObject> objects);
            // Waits at most 5 s for the server thread before stopping the listener.
            server.Join(5000);
            http.Stop();
            AssertSample(result, printer, label, objects);
        }

        [Fact]
        public void OpenLabel_ReportsAMissingFileAndBlocksThatDoNotDecompress()
        {
            // A new Guid as file name gives a path in the temp folder that does not exist.
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".lsf");
            string result = Open(missing, out ZMPrinter printer, out ZMLabel label, out List<LabelObject> objects);
            // Only the file name is checked, not the rest of the message.
            Assert.Contains(Path.GetFileName(missing), result);

            // Without a space in the header the parameter block has length 0, which is no zlib data.
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, Encoding.UTF8.GetBytes("<Template>\0garbage"));
            result = Open(path, out printer, out label, out objects);
            Assert.Equal(Resources.LSFUtility_OpenLabel_标签文件已损坏, result);
            // The failed read leaves printerdpi at 203, not the 300 a sample file would set.
            Assert.Equal(203, printer.printerdpi);

            // The object list's checksum, its last byte, no longer matches.
            byte[] template = SampleTemplate();
            // XOR with 0xFF flips every bit, so the last byte always differs from its old value
            // while the parameter block still reads correctly.
            template[template.Length - 1] ^= 0xFF;
            File.WriteAllBytes(path, template);
            result = Open(path, out printer, out label, out objects);
            File.Delete(path);
            Assert.Equal(Resources.LSFUtility_OpenLabel_标签文件已损坏, result);
        }
    }
}
