/*
 * Scores and ranks applicants' school records, once by grade and once by school name. Each method
 * works on the SchoolInfo objects of the shared applicant list and gives every record a raw value.
 * It then sorts the records, assigns dense ranks to order and turns a rank into points as record
 * count minus (rank - 1), or 0 when hasInfo is false. Lookup tables come from grade.csv and
 * school.csv in the Table folder beside the executable. Both methods overwrite score, order and
 * hasInfo, so whichever runs last decides what the records hold.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ValreVio.Applicant
{
    class Cal_School
    {
        private List<Applicant> _list;

        public Cal_School(List<Applicant> list)
        {
            _list = list;
        }
        /// <summary>
        ///     학점분석
        /// </summary>
        public List<Applicant> AnalysisSchoolGrade()
        {
            double _grade, _total;
            List<SchoolInfo> schoolInfo = _list.Select(ap => ap.schoolInfo).Where(ap => ap != null).ToList();
            // Columns 0, 1 and 2 list grade values on the 4.0, 4.3 and 4.5 scales, and column 3
            // gives the score for that row. The lists line up by index only if every line has all
            // four fields.
            var gradeList4   = GetValues(AppDomain.CurrentDomain.BaseDirectory + "Table\\grade.csv", 0);
            var gradeList43  = GetValues(AppDomain.CurrentDomain.BaseDirectory + "Table\\grade.csv", 1);
            var gradeList45  = GetValues(AppDomain.CurrentDomain.BaseDirectory + "Table\\grade.csv", 2);
            var scoreList  = GetValues(AppDomain.CurrentDomain.BaseDirectory + "Table\\grade.csv", 3);


            foreach (var r in schoolInfo)
            {


                _grade = r.grade;
                _total = r.totalScore;

                // A grade or scale of 0 counts as missing data and earns no points later.
                if (_grade == 0 || _total == 0)
                {
                    r.hasInfo = false;
                    r.score   = 0;
                }
                else
                {
                    r.hasInfo      = true;
                    var gradeIndex = -1;


                    // Only scales of exactly 4.0, 4.3 and 4.5 are looked up. Any other totalScore
                    // leaves gradeIndex at -1, so the record gets no data.
                    if (_total == 4.0)
                    {
                        // The grade is matched as text produced by double-to-string in the current
                        // culture, so 3.5 becomes "3.5" but 4.0 becomes "4"; a table entry written
                        // as "4.0" never matches.
                        gradeIndex = gradeList4.IndexOf(_grade + "");
                    }
                    else if (_total == 4.3)
                    {
                        gradeIndex = gradeList43.IndexOf(_grade + "");
                    }
                    else if (_total == 4.5)
                    {
                        gradeIndex = gradeList45.IndexOf(_grade + "");
                    }

                    if (gradeIndex >= 0 && gradeIndex < scoreList.Count)
                    {
                        r.score     = Convert.ToDouble(scoreList[gradeIndex]);
                        r.hasInfo = true;
                    }
                    else
                    {
                        r.score     = 0;
                        r.hasInfo = false;
                    }

                }
            }

            // Dense ranking on descending score: scores 4.5, 4.5, 3.0 give ranks 1, 1, 2.
            schoolInfo = schoolInfo.OrderByDescending(r => r.score).ToList();
            var rank   = 1;
            double before = 0;
            double now   = 0;
            for (int i = 0; i < schoolInfo.Count; i++)
            {
                now = schoolInfo[i].score;
                if (i != 0 && before != now)
                {
                    rank++;
                }

                before            = schoolInfo[i].score;
                schoolInfo[i].order = rank;
            }

            var total     = schoolInfo.Count;


            // With four records ranked 1, 1, 2, 3 the points are 4, 4, 3, 2. A record without data
            // gets 0.
            foreach (var r in schoolInfo)
            {
  
                    if (r.hasInfo == true)
                    {
                        r.score = total - (r.order - 1);

                    }
                    else
                    {
                        r.score = 0;

                    }

            }

            return _list.Where(r => r.schoolInfo != null).OrderByDescending(r => r.schoolInfo.score).ToList();
        }

        /// <summary>
        ///     학교분석
        /// </summary>
        public List<Applicant> AnalysisSchool()
        {
            // Column 1 is searched with the shortened name built in the second branch below, and
            // column 2 with names made only of ASCII letters, digits and hyphens. A school's row
            // position plus one becomes its order, so earlier rows rank higher.
            var univList = GetValues(AppDomain.CurrentDomain.BaseDirectory + "Table\\school.csv", 1);
            var engUnivList = GetValues(AppDomain.CurrentDomain.BaseDirectory + "Table\\school.csv", 2);

            List<SchoolInfo> schoolInfo = _list.Select(ap => ap.schoolInfo).Where(ap => ap != null).ToList();

            foreach (var r in schoolInfo)
            {


                if (r != null)
                {


                    // A name that is empty or lacks "대학" gets kind 4, an order past the end of the
                    // table and no data, so it sorts last and scores 0.
                    if (string.IsNullOrEmpty(r.name) || !r.name.Contains("대학"))
                    {
                        r.order   = univList.Count + 1;
                        r.hasInfo = false;
                        r.kind    = 4;
                        continue;
                    }
                    else
                    {
                        r.hasInfo = true;
                    }

                    string school = r.name;

                    // kind is the first sort key: 1 for "박사" with "대학원", 2 for "석사" with "대학원",
                    // and 3 for any other name. A kind 1 record therefore comes first whatever its
                    // table position.
                    if (school.Contains("박사") && school.Contains("대학원"))
                    {
                        r.kind = 1;
                    }
                    else if (school.Contains("석사") && school.Contains("대학원"))
                    {
                        r.kind = 2;
                    }
                    else
                    {
                        r.kind = 3;
                    }

                    //괄호 앞부분만 사용
                    if (school.Contains("("))
                    {
                        school = school.Split('(')[0];
                    }

                    //학교표기 통일
                    string engSchool = school.Replace("대학교", "").Replace("대학", "").Replace(" ", "");

                    // A name reduced to ASCII letters, digits and hyphens is looked up in the
                    // English column; any other name goes through the shortening below.
                    if (Regex.IsMatch(engSchool, "^[A-Za-z0-9-]+$"))
                    {
                        if (engUnivList.Contains(engSchool))
                        {
                            // The index of the exact match, not of an earlier entry containing
                            // the name.
                            var idx = engUnivList.IndexOf(engSchool);

                            if (idx > -1)
                            {
                                r.order = idx + 1;
                            }
                            else
                            {
                                r.order   = engUnivList.Count + 1;
                                r.hasInfo = false;

                                if (r.status == "석사" || r.status == "박사")
                                {
                                    r.hasInfo = true;
                                }
                                else
                                {
                                    r.hasInfo = false;
                                }
                            }
                        }
                        else
                        {
                            // A name missing from the table is placed after every row of column 1,
                            // yet it still earns points when status is "석사" or "박사".
                            r.order = univList.Count + 1;


                            if (r.status == "석사" || r.status == "박사")
                            {
                                r.hasInfo = true;
                            }
                            else
                            {
                                r.hasInfo = false;
                            }
                        }
                    }
                    else
                    {
                        // Keeps the first space-separated word and drops "국립". It then replaces
                        // every occurrence of the first form the name contains, checked in the
                        // order "대학교대학원", "대학원", "대학교", "대학", with "대". For example, "가나대학교 X"
                        // becomes "가나대".
                        school = school.Split(" ")[0];
                        if (school.Contains("국립"))
                        {
                            school = school.Replace("국립", "");
                        }

                        if (school.Contains("대학교대학원"))
                        {
                            school = school.Replace("대학교대학원", "대").Replace(" ", "");
                        }
                        else if (school.Contains("대학원"))
                        {
                            school = school.Replace("대학원", "대").Replace(" ", "");
                        }
                        else if (school.Contains("대학교"))
                        {
                            school = school.Replace("대학교", "대").Replace(" ", "");
                        }
                        else if (school.Contains("대학"))
                        {
                            school = school.Replace("대학", "대").Replace(" ", "");
                        }

                        if (univList.Contains(school))
                        {
                            var idx = univList.IndexOf(school);

                            if (idx > -1)
                            {
                                r.order = idx + 1;
                            }
                            else
                            {
                                r.order   = univList.Count + 1;
                                r.hasInfo = false;

                                if (r.status == "석사" || r.status == "박사")
                                {
                                    r.hasInfo = true;
                                }
                                else
                                {
                                    r.hasInfo = false;
                                }
                            }
                        }
                        else
                        {
                            r.order = univList.Count + 1;

                            if (r.status == "석사" || r.status == "박사")
                            {
                                r.hasInfo = true;
                            }
                            else
                            {
                                r.hasInfo = false;
                            }
                        }
                    }
                }
            }


            // Sorts by kind, then by table position. The rank rises only when a record's table
            // position differs from the previous record's, so adjacent records at the same
            // position share a rank even across a change of kind, as do all records outside the
            // table within one kind.
            schoolInfo = schoolInfo.OrderBy(r => r.kind).ThenBy(r => r.order).ToList();
            var rank   = 1;
            var before = rank;
            var now = rank;
            for (int i = 0; i < schoolInfo.Count; i++)
            {
                now = schoolInfo[i].order;
                if (i != 0 && before != now)//순서가 같지 않으면
                {
					rank++;
				}

                before            = schoolInfo[i].order;
                schoolInfo[i].order = rank;
            }

            var total     = schoolInfo.Count;


            foreach (var r in schoolInfo)
            {

                    if (r.hasInfo == true)
                    {
                        r.score = total - (r.order - 1);

                    }
                    else
                    {
                        r.score = 0;

                    }

            }

            // The result is ordered by rank rather than by points, so a record without data can
            // come before one that has points.
            return _list.Where(r => r.schoolInfo != null).OrderBy(r => r.schoolInfo.order).ToList();
        }


        //파일 읽어서 리스트화하기
        private List<string> GetValues(string path, int idx)
        {
            // Splits each line on every comma with no quote handling, keeps the trimmed field at
            // idx, and skips lines that are too short.
            using var reader    = new StreamReader(File.OpenRead(path));
            var values = new List<string>();

            while (!reader.EndOfStream)
            {
                var fields = reader.ReadLine().Split(',');

                if (fields.Length > idx)
                {
                    values.Add(fields[idx].Trim());
                }
            }

            return values;
        }
    }
}
