/*
 * Groups a token, a consultation code and a list of member entries for changing a live
 * consultation.
 */
using MelmeNix.Consultation;
using System.Collections.Generic;

namespace MelmeNix.Consultation {
    public class WELSAVOChangeLiveConsultationDTO {
        public string Token { get; set; }

        public string ConsultationCode { get; set; }

        public List<WELSAVOConsultationMemberInfo> Members { get; set; }
    }
}
