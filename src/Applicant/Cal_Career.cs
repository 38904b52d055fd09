/*
 * Ranks job applicants on four career measures: total career months, how often they changed jobs,
 * whether they had a long break between or after jobs, and how highly their former employers
 * appear in a company table. Each analysis works on the CareerInfo objects attached to the
 * applicants in the shared list and first sets a raw score. It then turns that score into a dense
 * rank and rewrites the score as list length minus rank plus one, leaving 0 for entries without
 * information. Every analysis overwrites the same score, order and hasInfo fields, so a caller
 * must read the returned list before starting the next analysis. AnalysisTakeOffPeriod reads join
 * and resign dates that AnalysisCareerChange parses from each entry's date text, so those dates
 * need to be filled first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ValreVio.Applicant
{
    class Cal_Career
    {
        /// <summary>
        /// Held by reference: the analyses change the Applicant and CareerInfo objects in this list
        /// in place, and each returned list holds these same objects.
        /// </summary>
        List<Applicant> _list;

        public Cal_Career(List<Applicant> list)
        {
            this._list = list;

        }

        /// <summary>
        /// 총 경력년차 순위
        /// </summary>
        public List<Applicant> AnalysisTotalYears()
        {
            // The raw score is the career month count from personalInfo. Applicants with no
            // CareerInfo get a fresh one, so they still appear in the returned list with hasInfo
            // false. The running counter only fills a provisional order, which the ranking pass
            // below replaces.
            int applicant_num = 0;
            //totalmonth 순위 분석

            foreach (var row in _list)
            {
                if (row != null)
                {
                    CareerInfo info = new CareerInfo();
                    if (row.careerInfo == null)
                    {
                        row.careerInfo = info;
                        row.careerInfo.hasInfo = false;
                        // This zeroes the applicant's own score, not the CareerInfo score, which
                        // stays as the new object sets it.
                        row.score = 0;
                    }
                    else
                    {
                        // A zero month count is treated like missing data, so the entry ends with
                        // score 0 after ranking.
                        if (row.personalInfo == null || row.personalInfo.intCareer == 0)
                        {
                            row.careerInfo.hasInfo = false;
                            row.careerInfo.score = 0;
                        }
                        else
                        {
                            row.careerInfo.totalmonths = row.personalInfo.intCareer;
                            applicant_num++;
                            row.careerInfo.order = applicant_num;
                            row.careerInfo.hasInfo = true;
                            row.careerInfo.score = row.careerInfo.totalmonths;
                        }
                    }
                }
            }

            var sorted_info = _list.Select(ap => ap.careerInfo).Where(ap => ap != null).ToList();
            sorted_info = sorted_info.OrderByDescending(r => r.score).ToList();

            // Dense ranking over scores sorted high to low: equal scores share a position, and the
            // next distinct score takes the following position with no gap. For scores 120, 120,
            // 60, 0 the orders are 1, 1, 2, 3.
            int postion = 1;
            double prev_score = 0, cur_score = 0;
            for (int i = 0; i < sorted_info.Count; i++)
            {
                cur_score = sorted_info[i].score;
                if (i != 0)
                {
                    if (prev_score != cur_score)
                    {
                        postion++;
                    }
                }
                prev_score = sorted_info[i].score;
                sorted_info[i].order = postion;
            }

            int length = sorted_info.Count;
            foreach (var tem in sorted_info)
            {
                if (tem.hasInfo == true)
                {
                    // Turns the rank back into a score so the best rank gets the highest value.
                    // With 4 entries and orders 1, 1, 2, 3, the scores become 4, 4, 3, and 0 for
                    // the last one because it has no info. hasInfo overrides the rank, so entries
                    // without data end at 0 even when they share a position.
                    tem.score = length - (tem.order -1);
                }
                else
                {
                    tem.score = 0;
                }
            }
            // Sorting by the rewritten score keeps tied applicants next to each other. Applicants
            // whose careerInfo is null are left out of the result.
            return _list.Where(r => r.careerInfo != null).OrderByDescending(r => r.careerInfo.score).ToList();
        }

        /// <summary>
        /// Classifies each applicant by how often they changed jobs: overChange is 1 when the
        /// number of career entries is at least the number of calendar years spanned, and 2
        /// otherwise. Because 2 is the higher raw score, applicants who changed jobs less often
        /// rank first.
        /// </summary>
        public List<Applicant> AnalysisCareerChange()
        {
            var sorted_info = _list.Select(ap => ap.careerInfo).ToList(); 
            //workcompany_Position 순위 분석
            foreach (var row in sorted_info)
            {
                DateTime min = new DateTime();
                DateTime max = new DateTime();
                int workcount = 0, workyear = 0, yearSpan = 0; 
                workcount = row.careerList.Count();

                // An empty career list has no dates to span, so the entry is marked as having no
                // info and scores 0 after ranking.
                if (row.careerList.Count == 0) {
                    row.hasInfo = false;
                    row.score = 0;
                    continue;
                }
                foreach (var tem in row.careerList)
                {
                    string workdata = tem.date;
                    // Only entries whose date text contains a tilde are parsed. The others keep
                    // whatever joinDate and resignDatae they already hold, and those values still
                    // feed the Min and Max below.
                    if (workdata.Contains("~"))
                    {
                        if (workdata.Contains("~ 재직중"))
                        {
                            // An entry marked as still employed takes its first seven characters
                            // as the join date and the current time as the resign date, so an
                            // ongoing job stretches the span up to now.
                            string joinText = workdata.Substring(0, 7);
                            tem.joinDate = Convert.ToDateTime(joinText);
                            tem.resignDatae =DateTime.Now;
                        }
                        else
                        {
                            // The first seventeen characters must hold both dates on either side
                            // of the tilde. Shorter text makes Substring throw, and text that
                            // Convert.ToDateTime cannot read throws a FormatException.
                            string[] dates = (workdata.Substring(0, 17)).Split('~');
                            tem.joinDate = Convert.ToDateTime(dates[0].Trim());
                            tem.resignDatae = Convert.ToDateTime(dates[1].Trim());
                        }
                    }
                }
                min = row.careerList.Min(t => t.joinDate);
                max = row.careerList.Max(t => t.resignDatae);
                // The span counts calendar years, not elapsed time: a career running from December
                // 2019 to January 2020 gives 1.
                yearSpan = (max.Year - min.Year);
                // A span of 0 or 1 year is never counted as frequent changing, however many
                // entries there are.
                if (yearSpan == 1)
                {
                    row.hasInfo = true;
                    row.overChange = 2;
                }
                else
                {
                    if (yearSpan == 0) { 
                        row.hasInfo = true;
                        row.overChange = 2;
                    }
                    else
                    {
                        // Integer division: 5 entries over a 4-year span give 1, so overChange is
                        // 1 and the count and span are recorded. 3 entries over 8 years give 0, so
                        // overChange is 2.
                        workyear = workcount / yearSpan;
                        if (workyear > 0)
                        {
                            row.hasInfo = true;
                            row.overChange = 1;
                            row.overChangeCount = workcount;
                            row.overChangeYear = yearSpan;
                        }
                        else
                        {
                            row.hasInfo = true;
                            row.overChange = 2;
                        }
                    }
                }
                row.score = row.overChange;
            }
            // The same dense ranking and rescoring as in AnalysisTotalYears follows. Here every
            // applicant with a non-empty career list has hasInfo true, so all of them get a
            // nonzero score.
            sorted_info = sorted_info.OrderByDescending(r => r.score).ToList();

            int postion = 1;
            double prev_score = 0, cur_score = 0;
            for (int i = 0; i < sorted_info.Count; i++)
            {
                cur_score = sorted_info[i].score;
                if (i != 0)
                {
                    if (prev_score != cur_score)
                    {
                        postion++;
                    }
                }
                prev_score = sorted_info[i].score;
                sorted_info[i].order = postion;
            }

            int length = sorted_info.Count;
            foreach (var tem in sorted_info)
            {
                if (tem.hasInfo == true)
                {

                    tem.score = length - (tem.order - 1);
                }
                else
                {

                    tem.score = 0;
                }
            }
            return _list.Where(r => r.careerInfo != null).OrderByDescending(r => r.careerInfo.score).ToList();
        }

        /// <summary>
        /// Counts whole months from the earlier date to the later one, in either argument order. It
        /// first counts the month boundaries crossed, then drops one if the last month is
        /// incomplete. 15 Jan to 20 Mar gives 2. 31 Jan to 1 Mar crosses 2 boundaries but gives 1,
        /// because 31 Jan plus 2 months is 31 Mar, which is after 1 Mar.
        /// </summary>
        public static int GetMonthsBetween(DateTime from, DateTime to)
        {
            if (from > to) return GetMonthsBetween(to, from);

            var monthDiff = Math.Abs((to.Year * 12 + (to.Month - 1)) - (from.Year * 12 + (from.Month - 1)));

            if (from.AddMonths(monthDiff) > to || to.Day < from.Day)
            {
                return monthDiff - 1;
            }
            else
            {
                return monthDiff;
            }
        }
        /// <summary>
        /// Flags a long break from work. overTakeOff is 1 when more than 9 whole months separate
        /// today from the latest resign date, or separate a pair of consecutive listed entries. It
        /// is 2 when no gap exceeds 9 months, and 0 when there are no career entries. After
        /// ranking, 2 ranks above 1, so applicants without a long break come first.
        /// </summary>
        public List<Applicant> AnalysisTakeOffPeriod()
        {
            var sorted_info = _list.Select(ap => ap.careerInfo).Where(ap => ap != null).ToList();
            //workcompany_quitIt
            foreach (var row in sorted_info)
            {
                DateTime joindate = new DateTime();
                DateTime resigndate = new DateTime();
                int overTakeOff = 0, emptyTime = 0;
                row.hasInfo = true;
                if (row.careerList.Count != 0)
                {
                    // GetMonthsBetween ignores argument order, so this is the distance from today
                    // to the most recent resign date. For an ongoing job whose resign date was set
                    // to the current time, the distance is 0.
                    emptyTime = GetMonthsBetween(DateTime.Now.Date, row.careerList.Max(t => t.resignDatae));
                    if (emptyTime > 9)
                    {
                        overTakeOff = 1;
                        row.emptyWorkMonth = emptyTime;
                        row.overTakeOff = overTakeOff;
                        row.score = row.overTakeOff;
                        row.hasInfo = true;
                        // A long break since the last job settles the result, so the pairwise
                        // check below is skipped.
                        continue;
                    }
                }
                else { row.hasInfo = false; row.score = 0; }
                // With an empty list this loop does not run, and overTakeOff stays 0.
                for (int i = 0; i < row.careerList.Count; i++)
                {
                    if (row.careerList.Count() == 0)
                    {
                        overTakeOff = 0;
                        row.hasInfo = false;
                        row.score = overTakeOff;
                        break;
                    }
                    // A single entry is compared with today, in the same way as the check above.
                    if (row.careerList.Count() == 1)
                    {
                        resigndate = row.careerList[i].resignDatae;
                        joindate = DateTime.Now;
                    }
                    else
                    {
                        if (i + 1 >= row.careerList.Count())
                        {
                            break;
                        }
                        // Pairs entry i's join date with entry i+1's resign date, so a gap is
                        // found when the next listed job ended before entry i began. For an entry
                        // joined 1 June 2021 followed by one resigned 1 May 2020, the gap is 13
                        // months and the applicant is flagged.
                        joindate = row.careerList[i].joinDate;
                        resigndate = row.careerList[i + 1].resignDatae;
                    }
                    // A gap is only measured when the join date is later than the leave date;
                    // overlapping jobs count as 0.
                    if (joindate > resigndate)
                    {
                        emptyTime = GetMonthsBetween(joindate, resigndate);
                    }
                    else
                    {
                        emptyTime = 0;
                    }
                    // The first gap over 9 months stops the scan with overTakeOff 1. Each shorter
                    // gap sets 2, so the result ends at 2 only when the scan finds no long gap.
                    if (emptyTime > 9)
                    {
                        row.emptyWorkMonth = emptyTime;
                        overTakeOff = 1;
                        row.score = overTakeOff;
                        break;
                    }
                    else
                    {
                        overTakeOff = 2;
                        row.score = overTakeOff;
                    }
                }
                // Stored after the loop; the early continue above has already stored its own
                // value.
                row.overTakeOff = overTakeOff;
            }

            sorted_info = sorted_info.OrderByDescending(r => r.score).ToList();

            int postion = 1;
            double prev_score = 0, cur_score = 0;
            for (int i = 0; i < sorted_info.Count; i++)
            {
                cur_score = sorted_info[i].score;
                if (i != 0)
                {
                    if (prev_score != cur_score)
                    {
                        postion++;
                    }
                }
                prev_score = sorted_info[i].score;
                sorted_info[i].order = postion;
            }

            int length = sorted_info.Count;
            foreach (var tem in sorted_info)
            {
                if (tem.hasInfo == true)
                {

                    tem.score = length - (tem.order - 1);
                }
                else
                {

                    tem.score = 0;
                }
            }

            return _list.Where(r => r.careerInfo != null).OrderByDescending(r => r.careerInfo.score).ToList();

        }
        /// <summary>
        /// 전 직장 순위 분석
        /// </summary>
        /// <returns></returns>
        public List<Applicant> AnalysisFormerCompany()
        {
            // Scores former employers against a company list. Each matching employer adds the list
            // length minus its index, so in a list of 100 names the first row adds 100 and the
            // last adds 1. The sum over all jobs is the raw score, and a higher total ranks first
            // after the dense ranking below.
            int student_num = 0;
            //workcompany_RankedCompany
            List<string> companyList = GetValues(AppDomain.CurrentDomain.BaseDirectory + @"Table\company.csv", 1);
            List<string> engCompanyList = GetValues(AppDomain.CurrentDomain.BaseDirectory + @"Table\company.csv", 2);
            var sorted_info = _list.Select(ap => ap.careerInfo).Where(ap => ap != null).ToList();

            foreach (var row in sorted_info)
            {
                if (row != null)
                {
                    List<string> workCompany_RankedCompany = new List<string>();
                    int sumValue = 0;
                    foreach (var tem in row.careerList)
                    {
                        String compayName = tem.company;

                        // Names made only of ASCII letters, digits and hyphens are looked up in
                        // the column-2 list, and all other names in the column-1 list. A name
                        // containing a space is therefore matched only against column 1.
                        if (Regex.IsMatch(compayName, @"^[A-Za-z0-9-]+$"))
                        {
                            if (engCompanyList.Contains(compayName))
                            {
                                // The index of the exact match, not of an earlier row whose name
                                // contains this one.
                                student_num = engCompanyList.IndexOf(compayName);
                                if (student_num > -1)
                                {
                                    int value = engCompanyList.Count - student_num;
                                    sumValue = sumValue + value;
                                    // This order is only provisional: it is replaced after the
                                    // loop and again by the ranking pass.
                                    row.order = student_num + 1;
                                    workCompany_RankedCompany.Add(tem.company);
                                }
                                else
                                {
                                    row.order = engCompanyList.Count + 1;
                                }
                            }
                        }
                        else
                        {
                            if (companyList.Contains(compayName))
                            {
                                student_num = companyList.IndexOf(compayName);
                                if (student_num > -1)
                                {
                                    int value = companyList.Count - student_num;
                                    sumValue = sumValue + value;
                                    row.order = student_num + 1;
                                    workCompany_RankedCompany.Add(tem.company);
                                }
                                else
                                {
                                    row.order = companyList.Count + 1;
                                }
                            }
                        }
                    }

                    // Applicants with no matching employer are marked as having no info and end
                    // with score 0 after ranking.
                    if (workCompany_RankedCompany.Count() > 0)
                    {
                        row.hasInfo = true;
                    }
                    else
                    {
                        row.hasInfo = false;
                    }

                    row.score = sumValue;
                    student_num++;

                    row.order = student_num;
                    // Stores the matched employer names, with repeats when several jobs were at
                    // the same company.
                    row.rankedCompanyList = workCompany_RankedCompany;
                }
            }

            sorted_info = sorted_info.OrderByDescending(r => r.score).ToList();

            int postion = 1;
            double prev_score = 0, cur_score = 0;
            for (int i = 0; i < sorted_info.Count; i++)
            {
                cur_score = sorted_info[i].score;
                if (i != 0)
                {
                    if (prev_score != cur_score)
                    {
                        postion++;
                    }
                }
                prev_score = sorted_info[i].score;
                sorted_info[i].order = postion;
            }

            int length = sorted_info.Count;
            foreach (var tem in sorted_info)
            {
                if (tem.hasInfo == true)
                {

                    tem.score = length - (tem.order - 1);
                }
                else
                {

                    tem.score = 0;
                }
            }
            return _list.Where(r => r.careerInfo != null).OrderByDescending(r => r.careerInfo.score).ToList();
        }

        /// <summary>
        /// Reads the file line by line, splits each line on every comma and keeps the trimmed field
        /// at position idx. Lines with too few fields are skipped, so list positions follow the
        /// kept lines, not the file lines. The using declaration closes the reader when the method
        /// returns.
        /// </summary>
        private List<string> GetValues(string path, int idx)
        {
            using StreamReader sr = new StreamReader(File.OpenRead(path));
            List<string> values = new List<string>();
            while (!sr.EndOfStream)
            {
                string line = sr.ReadLine();
                string[] vals = line.Split(',');
                if (vals.Length > idx)
                {
                    values.Add(vals[idx].Trim());
                }
            }
            return values;
        }
    }
}
