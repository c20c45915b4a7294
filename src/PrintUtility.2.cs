/*
 * Reads RFID tag data, feeds blank pages, draws label objects onto a GDI+ surface, and builds the
 * byte stream that prints a label. Each public entry point checks the printer's interface: the
 * four USB styles go through the printer's device path and the four network styles go to its IP
 * address. Any other style sends nothing, and the reads then return an empty string.
 * BuildPrintData renders the page into a bitmap at the printer's dpi, rotates it as the settings
 * ask, converts it to monochrome PCX and wraps it in commands that download the graphic and then
 * recall it. Sizes are millimetres turned into dots as mm × dpi / 25.4, rounded half up.
 */
using System;
using System.Text;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Threading;

namespace LabelPrinter
{
    public partial class PrintUtility
    {

        /// <summary>
        /// Reads UHF tag data for the given area, module power, stop position and timeout, choosing
        /// the reader by the printer's interface style. Returns an empty string when the interface
        /// is neither a USB nor a network style.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetUHFTagData(ZMPrinter thiszmprinter, ZMLabel thiszmlabel, int area, int modulepower, int stopposition, int timeout)
        {
            //解析USB接口
            string restr = "";
            // USB, RFID_USB, GJB_USB and GBGM_USB all share the same read over the device path.
            if (thiszmprinter.printerinterface == PrinterStyle.USB || thiszmprinter.printerinterface == PrinterStyle.RFID_USB || thiszmprinter.printerinterface == PrinterStyle.GJB_USB || thiszmprinter.printerinterface == PrinterStyle.GBGM_USB)
            {
                restr = ReadUhfDataNoDriver(thiszmprinter, area, modulepower, stopposition, timeout);
            }
            else if (thiszmprinter.printerinterface == PrinterStyle.NET || thiszmprinter.printerinterface == PrinterStyle.RFID_NET || thiszmprinter.printerinterface == PrinterStyle.GJB_NET || thiszmprinter.printerinterface == PrinterStyle.GBGM_NET)
            {
                // Network reads are followed by a fixed pause before the result is returned.
                restr = ReadResponseOverNet(thiszmprinter, area, modulepower, stopposition, timeout);
                // Nothing ever signals this event, so WaitOne simply blocks the calling thread for
                // the full 500 ms.
                AutoResetEvent threadsleepevent = new AutoResetEvent(false);          //信号池    Ready for signal! 
                threadsleepevent.WaitOne(500);
                threadsleepevent.Dispose();
            }
            return restr;
        }
        /// <summary>
        /// High-frequency counterpart of GetUHFTagData, which also passes a protocol number to the
        /// reader. The same interface dispatch applies, and the result is empty for other interface
        /// styles.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetHFTagData(ZMPrinter thiszmprinter, ZMLabel thiszmlabel, int protocol, int area, int modulepower, int stopposition, int timeout)
        {
            //解析USB接口
            string restr = "";
            if (thiszmprinter.printerinterface == PrinterStyle.USB || thiszmprinter.printerinterface == PrinterStyle.RFID_USB || thiszmprinter.printerinterface == PrinterStyle.GJB_USB || thiszmprinter.printerinterface == PrinterStyle.GBGM_USB)
            {
                restr = ReadHfDataNoDriver(thiszmprinter, protocol, area, modulepower, stopposition, timeout);
            }
            else if (thiszmprinter.printerinterface == PrinterStyle.NET || thiszmprinter.printerinterface == PrinterStyle.RFID_NET || thiszmprinter.printerinterface == PrinterStyle.GJB_NET || thiszmprinter.printerinterface == PrinterStyle.GBGM_NET)
            {
                // On the network path the data comes from ReadReversedHexOverNet, followed by the
                // same 500 ms pause as the UHF read.
                restr = ReadReversedHexOverNet(thiszmprinter, protocol, area, modulepower, stopposition, timeout);
                AutoResetEvent threadsleepevent = new AutoResetEvent(false);          //信号池    Ready for signal! 
                threadsleepevent.WaitOne(500);
                threadsleepevent.Dispose();
            }
            return restr;

        }

        /// <summary>
        /// Sends a format with no fields, sized to the whole page, then blocks for roughly the time
        /// one label takes to print plus a second. printerrorflag decides whether a print-mode
        /// command is included.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PrintaBlankpage(ZMPrinter thiszmprinter, ZMLabel thiszmlabel, int printerrorflag)
        {
            //打印一个空白页
            float pagewidth = thiszmlabel.pageleftedges + thiszmlabel.pagerightedges + thiszmlabel.labelwidth * thiszmlabel.labelcolumnnum + thiszmlabel.labelcolumngap * (thiszmlabel.labelcolumnnum - 1);
            // Rows and row gaps only; page edges are added to the width but not to the height.
            float pageheight = thiszmlabel.labelheight * thiszmlabel.labelrownum + thiszmlabel.labelrowgap * (thiszmlabel.labelrownum - 1);
            // For example, edges of 2 + 2 mm, two 40 mm columns and a 3 mm gap give 87 mm, and at
            // 203 dpi that is 87 × 203 / 25.4 + 0.5 = 695.8, truncated to 695 dots.
            int printwidth = (int)(pagewidth * thiszmprinter.printerdpi / 25.4f + 0.5f);
            int printheight = (int)(pageheight * thiszmprinter.printerdpi / 25.4f + 0.5f);

            // ^PW and ^LL set the width and length in dots, and ^LH0,0 and ^LS0 zero the home and
            // shift. ^MNY selects gap media tracking when the label has gaps, and ^MNN selects
            // continuous tracking otherwise.
            string zplstring = "^XA^PW" + printwidth.ToString() + "^LL" + printheight.ToString() + "^LH0,0^LS0" + (thiszmprinter.labelhavegap ? "^MNY" : "^MNN") + "^XZ";
            // Only a flag of exactly 1 keeps the short form; any other value appends ^MMP to set
            // the print mode.
            if (printerrorflag != 1)
            {
                zplstring = "^XA^PW" + printwidth.ToString() + "^LL" + printheight.ToString() + "^LH0,0^LS0" + (thiszmprinter.labelhavegap ? "^MNY" : "^MNN") + "^MMP^XZ";
            }

            Byte[] zplbyte = System.Text.Encoding.Default.GetBytes(zplstring);
            if (thiszmprinter.printerinterface == PrinterStyle.USB || thiszmprinter.printerinterface == PrinterStyle.RFID_USB || thiszmprinter.printerinterface == PrinterStyle.GJB_USB || thiszmprinter.printerinterface == PrinterStyle.GBGM_USB)
            {
                PrinterClass.SendBytestoPrinterNoDriver(thiszmprinter.printerdevpath, zplbyte, false);
            }
            else if (thiszmprinter.printerinterface == PrinterStyle.NET || thiszmprinter.printerinterface == PrinterStyle.RFID_NET || thiszmprinter.printerinterface == PrinterStyle.GJB_NET || thiszmprinter.printerinterface == PrinterStyle.GBGM_NET)
            {
                PrinterClass.SendBytestoPrinterByNet(thiszmprinter.printernetip, zplbyte);
            }
            // The default of 100 ms is kept when the label height or the speed is not positive,
            // which also avoids dividing by zero.
            int printtime = 100;
            if (thiszmlabel.labelheight > 0 && thiszmprinter.printSpeed > 0)
            {
                // For example, a 30 mm label at speed 4 gives 30000 / 101.6 + 0.5 = 295.8, so 295
                // ms, and the wait below is 1295 ms.
                printtime = (int)(thiszmlabel.labelheight * 1000 / (thiszmprinter.printSpeed * 25.4f) + 0.5f);
            }
            AutoResetEvent threadsleepevent = new AutoResetEvent(false);          //信号池    Ready for signal! 
            threadsleepevent.WaitOne(printtime + 1000);
            threadsleepevent.Dispose();
        }


        /// <summary>
        /// Paints every printable object at scale 1.0 with its origin at (0,0), dispatching on the
        /// ObjectName prefix. Objects whose names match none of the five prefixes are skipped
        /// silently.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DrawLabelObjects(Graphics g, List<LabelObject> objlist, ZMPrinter thiszmprinter)
        {
            Point ryxpoint = new Point(0, 0);

            for (int i = 0; i < objlist.Count; i++)
            {
                // Objects flagged disallowprint are left out of the output entirely.
                if (objlist[i].disallowprint == true)
                {
                    continue;
                }
                if (objlist[i].ObjectName.StartsWith("barcode:"))
                {
                    DrawBarcodeLabel(g, ryxpoint, objlist, objlist[i], 1.0f);
                }
                else if (objlist[i].ObjectName.StartsWith("text:"))
                {
                    // A text object with a texttype other than 0, 1 or 2 draws nothing.
                    if (objlist[i].texttype == 0 || objlist[i].texttype == 2)
                    {
                        DrawLabelObject(g, ryxpoint, objlist, objlist[i], 1.0f);
                    }
                    else if (objlist[i].texttype == 1)
                    {
                        DrawLabel(g, ryxpoint, objlist, objlist[i], 1.0f);
                    }
                }
                else if (objlist[i].ObjectName.StartsWith("line:"))
                {
                    Color tline = objlist[i].lineColor;
                    if (tline == Color.Empty)
                    {
                        tline = Color.Black;
                    }
                    // Both axes scale by DpiX, so millimetre positions become pixels at the
                    // surface's horizontal resolution.
                    PointF sourcep = new PointF(ryxpoint.X + objlist[i].startXposition * g.DpiX / 25.4f, ryxpoint.Y + objlist[i].startYposition * g.DpiX / 25.4f);
                    PointF destp = new PointF(ryxpoint.X + objlist[i].endXposition * g.DpiX / 25.4f, ryxpoint.Y + objlist[i].endYposition * g.DpiX / 25.4f);
                    // Line width is also given in millimetres, and the pen is disposed after this
                    // single line is drawn.
                    using (Pen thispen = new Pen(tline, (objlist[i].lineWidth) * g.DpiX / 25.4f))
                    {
                        // Values 0–4 pick a dash style; any other value leaves the pen at its
                        // default solid style.
                        if (objlist[i].lineDashStyle == 0)
                        {
                            thispen.DashStyle = DashStyle.Solid;
                        }
                        else if (objlist[i].lineDashStyle == 1)
                        {
                            thispen.DashStyle = DashStyle.Dash;
                        }
                        else if (objlist[i].lineDashStyle == 2)
                        {
                            thispen.DashStyle = DashStyle.DashDot;
                        }
                        else if (objlist[i].lineDashStyle == 3)
                        {
                            thispen.DashStyle = DashStyle.DashDotDot;
                        }
                        else if (objlist[i].lineDashStyle == 4)
                        {
                            thispen.DashStyle = DashStyle.Dot;
                        }
                        g.DrawLine(thispen, sourcep, destp);
                    }
                }
                else if (objlist[i].ObjectName.StartsWith("rectangle:"))
                {
                    float sourceX = ryxpoint.X + objlist[i].startXposition * g.DpiX / 25.4f, sourceY = ryxpoint.Y + objlist[i].startYposition * g.DpiX / 25.4f;
                    float destX = ryxpoint.X + objlist[i].endXposition * g.DpiX / 25.4f, destY = ryxpoint.Y + objlist[i].endYposition * g.DpiX / 25.4f;
                    float realwidth = objlist[i].lineWidth * g.DpiX / 25.4f;
                    // The corners are swapped into left/top and right/bottom order so the
                    // rectangle has a non-negative size whichever way it was drawn.
                    if (sourceX > destX)
                    {
                        float fswap = sourceX;
                        sourceX = destX;
                        destX = fswap;
                    }
                    if (sourceY > destY)
                    {
                        float fswap = sourceY;
                        sourceY = destY;
                        destY = fswap;
                    }
                    RectangleF rect = RectangleF.FromLTRB(sourceX, sourceY, destX, destY);
                    //线型声明
                    DashStyle realdashstyle;
                    // Unlike the line branch, any value outside 0–3, including 4 and out-of-range
                    // values, becomes a dotted style here.
                    if (objlist[i].lineDashStyle == 0)
                    {
                        realdashstyle = DashStyle.Solid;
                    }
                    else if (objlist[i].lineDashStyle == 1)
                    {
                        realdashstyle = DashStyle.Dash;
                    }
                    else if (objlist[i].lineDashStyle == 2)
                    {
                        realdashstyle = DashStyle.DashDot;
                    }
                    else if (objlist[i].lineDashStyle == 3)
                    {
                        realdashstyle = DashStyle.DashDotDot;
                    }
                    else
                    {
                        realdashstyle = DashStyle.Dot;
                    }
                    Color tline = objlist[i].lineColor;
                    if (tline == Color.Empty)
                    {
                        tline = Color.Black;
                    }
                    // Filled shapes use the line colour as the brush and ignore line width and
                    // dash style.
                    if (objlist[i].fillRectangle)
                    {//矩形类型不同
                        // rectangleclass 0 is a plain rectangle, 1 is rounded, and every other
                        // value draws an ellipse inside the bounds.
                        if (objlist[i].rectangleclass == 0)
                        {
                            using (SolidBrush newsolidbrush = new SolidBrush(tline))
                            {
                                g.FillRectangle(newsolidbrush, rect);
                            }
                        }
                        else if (objlist[i].rectangleclass == 1)
                        {
                            // Corner radius is converted from millimetres to whole pixels; for
                            // example, 2 mm at 203 dpi gives 15.98 + 0.5, so 16.
                            int nRadius = (int)(objlist[i].cornerRadius * g.DpiX / 25.4f + 0.5f);
                            using (SolidBrush newsolidbrush = new SolidBrush(tline))
                            {

                                FillRoundedRectangle(g, newsolidbrush, rect, nRadius);
                            }
                        }
                        else
                        {
                            using (SolidBrush newsolidbrush = new SolidBrush(tline))
                            {
                                g.FillEllipse(newsolidbrush, rect);
                            }
                        }
                    }
                    else
                    {
                        if (objlist[i].rectangleclass == 0)
                        {
                            using (Pen thispen = new Pen(tline, realwidth))
                            {
                                thispen.DashStyle = realdashstyle;
                                // The outline gets one extra pixel of width and height beyond the
                                // corner distance.
                                g.DrawRectangle(thispen, sourceX, sourceY, destX - sourceX + 1, destY - sourceY + 1);
                            }
                        }
                        else if (objlist[i].rectangleclass == 1)
                        {
                            int nRadius = (int)(objlist[i].cornerRadius * g.DpiX / 25.4f + 0.5f);
                            using (Pen thispen = new Pen(tline, realwidth))
                            {
                                thispen.DashStyle = realdashstyle;
                                DrawRoundedRectangle(g, thispen, rect, nRadius);
                            }
                        }
                        else
                        {
                            using (Pen thispen = new Pen(tline, realwidth))
                            {
                                thispen.DashStyle = realdashstyle;
                                g.DrawEllipse(thispen, rect);
                            }
                        }
                    }
                }
                else if (objlist[i].ObjectName.StartsWith("image:"))
                {
                    // Images receive the surface's DpiX as their resolution and a scale of 1.0.
                    DrawImageObject(g, ryxpoint, objlist[i], g.DpiX, 1.0f);
                }
            }
           
        }

        /// <summary>
        /// Produces the full byte stream for one page, or null when RenderLabelGrid reports
        /// "#ERROR#" through its out string. The page is drawn at printer resolution, and the
        /// rotations happen before the monochrome and PCX conversion, so the stored graphic already
        /// has its final orientation.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private byte[] BuildPrintData(List<LabelObject> objlist, ZMPrinter printer, ZMLabel zmlabel, bool enablepreview)
        {
            float pagewidth = zmlabel.pageleftedges + zmlabel.pagerightedges + zmlabel.labelwidth * zmlabel.labelcolumnnum + zmlabel.labelcolumngap * (zmlabel.labelcolumnnum - 1);
            float pageheight = zmlabel.labelheight * zmlabel.labelrownum + zmlabel.labelrowgap * (zmlabel.labelrownum - 1);

            List<Byte> gzplbyte = new List<Byte>();

            int printspeed = printer.printSpeed;
            int printdarkness = printer.printDarkness;
            bool delaycut = printer.labelhavegap;
            string basestation7F7F = "";

            #region 打印条码位图
            // The bitmap is the page size in dots, using the same mm-to-dot rounding as the ^PW
            // and ^LL values below.
            Bitmap bp = new Bitmap((int)(pagewidth * printer.printerdpi / 25.4f + 0.5f), (int)(pageheight * printer.printerdpi / 25.4f + 0.5f), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            bp.SetResolution(printer.printerdpi, printer.printerdpi);
            Graphics g = Graphics.FromImage(bp);

            // The out string serves two purposes: "#ERROR#" aborts the build, and any other
            // non-empty text is added to the output after the graphic is recalled.
            RenderLabelGrid(g, objlist, printer, zmlabel, 0, out basestation7F7F, enablepreview);
            g.Dispose();
            if (String.Compare(basestation7F7F, "#ERROR#") == 0)
            {
                bp.Dispose();
                return null;
            }

            // A page direction of 2 turns the image a quarter turn and swaps width and height, so
            // the ^PW and ^LL values match the rotated bitmap.
            if (printer.pageDirection == 2)
            {
                Bitmap rotated = RotateBitmap(bp, 90);
                bp.Dispose();
                bp = rotated;
                float ftemp = pagewidth;
                pagewidth = pageheight;
                pageheight = ftemp;
            }

            // Reverse printing adds a half turn, which is applied after any quarter turn.
            if (printer.reverse)
            {
                Bitmap rotated = RotateBitmap(bp, 180);
                bp.Dispose();
                bp = rotated;
            }

            // Once the PCX bytes have been produced, the monochrome copy and the page bitmap are
            // no longer needed and are disposed.
            Bitmap returnimg = ConvertToMonochrome(bp);
            BMPtoPCX bmpTopcx = new BMPtoPCX();
            bmpTopcx.BmpImage = returnimg;
            Byte[] PCXByte = bmpTopcx.GetPcxByte();
            returnimg.Dispose();
            bp.Dispose();

            string selecttext = "";

            // The format starts by recalling the stored format E:ZM_AUTO.ZPL, and the settings
            // below follow it.
            selecttext += "^XA^XFE:ZM_AUTO.ZPL^FS";

            // Speed settings 1–8 map to ^PR values of twice the setting, from 2,2 to 16,16; any
            // other value emits no rate command.
            if (printspeed == 1)
            {
                selecttext += "^PR2,2";
            }
            else if (printspeed == 2)
            {
                selecttext += "^PR4,4";
            }
            else if (printspeed == 3)
            {
                selecttext += "^PR6,6";
            }
            else if (printspeed == 4)
            {
                selecttext += "^PR8,8";
            }
            else if (printspeed == 5)
            {
                selecttext += "^PR10,10";
            }
            else if (printspeed == 6)
            {
                selecttext += "^PR12,12";
            }
            else if (printspeed == 7)
            {
                selecttext += "^PR14,14";
            }
            else if (printspeed == 8)
            {
                selecttext += "^PR16,16";
            }
            // ^MD sets darkness from the printer's value, without range checking here.
            selecttext += "^MD" + printdarkness.ToString() + "^FS";
            selecttext += "^PW" + ((int)(pagewidth * printer.printerdpi / 25.4f + 0.5f)).ToString() + "^FS";

            // The label gap flag again chooses gap tracking (^MNY) or continuous tracking (^MNN).
            // Both forms add ^MMC and ^POI.
            if (delaycut)
            {
                selecttext += "^LL" + ((int)(pageheight * printer.printerdpi / 25.4f + 0.5f)).ToString() + "^MNY^MMC^POI^FS";
            }
            else
            {
                selecttext += "^LL" + ((int)(pageheight * printer.printerdpi / 25.4f + 0.5f)).ToString() + "^MNN^MMC^POI^FS";
            }
            selecttext += "\r\n";

            gzplbyte.AddRange(System.Text.Encoding.UTF8.GetBytes(selecttext));
            // A random name between PZ1000 and PZ9998 is used, since the upper bound of Next is
            // exclusive. The Random is seeded from a new GUID hash, so calls made close together
            // still get different seeds.
            string bmpfilename = "R:PZ" + new Random(Guid.NewGuid().GetHashCode()).Next(1000, 9999).ToString();

            gzplbyte.AddRange(System.Text.Encoding.UTF8.GetBytes("~DG" + bmpfilename + ",#\r\n"));
            // The graphic is downloaded under that name, with the PCX byte count as its size, and
            // the raw PCX bytes follow immediately.
            gzplbyte.AddRange(System.Text.Encoding.UTF8.GetBytes("~DG" + bmpfilename + "," + PCXByte.Length.ToString() + ",\r\n"));

            gzplbyte.AddRange(PCXByte);

            gzplbyte.AddRange(System.Text.Encoding.UTF8.GetBytes("\r\n"));

            // This line opens the print format that recalls the downloaded graphic by the same
            // name.
            gzplbyte.AddRange(System.Text.Encoding.UTF8.GetBytes("^XA^XG" + bmpfilename + ",1,1^FS\r\n"));

            // Extra commands from RenderLabelGrid go after the graphic recall and before the
            // quantity.
            if (!String.IsNullOrEmpty(basestation7F7F))
            {
                gzplbyte.AddRange(System.Text.Encoding.UTF8.GetBytes(basestation7F7F));
            }
            // RFID interface styles always print a quantity of one: USB adds ^FS after it, and
            // network does not. All other styles use ^MMP together with the printer's printnum and
            // copynum.
            if (printer.printerinterface == PrinterStyle.RFID_USB || printer.printerinterface == PrinterStyle.GJB_USB || printer.printerinterface == PrinterStyle.GBGM_USB)
            {
                gzplbyte.AddRange(System.Text.Encoding.UTF8.GetBytes("^PQ1^FS"));
            }
            else if (printer.printerinterface == PrinterStyle.RFID_NET || printer.printerinterface == PrinterStyle.GJB_NET || printer.printerinterface == PrinterStyle.GBGM_NET)
            {
                gzplbyte.AddRange(System.Text.Encoding.UTF8.GetBytes("^PQ1"));
            }
            else
            {
                gzplbyte.AddRange(System.Text.Encoding.UTF8.GetBytes("^MMP" + "^PQ" + printer.printnum.ToString() + "," + printer.copynum.ToString() + "^FS"));
            }
            // The stream ends with the same ~DG name,# command that came before the download, sent
            // again after the quantity.
            gzplbyte.AddRange(System.Text.Encoding.UTF8.GetBytes("~DG" + bmpfilename + ",#\r\n"));
            #endregion

            return gzplbyte.ToArray();

        }


    }

}
