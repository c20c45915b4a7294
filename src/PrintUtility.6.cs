/*
 * Draws one barcode object, with its optional caption, onto a GDI+ surface and records its printed
 * width back on the object. DrawBarcodeLabel takes the object's data from its linked sources, or
 * failing that from its own stored data, and encodes it in one of three ways. QR codes become a
 * ZXing bit matrix, PDF417 and Data Matrix become bitmaps from helper methods, and linear
 * symbologies become a string of '1'/'0' modules from ZMBarLib. It then formats the caption, sizes
 * a content box that holds the bars and the text, moves and rotates the surface to the object's
 * anchor, and paints the background, the modules and the caption. The class's stringFormat and the
 * Graphics transform are shared with the rest of the class, and this method ends by resetting the
 * transform to identity on both the normal path and the failure path.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using ZXing.Common;
using ZXing;
using System.Runtime.CompilerServices;
namespace LabelPrinter
{
    public partial class PrintUtility
    {
        /// <summary>
        /// Stops the JIT from inlining this method. All millimetre settings on the object are
        /// turned into device units through editX. Every early return happens before any transform
        /// is set, so those paths leave g as it was.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawBarcodeLabel(Graphics g, PointF pt, List<LabelObject> labelObjects, LabelObject o, float dpiRate)
        {
            try
            {
                // The linked data sources take priority, and the object's own objectdata is only
                // the fallback when they yield nothing.
                string labelData = GetDataFromSource(labelObjects, o.datachild_IDs, o.Variables);
                
                if (string.IsNullOrEmpty(labelData))
                {
                    labelData = o.objectdata;
                    if (string.IsNullOrEmpty(labelData))
                    {
                        // With no data from either place nothing is drawn, and barcodeWidth and
                        // barcodetextWidth are not updated.
                        return;
                    }
                }
                // Horizontal DPI of the target surface. It drives the millimetre conversion and is
                // also passed to the 2D bitmap helpers.
                float px = g.DpiX;
                // Size of one module in device units; for example barcodescale 2 with dpiRate 1.5
                // gives 3 units per bar or QR cell.
                float barscale = o.barcodescale * dpiRate;
                bool transparent = o.transparent;
                Color fcColor = Color.Black;
                Color bgcolor = Color.White;                
                int fgcolorInt = fcColor.ToArgb();
                if (fgcolorInt == 0 || fgcolorInt == -1)
                {
                    fcColor = Color.Black;
                }
                // Inverted mode swaps the two colours and forces an opaque fill, because light
                // modules drawn with no dark background behind them would not show.
                if (o.blackbackground)
                {
                    Color bg = fcColor;
                    fcColor = bgcolor;
                    bgcolor = bg;
                    transparent = false;
                }
                Bitmap barbitmap = null;
                BitMatrix qrcodeBitmatrix = null;
                string barData = "";
                // The kind is matched by substring, and the tests run in this order, so any kind
                // that contains "QrCode", "PDF417" or "Matrix" takes a 2D path before the linear
                // table below.
                if (o.barcodekind.IndexOf("QrCode") != -1)
                {
                    // A QR result leaves barbitmap null. Its matrix is drawn later as one
                    // barscale-sized square per cell.
                    qrcodeBitmatrix = EncodeQrCodeMatrix(labelData, o.qrversion, o.errorcorrection, o.charencoding);
                }
                else if (o.barcodekind.IndexOf("PDF417") != -1)
                {
                    // The helper returns a finished bitmap already sized in pixels; a null result
                    // means encoding failed and nothing is drawn.
                    barbitmap = CreatePdf417Bitmap(labelData, o, px, dpiRate, transparent, fcColor, bgcolor);
                    if (barbitmap == null)
                    {
                        return;
                    }
                }
                else if (o.barcodekind.IndexOf("Matrix") != -1)
                {
                    // Data Matrix gets the module scale truncated to an integer, so a scale of 2.7
                    // is passed as 2.
                    barbitmap = CreateDataMatrixBitmap(labelData, (int)o.barcodescale, o.errorcorrection, o.datamatrixShape, px, dpiRate, transparent, fcColor, bgcolor);
                    if (barbitmap == null)
                    {
                        return;
                    }
                }
                else
                {
                    // Slashes and backslashes are stripped only when a forward slash is present:
                    // "A/B\C" becomes "ABC", while "A\B" is left unchanged.
                    if (labelData.IndexOf("/") != -1)
                    {
                        labelData = labelData.Replace("\\", "").Replace("/", "");
                    }

                    ZMBarLib.Barcode zMBarLib=new ZMBarLib.Barcode();
                    ZMBarLib.TYPE codeType = ZMBarLib.TYPE.UNSPECIFIED;
                    // Exact string match on the kind. "UPC-A Alt" encodes the same as "UPC-A", and
                    // any kind not listed returns without drawing.
                    switch (o.barcodekind)
                    {
                        case "UPC-A":
                            codeType = ZMBarLib.TYPE.UPCA;
                            break;
                        case "UPC-A Alt":
                            codeType = ZMBarLib.TYPE.UPCA;
                            break;
                        case "UPC-E":
                            codeType = ZMBarLib.TYPE.UPCE;
                            break;
                        case "UPC(2)":
                            codeType = ZMBarLib.TYPE.UPC_SUPPLEMENTAL_2DIGIT;
                            break;
                        case "UPC(5)":
                            codeType = ZMBarLib.TYPE.UPC_SUPPLEMENTAL_5DIGIT;
                            break;
                        case "EAN-13":
                            codeType = ZMBarLib.TYPE.EAN13;
                            break;
                        case "JAN-13":
                            codeType = ZMBarLib.TYPE.JAN13;
                            break;
                        case "EAN-8":
                            codeType = ZMBarLib.TYPE.EAN8;
                            break;
                        case "ITF-14":
                            codeType = ZMBarLib.TYPE.ITF14;
                            break;
                        case "Codabar":
                            codeType = ZMBarLib.TYPE.Codabar;
                            break;
                        case "PostNet":
                            codeType = ZMBarLib.TYPE.PostNet;
                            break;
                        case "BOOKLAND":
                            codeType = ZMBarLib.TYPE.BOOKLAND;
                            break;
                        case "Code11":
                            codeType = ZMBarLib.TYPE.CODE11;
                            break;
                        case "Code39":
                            codeType = ZMBarLib.TYPE.CODE39;
                            break;
                        case "Code39 Extended":
                            codeType = ZMBarLib.TYPE.CODE39Extended;
                            break;
                        case "Code93":
                            codeType = ZMBarLib.TYPE.CODE93;
                            break;
                        case "Logmars":
                            codeType = ZMBarLib.TYPE.LOGMARS;
                            break;
                        case "MSI":
                            codeType = ZMBarLib.TYPE.MSI_Mod10;
                            break;
                        case "Interleaved 2 of 5":
                            codeType = ZMBarLib.TYPE.Interleaved2of5;
                            break;
                        case "Industrial 2 of 5":
                            codeType = ZMBarLib.TYPE.Industrial2of5;
                            break;
                        case "Standard 2 of 5":
                            codeType = ZMBarLib.TYPE.Standard2of5;
                            break;
                        case "Code128 Auto":
                            codeType = ZMBarLib.TYPE.CODE128;
                            break;
                        case "Code128 A":
                            codeType = ZMBarLib.TYPE.CODE128A;
                            break;
                        case "Code128 B":
                            codeType = ZMBarLib.TYPE.CODE128B;
                            break;
                        case "Code128 C":
                            codeType = ZMBarLib.TYPE.CODE128C;
                            break;
                        case "EAN128 Auto":
                            codeType = ZMBarLib.TYPE.EAN128;
                            break;
                        case "EAN128 A":
                            codeType = ZMBarLib.TYPE.EAN128A;
                            break;
                        case "EAN128 B":
                            codeType = ZMBarLib.TYPE.EAN128B;
                            break;
                        case "EAN128 C":
                            codeType = ZMBarLib.TYPE.EAN128C;
                            break;
                        default:
                            return;
                    }

                    try
                    {
                        if (codeType != ZMBarLib.TYPE.UNSPECIFIED)
                        {
                            // The ratio and checksum settings are read from the Code39 fields but
                            // are applied to every linear type.
                            zMBarLib.Widthratio = o.code39widthratio;
                            zMBarLib.NeedCheckSum = o.code39startchar;
                            zMBarLib.IncludeLabel = false;

                            // Code 128 code set A has no lower-case letters, so the data is
                            // upper-cased before it is encoded.
                            if (codeType == ZMBarLib.TYPE.CODE128A || codeType == ZMBarLib.TYPE.EAN128A)
                            {
                                labelData = labelData.ToUpper();
                            }

                            // EncodedValue is read as one character per module. RawData replaces
                            // labelData, so the caption and the EAN/UPC digit slicing below use
                            // the encoder's version of the data.
                            zMBarLib.Encode2String(codeType, labelData);
                            barData = zMBarLib.EncodedValue;
                            labelData = zMBarLib.RawData;
                        }
                    }
                    catch (Exception)
                    {
                        // Encoder exceptions are swallowed and the object is simply not drawn.
                        return;
                    }
                    if (barData.Length == 0)
                    {
                        return;
                    }
                }
            
                // Only the generic caption path uses text. The EAN-13, EAN-8 and UPC branches draw
                // digits from labelData, so the case, star and template changes below do not reach
                // them.
                string text = labelData;

                // This also matches "Code39 Extended", which keeps its lower case. When
                // code39startchar is set, the input "abc" is shown as "*ABC*".
                if (o.barcodekind.IndexOf("Code39") != -1)
                {
                    if (o.barcodekind.IndexOf("Extended") == -1)
                    {
                        text = text.ToUpper();
                    }
                    if (o.code39startchar)
                    {
                        text = "*" + text + "*";
                    }
                }
                // Template formatting is best effort. Any exception is swallowed and the caption
                // keeps whatever value it held at that point.
                if (o.textusetemplate)
                {
                    try
                    {
                        string convertText = "";
                        string texttemplate = o.texttemplate;
                        if (texttemplate.Length > 0)
                        {
                            // A template starting with "$" is used as a .NET numeric format after
                            // the text is parsed as a double; "$0.00" applied to "12.5" gives
                            // "$12.50". Text that is not numeric throws, and the caption stays
                            // unformatted.
                            if (texttemplate.StartsWith("$"))
                            {
                                convertText = System.Convert.ToDouble(text).ToString(texttemplate);
                                text = convertText;
                            }
                            else if (texttemplate.IndexOf("0") == -1 && texttemplate.IndexOf("#") == -1)
                            {
                                convertText = texttemplate + text;
                                text = convertText;
                            }
                            else
                            {
                                // Mask mode reads the template left to right. Each '0' takes the
                                // next character, '#' takes everything left, and any other
                                // character is copied as-is. "00-#" with "12345" gives "12-345".
                                // Characters that the mask never consumes are dropped: "0-0" with
                                // "123" gives "1-2".
                                for (int n = 0; n < texttemplate.Length; n++)
                                {
                                    string s = texttemplate.Substring(n, 1);
                                    if (string.Compare(s, "0") == 0)
                                    {
                                        if (text.Length > 0)
                                        {
                                            convertText = convertText + text.Substring(0, 1);
                                            if (text.Length > 1)
                                            {
                                                text = text.Substring(1);
                                            }
                                            else
                                            {
                                                text = "";
                                            }
                                        }
                                    }
                                    else if (string.Compare(s, "#") == 0)
                                    {
                                        if (text.Length > 0)
                                        {
                                            convertText = convertText + text;
                                            text = "";
                                        }
                                    }
                                    else
                                    {
                                        convertText = convertText + s;
                                    }
                                }
                                text = convertText;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                // Device units per millimetre; at 300 DPI with dpiRate 1 this is about 11.81.
                // Positions, heights, gaps and offsets on the object are all scaled by it, on both
                // axes.
                float editX = (px / 25.4f) * dpiRate;
                PointF contentMargin = new PointF();
                PointF textMargin = new PointF();
                float contentWidth = 0;
                float contentHeight = 0;
                float barWidth = 0;
                // This is the linear bar height. The 2D branch below overwrites it with the
                // symbol's own height.
                float barLength = o.barcodeheight * editX;
                float textWidthOrg = 0;
                float textWidthOrgall = 0;
                float textHeightOrg = 0;
                Font textFont1 = null;
                float chargap = o.chargap * editX;

                // For 2D codes the symbol size comes from the result: matrix cells times barscale
                // for QR, or the bitmap's pixel size for PDF417 and Data Matrix.
                if (o.barcodekind.IndexOf("QrCode") != -1 || barbitmap != null)
                {
                    if (qrcodeBitmatrix != null)
                    {
                        barWidth = qrcodeBitmatrix.Width * barscale;
                        barLength = qrcodeBitmatrix.Height * barscale;

                    }
                    else if (barbitmap != null)
                    {
                        barWidth = barbitmap.Width;
                        barLength = barbitmap.Height;
                    }

                }
                else
                {

                    
                    // Linear width is one barscale per module character; for example 95 modules at
                    // scale 3 gives 285 units.
                    char[] barDataChar = barData.ToCharArray();
                    
                    float realBarWidth = 0;
                    for (int n = 0; n != barDataChar.Length; n++)
                    {
                        realBarWidth = realBarWidth + barscale;
                    }
                    barWidth = realBarWidth;

                }
                // Text position 2 means no caption: no font is created and the content box is only
                // the symbol. Position 0 puts the caption below and 1 puts it above.
                if (o.textposition != 2)
                {
                    try
                    {
                        // fontstyle 0 to 4 selects Regular, Bold, Italic, Bold Italic and
                        // Underline, each sized by fontsize times dpiRate.
                        if (o.fontstyle == 0)
                        {
                            textFont1 = CreateFont(o.textfont, o.fontsize * dpiRate, FontStyle.Regular);
                        }
                        else if (o.fontstyle == 1)
                        {
                            textFont1 = CreateFont(o.textfont, o.fontsize * dpiRate, FontStyle.Bold);
                        }
                        else if (o.fontstyle == 2)
                        {
                            textFont1 = CreateFont(o.textfont, o.fontsize * dpiRate, FontStyle.Italic);
                        }
                        else if (o.fontstyle == 3)
                        {
                            textFont1 = CreateFont(o.textfont, o.fontsize * dpiRate, FontStyle.Bold | FontStyle.Italic);
                        }
                        else if (o.fontstyle == 4)
                        {
                            textFont1 = CreateFont(o.textfont, o.fontsize * dpiRate, FontStyle.Underline);
                        }

                    }
                    catch
                    {
                        // If CreateFont throws, the caption falls back to regular Arial at the
                        // same size.
                        textFont1 = CreateFont("Arial", o.fontsize * dpiRate, FontStyle.Regular);
                    }

                    
                    // Measured with the class's shared stringFormat, so the measurement matches
                    // the DrawString calls later on.
                    SizeF textFontSize = g.MeasureString(text, textFont1, 0, stringFormat);
                    float textWidth = textFontSize.Width;
                    float textHeight = textFontSize.Height;

                    // Align 3 stretches the caption across the bar by deriving the gap: a 300-unit
                    // bar with 240 units of 7-character text gives a gap of 10 units between
                    // characters.
                    if (o.textalign == 3)
                    {
                        chargap = (barWidth - textWidth) / (text.Length - 1);
                    }
                    // Gaps fall only between characters, so n characters add n-1 gaps to the
                    // measured width.
                    float textWidthchargap = (text.Length - 1) * chargap;

                    textWidthOrg = textWidth + textWidthchargap;

                    textHeightOrg = textHeight;
                    // Despite its name, this holds the vertical offset between the bars and the
                    // caption, in device units.
                    textWidthOrgall = o.textoffset * editX;
                    // The content box is as wide as the wider of the bars and the caption; the
                    // background fill and the alignment use this width.
                    if (barWidth > textWidthOrg)
                    {
                        contentWidth = barWidth;
                    }
                    else
                    {
                        contentWidth = textWidthOrg;

                    }
                    contentHeight = barLength + textWidthOrgall + textHeightOrg;
                }
                else
                {
                    contentWidth = barWidth;
                    contentHeight = barLength;
                }
                // For EAN-13 the box is held to the bar width. Its digits are placed at fixed
                // module positions rather than centred, so no centring margin is wanted.
                if (o.barcodekind.IndexOf("EAN-13") != -1)
                {
                    contentWidth = barWidth;
                    textWidthOrg = barWidth;

                }
                // The object's millimetre position is added to the page origin pt. The Y position
                // is also scaled with the horizontal-DPI factor.
                PointF drawPoint = new PointF((pt.X + o.Xposition * editX), (pt.Y + o.Yposition * editX));
                // Caption below: a caption wider than the bars pushes the bars right by half the
                // difference (320 against 300 gives 10). Otherwise textalign places the caption
                // left (0), right (1) or centred.
                if (o.textposition == 0)
                {

                    if (textWidthOrg > barWidth)
                    {
                        contentMargin.X = (textWidthOrg - barWidth) / 2f;
                        contentMargin.Y = 0;
                        textMargin.X = (float)0;
                        textMargin.Y = barLength + textWidthOrgall;
                    }
                    else
                    {
                        contentMargin.X = (float)0;
                        contentMargin.Y = 0;
                        if (o.textalign == 0)
                        {
                            textMargin.X = (float)0;
                            textMargin.Y = barLength + textWidthOrgall;
                        }
                        else if (o.textalign == 1)
                        {
                            textMargin.X = barWidth - textWidthOrg;
                            textMargin.Y = barLength + textWidthOrgall;
                        }
                        else
                        {
                            textMargin.X = (barWidth - textWidthOrg) / 2f;
                            textMargin.Y = barLength + textWidthOrgall;
                        }

                    }
                }
                else if (o.textposition == 1)
                {
                    // Caption above: the bars are pushed down by the caption height plus the
                    // offset, and the caption sits at the top of the box.
                    if (textWidthOrg < barWidth)
                    {
                        contentMargin.X = (float)0;
                        contentMargin.Y = textHeightOrg + textWidthOrgall;
                        if (o.textalign == 0)
                        {
                            textMargin.X = (float)0;
                            textMargin.Y = (float)0;
                        }
                        else if (o.textalign == 1)
                        {
                            textMargin.X = barWidth - textWidthOrg;
                            textMargin.Y = (float)0;
                        }
                        else
                        {
                            textMargin.X = (barWidth - textWidthOrg) / 2f;
                            textMargin.Y = (float)0;
                        }
                    }
                    else
                    {
                        contentMargin.X = (textWidthOrg - barWidth) / 2f;
                        contentMargin.Y = textHeightOrg + textWidthOrgall;
                        textMargin.X = (float)0;
                        textMargin.Y = (float)0;
                    }

                }
                else
                {
                    // With no caption, textMargin stays at zero and is never used.
                    contentMargin.X = (float)0;
                    contentMargin.Y = (float)0;

                }
                // The origin moves to the anchor first, so each rotation below turns the object
                // about its own anchor point.
                g.TranslateTransform(drawPoint.X, drawPoint.Y);
                // GDI+ angles run clockwise on the y-down page: direction 3 turns a quarter
                // clockwise, 1 a quarter counter-clockwise, 2 turns it upside down, and 4 to 7 are
                // the diagonals.
                if (o.direction == 1)
                {
                    g.RotateTransform(270); //Or -90
                }
                else if (o.direction == 2)
                {
                    g.RotateTransform(180);
                }
                else if (o.direction == 3)
                {
                    g.RotateTransform(90);
                }
                else if (o.direction == 4)
                {
                    g.RotateTransform(315);
                }
                else if (o.direction == 5)
                {
                    g.RotateTransform(225);
                }
                else if (o.direction == 6)
                {
                    g.RotateTransform(135);
                }
                else if (o.direction == 7)
                {
                    g.RotateTransform(45);
                }
                else
                {
                    g.RotateTransform(0);
                }
                PointF drawPoint2 = new PointF();
                // Align 1 centres the content box on the anchor and 2 right-aligns it. The shift
                // is made after rotating, so it runs along the rotated x axis.
                if (o.barcodealign == 1)
                {
                    drawPoint2.X = -contentWidth / 2;
                }
                if (o.barcodealign == 2)
                {
                    drawPoint2.X = -contentWidth;
                }
                drawPoint2.Y = 0;
                g.TranslateTransform(drawPoint2.X, drawPoint2.Y);
                // One brush of each colour serves every module and caption character.
                SolidBrush fcBrush = new SolidBrush(fcColor), bgBrush = new SolidBrush(bgcolor);
                // The fill covers the whole content box, bars and caption together, unless
                // transparent is set.
                if (!transparent)
                {
                    g.FillRectangle(bgBrush, new RectangleF(0, 0, contentWidth, contentHeight));
                }
                // Shifts into the bar area. The shift is undone before the caption is drawn, so
                // caption coordinates stay relative to the content box.
                g.TranslateTransform(contentMargin.X, contentMargin.Y);
                if (o.barcodekind.IndexOf("QrCode") != -1 || barbitmap != null)
                {
                    if (qrcodeBitmatrix != null)
                    {
                        // Each set cell is painted as a dark square of barscale. Unset cells are
                        // painted only when the object is opaque.
                        for (int yy = 0; yy < qrcodeBitmatrix.Height; yy++)
                        {
                            for (int xx = 0; xx < qrcodeBitmatrix.Width; xx++)
                            {
                                float posX = xx * barscale;
                                float posY = (yy) * barscale;
                                if (qrcodeBitmatrix[xx, yy])
                                {
                                    g.FillRectangle(fcBrush, new RectangleF(posX, posY, barscale, barscale));
                                }
                                else
                                {
                                    if (!transparent)
                                    {
                                        g.FillRectangle(bgBrush, new RectangleF(posX, posY, barscale, barscale));
                                    }
                                }

                            }
                        }
                    }
                    else if (barbitmap != null)
                    {
                        // The bitmap helpers already applied colours and transparency, so it is
                        // placed once at the content origin.
                        g.DrawImage(barbitmap, new System.Drawing.Point(0, 0));
                    }
                }
                else
                {
                    // Each module character is one column of barscale width. A '1' is dark; any
                    // other character is background.
                    char[] barDataChar = barData.ToCharArray();
                    float drawGapWidth = 0;
                    float barAreaHeight = barLength;
                    for (int j = 0; j != barDataChar.Length; j++)
                    {
                        // With an EAN-13 caption, the six listed module positions are drawn half a
                        // caption height taller, reaching into the caption band.
                        if (o.barcodekind.IndexOf("EAN-13") != -1 && o.textposition != 2)
                        {
                            switch (j)
                            {
                                case 11:
                                case 13:
                                case 57:
                                case 59:
                                case 103:
                                case 105:
                                    barAreaHeight = barLength + textHeightOrg / 2;
                                    break;
                                default:
                                    barAreaHeight = barLength;
                                    break;

                            }
                            if (barDataChar[j] == '1')
                            {
                                if (o.textposition == 0)
                                {
                                    // Caption below: the columns grow downward from y 0, so the
                                    // taller modules reach into the text area under the bars.
                                    g.FillRectangle(fcBrush, new RectangleF(drawGapWidth, 0, barscale, barAreaHeight));
                                }
                                else if (o.textposition == 1)
                                {
                                    // Caption above: the columns are bottom-aligned at barLength,
                                    // so the taller modules start half a caption height above the
                                    // bars.
                                    g.FillRectangle(fcBrush, new RectangleF(drawGapWidth, (barLength - barAreaHeight), barscale, barAreaHeight));
                                }

                            }
                            else
                            {
                                if (!transparent)
                                {
                                    if (o.textposition == 0)
                                    {
                                        g.FillRectangle(bgBrush, new RectangleF(drawGapWidth, 0, barscale, barAreaHeight));
                                    }
                                    else if (o.textposition == 1)
                                    {
                                        g.FillRectangle(bgBrush, new RectangleF(drawGapWidth, (barLength - barAreaHeight), barscale, barAreaHeight));
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (barDataChar[j] == '1')
                            {
                                g.FillRectangle(fcBrush, new RectangleF(drawGapWidth, 0, barscale, barAreaHeight));
                            }
                            else
                            {
                                if (!transparent)
                                {
                                    g.FillRectangle(bgBrush, new RectangleF(drawGapWidth, 0, barscale, barAreaHeight));
                                }
                            }

                        }
                        // The x position advances by one module whether or not a column was
                        // painted, so transparent gaps keep their width.
                        drawGapWidth = drawGapWidth + barscale;
                    }
                }
                g.TranslateTransform(-contentMargin.X, -contentMargin.Y);
                if (o.textposition != 2)
                {
                    // EAN-13 caption: the first digit sits at x 0, digits 2 to 7 are spread over
                    // 42 modules starting at module 15, and digits 8 to 13 over 42 modules
                    // starting at module 61. RawData shorter than 13 characters throws here, and
                    // the outer catch resets the transform, so the bars are drawn but the caption
                    // is not.
                    if (o.barcodekind.IndexOf("EAN-13") != -1)
                    {
                        float drawGapCharWidth = 0;
                        float drawTextPosY = 0;
                        if (o.textposition == 0)
                        {
                            drawTextPosY = barLength + textWidthOrgall;
                        }
                        else if (o.textposition == 1)
                        {
                            // A caption above the bars is drawn at a fixed y of 3 device units
                            // rather than from textMargin.
                            drawTextPosY = 3;
                        }
                        g.DrawString(labelData.Substring(0, 1), textFont1, fcBrush, 0, drawTextPosY, stringFormat);
                        drawGapCharWidth = 15 * barscale;
                        float textWidthSum = 0;
                        char[] textSplitChar = labelData.Substring(1, 6).ToCharArray();
                        foreach (char textC in textSplitChar)
                        {
                            SizeF textFontSizeSplit = g.MeasureString(textC.ToString(), textFont1, 0, stringFormat);

                            textWidthSum = textWidthSum + textFontSizeSplit.Width;
                        }
                        // The gap spreads six digits over 42 modules with five gaps: at scale 3
                        // that is 126 units, and digits measuring 90 in total leave 7.2 units per
                        // gap.
                        chargap = ((42 * barscale) - textWidthSum) / 5;

                        PointF textDrawPoint = new PointF(drawGapCharWidth, drawTextPosY);
                        foreach (char textC in textSplitChar)
                        {
                            SizeF textFontSizeSplit = g.MeasureString(textC.ToString(), textFont1, 0, stringFormat);
                            Brush b = fcBrush;
                            g.DrawString(textC.ToString(), textFont1, b, textDrawPoint, stringFormat);
                            textDrawPoint.X = textDrawPoint.X + textFontSizeSplit.Width + chargap;
                        }


                        // The right half repeats the same layout from module 61 with the next six
                        // digits.
                        drawGapCharWidth = 61 * barscale;
                        textWidthSum = 0;
                        textSplitChar = labelData.Substring(7, 6).ToCharArray();
                        foreach (char textC in textSplitChar)
                        {
                            SizeF textFontSizeSplit = g.MeasureString(textC.ToString(), textFont1, 0, stringFormat);
                            textWidthSum = textWidthSum + textFontSizeSplit.Width;
                        }
                        chargap = ((42 * barscale) - textWidthSum) / 5;
                        textDrawPoint = new PointF(drawGapCharWidth, drawTextPosY);
                        foreach (char textC in textSplitChar)
                        {
                            SizeF textFontSizeSplit = g.MeasureString(textC.ToString(), textFont1, 0, stringFormat);
                            Brush b = fcBrush;
                            g.DrawString(textC.ToString(), textFont1, b, textDrawPoint, stringFormat);
                            textDrawPoint.X = textDrawPoint.X + textFontSizeSplit.Width + chargap;
                        }
                    }
                    else if (o.barcodekind.IndexOf("EAN-8") != -1)
                    {
                        // EAN-8 has no leading digit outside the bars: the first four digits span
                        // 28 modules from module 4, and the last four span 28 modules from module
                        // 36. It needs at least 8 characters.
                        float drawGapCharWidth = 0;
                        float drawTextPosY = 0;
                        if (o.textposition == 0)
                        {
                            drawTextPosY = barLength + textWidthOrgall;
                        }
                        else if (o.textposition == 1)
                        {
                            drawTextPosY = 3;
                        }

                        drawGapCharWidth = 4 * barscale;
                        float textWidthSum = 0;
                        char[] textSplitChar = labelData.Substring(0, 4).ToCharArray();
                        foreach (char textC in textSplitChar)
                        {
                            SizeF textFontSizeSplit = g.MeasureString(textC.ToString(), textFont1, 0, stringFormat);
                            textWidthSum = textWidthSum + textFontSizeSplit.Width;
                        }
                        // Four digits have three gaps, so 28 module widths minus the summed digit
                        // widths is divided by 3.
                        chargap = ((28 * barscale) - textWidthSum) / 3;

                        PointF textDrawPoint = new PointF(drawGapCharWidth, drawTextPosY);
                        foreach (char textC in textSplitChar)
                        {
                            SizeF textFontSizeSplit = g.MeasureString(textC.ToString(), textFont1, 0, stringFormat);
                            Brush b = fcBrush;
                            g.DrawString(textC.ToString(), textFont1, b, textDrawPoint, stringFormat);
                            textDrawPoint.X = textDrawPoint.X + textFontSizeSplit.Width + chargap;
                        }


                        drawGapCharWidth = 36 * barscale;
                        textWidthSum = 0;
                        textSplitChar = labelData.Substring(4, 4).ToCharArray();
                        foreach (char textC in textSplitChar)
                        {
                            SizeF textFontSizeSplit = g.MeasureString(textC.ToString(), textFont1, 0, stringFormat);
                            textWidthSum = textWidthSum + textFontSizeSplit.Width;
                        }
                        chargap = ((28 * barscale) - textWidthSum) / 3;
                        textDrawPoint = new PointF(drawGapCharWidth, drawTextPosY);
                        foreach (char textC in textSplitChar)
                        {
                            SizeF textFontSizeSplit = g.MeasureString(textC.ToString(), textFont1, 0, stringFormat);
                            Brush b = fcBrush;
                            g.DrawString(textC.ToString(), textFont1, b, textDrawPoint, stringFormat);
                            textDrawPoint.X = textDrawPoint.X + textFontSizeSplit.Width + chargap;
                        }
                    }
                    else if (o.barcodekind.IndexOf("UPC-A") != -1)
                    {
                        // UPC-A (which also matches "UPC-A Alt"): the first digit at x 0, then two
                        // groups of five over 35 modules from modules 19 and 59, and the last
                        // digit at module 104. It needs 12 characters.
                        float drawGapCharWidth = 0;
                        float drawTextPosY = 0;
                        if (o.textposition == 0)
                        {
                            drawTextPosY = barLength + textWidthOrgall;
                        }
                        else if (o.textposition == 1)
                        {
                            drawTextPosY = 3;
                        }

                        g.DrawString(labelData.Substring(0, 1), textFont1, fcBrush, 0, drawTextPosY, stringFormat);
                        drawGapCharWidth = 19 * barscale;
                        float textWidthSum = 0;
                        char[] textSplitChar = labelData.Substring(1, 5).ToCharArray();
                        foreach (char textC in textSplitChar)
                        {
                            SizeF textFontSizeSplit = g.MeasureString(textC.ToString(), textFont1, 0, stringFormat);
                            textWidthSum = textWidthSum + textFontSizeSplit.Width;
                        }
                        // Five digits have four gaps, so the leftover width of the 35-module span
                        // is divided by 4.
                        chargap = ((35 * barscale) - textWidthSum) / 4;

                        PointF textDrawPoint = new PointF(drawGapCharWidth, drawTextPosY);
                        foreach (char textC in textSplitChar)
                        {
                            SizeF textFontSizeSplit = g.MeasureString(textC.ToString(), textFont1, 0, stringFormat);
                            Brush b = fcBrush;
                            g.DrawString(textC.ToString(), textFont1, b, textDrawPoint, stringFormat);
                            textDrawPoint.X = textDrawPoint.X + textFontSizeSplit.Width + chargap;
                        }


                        drawGapCharWidth = 59 * barscale;
                        textWidthSum = 0;
                        textSplitChar = labelData.Substring(6, 5).ToCharArray();
                        foreach (char textC in textSplitChar)
                        {
                            SizeF textFontSizeSplit = g.MeasureString(textC.ToString(), textFont1, 0, stringFormat);
                            textWidthSum = textWidthSum + textFontSizeSplit.Width;
                        }
                        chargap = ((35 * barscale) - textWidthSum) / 4;
                        textDrawPoint = new PointF(drawGapCharWidth, drawTextPosY);
                        foreach (char textC in textSplitChar)
                        {
                            SizeF textFontSizeSplit = g.MeasureString(textC.ToString(), textFont1, 0, stringFormat);
                            Brush b = fcBrush;
                            g.DrawString(textC.ToString(), textFont1, b, textDrawPoint, stringFormat);
                            textDrawPoint.X = textDrawPoint.X + textFontSizeSplit.Width + chargap;
                        }

                        drawGapCharWidth = 104 * barscale;
                        g.DrawString(labelData.Substring(11, 1), textFont1, fcBrush, drawGapCharWidth, drawTextPosY, stringFormat);
                    }
                    else if (o.barcodekind.IndexOf("UPC-E") != -1)
                    {
                        // UPC-E: the first digit at x 0, six digits over 42 modules from module
                        // 12, and the eighth digit at module 60. It needs at least 8 characters.
                        float drawGapCharWidth = 0;
                        float drawTextPosY = 0;
                        if (o.textposition == 0)
                        {
                            drawTextPosY = barLength + textWidthOrgall;
                        }
                        else if (o.textposition == 1)
                        {
                            drawTextPosY = 3;
                        }

                        g.DrawString(labelData.Substring(0, 1), textFont1, fcBrush, 0, drawTextPosY, stringFormat);
                        drawGapCharWidth = 12 * barscale;
                        float textWidthSum = 0;
                        char[] textSplitChar = labelData.Substring(1, 6).ToCharArray();
                        foreach (char textC in textSplitChar)
                        {
                            SizeF textFontSizeSplit = g.MeasureString(textC.ToString(), textFont1, 0, stringFormat);
                            textWidthSum = textWidthSum + textFontSizeSplit.Width;
                        }
                        chargap = ((42 * barscale) - textWidthSum) / 5;

                        PointF textDrawPoint = new PointF(drawGapCharWidth, drawTextPosY);
                        foreach (char textC in textSplitChar)
                        {
                            SizeF textFontSizeSplit = g.MeasureString(textC.ToString(), textFont1, 0, stringFormat);
                            Brush b = fcBrush;
                            g.DrawString(textC.ToString(), textFont1, b, textDrawPoint, stringFormat);
                            textDrawPoint.X = textDrawPoint.X + textFontSizeSplit.Width + chargap;
                        }


                        drawGapCharWidth = 60 * barscale;
                        g.DrawString(labelData.Substring(7, 1), textFont1, fcBrush, drawGapCharWidth, drawTextPosY, stringFormat);


                    }
                    else
                    {
                        // Every other kind, including JAN-13, draws the formatted caption at
                        // textMargin, using the gap that align 3 may have recalculated.
                        DrawSpacedString(g, text, textFont1, textMargin, fcColor, chargap);
                    }
                }
                // Undoes the two translations. ResetTransform then clears the rotation too, and it
                // also clears any transform the caller had set on g before this call.
                g.TranslateTransform(-drawPoint2.X, -drawPoint2.Y);
                g.TranslateTransform(-drawPoint.X, -drawPoint.Y);
                g.ResetTransform();
                // The brushes, the font and any helper bitmap are disposed here. A null font or
                // bitmap is skipped by the null-conditional calls.
                fcBrush.Dispose();
                bgBrush.Dispose();
                textFont1?.Dispose();
                barbitmap?.Dispose();
                // The widths are stored back in millimetres: 285 units at about 11.81 per mm is
                // about 24.1 mm. barcodetextWidth holds the whole content width, caption included.
                o.barcodeWidth = barWidth / editX;
                o.barcodetextWidth = contentWidth / editX;
            }
            catch (Exception)
            {
                // A failure after the transforms were set must not shift the elements after it.
                g.ResetTransform();
            }
        }
    }
}
