using System;

namespace ValreVio.Applicant
{
    /// <summary>
    /// 경력 한 건 (CareerInfo.careerList 의 항목). date 는 "yyyy.MM ~ yyyy.MM" 또는 "yyyy.MM ~ 재직중" 형식의 원문.
    /// </summary>
    [Serializable]
    public class Career
    {
        public string company { get; set; }
        public string date { get; set; }
        public DateTime joinDate { get; set; }
        public DateTime resignDatae { get; set; }
    }
}
