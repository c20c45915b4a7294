/*
 * Turns label layouts into pixels and printer data, and reads tag data back from printers.
 * RenderLabelGrid clears a Graphics surface and calls BuildPrintCommands once per label cell;
 * DrawLabelObject gets an object's text from its variables through GetDataFromSource, applies its
 * template, then measures, rotates, aligns and draws it line by line through DrawSpacedLabelText.
 * RotateBitmap and ConvertToMonochrome produce new bitmaps, the latter taking its cut-off from
 * ComputeOtsuThreshold. The read methods either open a TCP listener and ask a networked printer to
 * connect back with its reply, or use a USB device path that FindPrinterDevicePath finds and that
 * is then stored on the printer object. The drawing helpers share the stringFormat field, and the
 * network reads share hostAddress and listenPort.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;





namespace LabelPrinter
{
    /// <summary>
    /// 打印工具类
    /// </summary>
    public partial class PrintUtility
    {
        #region 生图类
        /// <summary>
        /// 生成图片，未指定打印数量，
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RenderLabelGrid(
                                       Graphics g,
                                       List<LabelObject> labelObjects,
                                       ZMPrinter currentUsePrinter,
                                       ZMLabel currentUseLabel,
                                       int printOrder,
                                       out string toPrintData,
                                       bool isProgram)
        {
            //从第1列开始
            string resultStr = "";
            //设置背景
            g.Clear(System.Drawing.Color.White);
            //设置单位为像素
            g.PageUnit = GraphicsUnit.Pixel;
             
            // Both branches pass the column index first and the row index second to
            // BuildPrintCommands, so each cell of the labelrownum by labelcolumnnum grid is
            // visited once; only the order differs. printOrder 0 walks along a row before moving
            // to the next row, any other value walks down a column first. With 2 rows and 3
            // columns, order 0 visits (0,0), (1,0), (2,0), (0,1) as (column, row).
            if (printOrder == 0)        //按列打印
            {
                for (int i = 0; i < currentUseLabel.labelrownum; i++)
                {
                    for (int j = 0; j < currentUseLabel.labelcolumnnum; j++)
                    {

                        resultStr = BuildPrintCommands(labelObjects, j,i, g, currentUsePrinter, currentUseLabel, isProgram);//新的一行
                    }
                }
            }
            else    //按行打印
            {
                for (int i = 0; i < currentUseLabel.labelcolumnnum; i++)
                {
                    for (int j = 0; j < currentUseLabel.labelrownum; j++)
                    {
                        resultStr = BuildPrintCommands(labelObjects,i,j, g, currentUsePrinter, currentUseLabel, isProgram);//新的一行
                    }

                }
            }
            // resultStr is overwritten for every cell, so toPrintData holds only the value
            // returned for the last cell visited, or the empty start value when either grid count
            // is zero.
            toPrintData = resultStr;
        }



        /// <summary>
        /// 图片旋转
        /// </summary>
        /// <param name="pictureBoxBmp">位图流</param>
        /// <param name="angle">旋转角度[0,360)(顺时针)</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Bitmap RotateBitmap(Bitmap pictureBoxBmp, int angle)
        {
            // For inputs 0 to 359 the angle is flipped into the range (0,360]: input 90 becomes
            // 270 and input 0 becomes 360. The RotateTransform below applies 360 - angle, which
            // restores the input, so the image turns by the input angle, clockwise because the y
            // axis points down.
            angle = 360 - angle % 360;

            double radian = angle * Math.PI / 180.0;
            double cos = Math.Cos(radian);
            double sin = Math.Sin(radian);

            //原图的宽和高
            int w = pictureBoxBmp.Width;
            int h = pictureBoxBmp.Height;
            // W and H are the box that encloses the rotated w by h rectangle, taking the larger
            // corner projection on each axis; the int cast truncates. A 45-degree input on a 100
            // by 100 image gives about 141 for both.
            int W = (int)(Math.Max(Math.Abs(w * cos - h * sin), Math.Abs(w * cos + h * sin)));
            int H = (int)(Math.Max(Math.Abs(w * sin - h * cos), Math.Abs(w * sin + h * cos)));

            //目标位图
            Bitmap dsImage = new Bitmap(W, H);
            // Carrying over the source DPI keeps the pixel-to-inch mapping of the result the same
            // as the input's.
            dsImage.SetResolution(pictureBoxBmp.HorizontalResolution, pictureBoxBmp.VerticalResolution);
            Graphics g = Graphics.FromImage(dsImage);
            // The white fill covers the corners that the rotated image leaves uncovered.
            g.Clear(Color.White);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bilinear;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            //计算偏移量
            Point Offset = new Point((W - w) / 2, (H - h) / 2);

            //构造图像显示区域：让图像的中心与窗口的中心点一致
            Rectangle rect = new Rectangle(Offset.X, Offset.Y, w, h);
            // The source rectangle is centred in the new canvas, and the translate, rotate,
            // translate sequence turns the drawing around that centre, so the image rotates in
            // place and not about the top-left corner.
            Point center = new Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);

            g.TranslateTransform(center.X, center.Y);

            g.RotateTransform(360 - angle); ;

            g.TranslateTransform(-center.X, -center.Y);

            g.DrawImage(pictureBoxBmp, rect);


            //重至绘图的所有变换
            g.ResetTransform();

            g.Save();
            // Only the Graphics is disposed here; the caller owns the returned bitmap.
            g.Dispose();


            return dsImage;

        }


        /// <summary>
        /// 位图变1位深度的位图
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private unsafe Bitmap ConvertToMonochrome(Bitmap pictureBoxBmp)
        {
            // The Otsu level is on a 0 to 255 gray scale, while the test below sums B + 2G + R,
            // which spans 0 to 1020. The level is therefore multiplied by 4 and then by 1.42, with
            // rounding: a level of 100 gives (int)(568 + 0.5) = 568. Levels from 177 up would pass
            // 1000 and are capped there.
            int otsu = (int)(ComputeOtsuThreshold(pictureBoxBmp) * 4 * 1.42f + 0.5f);
            if (otsu > 1000)
            {
                otsu = 1000;
            }
            // Only 24bpp sources are stepped 3 bytes per pixel; every other format is stepped 4.
            // The first three bytes of each pixel are read as blue, green and red.
            int skinnum = 4;
            if (pictureBoxBmp.PixelFormat == PixelFormat.Format24bppRgb)
            {
                skinnum = 3;
            }

            //新二值化图片

            Bitmap btm = new Bitmap(pictureBoxBmp.Width, pictureBoxBmp.Height, PixelFormat.Format1bppIndexed);
            btm.SetResolution(pictureBoxBmp.HorizontalResolution, pictureBoxBmp.VerticalResolution);
            //锁定内存

            BitmapData data = new BitmapData();
            BitmapData data1 = new BitmapData();

            // Both bitmaps stay locked until the loop ends. The source is read in its own format,
            // and the target is written as packed 1-bit rows.
            pictureBoxBmp.LockBits(new Rectangle(0, 0, pictureBoxBmp.Width, pictureBoxBmp.Height), ImageLockMode.ReadOnly, pictureBoxBmp.PixelFormat, data);
            btm.LockBits(new Rectangle(0, 0, btm.Width, btm.Height), ImageLockMode.ReadWrite, btm.PixelFormat, data1);
            //待二值化图的宽度和高度

            int width = pictureBoxBmp.Width;
            int height = pictureBoxBmp.Height;

            //待二值化图的首扫描行(stride索引的基数相同)

            int stride = data.Stride;
            int stride1 = data1.Stride;

            //相同坐标的像素进行比较，大于阈值的写入新图，小于阈值的舍弃
            int i, j, z, k;
            byte* p;
            byte* p1;
            for (i = 0; i < height; ++i)
            {
                // Each row starts again from Scan0 plus the row index times the stride, so padding
                // at the end of a stride is never read as a pixel.
                p = (byte*)(void*)data.Scan0 + i * stride;
                p1 = (byte*)(void*)data1.Scan0 + i * stride1;
                // n is the bit position in the current output byte. It starts at 7, so the
                // leftmost pixel of each group of eight lands in the most significant bit, as the
                // 1bpp layout requires.
                int n = 0x7;
                int s = 0x0;

                for (j = 0; j < width; ++j)
                {
                    // Pixels whose weighted sum is above the threshold get bit 1 (palette index
                    // 1); darker pixels keep 0.
                    if (((*p) + ((p[1]) << 1) + (p[2])) > otsu)
                    {
                        s |= 1 << n;
                    }

                    // After the eighth pixel the finished byte is stored and a new one is begun.
                    if (n == 0)//注意及时清空s以免影响下一次赋值
                    {
                        *p1 = (byte)s;
                        s = 0x0;
                        n = 0x7;
                        p1++;
                    }
                    else
                    {
                        n--;
                    }
                    p += skinnum;
                }
                // When the width is not a multiple of 8, the last partial byte is still written,
                // with its unused low bits left at 0. A width of 10 writes one full byte and one
                // byte holding two pixels in bits 7 and 6.
                if (n != 0x7)//每一行循环完一次，剩下的s高几位一定要赋值上去
                {
                    *p1 = (byte)s;

                }
            }
            pictureBoxBmp.UnlockBits(data);
            btm.UnlockBits(data1);
            return btm;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private unsafe int ComputeOtsuThreshold(Bitmap TemplateBmp)
        {
            // Returns the gray level from 0 to 254 that best splits the image's histogram into two
            // classes, or 1 when no split is scored.
            BitmapData srcData = TemplateBmp.LockBits(new System.Drawing.Rectangle(0, 0, TemplateBmp.Width, TemplateBmp.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, TemplateBmp.PixelFormat);
            //bmData[0]为首地址，各色相依排列
            byte* scan0 = (byte*)srcData.Scan0;
            //256个统计各色像素灰度用的桶
            int[] pixelNum = new int[256];
            //最佳阈值 
            int threshold = 1;

            //用于修改bmData[0]内容的指针
            byte* p;
            //加到pixelNum中的灰度值
            int grayValue;

            //skinNum跳过的字节数（一个某色像素可能含有单独字节构成的R、G、B、Alpha等属性）
            int skinNum = 1;
            // Pixel formats not listed keep a step of 1 byte.
            switch (TemplateBmp.PixelFormat)
            {
                case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
                    skinNum = 3;
                    break;
                //四色[r,g,b,a]；skinNum=4
                case System.Drawing.Imaging.PixelFormat.Format32bppArgb:
                    skinNum = 4;
                    break;
                //单字节；skinNum =1
                case System.Drawing.Imaging.PixelFormat.Format8bppIndexed:
                    skinNum = 1;
                    break;
                    //其它PixelFormat更为复杂这里不作考虑
            }

            //灰度化（统计阶段）
            for (int j = 0; j < TemplateBmp.Height; ++j)
            {
                //获得首地址
                p = scan0 + j * srcData.Stride;
                // The weights 38, 75 and 15 add up to 128, so the shift by 7 divides by 128 and
                // keeps the value within 0 to 255. Byte +2 is red and byte +0 is blue because GDI+
                // stores pixels in BGR(A) order.
                for (int i = 0; i < TemplateBmp.Width; ++i)
                {

                    //8bit灰度[1red,2green,6blue]
                    grayValue = (int)((*(p + (i * skinNum + 2)) * 38 + *(p + (i * skinNum + 1)) * 75 + *(p + i * skinNum) * 15) >> 7); //0.30*R+0.59*G+0.11*B

                    //加入桶的灰度值
                    pixelNum[grayValue]++;
                }
            }


            //对pixelNum进行均值平滑

            for (int pixelIndex = 0; pixelIndex <= 255; pixelIndex++)
            {
                //临时保存pixelNum[pixelIndex]求和值（将作为均值保存）
                int sum = 0;
                //平滑宽度，以hole为半径，以(center-hole)到(center+hole)为平滑域；
                int hole = 2;
                int temp;
                // The five bins from pixelIndex - 2 to pixelIndex + 2 are summed, with
                // out-of-range indices clamped to 0 or 255, so edge bins count more than once.
                // Each average is written back into the same array, so later bins already see the
                // smoothed values of their left neighbours.
                for (int i = -hole; i <= hole; i++)
                {
                    temp = pixelIndex + i;
                    if (temp < 0) temp = 0;
                    if (temp > 255) temp = 255;
                    sum += pixelNum[temp];
                }
                //寻得的平均值
                pixelNum[pixelIndex] = (int)(sum / 5.0 + 0.5);
            }


            //迭代（搜索阶段）
            double sum0 = 0, deltaVar = 0, sum1;
            int pixelAmount0 = 0, pixelAmount, pixelAmount1, pixelIndex1;
            // sum0 and pixelAmount0 first hold the total weighted gray and the total pixel count.
            // pixelAmount0 is later reused as the count above the candidate split.
            for (int pixelIndex = 0; pixelIndex <= 255; pixelIndex++)
            {
                //总灰度
                sum0 += (double)pixelIndex * pixelNum[pixelIndex];
                //总数
                pixelAmount0 += pixelNum[pixelIndex];
            }
            // Starting at -1 lets the first valid split be accepted even when its score is 0.
            deltaVar = -1;
            //为后面搜索做准备
            sum1 = 0;
            pixelAmount1 = 0;
            //像素总数
            pixelAmount = pixelAmount0;
            // Each candidate t puts levels 0 to t in one class and t+1 to 255 in the other. The
            // score n1·n0·(m1−m0)² is the between-class variance scaled by the squared pixel
            // total, so maximizing it picks the same split. The loop stops once no pixels remain
            // above t. The strict > keeps the lowest t among equal scores: with half the pixels at
            // 50 and half at 200, t settles at the first level where the smoothed low group is
            // complete.
            for (pixelIndex1 = 0; pixelIndex1 < 255; pixelIndex1++)
            {
                pixelAmount1 += pixelNum[pixelIndex1];
                //至少存在两种灰度才可以分类
                if (pixelAmount1 != 0)
                {
                    pixelAmount0 = pixelAmount - pixelAmount1;
                    //至少存在两种灰度才可以分类，结束循环
                    if (pixelAmount0 == 0) break;//跳出for循环


                    //计算当前灰度值作为分割点的类间方差，背景和
                    sum1 += (double)pixelIndex1 * pixelNum[pixelIndex1];


                    //背景平均灰度
                    double _BakMean = sum1 / pixelAmount1;
                    //前景平均灰度
                    double _FrontMean = (sum0 - sum1) / pixelAmount0;
                    //类间方差
                    double Var = (double)pixelAmount1 * (double)pixelAmount0 * (_BakMean - _FrontMean) * (_BakMean - _FrontMean);


                    //寻找方差最大的分割点
                    if (Var > deltaVar)
                    {
                        deltaVar = Var;
                        threshold = pixelIndex1;
                    }
                }
            }
            TemplateBmp.UnlockBits(srcData);
            return threshold;
        }




        /// <summary>
        /// 字符串转Hex
        /// </summary>
        /// <param name="s">字符串</param>
        /// <param name="encode">编码</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ToHexString(string s, Encoding encode)
        {
            // Each byte is written as two hex digits, so values below 0x10 keep their leading zero.
            byte[] b = encode.GetBytes(s);//按照指定编码将string编程字节数组
            string result = string.Empty;
            for (int i = 0; i < b.Length; i++)//逐字节变为16进制字符
            {
                // Convert.ToString with base 16 yields lowercase digits, which the final ToUpper
                // turns into A to F; "A" in ASCII gives "41".
                result += Convert.ToString(b[i], 16).PadLeft(2, '0');
            }
            return result.ToUpper();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ToHexByEncoding(string source, string toCode)
        {
            string hexString = string.Empty;
            // GetEncoding throws for a name the runtime does not know, and that exception reaches
            // the caller.
            Encoding encoding = Encoding.GetEncoding(toCode);
            byte[] bytes = encoding.GetBytes(source);
            // "x2" pads each byte to two digits: bytes 0x1F and 0xA0 give "1fa0", which is
            // returned as "1FA0".
            for (int i = 0; i < bytes.Length; i++)
            {
                //格式化为16进制。x2代表2位16进制。
                hexString += bytes[i].ToString("x2");
            }
            return hexString.ToUpper();
        }

        #endregion
        #region 网络和设备读取

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ReadResponseOverNet(ZMPrinter currentUsePrinter, int sa, int l, int c, int to)
        {
            // Only printers with a network address are queried. FindFreePort must succeed before
            // hostAddress and listenPort are used for the listener.
            if (!string.IsNullOrEmpty(currentUsePrinter.printernetip))
            {
                if (FindFreePort(currentUsePrinter))
                {
                    TcpListener l_tl = null;
                    Socket l_s = null;
                    try
                    {
                        string queryString = "";
                        // The listener is started before any command is sent, so it is already
                        // listening when the printer connects back.
                        l_tl = new TcpListener(IPAddress.Parse(hostAddress), listenPort);
                        l_tl.Start();
                        // The set command gives the printer the port and host address to connect
                        // back to, with endmode alwaysopen and keeptime 5.
                        string connect_str = "<set><device netip=\"" + listenPort.ToString() + "\" tcpip=\"" + hostAddress + "\" endmode=\"alwaysopen\" keeptime=\"5\" /></set>";
                        PrinterClass.SendBytestoPrinterByNet(currentUsePrinter.printernetip, System.Text.Encoding.UTF8.GetBytes(connect_str));
                        // The read command carries sa, l and c as the serialadd, length and
                        // cardtype attributes of a uhf element.
                        string read_str = "<read><uhf serialadd=\"" + sa.ToString() + "\" length=\"" + l.ToString() + "\" cardtype=\"" + c.ToString() + "\" /></read>";
                        PrinterClass.SendBytestoPrinterByNet(currentUsePrinter.printernetip, System.Text.Encoding.UTF8.GetBytes(read_str));
                        // Waits at most the timeout for the printer to connect back, as the
                        // Receive after it does.
                        if (!l_tl.Server.Poll(to * 1000, SelectMode.SelectRead)) throw new SocketException(10060);
                        l_s = l_tl.AcceptSocket();
                        // Poll takes microseconds, hence to * 1000 above; ReceiveTimeout takes
                        // milliseconds, so to is used directly.
                        l_s.ReceiveTimeout = to;
                        byte[] readBytes = new byte[512];
                        // A single Receive into a 512-byte buffer: a longer reply, or one split
                        // across packets, yields only what arrived first.
                        int k = l_s.Receive(readBytes, readBytes.Length, SocketFlags.None);
                        l_s.Close();
                        l_tl.Stop();
                        // Receive returns 0 when the peer closes without sending, which leaves the
                        // result empty.
                        if (k != -1)
                        {
                            byte[] resultBytes = new byte[k];
                            Buffer.BlockCopy(readBytes, 0, resultBytes, 0, k);
                            string result = System.Text.Encoding.UTF8.GetString(resultBytes);
                            if (!string.IsNullOrEmpty(result))
                            {
                                queryString = result;
                            }
                        }
                        return queryString;
                    }
                    catch (System.Exception)
                    {
                        // Any socket, parse or send failure yields an empty string,
                        // indistinguishable from an empty reply; the socket and the listener
                        // are closed, so the port is free for the next read.
                        l_s?.Close();
                        l_tl?.Stop();
                        return "";
                    }
                }
                else
                {
                    return "";
                }
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// 读标签数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ReadReversedHexOverNet(ZMPrinter currentUsePrinter, int sa, int l, int c, int t, int to)
        {
            if (!string.IsNullOrEmpty(currentUsePrinter.printernetip))
            {
                if (FindFreePort(currentUsePrinter))
                {
                    TcpListener l_tl = null;
                    Socket l_s = null;
                    try
                    {
                        string queryString = "";
                        l_tl = new TcpListener(IPAddress.Parse(hostAddress), listenPort);
                        l_tl.Start();
                        string connect_str = "<set><device netip=\"" + listenPort.ToString() + "\" tcpip=\"" + hostAddress + "\" endmode=\"alwaysopen\" keeptime=\"5\" /></set>";
                        PrinterClass.SendBytestoPrinterByNet(currentUsePrinter.printernetip, System.Text.Encoding.UTF8.GetBytes(connect_str));
                        // Here the element is rfid, and serialadd, length and cardtype take l, c
                        // and t.
                        string read_str = "<read><rfid serialadd=\"" + l.ToString() + "\" length=\"" + c.ToString() + "\" cardtype=\"" + t.ToString() + "\" /></read>";
                        PrinterClass.SendBytestoPrinterByNet(currentUsePrinter.printernetip, System.Text.Encoding.UTF8.GetBytes(read_str));
                        if (!l_tl.Server.Poll(to * 1000, SelectMode.SelectRead)) throw new SocketException(10060);
                        l_s = l_tl.AcceptSocket();
                        l_s.ReceiveTimeout = to;
                        byte[] readBytes = new byte[512];
                        int k = l_s.Receive(readBytes, readBytes.Length, SocketFlags.None);
                        l_s.Close();
                        l_tl.Stop();
                        if (k != -1)
                        {
                            byte[] resultBytes = new byte[k];
                            Buffer.BlockCopy(readBytes, 0, resultBytes, 0, k);
                            string result = System.Text.Encoding.UTF8.GetString(resultBytes);
                            if (!string.IsNullOrEmpty(result))
                            {
                                queryString = result;
                            }
                        }

                        // Replies of 4 or more characters are treated as pairs of hex digits, and
                        // the pairs are reversed: "A1B2C3" becomes "C3B2A1". With an odd length
                        // the last character is dropped, so "ABCDE" becomes "CDAB". Shorter
                        // replies are returned as received.
                        if (queryString.Length >= 4)
                        {
                            int len = queryString.Length / 2;
                            string tempstr = "";
                            for (int i = 1; i <= len; i++)
                            {
                                tempstr += queryString.Substring(((len - i) * 2), 2);
                            }
                            queryString = tempstr;
                        }

                        return queryString;
                    }
                    catch (System.Exception)
                    {
                        // As in ReadResponseOverNet, a failure closes the accepted socket and the
                        // listener and returns an empty string.
                        l_s?.Close();
                        l_tl?.Stop();
                        return "";
                    }
                }
                else
                {
                    return "";
                }
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// 读标签数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ReadUhfDataNoDriver(ZMPrinter currentUsePrinter, int sa, int l, int c, int t)
        {
            // The device path is looked up only when the printer object has none. A path that is
            // found is stored back on currentUsePrinter, so later calls skip the USB search.
            if (string.IsNullOrEmpty(currentUsePrinter.printerdevpath))
            {
                string printerpath = FindPrinterDevicePath(currentUsePrinter);
                if (!string.IsNullOrEmpty(printerpath))
                {
                    currentUsePrinter.printerdevpath = printerpath;
                }
            }
            if (!string.IsNullOrEmpty(currentUsePrinter.printerdevpath))
            {
                string queryString = "";
                string result = PrinterClass.ReadUHFDataFromPrinterNoDriver(currentUsePrinter.printerdevpath, sa, l, c, t);

                if (!string.IsNullOrEmpty(result))
                {
                    // A reply that starts with the 【【E】】 marker or equals ERROR is returned as an
                    // empty string, the same as no reply.
                    if (result.StartsWith("【【E】】") || result.Equals("ERROR"))
                    {
                        queryString = "";
                    }
                    else
                    {
                        queryString = result;
                    }
                }
                else
                {
                    queryString = "";
                }
                return queryString;
            }
            return "";
        }

        /// <summary>
        /// 读标签数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ReadHfDataNoDriver(ZMPrinter currentUsePrinter, int sa, int l, int c, int t, int to)
        {
            // Finds and stores the device path the same way ReadUhfDataNoDriver does.
            if (string.IsNullOrEmpty(currentUsePrinter.printerdevpath))
            {
                string printerpath = FindPrinterDevicePath(currentUsePrinter);
                if (!string.IsNullOrEmpty(printerpath))
                {
                    currentUsePrinter.printerdevpath = printerpath;
                }
            }
            if (!string.IsNullOrEmpty(currentUsePrinter.printerdevpath))
            {
                string queryString = "";
                //将待打印的数据发送给打印机
                string connect_str = "<set><device cardtype=\"" + sa.ToString() + "\" emtype=\"" + c.ToString() + "\" /></set>";
                // Before the read, a set command sends sa as cardtype and c as emtype.
                PrinterClass.SendBytestoPrinterNoDriver(currentUsePrinter.printerdevpath, System.Text.Encoding.UTF8.GetBytes(connect_str), false);
                // The read uses a fixed first argument of 0 and a fixed 3, together with c, t and
                // the timeout to.
                string result = PrinterClass.ReadHFDataFromPrinterNoDriver(currentUsePrinter.printerdevpath, 0, c, 3, t, to);//注意此处0固定

                if (!string.IsNullOrEmpty(result))
                {
                    // Error markers and empty replies both become an empty string.
                    if (result.StartsWith("【【E】】") || result.Equals("ERROR"))
                    {
                        queryString = "";
                    }
                    else
                    {
                        queryString = result;
                    }
                }
                else
                {
                    queryString = "";
                }
                return queryString;
            }
            return "";
        }
        #endregion
        #region 工具类
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string FindPrinterDevicePath(ZMPrinter currentUsePrinter)
        {
            string result = "";
            string usbSerID = "";
            // A serial number is used only when printermbsn is exactly 10 characters; any other
            // value falls back to the first printer enumerated.
            if (!string.IsNullOrEmpty(currentUsePrinter.printermbsn) && currentUsePrinter.printermbsn.Length == 10)
            {
                usbSerID = currentUsePrinter.printermbsn;
            }
            List<CommonClass.PrinterUSBINFO> printers = CommonClass.GetUSBPrinters();
            // With no USB printers the result is empty, which the read methods treat as no device.
            if (printers.Count == 0)
            {
                return "";
            }
            try
            {
                if (string.IsNullOrEmpty(usbSerID))//没有序列号，则通过默认打印机查找
                {
                    result = printers[0].printerdevpath;
                }
                else //找到指定序列号的USB打印机
                {
                    for (int i = 0; i < printers.Count; i++)
                    {
                        // string.Compare here is case-sensitive and culture-aware, and the first
                        // matching printer wins.
                        if (string.Compare(printers[i].printermbsn, usbSerID) == 0)
                        {
                            result = printers[i].printerdevpath;
                            break;
                        }
                    }
                    // A serial that matches no printer still returns the first printer instead of
                    // failing.
                    if (string.IsNullOrEmpty(result))//没有打印机，则通过默认打印机查找
                    {
                        result = printers[0].printerdevpath;
                    }
                }

            }
            catch (Exception)
            {
                return "";
            }
            return result;
        }

        #endregion
        #region 工具函数
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDataFromSource(List<LabelObject> objs, string datafrov, List<CommonClass.Variable> vars)
        {
            string result = "";
            //datafrov字符串以,分隔，里面的是本对象的变量来源列表。
            var varlist = datafrov.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < varlist.Length; i++)
            {
                //根据VariableID字符串查找变量
                int varid = int.Parse(varlist[i]);
                // An id with no matching variable adds nothing, and an id listed twice is appended
                // twice.
                int vindex = vars.FindIndex(x => x.id == varid);
                if (vindex > -1)
                {
                    //首先加入变量当前的数据
                    string thisvardata = vars[vindex].data;
                    //判断长度控制，如果超长则截取后几位。
                    //如果不足则补位
                    int varfixedlength = vars[vindex].fixedlength;
                    // A fixedlength above 0 forces an exact length: longer data keeps its last
                    // characters, and shorter data is left-padded with "0". With fixedlength 3,
                    // "12345" becomes "345" and "7" becomes "007".
                    if (varfixedlength > 0)
                    {
                        if (thisvardata.Length > varfixedlength)
                        {
                            thisvardata = thisvardata.Substring(thisvardata.Length - varfixedlength, varfixedlength);
                        }
                        else if (thisvardata.Length < varfixedlength)
                        {
                            int howmanylen = varfixedlength - thisvardata.Length;
                            for (int ii = 0; ii < howmanylen; ii++)
                            {
                                thisvardata = "0" + thisvardata;
                            }
                        }
                    }

                    result += thisvardata;
                }
            }
            // The matched variables' text, joined in list order, passes through
            // CommonClass.fromASCIIcontrolcharacters before it is returned.
            return CommonClass.fromASCIIcontrolcharacters(result);
        }

        /// <summary>
        /// The caller owns the Font and must dispose it; DrawLabelObject does so at the end of a
        /// successful draw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Font CreateFont(string fontname, float fontsize, FontStyle fontstyle)
        {
            Font myf = new Font(fontname, fontsize, fontstyle);
            return myf;

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawSpacedString(Graphics gp, string strtowrite, Font fontType, PointF linepoint, System.Drawing.Color drawingcolor, float extraSpace)
        {
            PointF newlinepoint = linepoint;
            // A non-zero extraSpace switches from a single DrawString call to drawing each
            // character on its own; both paths use the shared stringFormat.
            if (extraSpace != 0)
            {

                SizeF size = gp.MeasureString(strtowrite, fontType, 0, stringFormat);//输出字符串的总长
                float Totolwords_length = size.Width + extraSpace * (strtowrite.Length - 1);//需要的总长

                float all_words_lenth = 0;
                char[] words = strtowrite.ToCharArray();//拆分字符串
                foreach (char w in words)
                {//计算所有字符本来占用的长度
                    SizeF sizetemp = gp.MeasureString(w.ToString(), fontType, 0, stringFormat);//输出字符串的总长
                    all_words_lenth += sizetemp.Width;
                }
                // The gap after each character is extraSpace plus the whole-string width minus the
                // sum of the single-character widths, spread over the n−1 gaps. Example: whole
                // width 30, three characters of width 12 (sum 36), extraSpace 2: the total is 34
                // and the interval is (34 − 36) / 2 = −1, so each character advances by its own
                // width minus 1.
                float spaceinterval = (Totolwords_length - all_words_lenth) / (strtowrite.Length - 1);

                //start to output
                foreach (char w in words)
                {
                    float last_word_size_len = 0;
                    last_word_size_len = gp.MeasureString(w.ToString(), fontType, 0, stringFormat).Width;
                    using (Brush brush1 = new SolidBrush(drawingcolor))
                    {
                        gp.DrawString(w.ToString(), fontType, brush1, newlinepoint, stringFormat);
                        // X advances by the character's own width plus the interval while Y stays
                        // fixed, so one call lays out one line.
                        newlinepoint.X += last_word_size_len + spaceinterval;
                    }
                }
            }
            else
            {
                using (Brush brush1 = new SolidBrush(drawingcolor))
                {
                    gp.DrawString(strtowrite, fontType, brush1, newlinepoint, stringFormat);
                }
            }
        }
        /// <summary>
        /// Lays out text the same way DrawSpacedString does. DrawLabelObject calls this variant
        /// once for each line of a text object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawSpacedLabelText(LabelObject labelObject, float ratio, Graphics gp, string strtowrite, Font fontType, PointF linepoint, System.Drawing.Color drawingcolor, float extraSpace)
        {
            PointF newlinepoint = linepoint;
            if (extraSpace != 0)
            {

                SizeF size = gp.MeasureString(strtowrite, fontType, 0, stringFormat);//输出字符串的总长
                float Totolwords_length = size.Width + extraSpace * (strtowrite.Length - 1);//需要的总长

                float all_words_lenth = 0;
                char[] words = strtowrite.ToCharArray();//拆分字符串
                foreach (char w in words)
                {//计算所有字符本来占用的长度
                    SizeF sizetemp = gp.MeasureString(w.ToString(), fontType, 0, stringFormat);//输出字符串的总长
                    all_words_lenth += sizetemp.Width;
                }
                float spaceinterval = (Totolwords_length - all_words_lenth) / (strtowrite.Length - 1);

                //start to output
                foreach (char w in words)
                {
                    float last_word_size_len = 0;
                    last_word_size_len = gp.MeasureString(w.ToString(), fontType, 0, stringFormat).Width;
                    using (Brush brush1 = new SolidBrush(drawingcolor))
                    {
                        gp.DrawString(w.ToString(), fontType, brush1, newlinepoint, stringFormat);
                        newlinepoint.X += last_word_size_len + spaceinterval;
                    }
                }
            }
            else
            {
                using (Brush brush1 = new SolidBrush(drawingcolor))
                {
                    gp.DrawString(strtowrite, fontType, brush1, newlinepoint, stringFormat);
                }
            }
        }
        //标签文本打印，主要用于转换对象到图片
        //TEXT

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawLabelObject(Graphics gp, PointF LabelBaseLocation, List<LabelObject> objects, LabelObject CurrentLabelObject, float ratio)
        {
            // Any exception inside, such as an unparseable variable list or a missing font, is
            // swallowed, and the object is simply not drawn.
            try
            {

                string toWriteTemp = "";

                //取得输出内容
                string result = GetDataFromSource(objects, CurrentLabelObject.datachild_IDs, CurrentLabelObject.Variables);
                //读取变量数据，没有变量数据时使用本对象固定数据
                if (string.IsNullOrEmpty(result))
                {
                    // With no variable text the object's own objectdata is used; if that is empty
                    // too, nothing is drawn.
                    result = CurrentLabelObject.objectdata;
                    if (string.IsNullOrEmpty(result))
                    {
                        return;
                    }
                }
                // Each CommonClass.midsymbol in the text is replaced by cSymbleChar before
                // templating.
                result = result.Replace(CommonClass.midsymbol, CommonClass.cSymbleChar);

                if (CurrentLabelObject.textusetemplate)//需要格式化输入
                {
                    try
                    {

                        string fixedResult = "";
                        string thisLayout = CurrentLabelObject.texttemplate;
                        if (thisLayout.Length > 0)
                        {
                            // What follows "P:" is passed to double.ToString as a format; data that
                            // is not a number throws and is swallowed below, leaving the text
                            // unformatted.
                            if (thisLayout.StartsWith("P:"))//小数类型格式化
                            {
                                // Example: template "P:0.00" with data "3.14159" gives "3.14".
                                fixedResult = Convert.ToDouble(result).ToString(thisLayout.Substring(2));
                            }
                            else if (thisLayout.IndexOf("合") == -1 && thisLayout.IndexOf("集") == -1)
                            {
                                // A template with neither 合 nor 集 is used as a plain prefix: "No."
                                // with "123" gives "No.123".
                                fixedResult = thisLayout + result;
                            }
                            else
                            {
                                // Otherwise the template is read one character at a time: 合 takes
                                // the next single character of the data, 集 takes all that remains,
                                // and any other character is copied as is. Template "合合-集" with
                                // "ABCDE" gives "AB-CDE". Data still left when the template ends
                                // is dropped.
                                for (int i = 0; i < thisLayout.Length; i++)
                                {
                                    string fpattern = thisLayout.Substring(i, 1);
                                    if (string.Compare(fpattern, "合") == 0)
                                    {
                                        if (result.Length > 0)
                                        {
                                            fixedResult += result.Substring(0, 1);
                                            if (result.Length > 1)
                                            {
                                                result = result.Substring(1);
                                            }
                                            else
                                            {
                                                result = "";
                                            }
                                        }
                                    }
                                    else if (string.Compare(fpattern, "集") == 0)
                                    {
                                        if (result.Length > 0)
                                        {
                                            fixedResult += result;
                                            result = "";
                                            //用集满来处理不完全符合pattern模板的数据。
                                        }

                                    }
                                    else
                                    {
                                        fixedResult += fpattern;
                                    }
                                }
                            }
                            // result is replaced only here, so an exception anywhere in the
                            // template step leaves the original text in place.
                            result = fixedResult;
                        }
                    }
                    catch
                    {

                    }

                }
                toWriteTemp = result;

                //每毫米像素数
                float pixelsPerMm = gp.DpiX / 25.4f * ratio;
                // Positions and gaps are stored in millimetres and converted with DpiX / 25.4 ×
                // ratio. At 203 dpi and ratio 1 that is about 7.99 pixels per mm, so an Xposition
                // of 10 lands about 80 pixels right of LabelBaseLocation. The vertical position
                // also uses DpiX.
                PointF objectLocation = new PointF(LabelBaseLocation.X + CurrentLabelObject.Xposition * pixelsPerMm, LabelBaseLocation.Y + CurrentLabelObject.Yposition * pixelsPerMm);

                Font fonttype = null;//声明字体类
                //字符间距
                float charhspacing = CurrentLabelObject.chargap * pixelsPerMm;
                //行间距
                float space = CurrentLabelObject.linegap * pixelsPerMm;
                // Only the point size is scaled by ratio; GDI+ converts points to pixels itself.
                float fontsize = CurrentLabelObject.fontsize * ratio;
                try
                {
                    // fontstyle values 0 to 4 select regular, bold, italic, bold italic or
                    // underline. Any other value leaves fonttype null, so the first MeasureString
                    // throws into the outer catch and the object is not drawn.
                    if (CurrentLabelObject.fontstyle == 0)//使用指定字体名称
                    {
                        fonttype = CreateFont(CurrentLabelObject.textfont, fontsize, System.Drawing.FontStyle.Regular);//设置字体类型和大小                       
                    }
                    else if (CurrentLabelObject.fontstyle == 1)
                    {
                        fonttype = CreateFont(CurrentLabelObject.textfont, fontsize, System.Drawing.FontStyle.Bold);//设置字体类型和大小
                    }
                    else if (CurrentLabelObject.fontstyle == 2)
                    {
                        fonttype = CreateFont(CurrentLabelObject.textfont, fontsize, System.Drawing.FontStyle.Italic);//设置字体类型和大小
                    }
                    else if (CurrentLabelObject.fontstyle == 3)
                    {
                        fonttype = CreateFont(CurrentLabelObject.textfont, fontsize, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic);//设置字体类型和大小
                    }
                    else if (CurrentLabelObject.fontstyle == 4)
                    {
                        fonttype = CreateFont(CurrentLabelObject.textfont, fontsize, System.Drawing.FontStyle.Underline);//设置字体类型和大小
                    }
                }
                catch
                {
                    // If font creation throws, a fixed fallback family at the same size is used.
                    fonttype = CreateFont("微软雅黑", fontsize, System.Drawing.FontStyle.Regular);//设置字体类型和大小                       
                }


                // "**" in the data stands for a line break. Text is split only on CRLF, so a lone
                // LF or CR does not start a new line.
                toWriteTemp = toWriteTemp.Replace("**", "\r\n");
                string[] list;
                if (toWriteTemp.IndexOf("\r\n") != -1)
                {
                    list = toWriteTemp.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                }
                else
                {
                    list = new string[1];
                    list[0] = toWriteTemp;
                }

                //获取绘制区域的长寬值
                float areawidth = 0;    //区域最大宽度，即单行最大宽度
                // The block's box is sized before drawing. The width is the widest line plus
                // (characters − 1) × character spacing. The height adds each line's height by
                // linegapindex: 0 single, 1 one and a half, 2 double, 3 height plus linegap in
                // pixels. Any other linegapindex leaves the height at 0.
                float areaheight = 0;   //区域高度

                //1，计算单行最大宽度
                for (int llp = 0; llp < list.Length; llp++)
                {
                    string everyLine = list[llp];//前面已经赋值了，不需要转换
                    // Empty lines are measured as one space so they still add height.
                    if (everyLine.Length == 0)
                    {
                        //列表中出现0长度的字符，就用字储存one space,这样在高度计算时能用的上
                        everyLine = " ";
                    }
                    SizeF everyLineSize = gp.MeasureString(everyLine, fonttype, 0, stringFormat);
                    float everyLinewidth = everyLineSize.Width;
                    float everyLineheight = everyLineSize.Height;

                    float linespacing = (everyLine.Length - 1) * charhspacing;//字符间距适量长
                    areawidth = (areawidth > everyLinewidth + linespacing) ? areawidth : everyLinewidth + linespacing;
                }
                //2,计算区域的高度
                for (int llp = 0; llp < list.Length; llp++)
                {
                    string everyLine = list[llp];//前面已经赋值了，不需要转换
                    if (everyLine.Length == 0)
                    {
                        //列表中出现0长度的字符，就用字储存one space,这样在高度计算时能用的上
                        everyLine = " ";
                    }
                    SizeF everyLineSize = gp.MeasureString(everyLine, fonttype, 0, stringFormat);
                    float everyLinewidth = everyLineSize.Width;
                    float everyLineheight = everyLineSize.Height;
                    if (CurrentLabelObject.linegapindex == 0)
                    {
                        areaheight += everyLineheight;
                    }
                    if (CurrentLabelObject.linegapindex == 1)
                    {
                        areaheight += everyLineheight * 1.5f;
                    }
                    if (CurrentLabelObject.linegapindex == 2)
                    {
                        areaheight += everyLineheight * 2;
                    }
                    if (CurrentLabelObject.linegapindex == 3)
                    {
                        areaheight += everyLineheight + space;
                    }
                }

                // The origin moves to the object's position first, so the rotation below turns the
                // text around that point.
                gp.TranslateTransform(objectLocation.X, objectLocation.Y);//移动到对象所在位置，这样方便旋转计算
                // direction maps to clockwise angles: 1 → 270, 2 → 180, 3 → 90, 4 → 315, 5 → 225,
                // 6 → 135, 7 → 45. Any other value draws the text unrotated.
                if (CurrentLabelObject.direction == 1)
                {
                    gp.RotateTransform(270);
                }
                else if (CurrentLabelObject.direction == 2)
                {
                    gp.RotateTransform(180);
                }
                else if (CurrentLabelObject.direction == 3)
                {
                    gp.RotateTransform(90);
                }
                else if (CurrentLabelObject.direction == 4)
                {
                    gp.RotateTransform(315);
                }
                else if (CurrentLabelObject.direction == 5)
                {
                    gp.RotateTransform(225);
                }
                else if (CurrentLabelObject.direction == 6)
                {
                    gp.RotateTransform(135);
                }
                else if (CurrentLabelObject.direction == 7)
                {
                    gp.RotateTransform(45);
                }
                else
                {
                    gp.RotateTransform(0);
                }
                PointF newOffSetPoint = new PointF();

                ////左上角对齐，按坐标点所在位置为绘制原点,无需调整
                if (CurrentLabelObject.texttextalign == 1)
                {
                    // Alignment offsets apply in the rotated frame. texttextalign 1 centres the
                    // block on the point and 2 puts its right edge there. The width is multiplied
                    // by charHZoom because the horizontal scale comes after this offset: for
                    // areawidth 100 and zoom 0.5, centring shifts by −25.
                    newOffSetPoint.X = -(areawidth * CurrentLabelObject.charHZoom) / 2;
                }
                if (CurrentLabelObject.texttextalign == 2)
                {
                    newOffSetPoint.X = -(areawidth * CurrentLabelObject.charHZoom);
                }

                // texttextvalign 1 centres the block vertically and 2 puts its bottom edge at the
                // point. No zoom is involved here because the scaling is horizontal only.
                if (CurrentLabelObject.texttextvalign == 1)
                {
                    newOffSetPoint.Y = -(areaheight) / 2;
                }
                if (CurrentLabelObject.texttextvalign == 2)
                {
                    newOffSetPoint.Y = -(areaheight);
                }

                // After this translation the block's top-left corner is the local origin. The
                // horizontal scale that follows stretches or squeezes every glyph and the
                // background by charHZoom.
                gp.TranslateTransform(newOffSetPoint.X, newOffSetPoint.Y);


                //出图实际的处理;
                gp.ScaleTransform(CurrentLabelObject.charHZoom, 1);


                System.Drawing.Color writeclor = System.Drawing.Color.Black;
                System.Drawing.Color backclor = System.Drawing.Color.White;
                //处理反白
                if (CurrentLabelObject.blackbackground == true)
                {
                    // With blackbackground the whole box is filled black and the text is drawn
                    // white. Otherwise a non-transparent object gets a white box behind black
                    // text, and a transparent one gets no fill.
                    using (Brush brushBackShadow = new SolidBrush(writeclor))
                    {
                        gp.FillRectangle(brushBackShadow, new RectangleF(0, 0, areawidth, areaheight));//使用整个区域进行填充
                    }
                }
                else if (CurrentLabelObject.transparent == false)
                {
                    using (Brush brushBackShadow = new SolidBrush(backclor))
                    {
                        gp.FillRectangle(brushBackShadow, new RectangleF(0, 0, areawidth, areaheight));//使用整个区域进行填充
                    }
                }




                float last_line_len = 0;//当前行的纵向偏移
                for (int llp = 0; llp < list.Length; llp++)
                {
                    string everyLine = list[llp];//前面已经赋值了，不需要转换
                    if (everyLine.Length == 0)
                    {
                        //空行不输出
                        continue;
                    }

                    SizeF everyLineSize = gp.MeasureString(everyLine, fonttype, 0, stringFormat);
                    float everyLinewidth = everyLineSize.Width;
                    float everyLineheight = everyLineSize.Height;

                    // Each line's top is its own measured height times its index, so lines sit at
                    // equal steps when they share a height. Empty lines are skipped but still
                    // count in the index, which leaves a blank row.
                    if (CurrentLabelObject.linegapindex == 0)
                    {
                        last_line_len = everyLineheight * llp;
                    }
                    if (CurrentLabelObject.linegapindex == 1)
                    {
                        last_line_len = everyLineheight * 1.5f * llp;
                    }
                    if (CurrentLabelObject.linegapindex == 2)
                    {
                        last_line_len = everyLineheight * 2 * llp;
                    }
                    if (CurrentLabelObject.linegapindex == 3)
                    {
                        last_line_len = (everyLineheight + space) * llp;
                    }


                    if (CurrentLabelObject.blackbackground == true)//反白模式
                    {
                        DrawSpacedLabelText(CurrentLabelObject, ratio, gp, everyLine, fonttype, new PointF(0, last_line_len), backclor, charhspacing);
                    }
                    else
                    {
                        DrawSpacedLabelText(CurrentLabelObject, ratio, gp, everyLine, fonttype, new PointF(0, last_line_len), writeclor, charhspacing);
                    }
                }

                // The scale and the translations are undone in reverse order. ResetTransform then
                // sets the identity, which also clears any transform the caller had set on gp
                // before this call.
                gp.ScaleTransform(1 / CurrentLabelObject.charHZoom, 1);

                gp.TranslateTransform(-newOffSetPoint.X, -newOffSetPoint.Y);//平移回来
                gp.TranslateTransform(-objectLocation.X, -objectLocation.Y);//移动回来

                gp.ResetTransform();
                // The font created above is released here on the normal path.
                fonttype.Dispose();
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }

}
