/*
 * Holds an applicant's schooling: a list of School records stored as text fields, plus summary
 * values for the list as a whole such as name, grade, status, major and scores.
 */
using System;
using System.Collections.Generic;

namespace ValreVio.Applicant
{
    [Serializable]
    public class SchoolInfo
    {
        /// <summary>
        /// _schoolListist backs schoolList and starts empty.
        /// </summary>
        private List<School> _schoolListist = new List<School>();
        public bool hasInfo { get; set; }
        public string name { get; set; }
        /// <summary>
        /// grade is a double here while School.grade is a string; nothing in these classes converts
        /// one to the other.
        /// </summary>
        public double grade { get; set; }
        public string status { get; set; }
        public string major { get; set; }
        public double totalScore { get; set; }
        public double score { get; set; }
        public int order { get; set; }
        public int kind { get; set; }
        public List<School> schoolList
        {
            get => _schoolListist;
            set 
            {
                _schoolListist = value;
            }
        }
    }

    [Serializable]
    public class School
    {
        public string name { get; set; }
        public string location { get; set; }
        public string major { get; set; }
        public string kind { get; set; }
        public string grade { get; set; }
        public string status { get; set; }
        public string schooldate { get; set; }
        public string edmissionDate { get; set; }
        public string graduationDate { get; set; }
    }
}
