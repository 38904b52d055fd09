/*
 * Checks the scoring passes of Cal_Career, Cal_License and Cal_School on hand-built applicants.
 * Each applicant fills only the parts of Applicant that the pass is given. Passes that read lookup
 * tables get small CSV files, which WriteTable puts in the Table folder beside the test binary and
 * each test deletes in a finally block. Several cases give an applicant a score left over from an
 * earlier pass, to check that a pass which finds nothing resets that score to 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ValreVio.Applicant;
using Xunit;

namespace ValreVio.Tests
{
    public class ApplicantAnalysisTests
    {
        [Fact]
        public void Career_analyses_rank_without_stale_scores_and_count_gaps_across_years()
        {
            // 총 경력년차: C has no career months but a score left from an earlier analysis.
            var a = Career(24);
            var b = Career(2);
            var c = Career(0);
            c.careerInfo.score = 3;
            // Expected ranking: 24 months scores 3 and 2 months scores 2, while 0 months must
            // bring C's leftover 3 down to 0.
            new Cal_Career(new List<Applicant.Applicant> { a, b, c }).AnalysisTotalYears();
            Assert.Equal(3, a.careerInfo.score);
            Assert.Equal(2, b.careerInfo.score);
            Assert.Equal(0, c.careerInfo.score);

            // 공백기간: A left in June 2018 and joined again in March 2020 (21 months); C has no
            // career list but an earlier score.
            a = Career(0, new Career { joinDate = new DateTime(2020, 3, 15), resignDatae = DateTime.Now },
                          new Career { joinDate = new DateTime(2015, 1, 15), resignDatae = new DateTime(2018, 6, 15) });
            b = Career(0, new Career { joinDate = new DateTime(2022, 1, 15), resignDatae = DateTime.Now });
            c = Career(0);
            c.careerInfo.score = 5;
            new Cal_Career(new List<Applicant.Applicant> { a, b, c }).AnalysisTakeOffPeriod();
            // overTakeOff 1 shows that A's gap was caught. The 21 months are (2020 − 2018) × 12 +
            // (3 − 6), counted from the June 2018 resignation to the March 2020 join, even though
            // the jobs are listed newest first. B, with one job and no gap, scores 3, above A's 2.
            Assert.Equal(1, a.careerInfo.overTakeOff);
            Assert.Equal(21, a.careerInfo.emptyWorkMonth);
            Assert.Equal(3, b.careerInfo.score);
            Assert.Equal(2, a.careerInfo.score);
            Assert.Equal(0, c.careerInfo.score);
        }

        [Fact]
        public void Former_company_analysis_reads_the_table_and_scores_the_exact_row()
        {
            // The shorter name must match its own row 2, scored 1, and not the group row that
            // begins with it, scored 2.
            string path = WriteTable("company.csv", "1,현대자동차그룹,HMG\n2,현대자동차,HMC\n");
            try
            {
                var a = Career(0, new Career { company = "현대자동차" });
                var b = Career(0, new Career { company = "현대자동차그룹" });
                new Cal_Career(new List<Applicant.Applicant> { a, b }).AnalysisFormerCompany();
                Assert.Equal(1, a.careerInfo.score);
                Assert.Equal(2, b.careerInfo.score);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void Language_analysis_sums_every_test_and_reads_decimal_or_missing_scores()
        {
            // A's TOEIC 850 falls in 800~990 for 3 and its IELTS 7.5 falls in 7~9 for 2, so the
            // sum is 5. B's result holds no number and scores 0.
            string path = WriteTable("language_license.csv", "TOEIC,800~990,3\nIELTS,7~9,2\n");
            try
            {
                var a = Language(new License { name = "TOEIC", result = "850점", kind = "어학시험" },
                                 new License { name = "IELTS", result = "7.5점", kind = "어학시험" });
                var b = Language(new License { name = "TOEIC", result = "점수 미기재", kind = "어학시험" });
                new Cal_License(new List<Applicant.Applicant> { a, b }).AnalysisLanguageLisence();
                Assert.Equal(5, a.licenseInfo.lanScore);
                Assert.Equal(0, b.licenseInfo.lanScore);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void School_then_grade_analysis_read_the_tables_and_rank_without_stale_scores()
        {
            string school = WriteTable("school.csv", "1,서울대,SNU\n2,한국해양대,KMOU\n3,해양대,MMU\n");
            string grade = WriteTable("grade.csv", "4,4.3,4.5,2\n3.5,3.8,4,1\n");
            try
            {
                // The names carry a 대학교 ending that the table lacks. 한국해양대학교 and 해양대학교 both
                // contain 해양대, yet each must reach its own row: A scores 4, D 3 and B 2.
                var a = School("서울대학교", 4.5);
                var b = School("해양대학교", 4.0);
                var c = School("서울대학교", 0);
                var d = School("한국해양대학교", 0);
                var list = new List<Applicant.Applicant> { a, b, c, d };
                new Cal_School(list).AnalysisSchool();
                Assert.Equal(4, a.schoolInfo.score);
                Assert.Equal(3, d.schoolInfo.score);
                Assert.Equal(2, b.schoolInfo.score);

                // The grade pass runs on the same list: A's 4.5 keeps 4, B's 4.0 gives 3, and C,
                // with no grade, must end at 0 whatever the school pass left.
                new Cal_School(list).AnalysisSchoolGrade();
                Assert.Equal(4, a.schoolInfo.score);
                Assert.Equal(3, b.schoolInfo.score);
                Assert.Equal(0, c.schoolInfo.score);
            }
            finally
            {
                File.Delete(school);
                File.Delete(grade);
            }
        }

        // The analyses read their tables from "Table\<name>" under the startup folder.
        private static string WriteTable(string name, string text)
        {
            // BaseDirectory ends in a separator, so the folder and name are appended straight to
            // it.
            string path = AppDomain.CurrentDomain.BaseDirectory + "Table\\" + name;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        private static Applicant.Applicant Career(int months, params Career[] jobs)
        {
            return new Applicant.Applicant
            {
                personalInfo = new PersonalInfo { intCareer = months },
                careerInfo = new CareerInfo { careerList = new List<Career>(jobs) }
            };
        }

        private static Applicant.Applicant Language(params License[] tests)
        {
            return new Applicant.Applicant { licenseInfo = new LicenseInfo { licenseList = new List<License>(tests) } };
        }

        private static Applicant.Applicant School(string name, double grade)
        {
            // A nonzero grade gets a 4.5 scale; a zero grade leaves both values at 0, which is the
            // no-grade case.
            return new Applicant.Applicant { schoolInfo = new SchoolInfo { name = name, grade = grade, totalScore = grade == 0 ? 0 : 4.5 } };
        }
    }
}
