/*
 * Scores and ranks applicants' license records in four separate analyses. The constructor splits
 * each record's licenseList by its kind field into general licenses and language tests. Each
 * analysis method then gives every record a raw score, sorts by it, assigns dense ranks to order
 * and turns each rank into points. Lookup tables come from CSV files in the Table folder beside
 * the executable, read through GetValues. AnalysisGeneralLisence sets licenseCount and
 * hasLicenseInfo, which the priority and suitability methods read but never set, so it has to run
 * first; every method overwrites score and order on the shared LicenseInfo objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace ValreVio.Applicant
{
    class Cal_License
    {
        private List<Applicant> _list;

        public Cal_License(List<Applicant> list)
        {
            _list             = list;


            //일반 자격증률 분석
            List<LicenseInfo> license = _list.Select(ap => ap.licenseInfo).Where(ap => ap != null).ToList();
            // Applicants whose licenseInfo is null are dropped by the Where above, as in every
            // method below, so they get no lists, score or rank.
            foreach (var r in license)
            {
                if (r != null)
                {
                    // Entries are kept by exact match on kind. An entry of any other kind lands in
                    // neither list, but it stays in licenseList, which the priority and
                    // suitability methods scan.
                    r.generalLicenseList = r.licenseList.Where(x => x.kind == "자격증/면허증").ToList(); //일반 자격증


                    r.languageLicenseList = r.licenseList.Where(x => x.kind == "어학시험").ToList(); //어학시험
                }
            }


        }

        //일반 자격증률
        public List<Applicant> AnalysisGeneralLisence()
        {
            List<LicenseInfo> license = _list.Select(ap => ap.licenseInfo).Where(ap => ap != null).ToList();
            
            foreach (var r in license)
            {
                // Within this class licenseCount is written only here. The priority and
                // suitability methods treat 0 as having no licenses, so calling them first leaves
                // them reading whatever value the record already held.
                r.licenseCount = r.generalLicenseList.Count;
                // Every record is marked as having data, even one with no general licenses, so
                // none is forced to 0 points below.
                r.hasLicenseInfo = true;
                r.score = r.licenseCount;
            }

            //순위설정
            license    = license.OrderByDescending(r => r.score).ToList();
            // Dense ranking over the descending scores: the rank goes up by one only when a score
            // differs from the one before, so ties share a rank and no number is skipped. Scores
            // 3, 3, 1 give ranks 1, 1, 2.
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


            // Points are the record count minus (rank - 1), so three records ranked 1, 1, 2 get 3,
            // 3, 2. A record without data gets 0 whatever its rank.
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

            // From here on score holds points, not the raw count.
            return _list.Where(r => r.licenseInfo !=null).OrderByDescending(r => r.licenseInfo.score).ToList();
        }





        //어학시험률
        public List<Applicant> AnalysisLanguageLisence()

        {
            var processedCount = 0;
            List<LicenseInfo> license = _list.Select(ap => ap.licenseInfo).Where(ap => ap != null).ToList();

            // The three calls read the same file and take columns 0, 1 and 2 as test name, score
            // range written as min~max, and points. The lists line up by index only if every line
            // has at least three fields, because GetValues skips a short line separately for each
            // column.
            var languageList   = GetValues(AppDomain.CurrentDomain.BaseDirectory + "Table\\language_license.csv", 0);
            var scoreRangeList = GetValues(AppDomain.CurrentDomain.BaseDirectory + "Table\\language_license.csv", 1);
            var scoreList  = GetValues(AppDomain.CurrentDomain.BaseDirectory + "Table\\language_license.csv", 2);


            foreach (var r in license)
            {

                // A record with no tests gets score 0 but keeps its hasLicenseInfo. If
                // AnalysisGeneralLisence set it to true, the record still earns points for the
                // lowest score tier.
                if (r.languageLicenseList.Count == 0)
                {

                    r.order = 0;
                    r.score = 0;
                }
                else
                {

                    var languagePoints = 0;
                    foreach (var s in r.languageLicenseList)
                    {
                        var testName = s.name;
                        var testScore = 0d;
                        var resultText = s.result;
                        if (resultText.Contains("점"))
                        {
                            // Keeps only the digits and the decimal point before the last '점', so
                            // "850점" becomes 850 and "7.5점" 7.5. A result without '점' or without
                            // digits is treated as 0.
                            double.TryParse(Regex.Replace(resultText.Substring(0, resultText.LastIndexOf('점')), "[^0-9.]", ""), out testScore);
                        }

                        // Every row is scanned, not just the first match, so a test listed on
                        // several rows earns the points of each row whose range holds its score.
                        for (var k = 0; k < languageList.Count; k++)
                        {
                            if (testName == languageList[k])
                            {
                                var scoreRange = scoreRangeList[k];
                                var min = 0;
                                var max = 0;
                                if (scoreRange != "" && scoreRange.Contains('~'))
                                {
                                    var rangeBounds = scoreRange.Split('~');
                                    // A bound is parsed only when every character is a digit;
                                    // otherwise it stays 0. A range of "800 ~ 900" therefore
                                    // leaves both bounds at 0, because of the spaces.
                                    if (rangeBounds[0].All(char.IsDigit))
                                        min   = int.Parse(rangeBounds[0].Trim());
                                    if (rangeBounds[1].All(char.IsDigit))
                                        max   = int.Parse(rangeBounds[1].Trim());
                                    // Bounds are inclusive. With a row range of 800~900 and points
                                    // of 5, a result of 850 adds 5, while 950 adds nothing.
                                    if (min <= testScore && testScore <= max && scoreList[k].All(char.IsDigit))
                                    {
                                        var points = int.Parse(scoreList[k].Trim());
                                        languagePoints += points;
                                    }
                                }
                            }
                        }

                        // Holds the points summed over the tests so far.
                        r.lanScore = languagePoints;
                    }

                    processedCount++;
                    // Provisional order only; the ranking loop below overwrites it.
                    r.order = processedCount;

                    // Marks the record as having data, so it earns ranking points even when no
                    // table row matched.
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
            // Only column 1 of the priority table is used, and each entry is matched as a
            // substring of a license name.
            var priorityList        = GetValues(AppDomain.CurrentDomain.BaseDirectory + "Table\\priority_license.csv", 1);
            string l_name;
            var provisionalOrder = 0;
            List<LicenseInfo> license =
                _list.Select(ap => ap.licenseInfo).Where(ap => ap != null).ToList();
            

            foreach (var r in license)
            {
                provisionalOrder++;
                r.order = provisionalOrder;
                r.score   = 0;
                var matchedLicenses = new List<string>();
                // A record with no general licenses, even one holding language tests or other
                // kinds, scores 0 here and keeps its previous plicenseList.
                if (r.licenseCount == 0)
                {
                    r.score = 0;
                }
                else
                {
                    // The whole licenseList is walked, not only general licenses. Each pair of a
                    // license and a table entry where the name contains the entry adds one, so one
                    // name holding two entries, or two licenses holding the same entry, count more
                    // than once.
                    foreach (var j in r.licenseList)
                    {
                        l_name = j.name;
                        foreach (var p in priorityList)
                        {
                            if (l_name.Contains(p))
                            {
                                matchedLicenses.Add(p);
                            }
                        }
                    }

                    if (matchedLicenses.Count == 0)
                    {
                        r.score = 0;
                    }
                    else
                    {
                        r.score = matchedLicenses.Count;
                    }

                    // The suitability method writes this same field, so the list left behind is
                    // from whichever of the two ran last.
                    r.plicenseList = matchedLicenses;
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


			// hasLicenseInfo is not set in this method, so points depend on what an earlier
			// analysis left; a record it never marked gets 0.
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
            // Column 0 holds the value compared with selectedResult and column 1 the license name.
            // The two lists line up by index only if every line has both fields.
            var forBizList        = GetValues(AppDomain.CurrentDomain.BaseDirectory + "Table\\suitability_license.csv", 0);
            var suitabilityList        = GetValues(AppDomain.CurrentDomain.BaseDirectory + "Table\\suitability_license.csv", 1);
            string l_name;
            List<LicenseInfo> license =
                _list.Select(ap => ap.licenseInfo).Where(ap => ap != null).ToList();
            

            foreach (var r in license)
            {
                var matchedLicenses = new List<string>();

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
                        // Removes every parenthesised part, so "Name (Level 1)" becomes "Name ",
                        // and the Trim below gives "Name".
                        l_name = Regex.Replace(l_name, @"\(([^)]*)\)","");
                        
                        // The name must equal the table entry exactly after trimming, unlike the
                        // substring match of the priority method, and the row's column 0 must
                        // equal selectedResult.
                        for (int k = 0; k < suitabilityList.Count; k++)
                        {
                            // The matchedLicenses check keeps one table license from being counted twice for
                            // the same applicant.
                            if (l_name.Trim() == suitabilityList[k].Trim() &&  forBizList[k] == selectedResult && !matchedLicenses.Contains(suitabilityList[k]))
                            {
                                matchedLicenses.Add(suitabilityList[k]);
                            }
                        }
                    }

                    if (matchedLicenses.Count == 0)
                    {
                        r.score = 0;

                    }
                    else
                    {
                        // The raw score is the number of distinct table licenses the record holds
                        // for the selected value.
                        r.score = matchedLicenses.Count;

                    }

                    r.plicenseList = matchedLicenses;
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

        /// <summary>
        /// Reads the file line by line and splits each line on every comma, with no handling of
        /// quotes. It collects the trimmed field at idx and skips lines with too few fields, so the
        /// result can be shorter than the file. The file is opened anew on each call.
        /// </summary>
        private List<string> GetValues(string path, int idx)
        {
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
