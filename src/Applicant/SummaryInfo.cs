/*
 * Buckets an applicant's age, gender, career months, salary and license count into small int
 * codes, and turns a salary code back into Korean range text. Each helper is a chain of if-else
 * range tests that starts from 0, so input that no branch matches returns 0, or an empty string
 * for GetSalaryConvertValue. The methods read only their parameter, never the public fields.
 * ScoreInfo is a separate record holding an applicant's phone, order, name, photo and three
 * section scores kept as strings.
 */
using System;

namespace ValreVio.Applicant
{
    [Serializable]
    public class SummaryInfo
    {
        public int age; 
        public int gender; 
        public int career;
        public int hopeSalary;
        public int lastSalary;
        public int license;
        
        /// <summary>
        /// Groups career months into codes. -1 stays -1 and 0 stays 0, then there is one code per
        /// 12-month span up to 120; for example, 13 to 24 months gives 2 and 100 gives 9. 121 to
        /// 180 gives 11, 181 to 300 gives 12 and over 300 gives 13. Values below -1 match nothing
        /// and return 0.
        /// </summary>
        public int GetCareerValue(int career) {
            int c = 0;
            if (career == -1)
            {
                c = -1;
            }
            else if (career == 0)
            {
                c = 0;
            }
            else if (0 < career && career <= 12)
            {
                c = 1;

            }
            else if (12 < career && career <= 24)
            {
                c = 2;
            }
            else if (24 < career && career <= 36)
            {
                c = 3;
            }
            else if (36 < career && career <= 48)
            {
                c = 4;
            }
            else if (48 < career && career <= 60)
            {
                c = 5;
            }
            else if (60 < career && career <= 72)
            {
                c = 6;
            }
            else if (72 < career && career <= 84)
            {
                c = 7;
            }
            else if (84 < career && career <= 96)
            {
                c = 8;
            }
            else if (96 < career && career <= 108)
            {
                c = 9;
            }
            else if (108 < career && career <= 120)
            {
                c = 10;
            }
            else if (120 < career && career <= 180)
            {
                c = 11;
            }
            else if (180 < career && career <= 300)
            {
                c = 12;
            }
            else if (300 < career)
            {
                c = 13;
            }
            return c;
        }

        /// <summary>
        /// Passes 0, 1 and 2 through unchanged; any other value, such as 3 or -1, becomes 0.
        /// </summary>
        public int GetGenderValue(int gender)
        {
            int c = 0;
            if (gender == 0)
            {
                c = 0;
            }
            else if (gender == 1)
            {
                c = 1;
            }
            else if (gender == 2)
            {
                c = 2;
            }
            return c;
        }

        /// <summary>
        /// Keeps -1 and returns 0 to 10 as they are, and values below -1 return 0. For example, 7
        /// gives 7 and 25 gives 11.
        /// </summary>
        public int GetLicenseValue(int license)
        {
            int c = 0;
            if (license == -1)
            {
                c = -1;
            }
            else if (license == 0)
            {
                c = 0;
            }
            else if (license == 1)
            {
                c = 1;

            }
            else if (license == 2)
            {
                c = 2;
            }
            else if (license == 3)
            {
                c = 3;
            }
            else if (license == 4)
            {
                c = 4;
            }
            else if (license == 5)
            {
                c = 5;
            }
            else if (license == 6)
            {
                c = 6;
            }
            else if (license == 7)
            {
                c = 7;
            }
            else if (license == 8)
            {
                c = 8;
            }
            else if (license == 9)
            {
                c = 9;
            }
            else if (license == 10)
            {
                c = 10;
            }
            else if (10 < license)
            {
                c = 11;
            }

            return c;
        }

        /// <summary>
        /// Maps ages to 5-year bands. 0 gives 0 and anything up to 20, negatives included, gives 1.
        /// Then 21 to 25 gives 2 and so on, so 33 gives 4 and 71 or more gives 12.
        /// </summary>
        public int GetAgeValue(int age)
        {
            int c = 0;
            if (age == 0)
            {
                c = 0;
            }
            else if (age <= 20)
            {
                c = 1;
            }
            else if (20 < age && age <= 25)
            {
                c = 2;
            }
            else if (25 < age && age <= 30)
            {
                c = 3;
            }
            else if (30 < age && age <= 35)
            {
                c = 4;
            }
            else if (35 < age && age <= 40)
            {
                c = 5;
            }
            else if (40 < age && age <= 45)
            {
                c = 6;
            }
            else if (45 < age && age <= 50)
            {
                c = 7;
            }
            else if (50 < age && age <= 55)
            {
                c = 8;
            }
            else if (55 < age && age <= 60)
            {
                c = 9;
            }
            else if (60 < age && age <= 65)
            {
                c = 10;
            }
            else if (65 < age && age <= 70)
            {
                c = 11;
            }
            else if (70 < age)
            {
                c = 12;
            }

            return c;
        }

        /// <summary>
        /// Buckets a salary figure in steps 500 wide. 0 and 1 give 0, anything up to 2000
        /// (negatives included) gives 1, 2001 to 2500 gives 2, and so on up to 16 for more than
        /// 9000; for example, 4200 gives 6.
        /// </summary>
        public int GetSalaryValue(int salary)
        {
            int c = 0;
            if (salary == 0)
            {
                c = 0;
            }
            else if (salary == 1)
            {
                c = 0;
            }
            else if (salary <= 2000)
            {
                c = 1;
            }
            else if (2000 < salary && salary <= 2500)
            {
                c = 2;
            }
            else if (2500 < salary && salary <= 3000)
            {
                c = 3;
            }
            else if (3000 < salary && salary <= 3500)
            {
                c = 4;
            }
            else if (3500 < salary && salary <= 4000)
            {
                c = 5;
            }
            else if (4000 < salary && salary <= 4500)
            {
                c = 6;
            }
            else if (4500 < salary && salary <= 5000)
            {
                c = 7;
            }
            else if (5000 < salary && salary <= 5500)
            {
                c = 8;
            }
            else if (5500 < salary && salary <= 6000)
            {
                c = 9;
            }
            else if (6000 < salary && salary <= 6500)
            {
                c = 10;
            }
            else if (6500 < salary && salary <= 7000)
            {
                c = 11;
            }
            else if (7000 < salary && salary <= 7500)
            {
                c = 12;
            }
            else if (7500 < salary && salary <= 8000)
            {
                c = 13;
            }
            else if (8000 < salary && salary <= 8500)
            {
                c = 14;
            }
            else if (8500 < salary && salary <= 9000)
            {
                c = 15;
            }
            else if (9000 < salary)
            {
                c = 16;
            }
            return c;
        }
        /// <summary>
        /// Turns a salary code from 0 to 16 into display text. 0 and 1 give fixed labels, and 2 to
        /// 16 give range labels in units of 만원; for example, 6 gives 4000~4500만원. Any other code
        /// returns the empty string c starts with.
        /// </summary>
        public string GetSalaryConvertValue(int salary)
        {
            string c = "";
            if (salary == 0)
            {
                c = "미입력";
            }
            else if (salary == 1)
            {
                c = "회사내규";
            }
            else if (salary == 2)
            {
                c = "2500만원 이하";
            }
            else if (salary == 3)
            {
                c = "2500~3000만원";
            }
            else if (salary == 4)
            {
                c = "3000~3500만원";
            }
            else if (salary == 5)
            {
                c = "3500~4000만원";
            }
            else if (salary == 6)
            {
                c = "4000~4500만원";
            }
            else if (salary == 7)
            {
                c = "4500~5000만원";
            }
            else if (salary == 8)
            {
                c = "5000~5500만원";
            }
            else if (salary == 9)
            {
                c = "5500~6000만원";
            }
            else if (salary == 10)
            {
                c = "6000~6500만원";
            }
            else if (salary == 11)
            {
                c = "6500~7000만원";
            }
            else if (salary == 12)
            {
                c = "7000~7500만원";
            }
            else if (salary == 13)
            {
                c = "7500~8000만원";
            }
            else if (salary == 14)
            {
                c = "8000~8500만원";
            }
            else if (salary == 15)
            {
                c = "8500~9000만원";
            }
            else if (salary == 16)
            {
                c = "9000만원초과";
            }

            return c;
        }
    }

    [Serializable]
    public class ScoreInfo
    {
        public string phone { get; set; }
        public int order { get; set; }
        public string name { get; set; }
        public string photo { get; set; }
        /// <summary>
        /// These section scores are strings, unlike the numeric score properties on the section
        /// classes; nothing here converts between them.
        /// </summary>
        public string schoolScore { get; set; }
        public string careerScore { get; set; }
        public string licenseScore { get; set; }
    }
}
