namespace MelmeNix.Consultation
{
    /// <summary>
    /// Implicit ordinals; add new roles only at the end.
    /// </summary>
    public enum WELSAVOConsultationRoleType
    {
        /// <summary>
        /// Launch a consultation
        /// </summary>
        Initiator,

        /// <summary>
        /// Receive a consultation request
        /// </summary>
        Recipient,
        /// <summary>
        /// 专家
        /// </summary>
        Expert,

        /// <summary>
        /// Administrator, Others and AssitantDoctor carry no further description.
        /// </summary>
        Administrator,

        Others,
        AssitantDoctor,
        Assistant,/* 助理 */
    }
}
