// Replacement for the printer maker's ZMBarLib barcode library, which is not in this source and
// that no package registry serves. It keeps only what PrintUtility.DrawBarcodeLabel calls and
// is written from that caller: Encode2String leaves one character a module in EncodedValue
// ('1' dark, '0' light) and the text actually encoded, check digits included, in RawData.
// ZXing.Net's one-dimensional writers do the symbol encoding where it has one; the UPC
// supplements, PostNet, Code 11 and the 2 of 5 codes without a writer there are encoded here
// from their symbology tables.
using System;
using System.Collections.Generic;
using System.Text;
using ZXing;
using ZXing.OneD;

namespace ZMBarLib
{
    public enum TYPE
    {
        UNSPECIFIED,
        UPCA,
        UPCE,
        UPC_SUPPLEMENTAL_2DIGIT,
        UPC_SUPPLEMENTAL_5DIGIT,
        EAN13,
        JAN13,
        EAN8,
        ITF14,
        Codabar,
        PostNet,
        BOOKLAND,
        CODE11,
        CODE39,
        CODE39Extended,
        CODE93,
        LOGMARS,
        MSI_Mod10,
        Interleaved2of5,
        Industrial2of5,
        Standard2of5,
        CODE128,
        CODE128A,
        CODE128B,
        CODE128C,
        EAN128,
        EAN128A,
        EAN128B,
        EAN128C
    }

    public class Barcode
    {
        private const string Code39Characters = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";

        // EAN/UPC digit patterns: the odd parity set L; the even parity set G is L reversed and
        // inverted.
        private static readonly string[] EanL = { "0001101", "0011001", "0010011", "0111101", "0100011", "0110001", "0101111", "0111011", "0110111", "0001011" };
        // The parity of the five digits of a UPC 5-digit supplement, by its check value.
        private static readonly string[] Supplement5Parity = { "GGLLL", "GLGLL", "GLLGL", "GLLLG", "LGGLL", "LLGGL", "LLLGG", "LGLGL", "LGLLG", "LLGLG" };
        // PostNet: five bars a digit, '1' a full bar.
        private static readonly string[] PostNetDigits = { "11000", "00011", "00101", "00110", "01001", "01010", "01100", "10001", "10010", "10100" };
        // Code 11: five elements a character, '1' wide; the last entry is the start/stop.
        private const string Code11Characters = "0123456789-";
        private static readonly string[] Code11Patterns = { "00001", "10001", "01001", "11000", "00101", "10100", "01100", "00011", "10010", "10000", "00100", "00110" };
        // 2 of 5: five bars a digit, '1' wide.
        private static readonly string[] TwoOfFive = { "00110", "10001", "01001", "11000", "00101", "10100", "01100", "00011", "10010", "01010" };

        /// <summary>Modules a wide Code 39 bar or space takes; a narrow one takes 1.</summary>
        public int Widthratio = 3;
        /// <summary>Adds Code 39's mod-43 check character.</summary>
        public bool NeedCheckSum;
        public bool IncludeLabel;
        public string EncodedValue = "";
        public string RawData = "";

        public string Encode2String(TYPE type, string data)
        {
            string raw = data;
            string modules;
            switch (type)
            {
                case TYPE.UPCA:
                    raw = WithCheckDigit(data, 12);
                    modules = new string('0', 9) + Modules(new EAN13Writer().encode("0" + raw));
                    break;
                case TYPE.UPCE:
                    raw = data.Length == 6 ? "0" + data : data;
                    if (raw.Length == 7)
                    {
                        // The check digit is that of the UPC-A number the UPC-E one stands for.
                        RequireDigits(raw);
                        raw += OneDimensionalCodeWriter.CalculateChecksumDigitModulo10(UPCEReader.convertUPCEtoUPCA(raw + "0").Substring(0, 11))[11];
                    }
                    modules = new string('0', 9) + Modules(new UPCEWriter().encode(raw));
                    break;
                case TYPE.JAN13:
                    if (!data.StartsWith("49"))
                    {
                        throw new ArgumentException("JAN-13 begins with 49");
                    }
                    goto case TYPE.EAN13;
                case TYPE.BOOKLAND:
                    if (!data.StartsWith("978") || data.Length < 12)
                    {
                        // An ISBN: its nine digits behind 978, its own check digit left out.
                        if (data.Length != 9 && data.Length != 10)
                        {
                            throw new ArgumentException("BOOKLAND takes an ISBN");
                        }
                        data = "978" + data.Substring(0, 9);
                    }
                    goto case TYPE.EAN13;
                case TYPE.EAN13:
                    raw = WithCheckDigit(data, 13);
                    modules = new string('0', 11) + Modules(new EAN13Writer().encode(raw));
                    break;
                case TYPE.EAN8:
                    raw = WithCheckDigit(data, 8);
                    modules = Modules(new EAN8Writer().encode(raw));
                    break;
                case TYPE.ITF14:
                    raw = WithCheckDigit(data, 14);
                    modules = Modules(new ITFWriter().encode(raw));
                    break;
                case TYPE.Interleaved2of5:
                    modules = Modules(new ITFWriter().encode(data));
                    break;
                case TYPE.Codabar:
                    modules = Modules(new CodaBarWriter().encode(data));
                    break;
                case TYPE.CODE39:
                case TYPE.LOGMARS:
                    raw = data.ToUpper();
                    modules = Code39(raw, ref raw);
                    break;
                case TYPE.CODE39Extended:
                    StringBuilder fullAscii = new StringBuilder();
                    foreach (char c in data)
                    {
                        fullAscii.Append(FullAscii(c));
                    }
                    modules = Code39(fullAscii.ToString(), ref raw);
                    break;
                case TYPE.CODE93:
                    modules = Modules(new Code93Writer().encode(data));
                    break;
                case TYPE.MSI_Mod10:
                    raw = data + LuhnDigit(data);
                    modules = Modules(new MSIWriter().encode(raw));
                    break;
                case TYPE.CODE128:
                case TYPE.CODE128A:
                case TYPE.CODE128B:
                case TYPE.CODE128C:
                case TYPE.EAN128:
                case TYPE.EAN128A:
                case TYPE.EAN128B:
                case TYPE.EAN128C:
                    modules = Code128(type, data);
                    break;
                case TYPE.UPC_SUPPLEMENTAL_2DIGIT:
                    modules = Supplement(data, 2);
                    break;
                case TYPE.UPC_SUPPLEMENTAL_5DIGIT:
                    modules = Supplement(data, 5);
                    break;
                case TYPE.PostNet:
                    raw = PostNetData(data);
                    modules = PostNet(raw);
                    break;
                case TYPE.CODE11:
                    raw = Code11Data(data);
                    modules = Code11(raw);
                    break;
                case TYPE.Industrial2of5:
                case TYPE.Standard2of5:
                    modules = Industrial2of5(data);
                    break;
                default:
                    throw new ArgumentException("no barcode type");
            }
            EncodedValue = modules;
            RawData = raw;
            return EncodedValue;
        }

        private static string Modules(bool[] code)
        {
            StringBuilder sb = new StringBuilder(code.Length);
            foreach (bool dark in code)
            {
                sb.Append(dark ? '1' : '0');
            }
            return sb.ToString();
        }

        /// <summary>
        /// Code39Writer writes a wide element as two modules; each run of two becomes
        /// widthratio modules. Bars and spaces alternate, so every run is one element.
        /// </summary>
        private static string WidenRuns(bool[] code, int widthratio)
        {
            StringBuilder sb = new StringBuilder();
            int i = 0;
            while (i < code.Length)
            {
                int run = 1;
                while (i + run < code.Length && code[i + run] == code[i])
                {
                    run++;
                }
                sb.Append(code[i] ? '1' : '0', run == 1 ? 1 : widthratio);
                i += run;
            }
            return sb.ToString();
        }

        private static string Code128(TYPE type, string data)
        {
            Dictionary<EncodeHintType, object> hints = new Dictionary<EncodeHintType, object>();
            if (type == TYPE.EAN128 || type == TYPE.EAN128A || type == TYPE.EAN128B || type == TYPE.EAN128C)
            {
                hints[EncodeHintType.GS1_FORMAT] = true;
                // The application identifiers' brackets are for the caption only.
                data = data.Replace("(", "").Replace(")", "");
            }
            if (type == TYPE.CODE128A || type == TYPE.EAN128A)
            {
                hints[EncodeHintType.FORCE_CODE_SET] = "A";
            }
            else if (type == TYPE.CODE128B || type == TYPE.EAN128B)
            {
                hints[EncodeHintType.FORCE_CODE_SET] = "B";
            }
            else if (type == TYPE.CODE128C || type == TYPE.EAN128C)
            {
                hints[EncodeHintType.FORCE_CODE_SET] = "C";
            }
            return Modules(new Code128Writer().encode(data, hints));
        }

        private static void RequireDigits(string data)
        {
            if (data.Length == 0)
            {
                throw new ArgumentException("no data");
            }
            foreach (char c in data)
            {
                if (c < '0' || c > '9')
                {
                    throw new ArgumentException("only digits can be encoded");
                }
            }
        }

        /// <summary>The data with its check digit, computed where the data leaves it out.</summary>
        private static string WithCheckDigit(string data, int length)
        {
            RequireDigits(data);
            if (data.Length == length - 1)
            {
                return OneDimensionalCodeWriter.CalculateChecksumDigitModulo10(data);
            }
            if (data.Length != length)
            {
                throw new ArgumentException("takes " + (length - 1) + " or " + length + " digits");
            }
            return data;
        }

        /// <summary>
        /// Code 39 of basic characters, with the mod-43 check character where NeedCheckSum asks
        /// for it (added to raw too); a wide element is Widthratio modules.
        /// </summary>
        private string Code39(string basic, ref string raw)
        {
            int sum = 0;
            foreach (char c in basic)
            {
                if (Code39Characters.IndexOf(c) == -1)
                {
                    throw new ArgumentException("Code 39 cannot encode '" + c + "'");
                }
                sum += Code39Characters.IndexOf(c);
            }
            if (NeedCheckSum)
            {
                basic += Code39Characters[sum % 43];
                raw += Code39Characters[sum % 43];
            }
            return WidenRuns(new Code39Writer().encode(basic), Widthratio);
        }

        /// <summary>The basic Code 39 characters that stand for an ASCII character in full ASCII Code 39.</summary>
        private static string FullAscii(char c)
        {
            if (c == 0) return "%U";
            if (c <= 26) return "$" + (char)('A' + c - 1);
            if (c <= 31) return "%" + (char)('A' + c - 27);
            if (c == ' ' || c == '-' || c == '.' || (c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z')) return c.ToString();
            if (c <= '/') return "/" + (char)('A' + c - '!');
            if (c == ':') return "/Z";
            if (c <= '?') return "%" + (char)('F' + c - ';');
            if (c == '@') return "%V";
            if (c <= '_') return "%" + (char)('K' + c - '[');
            if (c == '`') return "%W";
            if (c <= 'z') return "+" + char.ToUpper(c);
            if (c <= 127) return "%" + (char)('P' + c - '{');
            throw new ArgumentException("Code 39 Extended cannot encode '" + c + "'");
        }

        /// <summary>MSI's mod-10 (Luhn) check digit: every other digit doubled, from the right.</summary>
        private static string LuhnDigit(string data)
        {
            RequireDigits(data);
            int sum = 0;
            for (int i = 0; i < data.Length; i++)
            {
                int d = data[data.Length - 1 - i] - '0';
                if (i % 2 == 0)
                {
                    d *= 2;
                    if (d > 9)
                    {
                        d -= 9;
                    }
                }
                sum += d;
            }
            return ((10 - sum % 10) % 10).ToString();
        }

        private static string EanDigit(char digit, char parity)
        {
            string l = EanL[digit - '0'];
            if (parity == 'L')
            {
                return l;
            }
            StringBuilder g = new StringBuilder();
            for (int i = l.Length - 1; i >= 0; i--)
            {
                g.Append(l[i] == '1' ? '0' : '1');
            }
            return g.ToString();
        }

        /// <summary>UPC 2- and 5-digit supplements: guard 1011, digits split by 01.</summary>
        private static string Supplement(string data, int length)
        {
            RequireDigits(data);
            if (data.Length != length)
            {
                throw new ArgumentException("the supplement takes " + length + " digits");
            }
            string parity;
            if (length == 2)
            {
                parity = new[] { "LL", "LG", "GL", "GG" }[int.Parse(data) % 4];
            }
            else
            {
                int check = 3 * (data[0] + data[2] + data[4] - 3 * '0') + 9 * (data[1] + data[3] - 2 * '0');
                parity = Supplement5Parity[check % 10];
            }
            StringBuilder sb = new StringBuilder("1011");
            for (int i = 0; i < length; i++)
            {
                if (i > 0)
                {
                    sb.Append("01");
                }
                sb.Append(EanDigit(data[i], parity[i]));
            }
            return sb.ToString();
        }

        private static string PostNetData(string data)
        {
            RequireDigits(data);
            if (data.Length != 5 && data.Length != 9 && data.Length != 11)
            {
                throw new ArgumentException("PostNet takes 5, 9 or 11 digits");
            }
            int sum = 0;
            foreach (char c in data)
            {
                sum += c - '0';
            }
            return data + (10 - sum % 10) % 10;
        }

        /// <summary>
        /// PostNet between two frame bars, each bar followed by a space. A module has no height,
        /// so a half bar is left light.
        /// </summary>
        private static string PostNet(string digits)
        {
            StringBuilder sb = new StringBuilder("10");
            foreach (char c in digits)
            {
                foreach (char bar in PostNetDigits[c - '0'])
                {
                    sb.Append(bar).Append('0');
                }
            }
            return sb.Append('1').ToString();
        }

        /// <summary>Code 11's check character C, and K too from ten characters on.</summary>
        private static string Code11Data(string data)
        {
            foreach (char c in data)
            {
                if (Code11Characters.IndexOf(c) == -1)
                {
                    throw new ArgumentException("Code 11 cannot encode '" + c + "'");
                }
            }
            data += Code11Check(data, 10);
            if (data.Length > 10)
            {
                data += Code11Check(data, 9);
            }
            return data;
        }

        private static char Code11Check(string data, int maxWeight)
        {
            int sum = 0;
            for (int i = 0; i < data.Length; i++)
            {
                sum += Code11Characters.IndexOf(data[data.Length - 1 - i]) * (i % maxWeight + 1);
            }
            return Code11Characters[sum % 11];
        }

        /// <summary>Code 11: five elements a character, bar first, wide 2, a narrow space between.</summary>
        private static string Code11(string data)
        {
            StringBuilder sb = new StringBuilder();
            string all = "*" + data + "*";
            for (int i = 0; i < all.Length; i++)
            {
                string pattern = all[i] == '*' ? Code11Patterns[11] : Code11Patterns[Code11Characters.IndexOf(all[i])];
                for (int e = 0; e < pattern.Length; e++)
                {
                    sb.Append(e % 2 == 0 ? '1' : '0', pattern[e] == '1' ? 2 : 1);
                }
                if (i < all.Length - 1)
                {
                    sb.Append('0');
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Industrial (Standard) 2 of 5: only the bars carry data, wide 3, each followed by a
        /// narrow space; start bars wide wide narrow, stop wide narrow wide.
        /// </summary>
        private static string Industrial2of5(string data)
        {
            RequireDigits(data);
            StringBuilder bars = new StringBuilder("110");
            foreach (char c in data)
            {
                bars.Append(TwoOfFive[c - '0']);
            }
            bars.Append("101");
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < bars.Length; i++)
            {
                sb.Append('1', bars[i] == '1' ? 3 : 1);
                if (i < bars.Length - 1)
                {
                    sb.Append('0');
                }
            }
            return sb.ToString();
        }
    }
}
