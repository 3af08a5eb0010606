namespace BestHTTP.Decompression.Zlib
{
    /// <summary>
    /// Describes the current state of the Deflate-algorithm pump loop.
    /// </summary>
    internal enum BlockState
    {
        /// <summary>
        /// Values 0 to 3 in progression order, and NeedMore is the default for a fresh block.
        /// </summary>
        NeedMore = 0, // block not completed, need more input or more output
        BlockDone,    // block flush performed
        FinishStarted, // finish started, need only more output at next deflate
        FinishDone    // finish done, accept no more input or output

    };
}
