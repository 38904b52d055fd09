/*
 * Holds a cover letter's text, a flag for whether one exists, and wrongCnt.
 */
using System;

namespace ValreVio.Applicant
{
    [Serializable]
    public class CoverLetterInfo
    {
        public bool hasLetterInfo { get; set; }
        public string contents { get; set; }
        public int wrongCnt { get; set; }
    }
}
