using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ValreVio.Applicant
{
    /// <summary>
    /// Ranks applicants on certificate measures. Every Analysis method overwrites the same
    /// LicenseInfo order and score, so those fields reflect only the last method run.
    /// </summary>
    class Cal_License
    {
        private List<Applicant> _list;

        /// <summary>
        /// Splits each applicant's licenses into general and language-test lists once. The Analysis
        /// methods read these lists, so this must run first. Applicants without licenseInfo are
        /// skipped here and in every method.
        /// </summary>
        public Cal_License(List<Applicant> list)
        {
            _list             = list;


            //일반 자격증률 분석
            List<LicenseInfo> license = _list.Select(ap => ap.licenseInfo).Where(ap => ap != null).Cast<LicenseInfo>().ToList();
            foreach (var r in license)
            {
                if (r != null)
                {
                    List<License> list1 = r.licenseList;
                    var           x1    = list1.Where(x => x.kind == "자격증/면허증").ToList();
                    r.generalLicenseList = x1; //일반 자격증


                    List<License> list12 = r.licenseList;
                    var           x2     = list12.Where(x => x.kind == "어학시험").ToList();
                    r.languageLicenseList = x2; //어학시험
                }
            }


        }

        //일반 자격증률
        public List<Applicant> AnalysisGeneralLisence()
        {
            List<LicenseInfo> license = _list.Select(ap => ap.licenseInfo).Where(ap => ap != null).Cast<LicenseInfo>().ToList();
            
            foreach (var r in license)
            {
                // Raw score is the number of general licenses. hasLicenseInfo is set for everyone
                // here, so every entry gets points below, including those with no licenses.
                r.licenseCount = Convert.ToInt32(r.generalLicenseList.Count);
                r.hasLicenseInfo = true;
                r.score = r.licenseCount;
            }

            //순위설정
            license    = license.OrderByDescending(r => r.score).ToList();
            var rank   = 1;
            var before = 0d;
            var now    = 0d;
            for (var i = 0; i < license.Count; i++)
            {
                now = license[i].score;
                if (i != 0 && before != now)
                {
                    rank++;
                }

                before            = license[i].score;
                license[i].order = rank;
            }

            //배점설정
            var total     = license.Count;


            // Points are total - (rank - 1). With 5 entries ranked 1,1,2,… the points are 5,5,4,…,
            // so the top rank always gets the most points.
            foreach (var r in license)
            {

                    if (r.hasLicenseInfo == true)
                    {
                        r.score = total - (r.order - 1);

                    }
                    else
                    {
                        r.score = 0;

                    }

            }

            // Only applicants with licenseInfo are returned, highest points first.
            return _list.Where(r => r.licenseInfo !=null).OrderByDescending(r => r.licenseInfo.score).ToList();
        }





        //어학시험률
        public List<Applicant> AnalysisLanguageLisence()

        {
            var a = 0;
            List<LicenseInfo> license = _list.Select(ap => ap.licenseInfo).Where(ap => ap != null).Cast<LicenseInfo>().ToList();

            // Table columns are 0 for the test name, 1 for a "min~max" score range and 2 for
            // points. Rows are matched across columns by position.
            var languageList   = GetValues(AppDomain.CurrentDomain.BaseDirectory + "Table\\language_license.csv", 0);
            var categoryList = GetValues(AppDomain.CurrentDomain.BaseDirectory + "Table\\language_license.csv", 1);
            var scoreList  = GetValues(AppDomain.CurrentDomain.BaseDirectory + "Table\\language_license.csv", 2);


            foreach (var r in license)
            {

                // No language tests means a raw score of 0. hasLicenseInfo is not changed here, so
                // its value from an earlier method decides whether points are given.
                if (r.languageLicenseList.Count == 0)
                {

                    r.order = 0;
                    r.score = 0;
                }
                else
                {

                    var v = 0;
                    foreach (var s in r.languageLicenseList)
                    {
                        var t = s.name;
                        var u = 0d;
                        var w = s.result;
                        if (w.Contains("점"))
                        {
                            // Keeps only the digits and the decimal point before the last '점', so
                            // "850점" becomes 850 and "7.5점" 7.5. A result without '점' or without
                            // digits is treated as 0.
                            double.TryParse(Regex.Replace(w.Substring(0, w.LastIndexOf('점')), "[^0-9.]", ""), out u);
                        }

                        for (var k = 0; k < languageList.Count; k++)
                        {
                            if (t == languageList[k])
                            {
                                var sstr = categoryList[k];
                                var min = 0;
                                var max = 0;
                                // Range bounds that are not all digits stay 0.
                                if (sstr != "" && sstr.Contains('~'))
                                {
                                    var sstrs = sstr.Split('~');
                                    if (sstrs[0].All(char.IsDigit))
                                        min   = int.Parse(sstrs[0].Trim());
                                    if (sstrs[1].All(char.IsDigit))
                                        max   = int.Parse(sstrs[1].Trim());
                                    if (min <= u && u <= max && scoreList[k].All(char.IsDigit))
                                    {
                                        var b = int.Parse(scoreList[k].Trim());
                                        v           += b;
                                    }
                                }
                            }
                        }

                        // Holds the points summed over the tests so far.
                        r.lanScore = v;
                    }

                    // This numbering follows processing order and is replaced by the ranking
                    // below.
                    a++;
                    r.order = a;

                    r.hasLicenseInfo = true;
                    r.score        = r.lanScore;
                }
            }

            //순위설정
            license    = license.OrderByDescending(r => r.score).ToList();
            var rank   = 1;
            var before = 0d;
            var now    = 0d;
            for (var i = 0; i < license.Count; i++)
            {
                now = license[i].score;
                if (i != 0 && before != now)
                {
                    rank++;
                }

                before            = license[i].score;
                license[i].order = rank;
            }

            //배점설정
            var total     = license.Count;


            foreach (var r in license)
            {

                    if (r.hasLicenseInfo == true)
                    {
                        r.score = total - (r.order - 1);

                    }
                    else
                    {
                        r.score = 0;

                    }

            }

            return _list.Where(r => r.licenseInfo != null).OrderByDescending(r => r.licenseInfo.score).ToList();
        }



        //우대자격증률
        public List<Applicant> AnalysisPriorityLisence()
        {
            // Column 1 holds priority names. Matching is by substring, so one license can match
            // several entries, and the same entry counts again for each license that contains it.
            var priorityList        = GetValues(AppDomain.CurrentDomain.BaseDirectory + "Table\\priority_license.csv", 1);
            string l_name;
            var rank = 0;
            List<LicenseInfo> license =
                _list.Select(ap => ap.licenseInfo).Where(ap => ap != null).Cast<LicenseInfo>().ToList();
            

            foreach (var r in license)
            {
                // This provisional order is replaced by the ranking below.
                rank++;
                r.order = rank;
                r.score   = 0;
                var temp = new List<string>();
                // licenseCount is set only by AnalysisGeneralLisence, so that method must run
                // first for this check to mean anything.
                if (r.licenseCount == 0)
                {
                    r.score = 0;
                }
                else
                {
                    foreach (var j in r.licenseList)
                    {
                        l_name = j.name;
                        foreach (var p in priorityList)
                        {
                            if (l_name.Contains(p))
                            {
                                temp.Add(p);
                            }
                        }
                    }

                    if (temp.Count == 0)
                    {
                        r.score = 0;
                    }
                    else
                    {
                        r.score = temp.Count;
                    }

                    r.plicenseList = temp;
                }
            }

            //순위설정
            license    = license.OrderByDescending(r => r.score).ToList();
            var rank2   = 1;
            var before = 0d;
            var now    = 0d;
            for (var i = 0; i < license.Count; i++)
            {
                now = license[i].score;
                if (i != 0 && before != now)
                {
                    rank2++;
                }

                before            = license[i].score;
                license[i].order = rank2;
            }

            //배점설정
            var total     = license.Count;


			foreach (var r in license)
			{

				if (r.hasLicenseInfo == true)
				{
					r.score = total - (r.order - 1);

				}
				else
				{
					r.score = 0;

				}

			}


			return _list.Where(r => r.licenseInfo != null).OrderByDescending(r => r.licenseInfo.score).ToList();
        }

        //적합자격증률
        public List<Applicant> AnalysissuitabilityLisence(string selectedResult)
        {
            // Column 0 is the business and column 1 the license name. A row counts only when its
            // business equals selectedResult.
            var forBizList        = GetValues(AppDomain.CurrentDomain.BaseDirectory + "Table\\suitability_license.csv", 0);
            var suitabilityList        = GetValues(AppDomain.CurrentDomain.BaseDirectory + "Table\\suitability_license.csv", 1);
            string l_name;
            List<LicenseInfo> license =
                _list.Select(ap => ap.licenseInfo).Where(ap => ap != null).Cast<LicenseInfo>().ToList();
            

            foreach (var r in license)
            {
                var temp = new List<string>();

                if (r.licenseCount == 0)
                {
                    r.order = 0;
                    r.score = 0;
                }
                else
                {
                    foreach (var j in r.licenseList)
                    {
                        l_name = j.name;
                        // Removes parenthesised parts before comparing, so "X(1급)" compares as
                        // "X".
                        l_name = Regex.Replace(l_name, @"\(([^)]*)\)","");
                        
                        for (int k = 0; k < suitabilityList.Count; k++)
                        {
                            // The temp check keeps one table license from being counted twice for
                            // the same applicant.
                            if (l_name.Trim() == suitabilityList[k].Trim() &&  forBizList[k] == selectedResult && !temp.Contains(suitabilityList[k]))
                            {
                                temp.Add(suitabilityList[k]);
                            }
                        }
                    }

                    if (temp.Count == 0)
                    {
                        r.score = 0;

                    }
                    else
                    {
                        r.score = temp.Count;

                    }

                    r.plicenseList = temp;
                }
            }

            //순위설정
            license    = license.OrderByDescending(r => r.score).ToList();
            var rank2   = 1;
            var before = 0d;
            var now    = 0d;
            for (var i = 0; i < license.Count; i++)
            {
                now = license[i].score;
                if (i != 0 && before != now)
                {
                    rank2++;
                }

                before            = license[i].score;
                license[i].order = rank2;
            }

            //배점설정
            var total     = license.Count;


			foreach (var r in license)
			{
				if (r.hasLicenseInfo == true)
				{
					r.score = total - (r.order - 1);

				}
				else
				{
					r.score = 0;

				}

			}


			return _list.Where(r => r.licenseInfo != null).OrderByDescending(r => r.licenseInfo.score).ToList();
        }

        /// <summary>
        /// Reads one comma-separated column, trimmed. Rows with too few fields are skipped, which
        /// shifts positions against other columns read from the same file.
        /// </summary>
        private List<string> GetValues(string path, int idx)
        {
            using var reader    = new StreamReader(File.OpenRead(path));
            var arrayList = new List<string>();

            while (!reader.EndOfStream)
            {
                var line = reader.ReadLine().Split(',');

                if (line.Length > idx)
                {
                    arrayList.Add(line[idx].Trim());
                }
            }

            return arrayList;
        }
    }
}
