// Replacement for the NetControl PDF417 encoder, which no package registry serves here. It keeps
// only what PrintUtility.CreatePdf417Bitmap calls. ZXing.Net's PDF417 writer does the encoding;
// paintCode leaves the symbol in OutBits, one code row a row, most significant bit first.
using System.Collections.Generic;
using ZXing;
using ZXing.Common;
using ZXing.PDF417;
using ZXing.PDF417.Internal;

namespace NetControl
{
    public class Pdf417Class
    {
        /// <summary>Options bits: the columns fixed.</summary>
        private const int FixedColumns = 2;
        /// <summary>Options bits: the rows fixed.</summary>
        private const int FixedRows = 4;
        /// <summary>Options bits: ErrorLevel is used.</summary>
        private const int UseErrorLevel = 16;
        /// <summary>Options bits: a set bit in OutBits is a light module.</summary>
        private const int InvertBits = 128;

        private string text = "";

        public int Options;
        /// <summary>Code rows; after paintCode, the rows used.</summary>
        public int CodeRows;
        /// <summary>Data columns; after paintCode, the columns used.</summary>
        public int CodeColumns;
        /// <summary>Error correction level, 0 to 8.</summary>
        public int ErrorLevel;
        /// <summary>Modules a row.</summary>
        public int BitColumns;
        public sbyte[] OutBits;

        public void setText(string s)
        {
            text = s;
        }

        public void paintCode()
        {
            Dictionary<EncodeHintType, object> hints = new Dictionary<EncodeHintType, object>();
            hints[EncodeHintType.MARGIN] = 0;
            hints[EncodeHintType.PDF417_ASPECT_RATIO] = PDF417AspectRatio.A1;
            int columns = CodeColumns, rows = CodeRows;
            hints[EncodeHintType.PDF417_DIMENSIONS] = new Dimensions((Options & FixedColumns) != 0 ? columns : 1, (Options & FixedColumns) != 0 ? columns : 30, (Options & FixedRows) != 0 ? rows : 3, (Options & FixedRows) != 0 ? rows : 90);
            if ((Options & UseErrorLevel) != 0)
            {
                hints[EncodeHintType.ERROR_CORRECTION] = (PDF417ErrorCorrectionLevel)ErrorLevel;
            }
            BitMatrix matrix = new PDF417Writer().encode(text, BarcodeFormat.PDF_417, 0, 0, hints);
            // Every row begins with the start pattern 11111111 0: a dark module at (8, 0) shows
            // that the writer turned a symbol taller than wide on its side.
            bool rotated = matrix[8, 0];
            int width = rotated ? matrix.Height : matrix.Width;
            int height = rotated ? matrix.Width : matrix.Height;
            int bytesWidth = (width - 1) / 8 + 1;
            OutBits = new sbyte[bytesWidth * height];
            bool setBitIsLight = (Options & InvertBits) != 0;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // The writer's turn puts module (x, y) at (height - 1 - y, x).
                    bool dark = rotated ? matrix[height - 1 - y, x] : matrix[x, y];
                    if (dark != setBitIsLight)
                    {
                        OutBits[y * bytesWidth + x / 8] |= (sbyte)(0x80 >> (x % 8));
                    }
                }
            }
            BitColumns = width;
            CodeRows = height;
            // A row: start 17, left and right row indicators 17 each, stop 18, 17 a data column.
            CodeColumns = (width - 69) / 17;
        }
    }
}
