/*
 * Implements Torlatec.API.Decompress by forwarding DeCompressStream to the Deflate decoder in
 * Compression.
 */
using System.IO;
using Torlatec.Common;

namespace Torlatec.ClientTools
{
    public class Decompress : Torlatec.API.Decompress
    {
        public override void DeCompressStream(Stream outStream, Stream inStream)
        {
            Compression.DeCompressStream(outStream, inStream);
        }
    }
}
