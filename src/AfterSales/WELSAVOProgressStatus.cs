namespace MelmeNix.AfterSales
{
    /// <summary>
    /// Represents status about command in server 
    /// </summary>
    public enum WELSAVOProgressStatus
    {
        /// <summary>
        /// Server-side state of a command; Finished, Canceled and Failed are terminal states.
        /// </summary>
        Progressing, Finished, Canceled, Failed
    }
}
