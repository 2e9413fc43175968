using System;

namespace Dornedex.DataScanner.Type {
    /// <summary>
    /// Answersheet where all the values scanned and read with some extra information.
    /// </summary>
    public struct AnswerSheet {
        /// <summary>
        /// If set to true then page can be approved. by default set to false.
        /// </summary>
        public bool Approved;
        /// <summary>
        /// if set to true then the values are changed during the period. (by APIs)
        /// </summary>
        public bool Committed;
        /// <summary>
        /// Which version of sheet is being used. Sample will reside in the template directory.
        /// </summary>
        public string Version;
        /// <summary>
        /// Site id
        /// </summary>
        public string SiteId;
        /// <summary>
        /// Exam id
        /// </summary>
        public string ExamId;
        /// <summary>
        /// Datetime of when is this sheet is created.
        /// </summary>
        public string Period;
        /// <summary>
        /// Teacher Id of the 'student' who had appeared the exam.
        /// </summary>
        public string TeacherId;
        /// <summary>
        /// ID we have in the system for the student.
        /// </summary>
        public string StudentId;
        /// <summary>
        /// The id which student has been assigned.
        /// </summary>
        public string LocalStudentId;
        /// <summary>
        /// All the answers are stored in sequence with types of versions.
        /// </summary>
        public string[] Answers;
    }
}
