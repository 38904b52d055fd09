/*
 * Gathers an applicant's career entries, a ranked list of company names and numeric career figures
 * such as total months and counts, together with an order and a score.
 */
using System;
using System.Collections.Generic;

namespace ValreVio.Applicant
{
    [Serializable]
    public class CareerInfo
    {
        private List<Career> _careerList = new List<Career>();
        /// <summary>
        /// This public field also backs rankedCompanyList, so it can be reached directly or through
        /// the property, and either path changes the same list.
        /// </summary>
        public List<string> _rankedCompanyList = new List<string>();
        public int order { get; set; }
        public int score { get; set; }
        public int overChange { get; set; }
        public int overTakeOff { get; set; }
        public bool hasInfo { get; set; }
        public int totalmonths { get; set; }
        public int overChangeCount{ get; set; }
        public int overChangeYear { get; set; }
        public int emptyWorkMonth { get; set; }
        public List<Career> careerList
        {
            get => _careerList;
            set 
            {
                _careerList = value;
            }
        }

        public List<string> rankedCompanyList
        {
            get => _rankedCompanyList;
            set 
            {
                _rankedCompanyList = value;
            }
        }
    }
}
