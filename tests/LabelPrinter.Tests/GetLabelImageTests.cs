/*
 * Tests of PrintUtility.GetLabelImage, which renders a label's objects into a bitmap at 8 dots a
 * millimetre. The main test places texts, five barcode kinds, a line, a rectangle and a PNG
 * picture. It then decodes each symbol back with ZXing from the area it should occupy, and probes
 * other areas for dark pixels to check position, outline and empty space. Smaller tests cover the
 * squeezing of a text block, P: number templates and the null result for an empty object list.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using LabelPrinter;
using Xunit;
using ZXing;

namespace LabelPrinter.Tests
{
    public class GetLabelImageTests
    {
        private static LabelObject Barcode(string name, string kind, string data, float scale, float x, float y)
        {
            return new LabelObject { ObjectName = name, barcodekind = kind, objectdata = data, barcodescale = scale, Xposition = x, Yposition = y, textfont = "DejaVu Sans" };
        }

        /// <summary>
        /// Crops the area to a 32-bit ARGB copy and decodes only the given format; gives null when
        /// ZXing finds no symbol there.
        /// </summary>
        private static string Read(Bitmap label, Rectangle area, BarcodeFormat format)
        {
            BarcodeReader reader = new BarcodeReader();
            reader.Options.PossibleFormats = new[] { format };
            reader.Options.TryHarder = true;
            Result result = reader.Decode(label.Clone(area, PixelFormat.Format32bppArgb));
            return result == null ? null : result.Text;
        }

        /// <summary>
        /// True as soon as any pixel in the area has a brightness under one half.
        /// </summary>
        private static bool Ink(Bitmap label, Rectangle area)
        {
            for (int y = area.Top; y < area.Bottom; y++)
            {
                for (int x = area.Left; x < area.Right; x++)
                {
                    if (label.GetPixel(x, y).GetBrightness() < 0.5f)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        [Fact]
        public void GetLabelImage_DrawsTextsSymbolsShapesAndImages()
        {
            // A 40 x 30 pixel black ellipse on white, saved as PNG for the image object.
            Bitmap picture = new Bitmap(40, 30);
            using (Graphics g = Graphics.FromImage(picture))
            {
                g.Clear(Color.White);
                g.FillEllipse(Brushes.Black, 2, 2, 36, 26);
            }
            MemoryStream png = new MemoryStream();
            picture.Save(png, ImageFormat.Png);
            LabelObject text = Templates.Text("text:1", "Hello label", 2, 2);
            LabelObject block = Templates.Text("text:2", "Block of text", 60, 2);
            block.texttype = 1;
            block.textwidth = 30;
            LabelObject ean = Barcode("barcode:4", "EAN-13", "590123412345", 2, 50, 12);
            LabelObject pdf = Barcode("barcode:7", "PDF417", "PDF payload", 2, 50, 32);
            pdf.barcodeheight = 8;
            LabelObject matrix = Barcode("barcode:6", "DataMatrix", "DM payload", 4, 25, 32);
            matrix.textposition = 2;
            List<LabelObject> objects = new List<LabelObject>
            {
                text,
                block,
                Barcode("barcode:3", "Code128 Auto", "ABC-12345", 2, 2, 12),
                ean,
                Barcode("barcode:5", "QrCode", "QR payload", 4, 2, 32),
                matrix,
                pdf,
                new LabelObject { ObjectName = "line:8", startXposition = 2, startYposition = 60, endXposition = 40, endYposition = 60, lineWidth = 0.5f },
                new LabelObject { ObjectName = "rectangle:9", startXposition = 45, startYposition = 55, endXposition = 70, endYposition = 68, lineWidth = 0.5f },
                new LabelObject { ObjectName = "image:10", imagedata = png.ToArray(), Xposition = 75, Yposition = 55 }
            };

            // 100 x 70 mm at 203 dpi, 8 dots a millimetre.
            Bitmap label = new PrintUtility().GetLabelImage(new ZMPrinter(), new ZMLabel { labelwidth = 100, labelheight = 70 }, objects, 0);

            // 100 mm x 203 / 25.4 = 799.2 and 70 mm gives 559.4, so the bitmap is expected to be
            // 799 x 559 dots.
            Assert.Equal(new Size(799, 559), label.Size);
            Assert.Equal("ABC-12345", Read(label, new Rectangle(0, 80, 380, 130), BarcodeFormat.CODE_128));
            // The EAN-13 data has 12 digits, so the check digit 7 is expected to be added.
            Assert.Equal("5901234123457", Read(label, new Rectangle(380, 80, 419, 130), BarcodeFormat.EAN_13));
            Assert.Equal("QR payload", Read(label, new Rectangle(0, 240, 180, 130), BarcodeFormat.QR_CODE));
            Assert.Equal("DM payload", Read(label, new Rectangle(190, 250, 100, 90), BarcodeFormat.DATA_MATRIX));
            Assert.Equal("PDF payload", Read(label, new Rectangle(380, 240, 419, 130), BarcodeFormat.PDF_417));
            // EAN-13: 11 quiet modules and 95 of the symbol, 2 dots each, in millimetres.
            Assert.Equal(106 * 2 / (203 / 25.4f), ean.barcodetextWidth, 3);
            Assert.True(Ink(label, new Rectangle(16, 16, 80, 16)));
            Assert.True(Ink(label, new Rectangle(480, 16, 240, 16)));
            // The line lies at 60 mm, about 479.5 dots, so ink is expected in rows 478 to 481 and
            // none in rows 470 to 473.
            Assert.True(Ink(label, new Rectangle(100, 478, 100, 4)));
            Assert.False(Ink(label, new Rectangle(100, 470, 100, 4)));
            // The rectangle's left side is at 45 mm, about 359.6 dots; its inside, probed next,
            // must stay blank, so the rectangle is drawn as an outline.
            Assert.True(Ink(label, new Rectangle(358, 470, 4, 40)));
            Assert.False(Ink(label, new Rectangle(400, 460, 100, 60)));
            // The picture starts at 75 mm by 55 mm, about dot 599 by 440, and this square is
            // expected to be dark from its ellipse.
            Assert.True(Ink(label, new Rectangle(615, 450, 10, 10)));
            Assert.False(Ink(label, new Rectangle(630, 40, 160, 180)));
        }

        private static Bitmap Image(params LabelObject[] objects)
        {
            // 60 x 30 mm at 203 dpi, 8 dots a millimetre.
            return new PrintUtility().GetLabelImage(new ZMPrinter(), new ZMLabel { labelwidth = 60, labelheight = 30 }, new List<LabelObject>(objects), 0);
        }

        private static byte[] Png(Bitmap image)
        {
            MemoryStream png = new MemoryStream();
            image.Save(png, ImageFormat.Png);
            return png.ToArray();
        }

        [Fact]
        public void GetLabelImage_SqueezesATextBlockAndFillsItsFieldBehindIt()
        {
            // White text on black, twice as wide as its 20 mm field, ending with a line break.
            LabelObject block = Templates.Text("text:1", "WWWWWWWWWWWWWWWWWWWW\n", 10, 10);
            block.texttype = 1;
            block.textwidth = 20;
            block.textwidthbeyound = 1;
            block.blackbackground = true;
            Bitmap label = Image(block);
            // The field runs from 10 to 30 mm, dots 80 to 240: ink is expected inside it and none
            // to its right, where the unsqueezed text would reach.
            Assert.True(Ink(label, new Rectangle(200, 85, 35, 15)));
            Assert.False(Ink(label, new Rectangle(250, 70, 100, 60)));
        }

        [Fact]
        public void GetLabelImage_FormatsANumberByItsPTemplate()
        {
            LabelObject formatted = Templates.Text("text:1", "12.345", 2, 2);
            formatted.textusetemplate = true;
            formatted.texttemplate = "P:0.00";
            // The P:0.00 template is expected to turn 12.345 into 12.35, giving the same PNG bytes
            // as the literal text.
            Assert.Equal(Png(Image(Templates.Text("text:1", "12.35", 2, 2))), Png(Image(formatted)));
        }

        [Fact]
        public void GetLabelImage_GivesNullForNoObjects()
        {
            // An empty object list yields null rather than a blank bitmap.
            Assert.Null(new PrintUtility().GetLabelImage(new ZMPrinter(), new ZMLabel(), new List<LabelObject>(), 1));
        }
    }
}
