// Replacement for zlib.net's zlib.ZOutputStream, which no package registry serves here.
// It keeps only what LSFUtility calls: built on an output stream it inflates the zlib data
// written to it; built with a compression level it deflates. finish() writes the result out.
// The zlib format (RFC 1950) is a 2-byte header, raw deflate data and an Adler-32 trailer;
// the deflate work itself is done by the framework's DeflateStream.
using System;
using System.IO;
using System.IO.Compression;

namespace zlib
{
    public class ZOutputStream : Stream
    {
        private readonly Stream output;
        private readonly bool compress;
        private readonly int level;
        private readonly MemoryStream input = new MemoryStream();
        private bool finished;

        /// <summary>Inflates the zlib data written to it into output.</summary>
        public ZOutputStream(Stream output)
        {
            this.output = output;
        }

        /// <summary>Deflates what is written to it into output as zlib data; -1 is the default level.</summary>
        public ZOutputStream(Stream output, int level)
        {
            this.output = output;
            this.level = level;
            compress = true;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            input.Write(buffer, offset, count);
        }

        /// <summary>Writes the inflated or deflated data into the output stream.</summary>
        public void finish()
        {
            if (finished)
            {
                return;
            }
            finished = true;
            byte[] data = input.ToArray();
            if (compress)
            {
                output.WriteByte(0x78);
                output.WriteByte(0x9C);
                using (DeflateStream deflate = new DeflateStream(output, level == 0 ? CompressionLevel.NoCompression : CompressionLevel.Optimal, true))
                {
                    deflate.Write(data, 0, data.Length);
                }
                WriteBigEndian(Adler32(data, 0, data.Length));
            }
            else
            {
                // CM must be 8 (deflate), the header a multiple of 31, and no preset dictionary.
                if (data.Length < 6 || (data[0] & 0x0F) != 8 || ((data[0] << 8) | data[1]) % 31 != 0 || (data[1] & 0x20) != 0)
                {
                    throw new InvalidDataException("not zlib data");
                }
                MemoryStream inflated = new MemoryStream();
                using (DeflateStream inflate = new DeflateStream(new MemoryStream(data, 2, data.Length - 2), CompressionMode.Decompress))
                {
                    inflate.CopyTo(inflated);
                }
                byte[] result = inflated.ToArray();
                // The trailer is the last four bytes: the Adler-32 of the inflated data.
                int t = data.Length - 4;
                uint expected = (uint)(data[t] << 24 | data[t + 1] << 16 | data[t + 2] << 8 | data[t + 3]);
                if (expected != Adler32(result, 0, result.Length))
                {
                    throw new InvalidDataException("zlib checksum mismatch");
                }
                output.Write(result, 0, result.Length);
            }
            output.Flush();
        }

        private static uint Adler32(byte[] data, int offset, int count)
        {
            uint a = 1, b = 0;
            for (int i = offset; i < offset + count; i++)
            {
                a = (a + data[i]) % 65521;
                b = (b + a) % 65521;
            }
            return (b << 16) | a;
        }

        private void WriteBigEndian(uint value)
        {
            output.WriteByte((byte)(value >> 24));
            output.WriteByte((byte)(value >> 16));
            output.WriteByte((byte)(value >> 8));
            output.WriteByte((byte)value);
        }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public override void Flush() { }
        public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
    }
}
