/*
 * Tests of PrintUtility.CreateLabelCommand on a label with one text: the ZPL settings line built
 * from the ZMPrinter fields, and the page sent as a PCX graphic through ~DG and printed with ^XG.
 * CheckPcx cuts the PCX bytes out of the command by the count on the ~DG line, decodes them, and
 * returns the width and height that each test compares with the label size in dots.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using LabelPrinter;
using Xunit;

namespace LabelPrinter.Tests
{
    public class CreateLabelCommandTests
    {
        /// <summary>
        /// Latin-1 maps every byte to one character of the same value, so an index into the text is
        /// also an offset into the command bytes, which CheckPcx relies on when it copies the PCX
        /// out.
        /// </summary>
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        private static byte[] Command(ZMPrinter printer)
        {
            ZMLabel label = new ZMLabel { labelwidth = 50, labelheight = 30 };
            List<LabelObject> objects = new List<LabelObject> { Templates.Text("text:1", "data", 2, 2) };
            return new PrintUtility().CreateLabelCommand(printer, label, objects);
        }

        /// <summary>
        /// Checks that the ~DG line counts the PCX bytes that follow it, and returns the PCX
        /// header's width and height; the data must decode to a white page at 1 bit a pixel.
        /// </summary>
        internal static int[] CheckPcx(byte[] command)
        {
            string text = Latin1.GetString(command);
            Match dg = Regex.Match(text, @"~DG(R:PZ\d{4}),(\d+),\r\n");
            Assert.True(dg.Success);
            int start = dg.Index + dg.Length;
            int count = int.Parse(dg.Groups[2].Value);
            // The PCX bytes must end exactly where the line that prints the stored graphic under
            // the same name begins.
            Assert.Equal(start + count, text.IndexOf("\r\n^XA^XG" + dg.Groups[1].Value + ",1,1^FS\r\n", start, StringComparison.Ordinal));
            byte[] pcx = new byte[count];
            Array.Copy(command, start, pcx, 0, count);
            // PCX header: manufacturer 0x0A, version 5, run-length encoding, 1 bit a pixel.
            Assert.Equal(new byte[] { 0x0A, 5, 1, 1 }, new[] { pcx[0], pcx[1], pcx[2], pcx[3] });
            // Xmax and Ymax at offsets 8 and 10 are inclusive, hence the +1; the check takes Xmin
            // and Ymin as 0.
            int width = BitConverter.ToUInt16(pcx, 8) + 1;
            int height = BitConverter.ToUInt16(pcx, 10) + 1;
            int bytesPerLine = BitConverter.ToUInt16(pcx, 66);
            // Offset 65 is the plane count.
            Assert.Equal(1, pcx[65]);
            Assert.Equal(0, bytesPerLine % 2);
            Assert.True(bytesPerLine * 8 >= width);
            List<byte> decoded = new List<byte>();
            for (int i = 128; i < pcx.Length; i++)
            {
                // A byte with both top bits set holds a repeat count in its low six bits, and the
                // next byte is the value repeated; any other byte stands for itself.
                int run = pcx[i] >= 0xC0 ? pcx[i++] & 0x3F : 1;
                for (int r = 0; r < run; r++)
                {
                    decoded.Add(pcx[i]);
                }
            }
            Assert.Equal(bytesPerLine * height, decoded.Count);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Assert.True((decoded[y * bytesPerLine + x / 8] & (0x80 >> (x % 8))) != 0);
                }
            }
            return new[] { width, height };
        }

        [Fact]
        public void CreateLabelCommand_WritesTheSettingsAndThePageAsPcx()
        {
            // Speed 3 is expected as ^PR6,6, and printnum and copynum as ^PQ3,2.
            ZMPrinter printer = new ZMPrinter { printSpeed = 3, printDarkness = 12, printnum = 3, copynum = 2 };
            string text = Latin1.GetString(Command(printer));
            // 50 x 30 mm at 203 dpi.
            Assert.StartsWith("^XA^XFE:ZM_AUTO.ZPL^FS^PR6,6^MD12^FS^PW400^FS^LL240^MNY^MMC^POI^FS\r\n", text);
            Assert.Matches(@"\^MMP\^PQ3,2\^FS~DGR:PZ\d{4},#\r\n$", text);
            Assert.Equal(new[] { 400, 240 }, CheckPcx(Command(printer)));
        }

        [Fact]
        public void CreateLabelCommand_FollowsGapSpeedDirectionAndInterface()
        {
            ZMPrinter printer = new ZMPrinter { labelhavegap = false, printSpeed = 9, pageDirection = 2, printerinterface = PrinterStyle.RFID_USB };
            byte[] command = Command(printer);
            string text = Latin1.GetString(command);
            // No ^PR for a speed past 8; direction 2 turns the page, so width and height swap.
            Assert.StartsWith("^XA^XFE:ZM_AUTO.ZPL^FS^MD10^FS^PW240^FS^LL400^MNN^MMC^POI^FS\r\n", text);
            Assert.Contains(",1,1^FS\r\n^PQ1^FS~DG", text);
            Assert.DoesNotContain("^MMP", text);
            Assert.Equal(new[] { 240, 400 }, CheckPcx(command));
        }
    }
}
