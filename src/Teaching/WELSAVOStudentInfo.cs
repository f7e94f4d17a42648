/*
 * Holds a student's id and name, set by the constructor and still writable afterwards.
 */
namespace MelmeNix.Teaching
{
    public class WELSAVOStudentInfo
    {
        public string StudentId { get; set; }
        public string StudentName { get; set; }

        public WELSAVOStudentInfo(string studentId, string studentName)
        {
            StudentId = studentId;
            StudentName = studentName;
        }
    }
}
