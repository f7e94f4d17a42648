namespace MelmeNix.Consultation
{
    /// <summary>
    /// Explicit codes exchanged with the server; keep existing numbers unchanged.
    /// </summary>
    public enum WELSAVOConsultationState
    {
        /// <summary>
        /// This consultation was not solved yet. 
        /// </summary>
        Unhandled = 0,

        /// <summary>
        /// This consultation was cancelled by initiator.
        /// </summary>
        Withdrawn = 1,

        /// <summary>
        /// This consultation was solved. 
        /// </summary>
        Handled = 2,

        /// <summary>
        /// This consultation was started.
        /// </summary>
        Started = 3,

        /// <summary>
        /// Report upload moves from waiting through uploading to uploaded or failed.
        /// </summary>
        WaitForReportUpload = 4,
        ReportUploading = 5,
        ReportUploaded = 6,
        ReportUploadFailed = 7,
        /// <summary>
        /// Expired, Qualified and UnQualified close the record life cycle.
        /// </summary>
        Expired = 8,
        Qualified = 9,
        UnQualified = 10,
        Ignored = 11
    }
}
