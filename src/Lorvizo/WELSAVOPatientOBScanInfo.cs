/*
 * Extends the GYN scan info with nullable FetusNumber, date and gestational-age fields, so one
 * object carries both sets of scan values and each can stay unset.
 */
using System;

namespace MelmeNix.Lorvizo
{
    public class WELSAVOPatientOBScanInfo : WELSAVOPatientGYNScanInfo
    {
        public int? FetusNumber { get; set; }
        public DateTime? BBT { get; set; }
        public DateTime? EstimateDueDate { get; set; }
        public int? GestationalAge { get; set; }
        public int? GestationalAgeOrigin { get; set; }
        public DateTime? LastExamDate { get; set; }
        public int? LGA { get; set; }
        public DateTime? IVF { get; set; }
        public DateTime? OospermForm { get; set; }
    }
}
