namespace MelmeNix.AfterSales
{
    /// <summary>
    /// Tells which side started a process, the client UI or the terminal.
    /// </summary>
    public enum WELSAVOProcessSource
    {
        /// <summary>
        /// UI that client has start 
        /// </summary>
        FromClient,
        /// <summary>
        /// Terminal has start 
        /// </summary>
        FromTerminal,
    }
}
