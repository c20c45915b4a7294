/*
 * Tests that PrintLabel returns the matching resource message when no printer can be reached: a
 * Windows printer name that does not exist, and a USB interface with no device attached.
 */
using System.Collections.Generic;
using LabelPrinter;
using LabelPrinter.Properties;
using Xunit;

namespace LabelPrinter.Tests
{
    public class PrintErrorTests
    {
        /// <summary>
        /// One text object shared by both tests, which only read it.
        /// </summary>
        private static readonly List<LabelObject> Objects = new List<LabelObject> { Templates.Text("text:1", "x", 1, 1) };

        [Fact]
        public void PrintLabel_ReportsAWindowsPrinterThatCannotBeFound()
        {
            ZMPrinter printer = new ZMPrinter { printerinterface = PrinterStyle.None, printername = "No such printer" };
            Assert.Equal(Resources.PrintUtility_PrintLabel_无法找打可用的打印机請檢查电脑连接的WINDOWS打印机是否跟标签设置相匹配, new PrintUtility().PrintLabel(printer, new ZMLabel(), Objects, true, true));
        }

        [Fact]
        public void PrintLabel_ReportsAMissingUsbPrinter()
        {
            // No USB device: the status query retries for its full time, then reports no connection.
            ZMPrinter printer = new ZMPrinter { printerinterface = PrinterStyle.USB };
            Assert.Equal(Resources.PrintUtility_PrintLabel_无法与打印机连接, new PrintUtility().PrintLabel(printer, new ZMLabel(), Objects, true, true));
        }
    }
}
