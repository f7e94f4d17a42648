namespace MelmeNix.Consultation
{
    /// <summary>
    /// Answer of the ForFlutter calls: whether it worked and, if not, why.
    /// </summary>
    public class WELSAVOResultInfoDTO
    {
        public bool IsSuccess { get; set; }

        public string Message { get; set; }
    }
}
