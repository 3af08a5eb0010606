/*
 * Enumerates flush kinds from None at zero through Finish at four, in order.
 */
namespace BestHTTP.Decompression.Zlib
{
    public enum FlushType
    {
        None = 0,
        Partial,
        Sync,
        Full,
        Finish,
    }
}
