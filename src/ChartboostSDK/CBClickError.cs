namespace ChartboostSDK
{
    /// <summary>
    /// Event argument containing the error code passed with a didFailToRecordClick event
    /// </summary>
    public enum CBClickError
    {
        /// <summary>
        /// UriInvalid is 0, so an unset error value reads as UriInvalid.
        /// </summary>
        UriInvalid,
        UriUnrecognized,
        AgeGateFailure,
        /// <summary>
        /// An uncategorized but unrecoverable error occurred
        /// </summary>
        Internal,
    }
}
