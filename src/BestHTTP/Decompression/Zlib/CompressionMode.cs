/*
 * Selects between compressing and decompressing; Compress is zero and the default.
 */
namespace BestHTTP.Decompression.Zlib
{
    public enum CompressionMode
    {
        Compress,
        Decompress,
    }
}
