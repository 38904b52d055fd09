/*
 * Carries one applicant's profile: identifiers, resume and contact details, schooling, salary
 * text, scores and visit data. Two helpers turn numeric gender and career codes into Korean
 * display text.
 */
using System;
using System.Collections.Generic;

namespace ValreVio.Applicant
{
    [Serializable]
    public class PersonalInfo
    {
        public bool isAllGet { get; set; }
        public bool isSelected { get; set; }
        public string idx { get; set; }
        public int memIdx { get; set; }
        public int recIdx { get; set; }
        public int recApplyIdx { get; set; }
        public int resIdx { get; set; }
        public string site { get; set; }
        public int gubun { get; set; }
        public string title { get; set; }
        public bool select { get; set; }
        public string career { get; set; }
        public string education { get; set; }
        public string status { get; set; }
        public string jobcategory1 { get; set; }
        public string jobcategory2 { get; set; }
        public string jobcategory3 { get; set; }
        public string date { get; set; }
        public string view { get; set; }
        public int age { get; set; }
        public string strAge { get; set; }
        public string area { get; set; }
        public string applayDept { get; set; }
        public string address { get; set; }
        public string applyDate { get; set; }
        public string jobTitle { get; set; }
        public string resumeTitle { get; set; }
        public int birthYear { get; set; }
        /// <summary>
        /// intCareer and intGender are plain ints; GetCareerValue and GetGenderValue take their
        /// value as a parameter and do not read these properties.
        /// </summary>
        public int intCareer { get; set; }
        public string phone { get; set; }
        public string tell { get; set; }
        public string email { get; set; }
        public string graduation { get; set; }
        public string name { get; set; }
        public string photo { get; set; }
        public string recentCompany { get; set; }
        public string hopeSalary { get; set; }
        public string lastSalary { get; set; }
        public string schoolGb { get; set; }
        public string schoolName { get; set; }
        public string schoolMajor { get; set; }
        public string gender { get; set; }
        public int intGender { get; set; }
        public string resumeFileName { get; set; }
        public string resumeUrl { get; set; }
        public double score { get; set; }
        public double totalScore { get; set; }
        public double rankingScore { get; set; }
        public int count { get; set; }
        /// <summary>
        /// liceseList has no initializer, so it stays null until assigned.
        /// </summary>
        public List<string> liceseList { get; set; }
        public string registerdate { get; set; }
        public string visitSchoolSearch { get; set; }
        public string MSchoolName { get; set; }
        public string MSchoolURL { get; set; }
        public string MJoinStudent { get; set; }
        public string MJoinDate { get; set; }
        public string MLastLogin { get; set; }
        public int visitCount { get; set; }
        public string visitDate { get; set; }
        public string schoolNameColumn { get; set; }
        /// <summary>
        /// Maps 1 and 2 to the two gender labels. 0 and every other value, including negatives or
        /// 3, fall back to the default label c starts with.
        /// </summary>
        public string GetGenderValue(int value)
        {
            string c = "미입력";
            if (value == 0)
            {
                c = "미입력";
            }

            else if (value == 1)
            {
                c = "남성";
            }
            else if (value == 2)
            {
                c = "여성";
            }
            return c;
        }

        /// <summary>
        /// Turns a month count into display text. 0 gives the new-hire label, 1 to 11 gives months
        /// only, and 12 or more gives years plus any leftover months; for example, 14 gives 1년 2개월
        /// and 24 gives 2년.
        /// </summary>
        public string GetCareerValue(int value)
        {
            // This initial label is always overwritten, because the three branches below cover
            // every int.
            string c = "미입력";

            if (value == 0)
            {
                c = "신입";
            }
            else if (value < 12)
            {
                c = value.ToString() + "개월";
            }
            else
            {
                c = (value / 12).ToString() + "년";
                // Only a non-zero remainder adds the months part, so exact years show no months.
                if (value % 12 != 0)
                {
                    c += " " + (value % 12).ToString() + "개월";
                }
            }
            return c;
        }

    }
}
