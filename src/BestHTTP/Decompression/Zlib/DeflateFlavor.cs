namespace BestHTTP.Decompression.Zlib
{
    /// <summary>
    /// Describes how OutputBytesAvailable is updated. 
    /// </summary>
    internal enum DeflateFlavor
    {
        /// <summary>
        /// Store is 0, and Fast and Slow follow as 1 and 2.
        /// </summary>
        Store,
        Fast,
        Slow
    }
}
