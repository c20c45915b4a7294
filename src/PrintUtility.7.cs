/*
 * Turns barcode data and stored images into bitmaps for drawing on a label, and handles a few
 * network steps for a LAN printer. The Data Matrix and PDF417 builders each render a source
 * bitmap. Each stretches it by outputscale with nearest-neighbour sampling onto a white canvas
 * and, on request, passes it to ToTransparentBitmap, which clears near-white pixels.
 * DrawImageObject follows the same path for pictures, then draws them rotated at a millimetre
 * position, while EncodeQrCodeMatrix returns a bare QR matrix instead of a bitmap. The status
 * query needs hostAddress, which FindFreePort fills in together with listenPort. Most methods turn
 * exceptions into null, false or negative codes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Drawing;
using System.IO;
using static LabelPrinter.CommonClass;
using ZXing.Common;
using ZXing;
using ZXing.QrCode;
using ZXing.QrCode.Internal;
using System.Drawing.Imaging;
using NetControl;
using System.Data.SqlClient;
using System.Threading;
using System.Net;
using System.Drawing.Text;
using System.Drawing.Drawing2D;


namespace LabelPrinter
{
    /// <summary>
    /// 二维码，条形码和标签打印类
    /// 注意：所以坐标和长度单位皆为：毫米
    /// </summary>
    public partial class PrintUtility
    {
        /// <summary>
        /// Fills a DmtxImageEncoderOptions from the arguments and lets DmtxImageEncoder draw the
        /// symbol. It then copies the symbol onto a new 32-bit ARGB bitmap scaled by outputscale
        /// and tagged with labelDPI. Any exception along the way returns null, and so can the
        /// transparency step.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Bitmap CreateDataMatrixBitmap(string barcodedata, int ModuleSize, int DPI, int symbolsize, float labelDPI, float outputscale, bool OutTransparentTag, Color forecolor, Color backcolor)
        {
            Bitmap bitmap = null;
            try
            {
                DataMatrix.net.DmtxImageEncoder encoder = new DataMatrix.net.DmtxImageEncoder();
                DataMatrix.net.DmtxImageEncoderOptions opt = new DataMatrix.net.DmtxImageEncoderOptions();
                // symbolsize picks the symbol size: 0 and 1 both give square auto-size, 2 gives
                // rectangular auto-size, 3 to 26 give the fixed square sizes from 10x10 up to
                // 144x144 in ascending order, and 27 to 32 give the fixed rectangular sizes. A
                // value outside 0 to 32 matches no branch and leaves SizeIdx as the options object
                // was constructed.
                if (symbolsize == 0)//兼容旧数据
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbolSquareAuto;
                }
                else if (symbolsize == 1)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbolSquareAuto;
                }
                else if (symbolsize == 2)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbolRectAuto;
                }
                else if (symbolsize == 3)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbol10x10;
                }
                else if (symbolsize == 4)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbol12x12;
                }
                else if (symbolsize == 5)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbol14x14;
                }
                else if (symbolsize == 6)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbol16x16;
                }
                else if (symbolsize == 7)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbol18x18;
                }
                else if (symbolsize == 8)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbol20x20;
                }
                else if (symbolsize == 9)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbol22x22;
                }
                else if (symbolsize == 10)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbol24x24;
                }
                else if (symbolsize == 11)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbol26x26;
                }
                else if (symbolsize == 12)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbol32x32;
                }
                else if (symbolsize == 13)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbol36x36;
                }
                else if (symbolsize == 14)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbol40x40;
                }
                else if (symbolsize == 15)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbol44x44;
                }
                else if (symbolsize == 16)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbol48x48;
                }
                else if (symbolsize == 17)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbol52x52;
                }
                else if (symbolsize == 18)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbol64x64;
                }
                else if (symbolsize == 19)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbol72x72;
                }
                else if (symbolsize == 20)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbol80x80;
                }
                else if (symbolsize == 21)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbol88x88;
                }
                else if (symbolsize == 22)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbol96x96;
                }
                else if (symbolsize == 23)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbol104x104;
                }
                else if (symbolsize == 24)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbol120x120;
                }
                else if (symbolsize == 25)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbol132x132;
                }
                else if (symbolsize == 26)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbol144x144;
                }
                else if (symbolsize == 27)
                {
                    // From here on the sizes are rectangular; for example, symbolsize 28 selects
                    // 8x32.
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbol8x18;
                }
                else if (symbolsize == 28)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbol8x32;
                }
                else if (symbolsize == 29)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbol12x26;
                }
                else if (symbolsize == 30)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbol12x36;
                }
                else if (symbolsize == 31)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbol16x36;
                }
                else if (symbolsize == 32)
                {
                    opt.SizeIdx = DataMatrix.net.DmtxSymbolSize.DmtxSymbol16x48;
                }
                opt.ForeColor = forecolor;
                opt.BackColor = backcolor;
                opt.MarginSize = 2;
                opt.ModuleSize = ModuleSize;
                // A module size of 0 or below is raised to 1, so the encoder gets at least one
                // pixel per module.
                if (opt.ModuleSize < 1)
                {
                    opt.ModuleSize = 1;
                }
                // srcbitmap is disposed below once it has been copied, so only the scaled copy
                // leaves this method.
                Bitmap srcbitmap = encoder.EncodeImage(barcodedata, opt);
                // Scaled sizes round to the nearest pixel: a 24-pixel symbol at outputscale 1.5
                // gives 36 + 0.5, truncated to 36, and 25 pixels give 37.5 + 0.5 = 38.
                int newwidth = (int)(srcbitmap.Width * outputscale + 0.5f);
                int newheight = (int)(srcbitmap.Height * outputscale + 0.5f);

                bitmap = new Bitmap(newwidth, newheight, PixelFormat.Format32bppArgb);
                // SetResolution only tags the bitmap with labelDPI; the pixel dimensions stay as
                // computed above.
                bitmap.SetResolution(labelDPI, labelDPI);
                Graphics bitmapGraphics = Graphics.FromImage(bitmap);
                // The canvas starts white, so any area the encoded image leaves transparent ends
                // up white, which the 250 threshold below then treats as background.
                bitmapGraphics.Clear(Color.White);
                // Nearest-neighbour sampling copies module pixels without blending, which keeps
                // edges sharp and avoids grey fringes that the brightness threshold would have to
                // classify.
                bitmapGraphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                Rectangle r = new Rectangle(0, 0, newwidth, newheight);
                bitmapGraphics.DrawImage(srcbitmap, r, 0, 0, srcbitmap.Width, srcbitmap.Height, GraphicsUnit.Pixel);
                bitmapGraphics.Dispose();
                srcbitmap.Dispose();
                if (OutTransparentTag)
                {
                    // The opaque intermediate is disposed after conversion; ToTransparentBitmap
                    // returns null on failure, and that null becomes this method's result.
                    Bitmap opaque = bitmap;
                    bitmap = ToTransparentBitmap(bitmap, labelDPI, 250);
                    opaque.Dispose();
                }
            }
            catch (Exception)
            {
                return null;
            }
            return bitmap;
        }

        /// <summary>
        /// Builds a QR bit matrix with ZXing, starting from QrVersion (0 or below lets ZXing
        /// choose) and moving to the next version whenever the data does not fit. The result is
        /// null once version 40 has failed or when any other error occurs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private BitMatrix EncodeQrCodeMatrix(string barcodedata, int QrVersion, int ErrorCorrectMode, int Terminator)
        {
            BitMatrix bitMatrix = null;
            while (true)
            {
                try
                {
                    BarcodeWriter barcodeWriter = new BarcodeWriter
                    {
                        Format = BarcodeFormat.QR_CODE
                    };
                    QrCodeEncodingOptions options = new QrCodeEncodingOptions();
                    if (QrVersion > 0)
                    {
                        options.QrVersion = QrVersion;
                    }
                    // Terminator 1 selects UTF-8 and any other value selects GB18030. With
                    // DisableECI set, no ECI designator is written, so a scanner has to assume the
                    // character set itself.
                    if (Terminator == 1)
                    {
                        options.CharacterSet = "UTF-8";
                    }
                    else
                    {
                        options.CharacterSet = "GB18030";
                    }
                    options.DisableECI = true;
                    // An ErrorCorrectMode outside 0 to 3 sets no level, so the writer's default
                    // applies.
                    if (ErrorCorrectMode == 0)
                    {
                        options.ErrorCorrection = ErrorCorrectionLevel.L;
                    }
                    else if (ErrorCorrectMode == 1)
                    {
                        options.ErrorCorrection = ErrorCorrectionLevel.M;
                    }
                    else if (ErrorCorrectMode == 2)
                    {
                        options.ErrorCorrection = ErrorCorrectionLevel.Q;
                    }
                    else if (ErrorCorrectMode == 3)
                    {
                        options.ErrorCorrection = ErrorCorrectionLevel.H;
                    }
                    // Margin 0 with a requested size of 1x1 makes ZXing return the matrix at its
                    // natural size, one cell per module, instead of enlarging it to a pixel size.
                    options.Margin = 0;
                    options.Width = 1;
                    options.Height = 1;
                    barcodeWriter.Options = options;
                    bitMatrix = barcodeWriter.Encode(barcodedata);
                    break;
                }
                catch (Exception ex)
                {
                    // The capacity error is recognised by its message text. For example, if
                    // QrVersion 5 is too small for the data, it goes to 6, then 7, and so on;
                    // after a failure at 40 the loop stops with null. With QrVersion 0, the first
                    // capacity failure moves to version 1. Any other exception ends the loop with
                    // null at once.
                    if (ex.Message.IndexOf("exceeds capacity for correction level") != -1)
                    {
                        QrVersion++;
                        if (QrVersion > 40)
                        {
                            bitMatrix = null;
                            break;
                        }
                        continue;
                    }
                    bitMatrix = null;
                    break;
                }
            }
            return bitMatrix;
        }

        /// <summary>
        /// Draws a PDF417 symbol from the bit rows of Pdf417Class, making each module barcodescale
        /// pixels wide and barcodeheight/CodeRows tall, then scales it and optionally clears
        /// near-white pixels like the Data Matrix path. As a side effect it writes the rows and
        /// columns Pdf417Class settled on back into CurrLab.pdf417_rows_auto and
        /// pdf417_columns_auto. Returns null on any exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Bitmap CreatePdf417Bitmap(string barcodedata, LabelObject CurrLab, float DPI, float outputscale, bool OutTransparentTag, Color forecolor, Color backcolor)
        {
            int PDF_Rows = CurrLab.pdf417_rows;
            int PDF_Cols = CurrLab.pdf417_columns;
            int PDF_ErrorLevel = CurrLab.errorcorrection;
            float PDF_height = CurrLab.barcodeheight;
            // The cast truncates, so a barcodescale of 2.7 gives 2 pixels per module and any value
            // below 1 gives 0.
            int PDF_barscale = (int)CurrLab.barcodescale;
            Bitmap bitmap = null;
            try
            {
                Pdf417Class p417 = new Pdf417Class();
                p417.setText(barcodedata);
                // Options starts at 128. Each of rows, columns and error level, when above 0, ORs
                // in its own bit (4, 2 and 16) and passes its value on; settings of 0 or below add
                // neither.
                p417.Options = 128;
                if (PDF_Rows > 0)
                {
                    p417.Options |= 4;
                    // The row count handed on is two more than pdf417_rows; for example, 10
                    // becomes 12.
                    p417.CodeRows = PDF_Rows + 2;
                }
                if (PDF_Cols > 0)
                {
                    p417.Options |= 2;
                    p417.CodeColumns = PDF_Cols;
                }
                if (PDF_ErrorLevel > 0)
                {
                    p417.Options |= 16;
                    p417.ErrorLevel = PDF_ErrorLevel;
                }
                // After paintCode, CodeRows, CodeColumns, BitColumns and OutBits are read as the
                // encoded result, so those reads must stay after this call.
                p417.paintCode();
                CurrLab.pdf417_rows_auto = p417.CodeRows;
                CurrLab.pdf417_columns_auto = p417.CodeColumns;
                // Bytes per bit row, rounded up: 69 bit columns give 68 / 8 + 1 = 9 bytes, and 64
                // give 63 / 8 + 1 = 8.
                int Bytes_Width = (p417.BitColumns - 1) / 8 + 1;
                sbyte[] bitmatrix = p417.OutBits;
                //计算模块的高度
                float Y_Module_Size = PDF_height * DPI / 25.4f / p417.CodeRows;
                //计算模块的宽度
                int width = p417.BitColumns * PDF_barscale;
                // Row height in pixels is the millimetre height converted at DPI and split over
                // CodeRows. For example, 10 mm at 203 DPI over 12 rows is 79.92 / 12 = 6.66 px,
                // and the height rounds 12 × 6.66 + 0.5 down to 80. Width is BitColumns times the
                // whole-pixel bar scale.
                int height = (int)(p417.CodeRows * Y_Module_Size + 0.5f);
                Bitmap srcbitmap = new Bitmap(width, height);
                Graphics bitmapGraphics = Graphics.FromImage(srcbitmap);
                bitmapGraphics.Clear(Color.White);
                // currRow starts at -1 because the first byte (i = 0) starts a row and raises it
                // to 0.
                int currRow = -1;
                int currColumn = 0;
                float blackXPox = 0;
                SolidBrush backBrush = new SolidBrush(backcolor), foreBrush = new SolidBrush(forecolor);
                for (int i = 0; i < bitmatrix.Length; i++)
                {
                    // A new bit row begins every Bytes_Width bytes, so the column count resets
                    // there.
                    if (i % Bytes_Width == 0)
                    {
                        currRow++;
                        currColumn = 0;
                    }
                    // Widening the sbyte keeps its sign, but that only sets bits above bit 7, so
                    // the masks 128 down to 1 still read the original byte; for example, -128
                    // becomes 0xFFFFFF80 and tests true for 128.
                    int currbyte = bitmatrix[i];
                    for (int j = 7; j >= 0; j--)
                    {
                        // The mask runs 128, 64, ... 1, so bits are read most significant first,
                        // from left to right.
                        int digit = (int)Math.Pow(2, j);
                        // A set bit is painted with backBrush and a clear bit with foreBrush; each
                        // cell is Y_Module_Size tall and sits at x = column × bar scale.
                        if ((currbyte & digit) != 0)
                        {
                            blackXPox = currColumn * PDF_barscale;
                            bitmapGraphics.FillRectangle(backBrush, blackXPox, currRow * Y_Module_Size, PDF_barscale, Y_Module_Size);
                        }
                        else
                        {
                            blackXPox = currColumn * PDF_barscale;
                            bitmapGraphics.FillRectangle(foreBrush, blackXPox, currRow * Y_Module_Size, PDF_barscale, Y_Module_Size);
                        }
                        currColumn++;
                        // Stopping at BitColumns skips the padding bits of a row's last byte: with
                        // 69 columns, the ninth byte yields only bits 7 to 3. The next byte then
                        // opens a new row through the modulus check.
                        if (currColumn == p417.BitColumns)
                        {
                            break;
                        }
                    }
                }
                backBrush.Dispose();
                foreBrush.Dispose();
                bitmapGraphics.Dispose();
                // Scaled the same way as the Data Matrix bitmap, rounding each side to the nearest
                // pixel.
                int newwidth = (int)(srcbitmap.Width * outputscale + 0.5f);
                int newheight = (int)(srcbitmap.Height * outputscale + 0.5f);
                bitmap = new Bitmap(newwidth, newheight);
                bitmap.SetResolution(DPI, DPI);
                bitmapGraphics = Graphics.FromImage(bitmap);
                bitmapGraphics.Clear(Color.White);
                bitmapGraphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                Rectangle r = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
                bitmapGraphics.DrawImage(srcbitmap, r, 0, 0, srcbitmap.Width, srcbitmap.Height, GraphicsUnit.Pixel);
                bitmapGraphics.Dispose();
                srcbitmap.Dispose();
                if (OutTransparentTag)
                {
                    Bitmap opaque = bitmap;
                    // The same hand-off as for Data Matrix: pixels with a weighted brightness of
                    // 250 or more become transparent.
                    bitmap = ToTransparentBitmap(bitmap, DPI, 250);
                    opaque.Dispose();
                }
            }
            catch (Exception)
            {
                return null;
            }
            return bitmap;
        }

        /// <summary>
        /// Decodes CurrLab.imagedata and resizes it by hscale and vscale or to a fixed millimetre
        /// size. It optionally clears near-white pixels, then draws the result on LabelGraphics at
        /// its millimetre position, rotated by direction. Any exception is swallowed, and nothing
        /// more is drawn.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DrawImageObject(Graphics LabelGraphics, PointF RealOffset, LabelObject CurrLab, float DPI, float objscale)
        {
            try
            {
                //图像像素坐标转换
                float LabelDPIscale = DPI / 25.4f * objscale;
                // Millimetres become pixels through DPI / 25.4 × objscale: an Xposition of 10 mm
                // at 203 DPI and objscale 1 gives 79.92 px, which is added to RealOffset.X.
                PointF RealLocation = new PointF(RealOffset.X + CurrLab.Xposition * LabelDPIscale, RealOffset.Y + CurrLab.Yposition * LabelDPIscale);

                Image srcimg = null;
                Bitmap newimg = null;
                // The stream is left open: GDI+ reads from it for as long as the image lives.
                srcimg = Image.FromStream(new MemoryStream(CurrLab.imagedata));
                float h, v;
                h = CurrLab.hscale;
                v = CurrLab.vscale;
                // A horizontal or vertical scale of 0 or below falls back to the shared
                // CurrLab.scale.
                if (h <= 0)
                    h = CurrLab.scale;
                if (v <= 0)
                    v = CurrLab.scale;
                // A 200 × 100 px image with h = 0.5, v = 1 and objscale 1 becomes 100 × 100 px.
                int width = (int)(srcimg.Width * h * objscale + 0.5f);
                int height = (int)(srcimg.Height * v * objscale + 0.5f);
                // When imagefixedsize is set, the millimetre size replaces the scaled one; for
                // example, 20 mm at 203 DPI is 159.84 + 0.5, truncated to 160 px.
                if (CurrLab.imagefixedsize)
                {
                    width = (int)(CurrLab.imagefixedwidth * LabelDPIscale + 0.5f);
                    height = (int)(CurrLab.imagefixedheight * LabelDPIscale + 0.5f);
                }
                newimg = new Bitmap(width, height, PixelFormat.Format32bppArgb);
                newimg.SetResolution(DPI, DPI);
                Graphics g = Graphics.FromImage(newimg);
                // White under the picture means transparent areas of the source come out white, so
                // they are cleared again if transparency is requested.
                g.Clear(Color.White);
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                Rectangle r = new Rectangle(0, 0, width, height);
                g.DrawImage(srcimg, r, 0, 0, srcimg.Width, srcimg.Height, GraphicsUnit.Pixel);
                g.Dispose();
                srcimg.Dispose();

                // Images use a lower cut-off of 240 than the 250 used by the barcode builders, so
                // light greys from 240 upward are cleared as well.
                if (CurrLab.transparent)
                {
                    Bitmap opaque = newimg;
                    newimg = ToTransparentBitmap(newimg, DPI, 240);
                    opaque.Dispose();
                }

                // The origin moves to the target point first, so the rotation turns the picture
                // about its top-left corner. Directions 1 to 7 map to 270, 180, 90, 315, 225, 135
                // and 45 degrees; any other value draws the picture unrotated.
                LabelGraphics.TranslateTransform(RealLocation.X, RealLocation.Y);
                if (CurrLab.direction == 1)
                    LabelGraphics.RotateTransform(270);
                else if (CurrLab.direction == 2)
                    LabelGraphics.RotateTransform(180);
                else if (CurrLab.direction == 3)
                    LabelGraphics.RotateTransform(90);
                else if (CurrLab.direction == 4)
                    LabelGraphics.RotateTransform(315);
                else if (CurrLab.direction == 5)
                    LabelGraphics.RotateTransform(225);
                else if (CurrLab.direction == 6)
                    LabelGraphics.RotateTransform(135);
                else if (CurrLab.direction == 7)
                    LabelGraphics.RotateTransform(45);
                else
                    LabelGraphics.RotateTransform(0);
                LabelGraphics.DrawImageUnscaled(newimg, 0, 0);
                // ResetTransform clears both the move and the rotation before the next object is
                // drawn, which also drops any transform LabelGraphics had on entry.
                LabelGraphics.ResetTransform();
                newimg.Dispose();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Copies srcbitmap into a new 32-bit ARGB bitmap, keeping each pixel's colour. Alpha is
        /// set to 255 where the pixel's weighted brightness is below grayscales and to 0 otherwise.
        /// It steps 4 bytes per pixel, so the source must be a 32-bit-per-pixel format, as the
        /// bitmaps built in this class are. Returns null on any exception; the caller still owns
        /// and disposes the source.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private unsafe Bitmap ToTransparentBitmap(Bitmap srcbitmap, float DPI, int grayscales)
        {
            try
            {
                Bitmap b = new Bitmap(srcbitmap.Width, srcbitmap.Height, PixelFormat.Format32bppArgb);
                b.SetResolution(DPI, DPI);
                BitmapData srcdata = srcbitmap.LockBits(new Rectangle(0, 0, srcbitmap.Width, srcbitmap.Height), ImageLockMode.ReadOnly, srcbitmap.PixelFormat);
                BitmapData bdata = b.LockBits(new Rectangle(0, 0, srcbitmap.Width, srcbitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, b.PixelFormat);
                byte* psrc = (byte*)srcdata.Scan0.ToPointer();
                byte* pbdata = (byte*)bdata.Scan0.ToPointer();
                for (int y = 0; y < srcdata.Height; y++)
                {
                    for (int x = 0; x < srcdata.Width; x++)
                    {
                        // Brightness is computed in blue-green-red byte order with weights 15, 75
                        // and 38, which add up to 128, so >> 7 divides by 128: white gives 255,
                        // pure red gives 255 × 38 >> 7 = 75, and black gives 0.
                        int avg = ((psrc[2] * 38 + psrc[1] * 75 + psrc[0] * 15) >> 7);
                        pbdata[0] = psrc[0];
                        pbdata[1] = psrc[1];
                        pbdata[2] = psrc[2];
                        // The source alpha is ignored; for example, a grey of 245 stays opaque at
                        // threshold 250 but is cleared at 240.
                        if (avg < grayscales)
                        {
                            pbdata[3] = 255;
                        }
                        else
                        {
                            pbdata[3] = 0;
                        }
                        psrc += 4;
                        pbdata += 4;
                    }
                    // Skips any padding between the end of a row's pixels and the start of the
                    // next row, as given by Stride.
                    psrc += (srcdata.Stride - srcdata.Width * 4);
                    pbdata += (bdata.Stride - bdata.Width * 4);
                }
                b.UnlockBits(bdata);
                srcbitmap.UnlockBits(srcdata);
                return b;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Draws nothing when the path could not be built; the using block disposes the path either
        /// way.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DrawRoundedRectangle(Graphics g, Pen pen, RectangleF rect, int cornerRadius)
        {
            using (System.Drawing.Drawing2D.GraphicsPath gp = CreateRoundedRectanglePath(rect, cornerRadius))
            {
                if (gp != null)
                    g.DrawPath(pen, gp);
            }
        }

        /// <summary>
        /// Fill counterpart of DrawRoundedRectangle, with the same null check on the path.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void FillRoundedRectangle(Graphics g, Brush brush, RectangleF rect, int cornerRadius)
        {
            using (System.Drawing.Drawing2D.GraphicsPath gp = CreateRoundedRectanglePath(rect, cornerRadius))
            {
                if (gp != null)
                    g.FillPath(brush, gp);
            }
        }

        /// <summary>
        /// Builds a closed outline with a rounded arc at each of the four corners. The radius is
        /// capped at one third of the shorter side: a 30 × 12 rectangle with cornerRadius 6 gets a
        /// radius of 4, so each corner arc spans an 8 × 8 box. Returns null if building the path
        /// throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal GraphicsPath CreateRoundedRectanglePath(RectangleF rect, int cornerRadius)
        {
            try
            {
                float rectW = rect.Width;
                float rectH = rect.Height;
                float minEdge = (rectW > rectH ? rectH : rectW) / 3F;
                float edgeRadius = cornerRadius < minEdge ? cornerRadius : minEdge;
                GraphicsPath gp = new GraphicsPath();
                // Each corner arc sweeps 90 degrees clockwise, starting at 180 for the top-left,
                // 270 for the top-right, 0 for the bottom-right and 90 for the bottom-left.
                // GraphicsPath links each new segment to the end of the previous one, so the
                // outline stays continuous, and CloseFigure joins the last edge back to the first
                // arc.
                gp.AddArc(rect.X, rect.Y, edgeRadius * 2, edgeRadius * 2, 180, 90);//左上角圆
                gp.AddLine(rect.X + edgeRadius, rect.Y, rect.Right - edgeRadius * 2, rect.Y);
                gp.AddArc(rect.X + rect.Width - edgeRadius * 2, rect.Y, edgeRadius * 2, edgeRadius * 2, 270, 90);//右上角圆
                gp.AddLine(rect.Right, rect.Y + edgeRadius * 2, rect.Right, rect.Y + rect.Height - edgeRadius * 2);
                gp.AddArc(rect.X + rect.Width - edgeRadius * 2, rect.Y + rect.Height - edgeRadius * 2, edgeRadius * 2, edgeRadius * 2, 0, 90);//右下角圆
                gp.AddLine(rect.Right - edgeRadius * 2, rect.Bottom, rect.X + edgeRadius * 2, rect.Bottom);
                gp.AddArc(rect.X, rect.Bottom - edgeRadius * 2, edgeRadius * 2, edgeRadius * 2, 90, 90);//左下角圆
                gp.AddLine(rect.X, rect.Bottom - edgeRadius * 2, rect.X, rect.Y + edgeRadius * 2);
                gp.CloseFigure();
                return gp;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Asks the printer at printernetip for its status over TCP port 59100 by sending a
        /// StringTable text and reading one reply byte. A digit character is returned as its number
        /// ('3' gives 3), and any other byte as its raw value ('A' gives 65). -501 means
        /// hostAddress is not yet set (see FindFreePort), -502 means there is no printer address,
        /// -503 means no reply byte arrived, and -504 covers any exception, such as an unparsable
        /// address, a refused connection or the 10-second receive timeout.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int GetPrinterStatusbyNet(ZMPrinter thiszmprinter)
        {
            if (string.IsNullOrEmpty(hostAddress))
            {
                return -501;
            }

            if (string.IsNullOrEmpty(thiszmprinter.printernetip))
            {
                return -502;
            }

            Socket client_socket = null;
            try
            {
                IPAddress ip = IPAddress.Parse(thiszmprinter.printernetip);
                // The port is fixed here; printernetport is not consulted.
                int port = 59100;
                IPEndPoint ip_point = new IPEndPoint(ip, port);
                client_socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                //10秒超时时间
                client_socket.ReceiveTimeout = 10000;
                client_socket.SendBufferSize = 1024;
                client_socket.Connect(ip_point);
                // The request text comes from StringTable entry 31536 and is sent as UTF-8.
                string sendmsg = StringTable.StringTable.Get(31536);
                client_socket.Send(Encoding.UTF8.GetBytes(sendmsg));
                // Only one byte of the reply is read; a closed connection reads none.
                byte[] recdata = new byte[1];
                int received = client_socket.Receive(recdata, recdata.Length, SocketFlags.None);
                client_socket.Shutdown(SocketShutdown.Both);
                client_socket.Close();
                // received is 0 when the peer closed without sending, which gives an empty string
                // and -503.
                string recStr = System.Text.Encoding.ASCII.GetString(recdata, 0, received);
                if (!string.IsNullOrEmpty(recStr))
                {
                    try
                    {
                        return int.Parse(recStr);
                    }
                    catch
                    {
                        return recdata[0];
                    }
                }
                else
                {
                    return -503;
                }
            }
            catch (Exception)
            {
                // The socket may already be open when the exception occurs, so it is closed here
                // as well.
                client_socket?.Close();
                return -504;
            }
        }

        /// <summary>
        /// 获得指定域名的网络接口
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetLocalIpAddress(string IApara)
        {
            string strRET = "";
            string ipdomain = IApara.Substring(0, IApara.LastIndexOf(".") + 1);
            try
            {
                List<string> addlist = new List<string>();
                // Resolves this machine's own host name to list its addresses; IPv6 entries are
                // passed over.
                IPHostEntry ipHost = Dns.GetHostEntry(Dns.GetHostName());
                for (int i = 0; i < ipHost.AddressList.Length; i++)
                {
                    if (ipHost.AddressList[i].AddressFamily == AddressFamily.InterNetwork)
                    {
                        addlist.Add(ipHost.AddressList[i].ToString());
                        if (ipHost.AddressList[i].ToString().StartsWith(ipdomain))
                        {
                            strRET = ipHost.AddressList[i].ToString();
                            break;
                        }
                    }
                }
                if (string.IsNullOrEmpty(strRET) && addlist.Count > 0)
                {
                    strRET = addlist[0];
                }
            }
            catch
            {
            }
            return strRET;
        }
        /// <summary>
        /// 检查指定的端口是否被占用
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsPortInUse(int thisport)
        {
            // Only active TCP listeners are checked, so a port held by UDP or by an outgoing
            // connection counts as free; an error while querying gives false.
            bool RetResult = false;
            try
            {
                IPGlobalProperties iproperties = IPGlobalProperties.GetIPGlobalProperties();
                IPEndPoint[] netps = iproperties.GetActiveTcpListeners();
                foreach (IPEndPoint p in netps)
                {
                    if (p.Port == thisport)
                    {
                        RetResult = true;
                        break;
                    }
                }
            }
            catch
            {
            }
            return RetResult;
        }

        /// <summary>
        /// Sets up hostAddress and listenPort only on a call that finds hostAddress empty;
        /// otherwise it returns true without checking again. listenPort climbs from its current
        /// value to the first port with no TCP listener (9000 busy and 9001 free leaves 9001), and
        /// the climb persists in the shared field. It fails when no local address is found, which
        /// leaves hostAddress empty so a later call retries, or when the search passes 65535.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool FindFreePort(ZMPrinter CurrentZmPrinter)
        {
            if (string.IsNullOrEmpty(hostAddress))
            {
                hostAddress = GetLocalIpAddress(CurrentZmPrinter.printernetip);

                if (string.IsNullOrEmpty(hostAddress))
                    return false;

                while (IsPortInUse(listenPort))
                {
                    listenPort++;
                    if (listenPort > 65535)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Blocks the calling thread for the time a label of labelheight millimetres takes to feed,
        /// treating printSpeed as inches per second, plus 100 ms. With 75 mm at speed 4, that is
        /// 75000 / 101.6 = 738 ms, so it sleeps 838 ms; a height or speed of 0 or below gives a
        /// sleep of 200 ms.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void WaitForLabelFeed(ZMPrinter CurrentZmPrinter, ZMLabel CurrentZmLabel)
        {
            int ms = 100;
            if (CurrentZmLabel.labelheight > 0 && CurrentZmPrinter.printSpeed > 0)
                ms = (int)(CurrentZmLabel.labelheight * 1000.0f / (CurrentZmPrinter.printSpeed * 25.4f) + 0.5f);
            Thread.Sleep(ms + 100);
        }
    }
}
