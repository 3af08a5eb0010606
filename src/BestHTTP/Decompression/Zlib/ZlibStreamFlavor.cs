/*
 * Enumerates internal stream formats with distinct explicit values: ZLIB, DEFLATE and GZIP.
 */
using BestHTTP.Decompression.Zlib;

namespace BestHTTP.Decompression.Zlib
{
    internal enum ZlibStreamFlavor { ZLIB = 1950, DEFLATE = 1951, GZIP = 1952 }
}
