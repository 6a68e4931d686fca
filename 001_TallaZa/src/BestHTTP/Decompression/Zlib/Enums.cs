namespace BestHTTP.Decompression.Zlib
{
    public enum CompressionMode
    {
        /// <summary>
        /// Used to specify that a <see cref='BestHTTP.Decompression.Zlib.ZlibStream'/> or <see cref='BestHTTP.Decompression.Zlib.GZipStream'/> instance will be used to compress data.
        /// </summary>
        Compress,

        /// <summary>
        /// Used to specify that a <see cref='BestHTTP.Decompression.Zlib.ZlibStream'/> or <see cref='BestHTTP.Decompression.Zlib.GZipStream'/> instance will be used to decompress data.
        /// </summary>
        Decompress
    }

    /// <summary>
    /// Ordered by increasing strength of flush; code may compare these values, so keep the numbers
    /// fixed.
    /// </summary>
    public enum FlushType
    {
        None      = 0,
        Partial   = 1,
        Sync      = 2,
        Full      = 3,
        Finish    = 4
    }

    public enum CompressionStrategy
    {
        Default        = 0,
        Filtered       = 1,
        HuffmanOnly    = 2,
    }

    internal enum ZlibStreamFlavor
    {
        /// <summary>
        /// These values are distinct sentinels rather than zero-based, so a flavor cannot be
        /// mistaken for an uninitialized zero.
        /// </summary>
        ZLIB = 1950,
        DEFLATE = 1951,
        GZIP = 1952
    }

    internal enum BlockState
    {
        /// <summary>
        /// block not completed, need more input or more output
        /// </summary>
        NeedMore = 0,

        /// <summary>
        /// block flush performed
        /// </summary>
        BlockDone = 1,

        /// <summary>
        /// finish started, need only more output at next deflate
        /// </summary>
        FinishStarted = 2,

        /// <summary>
        /// finish done, accept no more input or output
        /// </summary>
        FinishDone = 3,
    }

    /// <summary>
    /// Order matters if code maps a compression level onto these by position.
    /// </summary>
    internal enum DeflateFlavor
    {
        Store,
        Fast,
        Slow
    }
}
