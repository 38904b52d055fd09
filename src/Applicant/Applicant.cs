using System;

namespace ValreVio.Applicant
{
    /// <summary>
    /// 지원자 한 명: 인적 사항, 경력, 자격, 학력과 분석 점수
    /// </summary>
    [Serializable]
    public class Applicant
    {
        public PersonalInfo personalInfo { get; set; }
        public CareerInfo careerInfo { get; set; }
        public LicenseInfo licenseInfo { get; set; }
        public SchoolInfo schoolInfo { get; set; }
        public int score { get; set; }
    }
}
