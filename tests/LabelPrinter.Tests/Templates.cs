using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using LabelPrinter;
using zlib;

namespace LabelPrinter.Tests
{
    /// <summary>Writes label templates in the layout LSFUtility.OpenLabel reads.</summary>
    internal static class Templates
    {
        public static byte[] Zlib(byte[] data)
        {
            using (MemoryStream ms = new MemoryStream())
            using (ZOutputStream z = new ZOutputStream(ms, -1))
            {
                z.Write(data, 0, data.Length);
                z.finish();
                return ms.ToArray();
            }
        }

        private static byte[] Xml(object o)
        {
            StringWriter sw = new StringWriter();
            new XmlSerializer(o.GetType()).Serialize(sw, o);
            return Encoding.UTF8.GetBytes(sw.ToString());
        }

        /// <summary>
        /// A header whose fourth space-separated token is the hex length of the parameter block,
        /// a zero byte, the zlib parameter XML, then the zlib object list XML.
        /// </summary>
        public static byte[] Build(LabelParameter para, List<LabelObject> objects)
        {
            byte[] objectBlock = Zlib(Xml(objects));
            para.LabelObjectListLength = objectBlock.Length;
            byte[] paraBlock = Zlib(Xml(para));
            MemoryStream file = new MemoryStream();
            byte[] header = Encoding.UTF8.GetBytes("<Template version=\"1.0 0 " + paraBlock.Length.ToString("X") + " \">");
            file.Write(header, 0, header.Length);
            file.WriteByte(0);
            file.Write(paraBlock, 0, paraBlock.Length);
            file.Write(objectBlock, 0, objectBlock.Length);
            return file.ToArray();
        }

        public static LabelObject Text(string name, string data, float x, float y)
        {
            return new LabelObject { ObjectName = name, objectdata = data, Xposition = x, Yposition = y, textfont = "DejaVu Sans" };
        }
    }
}
