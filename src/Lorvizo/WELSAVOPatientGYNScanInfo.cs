/*
 * Nullable patient scan fields, so each can stay unset; WELSAVOPatientOBScanInfo builds on this
 * class.
 */
using System;

namespace MelmeNix.Lorvizo
{
    public class WELSAVOPatientGYNScanInfo
    {
        public int? AB { get; set; }
        public string Ectopic { get; set; }
        public int? Gravida { get; set; }
        public DateTime? LMP { get; set; }
        public int? Para { get; set; }
    }
}
