namespace MelmeNix.Consultation
{
    /// <summary>
    /// A hospital; its Id is what GetExperts takes.
    /// </summary>
    public class WELSAVOOrganizationInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
