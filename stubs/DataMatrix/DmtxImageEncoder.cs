// Replacement for DataMatrix.net's image encoder, which no package registry serves here. It keeps
// only what PrintUtility.CreateDataMatrixBitmap calls: the symbol is encoded by ZXing.Net's Data
// Matrix writer and drawn ModuleSize pixels a module, in ForeColor on BackColor, with MarginSize
// modules of BackColor around it.
using System.Collections.Generic;
using System.Drawing;
using ZXing;
using ZXing.Common;
using ZXing.Datamatrix;
using ZXing.Datamatrix.Encoder;

namespace DataMatrix.net
{
    /// <summary>Symbol sizes, rows by columns.</summary>
    public enum DmtxSymbolSize
    {
        DmtxSymbolRectAuto = -3,
        DmtxSymbolSquareAuto = -2,
        DmtxSymbol10x10 = 0,
        DmtxSymbol12x12,
        DmtxSymbol14x14,
        DmtxSymbol16x16,
        DmtxSymbol18x18,
        DmtxSymbol20x20,
        DmtxSymbol22x22,
        DmtxSymbol24x24,
        DmtxSymbol26x26,
        DmtxSymbol32x32,
        DmtxSymbol36x36,
        DmtxSymbol40x40,
        DmtxSymbol44x44,
        DmtxSymbol48x48,
        DmtxSymbol52x52,
        DmtxSymbol64x64,
        DmtxSymbol72x72,
        DmtxSymbol80x80,
        DmtxSymbol88x88,
        DmtxSymbol96x96,
        DmtxSymbol104x104,
        DmtxSymbol120x120,
        DmtxSymbol132x132,
        DmtxSymbol144x144,
        DmtxSymbol8x18,
        DmtxSymbol8x32,
        DmtxSymbol12x26,
        DmtxSymbol12x36,
        DmtxSymbol16x36,
        DmtxSymbol16x48
    }

    public class DmtxImageEncoderOptions
    {
        public DmtxSymbolSize SizeIdx = DmtxSymbolSize.DmtxSymbolSquareAuto;
        public Color ForeColor = Color.Black;
        public Color BackColor = Color.White;
        /// <summary>Light modules around the symbol.</summary>
        public int MarginSize = 2;
        /// <summary>Pixels a module.</summary>
        public int ModuleSize = 5;
    }

    public class DmtxImageEncoder
    {
        public Bitmap EncodeImage(string val, DmtxImageEncoderOptions options)
        {
            Dictionary<EncodeHintType, object> hints = new Dictionary<EncodeHintType, object>();
            if (options.SizeIdx == DmtxSymbolSize.DmtxSymbolSquareAuto)
            {
                hints[EncodeHintType.DATA_MATRIX_SHAPE] = SymbolShapeHint.FORCE_SQUARE;
            }
            else if (options.SizeIdx == DmtxSymbolSize.DmtxSymbolRectAuto)
            {
                hints[EncodeHintType.DATA_MATRIX_SHAPE] = SymbolShapeHint.FORCE_RECTANGLE;
            }
            else
            {
                // The member's name gives the size: DmtxSymbol12x26 is 12 rows of 26 modules.
                string[] size = options.SizeIdx.ToString().Substring("DmtxSymbol".Length).Split('x');
                Dimension dimension = new Dimension(int.Parse(size[1]), int.Parse(size[0]));
                hints[EncodeHintType.MIN_SIZE] = dimension;
                hints[EncodeHintType.MAX_SIZE] = dimension;
            }
            BitMatrix matrix = new DataMatrixWriter().encode(val, BarcodeFormat.DATA_MATRIX, 0, 0, hints);
            int module = options.ModuleSize;
            int margin = options.MarginSize * module;
            Bitmap bitmap = new Bitmap(matrix.Width * module + 2 * margin, matrix.Height * module + 2 * margin);
            using (Graphics g = Graphics.FromImage(bitmap))
            using (SolidBrush fore = new SolidBrush(options.ForeColor))
            {
                g.Clear(options.BackColor);
                for (int y = 0; y < matrix.Height; y++)
                {
                    for (int x = 0; x < matrix.Width; x++)
                    {
                        if (matrix[x, y])
                        {
                            g.FillRectangle(fore, margin + x * module, margin + y * module, module, module);
                        }
                    }
                }
            }
            return bitmap;
        }
    }
}
