/*
 * Compresses and decompresses data with Deflate, between byte arrays and the program's reusable
 * stream types (StreamingManagerReuse, UnistreamReuse). The Compress overloads write compressed
 * bytes into a new stream and rewind it. The Uncompress overloads decode into a new output stream
 * and hand it back for reading. Each Deflate wrapper is opened with leaveOpen set, so the wrapped
 * stream outlives the wrapper and stays owned by the caller. Release and ToArrayAndRelease calls
 * mark where a reusable stream is given back and must not be used again.
 */
using System.IO;
using System.IO.Compression;
using Torlatec.Common;

namespace Torlatec.ClientTools
{
    public static class Compression
    {
        /// <summary>
        /// Decodes from inStream's current position to the end of the Deflate data and writes the
        /// result into outStream; because leaveOpen is true, inStream is not disposed here.
        /// </summary>
        static internal void DeCompressStream(Stream outStream, Stream inStream)
        {
            using var decomp = new DeflateStream(inStream, CompressionMode.Decompress, true);
            decomp.CopyTo(outStream);
        }

        /// <summary>
        /// Disposing the DeflateStream at the end of the using block writes the final Deflate block
        /// into zipStream, which stays open because leaveOpen is true.
        /// </summary>
        private static void CompressStream(byte[] buffer, int offset, int length, Stream zipStream)
        {
            using var outStream = new DeflateStream(zipStream, CompressionMode.Compress, true);
            outStream.Write(buffer, offset, length);
            outStream.Flush();
        }

        private static void CompressStream(Stream  From, int length, Stream zipStream)
        {
            using var outStream = new DeflateStream(zipStream, CompressionMode.Compress, true);

            From.CopyTo(outStream, length);
            outStream.Flush();
        }

        /// <summary>
        /// Compresses cs from Offset up to cs.length, skipping a prefix, and passes half the input
        /// length to Create as the starting size. For example, length 1000 and Offset 8 compress
        /// 992 bytes into a stream created with 500.
        /// </summary>
        public static StreamingManagerReuse Compress(StreamingManagerReuse cs, int Offset)
        {
            var result = StreamingManagerReuse.Create(cs.length >> 1);
            CompressStream(cs.GetBuffer(), Offset, cs.length - Offset, result);
            // Rewinds so the caller reads the compressed bytes from the start.
            result.seek(0, SeekOrigin.Begin);
            return result;
        }

        public static UnistreamReuse Compress(Unistream cs)
        {
            var result = UnistreamReuse.Create(cs.length >> 1);
            CompressStream(cs.GetBuffer(), 0, cs.length, result);
            result.seek(0, SeekOrigin.Begin);
            return result;
        }

        /// <summary>
        /// Consumes cs: it is released once compressed, and the compressed stream is turned into an
        /// array and released too, so neither may be used afterwards.
        /// </summary>
        public static byte[] CompressAndRelease(StreamingManagerReuse cs)
        {
            var reuse = Compress(cs);
            cs.Release();
            return reuse.ToArrayAndRelease();
        }

        public static StreamingManagerReuse Uncompress(byte[] buf)
        {
            var id = StreamingManagerReuse.Create(buf);
            // The output is created with four times the compressed size, e.g. 1000 for a 250-byte
            // input, and SizeUnlimited is set because the decoded size isn't known in advance.
            var od = StreamingManagerReuse.Create(buf.Length << 2);
            od.SizeUnlimited = true;
            DeCompressStream(od, id);
            id.Release();
            // Switches the filled output to reading so the caller can deserialize from it.
            od.SwapFromWriteToRead();
            od.ClientAPIVersion = 88; // ensure we load all fields, since the DataServer may have a higher version
            return od;
        }

        /// <summary>
        /// Unlike the byte-array overload, st is not released here; it stays owned by the caller.
        /// </summary>
        public static StreamingManagerReuse Uncompress(Unistream st)
        {
            var od = StreamingManagerReuse.Create(st.length << 2);
            od.SizeUnlimited = true;
            DeCompressStream(od, st);
            od.SwapFromWriteToRead();
            od.ClientAPIVersion = 88; // ensure we load all fields, since the DataServer may have a higher version
            return od;
        }

        public static UnistreamReuse UncompressStream(Stream st)
        {
            var od = UnistreamReuse.Create();
            od.SizeUnlimited = true;
            DeCompressStream(od, st);
            od.Seek(0, SeekOrigin.Begin);
            return od;
        }

        public static byte[] UncompressBuf(byte[] buf)
        {
            var id = StreamingManagerReuse.Create(buf);
            var od = StreamingManagerReuse.Create(buf.Length << 2);
            od.SizeUnlimited = true;
            od.SwapFromWriteToRead();
            DeCompressStream(od, id);
            id.Release();
            return od.ToByteArrayAndExit();
        }
    }
}
