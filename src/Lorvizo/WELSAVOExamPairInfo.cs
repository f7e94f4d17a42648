/*
 * Links an exam id and patient id on the US machine to the matching exam id and patient id on the
 * server, so one object carries both sides of the pairing.
 */
namespace MelmeNix.Lorvizo
{
    public class WELSAVOExamPairInfo
    {
        public string ExamIdInUSMachine { get; set; }
        public string PatientIdInUSMachine { get; set; }
        public string ExamIdInServer { get; set; }
        public string PatientIdInServer { get; set; }

        /// <summary>
        /// Arguments are stored as given, with no null or format checks.
        /// </summary>
        public WELSAVOExamPairInfo(string examIdInUSMachine, string patientIdInUSMachine, string examIdInServer, string patientIdInServer)
        {
            ExamIdInUSMachine = examIdInUSMachine;
            PatientIdInUSMachine = patientIdInUSMachine;
            ExamIdInServer = examIdInServer;
            PatientIdInServer = patientIdInServer;
        }
    }
}
