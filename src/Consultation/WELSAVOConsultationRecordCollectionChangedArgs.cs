namespace MelmeNix.Consultation
{
    /// <summary>
    /// Records to add to, refresh in or delete from the loaded record list.
    /// </summary>
    public class WELSAVOConsultationRecordCollectionChangedArgs
    {
        public WELSAVOClientMessageOperationType OperationType { get; set; }

        public List<WELSAVOConsultationRecord> Records { get; set; }
    }
}
