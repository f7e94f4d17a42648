/*
 * Sorts consultation records: active ones first, then withdrawn, then ignored, and records of
 * equal rank are ordered by appointment time through CompareDateTime. A negative result puts
 * record1 first.
 */
namespace MelmeNix.Consultation {
    using System;
    using System.Collections.Generic;

    public class ConsultationRecordCompare : IComparer<WELSAVOConsultationRecord> {
        public int Compare(WELSAVOConsultationRecord record1, WELSAVOConsultationRecord record2) {

            // 忽略处理
            if (record1.State == WELSAVOConsultationState.Ignored && record2.State != WELSAVOConsultationState.Ignored) {
                return 1;
            }
            if (record2.State == WELSAVOConsultationState.Ignored && record1.State != WELSAVOConsultationState.Ignored) {
                return -1;
            } else if (record1.State == WELSAVOConsultationState.Withdrawn &&
           (record2.State != WELSAVOConsultationState.Ignored && record2.State != WELSAVOConsultationState.Withdrawn)
            ) {
                // A withdrawn record sorts after an active one. Two ignored records, or two
                // withdrawn ones, fall through to the time comparison.
                return 1;
            } else if ((record2.State == WELSAVOConsultationState.Ignored || record2.State == WELSAVOConsultationState.Withdrawn) &&
                (record1.State != WELSAVOConsultationState.Ignored && record1.State != WELSAVOConsultationState.Withdrawn)) {
                return -1;
            }
            return CompareDateTime(record1.AppointmentTime, record2.AppointmentTime);
        }

        private int CompareDateTime(DateTime x, DateTime y) {

            // Same day: the later appointment comes first, and equal times give 0.
            if (x.Date == y.Date) {
                // On the same day, the later appointment comes first.
                return x == y ? 0 : x > y ? -1 : 1;
            } else if ((x.Date < DateTime.Today && y.Date < DateTime.Today) || (x.Date > DateTime.Today && y.Date > DateTime.Today)) {

                // Both dates are on the same side of today, so the smaller signed day offset,
                // which is the earlier date, comes first. For example, offsets -3 and -1 put three
                // days ago before yesterday.
                return DateDiff(DateTime.Today.Date, x.Date) <
                     DateDiff(DateTime.Today.Date, y.Date) ?
                     -1 : 1;

            } else if ((x.Date < DateTime.Today || x.Date > DateTime.Today) && y.Date == DateTime.Today || (x.Date < DateTime.Today && y.Date > DateTime.Today)) {
                // Past and future dates sort before today's, and past before future, so the order
                // is yesterday, tomorrow, today.
                return -1;
            } else if (x.Date == DateTime.Today && (y.Date < DateTime.Today || y.Date > DateTime.Today) || (x.Date > DateTime.Today && y.Date < DateTime.Today)) {
                return 1;
            }

            return 0;
        }

        private int DateDiff(DateTime dateStart, DateTime dateEnd) {
            // This gives whole days from dateStart to dateEnd, because the short-date round trip
            // drops the time of day. From today to three days ago gives -3.
            DateTime starttime = Convert.ToDateTime(dateStart.ToShortDateString());
            DateTime endtime = Convert.ToDateTime(dateEnd.ToShortDateString());
            TimeSpan sp = endtime.Subtract(starttime);
            return sp.Days;
        }
    }
}
