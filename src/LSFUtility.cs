using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Serialization;
using LabelPrinter.Properties;
using zlib;

namespace LabelPrinter
{ /// <summary>
    /// LabelParameter
    /// </summary>
    /// 
    [Serializable]
    public class LabelParameter
    {
        /// <summary>
        /// These public fields are what XmlSerializer writes and reads, with each field name used
        /// as the XML element name, so renaming a field stops existing files from filling it.
        /// </summary>
        public string printerName;
        public int printerDPI;
        public int printSpeed;
        public int printDarkness;
        public bool labelhavegap;
        public int pageDirection;
        public float labelwidth;
        public float labelheight;
        public float labelcolumngap;
        public float labelrowgap;
        public int labelcolumnnum;
        public int labelrownum;
        public float leftoffset;
        public float topoffset;
        public float pageleftedges;
        public float pagerightedges;
        public int pagestartlocation;
        public int pagelabelorder;
        public int labelshape;
        public int databasetype;
        public string databasefilename;
        public int sheetselectedindex;
        public bool isFirstRowColumn;
        public int splitsymboltype;
        public string splitsymbolstring;
        public int databaseselectedrowindex;
        public string datasourcename;
        public string loginname;
        public string loginpass;
        public string selectedtablename;
        public int printnum;
        public int copynum;
        public int currentDatabaseRecordIndex;
        public bool renewvar;
        public bool copynumfromdatabase;
        public int databasefield;
        public bool reverse;
        /// <summary>
        /// Byte count of the compressed object-list block that follows the parameter block in the
        /// file; OpenLabel uses it to size that copy.
        /// </summary>
        public int LabelObjectListLength;
        public int selectedIndexLength;
        public int printerdrvdataLength;
        /// <summary>
        /// XmlSerializer runs this constructor before filling elements, so a field absent from a
        /// file keeps the default set here, and the system default printer is queried on every
        /// deserialization.
        /// </summary>
        public LabelParameter() //构造函数，用作创建实例时的初始化等操作 
        {
            printerName = ZMPrinter.GetDefaultPrinterName();
            printerDPI = 203;
            printSpeed = 4;
            printDarkness = 10;
            labelhavegap = true;
            pageDirection = 1;
            labelwidth = (float)104.0;
            labelheight = (float)75.0;
            labelcolumngap = (float)2.0;
            labelrowgap = (float)2.0;
            labelcolumnnum = 1;
            labelrownum = 1;
            databasefilename = "";
            sheetselectedindex = -1;
            isFirstRowColumn = true;
            splitsymbolstring = "\t";
            datasourcename = "";
            loginname = "";
            loginpass = "";
            selectedtablename = "";
            printnum = 1;
            copynum = 1;
            currentDatabaseRecordIndex = 1;
            renewvar = true;
        }
    }

    public class LSFUtility
    {
        /// <summary>
        /// 文件操作
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public string OpenLabel(string filename, ref ZMPrinter thisprinterinfo, ref ZMLabel plabel, ref
List<LabelObject>
 LabelObjectList)
        {
            // Errors not caught closer, such as a missing local file thrown by the FileStream
            // constructor or a short file making BlockCopy throw, reach the outer catch and come
            // back as their message; an empty return string means the load ran to the end.
            try
            {
                //http
                byte[] nfilecontent = null;


                if (filename.ToLower().StartsWith("http://"))
                {
                    try
                    {
                        nfilecontent = getfileoverhttp(filename);
                    }
                    catch (Exception excp)
                    {

                        // A download failure is returned as a message, so the out parameters are
                        // left untouched.
                        return excp.Message;
                    }
                }
                else
                {//local
                    using (FileStream fsr = new FileStream(filename, FileMode.Open, FileAccess.Read))
                    {
                        try
                        {
                            // The whole file is requested in a single Read call sized to the
                            // stream length.
                            nfilecontent = new byte[fsr.Length];
                            fsr.Read(nfilecontent, 0, (int)fsr.Length);
                        }
                        catch (Exception excp)
                        {

                            return excp.Message;
                        }
                    }
                }
                if (nfilecontent == null)
                {
                    return "";
                } //第一行<Template vesion="经过zlib压缩的前的长度和压缩后的长度">

                // Counts header bytes up to the first zero byte; a header of 30 bytes followed by
                // a zero gives stringleng 30, and a file with no zero byte is treated as all
                // header.
                int stringleng = 0;
                for (int i = 0; i < nfilecontent.Length; i++)
                {
                    if (nfilecontent[i] == 0) break;
                    stringleng++;
                }
                byte[] helpbuffer = new byte[stringleng];
                int bufferpos = 0;
                System.Buffer.BlockCopy(nfilecontent, bufferpos, helpbuffer, 0, helpbuffer.Length);
                string helpstr = System.Text.Encoding.UTF8.GetString(helpbuffer);
                int unzip_len = 0;
                if (helpstr.IndexOf(" ") != -1)
                {
                    // The header's fourth space-separated token is read as hexadecimal and gives
                    // the compressed size of the parameter block. For example, "1A4" gives 420
                    // bytes. If the header has no space, the size stays 0, the block does not
                    // decompress, and the method returns an error.
                    unzip_len = Convert.ToInt32(helpstr.Split(new string[] { " " }, StringSplitOptions.None)[3], 16);
                }
                // Skips the header and its zero terminator, so with a 30-byte header the parameter
                // block starts at offset 31.
                bufferpos = bufferpos + helpbuffer.Length + 1;

                //解压缩labelpara
                byte[] unzip_buffer = new byte[unzip_len];
                // Copies exactly unzip_len bytes; if the file is shorter than the header claims,
                // BlockCopy throws and the outer catch returns its message.
                Buffer.BlockCopy(nfilecontent, bufferpos, unzip_buffer, 0, unzip_buffer.Length);
                bufferpos += unzip_buffer.Length;
                unzip_buffer = UncompressGZip(unzip_buffer);
                if (unzip_buffer == null || unzip_buffer.Length == 0)
                {
                    return Resources.LSFUtility_OpenLabel_标签文件已损坏;
                }
                string labelparastr = System.Text.Encoding.UTF8.GetString(unzip_buffer);
                // Malformed XML makes the deserializer throw, which the outer catch turns into a
                // returned message.
                LabelParameter labelpara = (LabelParameter)DeserializeObject(typeof(LabelParameter),
                labelparastr);
                // Only printer and layout values are applied here; the database, variable and
                // copy-source fields of LabelParameter are read but not copied to the caller.
                thisprinterinfo.printername = labelpara.printerName;
                thisprinterinfo.printerdpi = labelpara.printerDPI;
                thisprinterinfo.printSpeed = labelpara.printSpeed;
                thisprinterinfo.printDarkness = labelpara.printDarkness;
                thisprinterinfo.labelhavegap = labelpara.labelhavegap;
                // pageDirection is stored as int in the file and narrowed to short on the printer
                // object.
                thisprinterinfo.pageDirection = (short)labelpara.pageDirection;
                plabel.labelwidth = labelpara.labelwidth;
                plabel.labelheight = labelpara.labelheight;
                plabel.labelcolumngap = labelpara.labelcolumngap;
                plabel.labelrowgap = labelpara.labelrowgap;
                plabel.labelcolumnnum = labelpara.labelcolumnnum;
                plabel.labelrownum = labelpara.labelrownum;
                plabel.leftoffset = labelpara.leftoffset;
                plabel.topoffset = labelpara.topoffset;
                plabel.pageleftedges = labelpara.pageleftedges;
                plabel.pagerightedges = labelpara.pagerightedges;
                plabel.pagestartlocation = labelpara.pagestartlocation;
                plabel.pagelabelorder = labelpara.pagelabelorder;
                plabel.labelshape = labelpara.labelshape;
                thisprinterinfo.printnum = labelpara.printnum;
                thisprinterinfo.copynum = labelpara.copynum;
                thisprinterinfo.reverse = labelpara.reverse;
                //解压缩 labelObjListString

                unzip_buffer = new byte[labelpara.LabelObjectListLength];
                // The object-list block starts right after the parameter block, because bufferpos
                // was advanced past it; any bytes after this block are not read.
                Buffer.BlockCopy(nfilecontent, bufferpos, unzip_buffer, 0, unzip_buffer.Length);
                // The caller's list is cleared before decompression. If decompression then fails,
                // the method returns an error and the caller is left with an empty list, not the
                // old objects.
                LabelObjectList.Clear();
                unzip_buffer = UncompressGZip(unzip_buffer);
                if (unzip_buffer == null || unzip_buffer.Length == 0)
                {
                    return Resources.LSFUtility_OpenLabel_标签文件已损坏;
                }
                string LabelObjectListString = System.Text.Encoding.UTF8.GetString(unzip_buffer);
                try
                {
                    // On success the caller's variable is rebound to the newly deserialized list,
                    // not to the list object cleared above.
                    LabelObjectList = (List<LabelObject>)DeserializeObject(typeof(List<LabelObject>),
                    LabelObjectListString);
                }
                catch
                {
                    // On failure the parse is retried once with that exact declaration text
                    // removed; if the retry also throws, the outer catch returns its message.
                    string temp_str = LabelObjectListString.Replace("<?xml version=\"1.0\" encoding=\"utf-16\"?>", "");
                    LabelObjectList = (List<LabelObject>)DeserializeObject(typeof(List<LabelObject>),
                    temp_str);
                }

                return "";
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }
        #region GZIP方式压缩数组
        /// <summary>
        /// The buffer is sized to the whole input, so a MemoryStream source is written in one pass;
        /// for empty input the buffer has length 0, Read returns 0 and nothing is written.
        /// </summary>
        private void CopyStream(Stream instream, Stream outstream)
        {
            try
            {
                byte[] tempbuf = new byte[instream.Length];
                int count;
                while ((count = instream.Read(tempbuf, 0, tempbuf.Length)) > 0)
                {
                    outstream.Write(tempbuf, 0, count);
                }
                outstream.Flush();
            }
            catch (Exception)
            {
                // The callers return null for a failed copy, not a partial result.
                throw;
            }
        }

        /// <summary>
        /// Deflates through ZOutputStream with level -1, zlib's default compression level, and
        /// returns null on any failure.
        /// </summary>
        private byte[] CompressGZip(byte[] inputBytes)     //压缩file 返回数组
        {
            try
            {
                using (MemoryStream ms1 = new MemoryStream())
                {
                    using (ZOutputStream memcompress = new ZOutputStream(ms1, -1))
                    {
                        using (Stream inputStream = new MemoryStream(inputBytes))
                        {
                            CopyStream(inputStream, memcompress);
                            // finish must run before ToArray so the last buffered output and the
                            // stream trailer reach ms1; without it the returned bytes would be cut
                            // short.
                            memcompress.finish();
                            return ms1.ToArray();
                        }
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The ZOutputStream constructor without a level inflates; corrupt input raises an
        /// exception that is turned into null, which OpenLabel reports as a damaged file.
        /// </summary>
        private byte[] UncompressGZip(byte[] inputBytes)// 解压数组
        {
            try
            {
                using (MemoryStream ms1 = new MemoryStream())
                {
                    using (ZOutputStream unZipSteam = new ZOutputStream(ms1))
                    {
                        using (Stream inputStream = new MemoryStream(inputBytes))
                        {
                            CopyStream(inputStream, unZipSteam);
                            unZipSteam.finish();
                            return ms1.ToArray();
                        }
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion
        #region Xml序列化反序列化
        /// <summary>
        /// Parses with DTDs ignored and no XmlResolver, so no external entities are fetched, and
        /// with character checking off, so characters invalid in XML do not stop the parse;
        /// deserialization errors propagate to the caller.
        /// </summary>
        private object DeserializeObject(Type typ, string xmlString)
        {
            using (StringReader reader = new StringReader(xmlString))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.DtdProcessing = DtdProcessing.Ignore;
                settings.XmlResolver = null;
                settings.CheckCharacters = false;
                using (XmlReader xmlReader = XmlReader.Create(reader, settings))
                {
                    XmlSerializer serializer = new XmlSerializer(typ);
                    return serializer.Deserialize(xmlReader);
                }
            }
        }
        #endregion Xml序列化反序列化

        /// <summary>
        /// Rescales objects when the template DPI differs from the printer's: a barcodescale of 3
        /// from a 300 dpi file on a 203 dpi printer becomes (int)(3*203/300+0.5) = (int)2.53 = 2,
        /// and a TEXT scale of 3 becomes 2.03. Objects are matched by case-sensitive ObjectName
        /// prefix, and RECT and LINE objects are left unchanged.
        /// </summary>
        private void Setscale(ZMPrinter printserter, int dpi, List<LabelObject> LabelObjectList)
        {
            if (dpi != printserter.printerdpi)
            {
                // With dpi 0 the ratio becomes 1, so barcode scales stay the same and text scales
                // are only rounded to two decimals.
                if (dpi == 0) dpi = printserter.printerdpi;
                for (int i = 0; i < LabelObjectList.Count; i++)
                {
                    if (LabelObjectList[i].ObjectName.StartsWith("BARCODE"))
                    {
                        LabelObjectList[i].barcodescale = (int)((LabelObjectList[i].barcodescale * 1f * printserter.printerdpi / dpi) + 0.5f);
                    }
                    else if (LabelObjectList[i].ObjectName.StartsWith("RECT")) { }
                    else if (LabelObjectList[i].ObjectName.StartsWith("LINE")) { }
                    else if (LabelObjectList[i].ObjectName.StartsWith("TEXT"))
                    {
                        LabelObjectList[i].scale = Convert.ToSingle(Math.Round(LabelObjectList[i].scale * (printserter.printerdpi * 1f / dpi), 2));
                        LabelObjectList[i].hscale = Convert.ToSingle(Math.Round(LabelObjectList[i].hscale * (printserter.printerdpi * 1f / dpi), 2));
                        LabelObjectList[i].vscale = Convert.ToSingle(Math.Round(LabelObjectList[i].vscale * (printserter.printerdpi * 1f / dpi), 2));
                    }
                }
            }
        }
        /// <summary>
        /// Copies by an XmlSerializer round trip, so only members XmlSerializer handles are carried
        /// over and the runtime type must be serializable by it; null gives null.
        /// </summary>
        private object DeepCopy(object obj)
        {
            if (obj == null) return null;
            object cpobj;
            using (MemoryStream mStream = new MemoryStream())
            {
                XmlSerializer xSerializer = new XmlSerializer(obj.GetType());
                xSerializer.Serialize(mStream, obj);
                // The stream must be rewound, or deserialization would start reading at its end.
                mStream.Seek(0, SeekOrigin.Begin);
                cpobj = xSerializer.Deserialize(mStream);
                mStream.Close();
            }
            return cpobj;
        }
        /// <summary>
        /// 网络
        /// </summary>
        /// <param name="http_path"></param>
        private byte[] getfileoverhttp(string http_path)
        {
            byte[] pBuffer = null;
            try
            {
                // Sends a GET request with a 30-second timeout, in milliseconds, for GetResponse.
                HttpWebRequest webreq = (HttpWebRequest)HttpWebRequest.Create(http_path);
                webreq.Method = "GET";
                webreq.Timeout = 30000;
                using (WebResponse webrps = webreq.GetResponse())
                {
                    // ContentLength is -1 when the server sends no length, and then a 4096-byte
                    // buffer is used; otherwise the buffer matches the declared length, and the
                    // loop reads until Read returns 0 either way.
                    int length = (int)webrps.ContentLength;
                    if (length <= 0) length = 4096;
                    Stream stream = (webrps as HttpWebResponse).GetResponseStream();
                    MemoryStream ms = new MemoryStream();
                    byte[] b = new byte[length];
                    int read;
                    while ((read = stream.Read(b, 0, b.Length)) > 0)
                    {
                        ms.Write(b, 0, read);
                    }
                    pBuffer = ms.ToArray();
                    ms.Close();
                }
            }
            catch (Exception ex)
            {
                // Rethrows as a plain Exception carrying only the message, which OpenLabel then
                // returns to its caller.
                throw new Exception(ex.Message);
            }
            return pBuffer;
        }
    }
}
