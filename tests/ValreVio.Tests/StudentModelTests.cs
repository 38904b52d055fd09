/*
 * Tests StudentModel's interview result list, built by joining iv_university, iv_member,
 * iv_applier, iv_report_result and iv_file rows. Each test runs twice: once as a school account
 * (static Data.SchoolCode set to the school's uni_code) and once as a manager (empty code). Rows
 * are inserted under a random uni_code so they do not collide with real data. A StudentModel is
 * constructed, which loads its list during construction. A finally block deletes the rows
 * child-first and resets Data.SchoolCode to null so later tests start clean.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;
using ValreVio.Student.Form;
using Xunit;

namespace ValreVio.Tests
{
    public class StudentModelTests
    {
        [Theory]
        [InlineData(true)]   // school account: Data.SchoolCode = its uni_code
        [InlineData(false)]  // manager: Data.SchoolCode ""
        public void Interview_list_shows_finished_interviews_with_major_status_and_scores(bool asSchool)
        {
            var app = SqlHelper.GetInstanceNewApp(true);
            // The random uni_code keys both the school filter and the cleanup delete.
            int code = Random.Shared.Next(100000000, 2000000000);
            string uniName = "테스트대학교" + code;
            string insertUni = "insert into iv_university (uni_name, uni_code, uni_major_code, uni_major, uni_type) values (@name, @code, @majorCode, @major, 'U'); SELECT LAST_INSERT_ID();";
            // Two major rows share one uni_code. Only the second row's idx is kept, because a
            // member's mem_ex_2 holds the idx of its major's iv_university row.
            app.ExecuteScalar(insertUni, P("@name", uniName), P("@code", code), P("@majorCode", 1), P("@major", "경영학과"));
            int major = app.ExecuteScalar(insertUni, P("@name", uniName), P("@code", code), P("@majorCode", 2), P("@major", "컴퓨터공학과"));
            int file = app.ExecuteScalar("insert into iv_file (file_save_name, file_type) values ('thumb/a.jpg', 'A'); SELECT LAST_INSERT_ID();");
            // mem_ex_1 is the school code, mem_ex_2 the major row idx and mem_ex_3 the class
            // number "3/2", all stored as strings.
            int member = app.ExecuteScalar("insert into iv_member (mem_name, mem_ex_1, mem_ex_2, mem_ex_3) values ('홍길동', @code, @major, '3/2'); SELECT LAST_INSERT_ID();",
                P("@code", code.ToString()), P("@major", major.ToString()));
            string insertApplier = "insert into iv_applier (mem_idx, app_reg_date, app_type, app_iv_stat, file_idx_thumb, delyn) values (@member, now(), 'M', @stat, @file, 'N'); SELECT LAST_INSERT_ID();";
            // app_iv_stat 4 is expected in the list and stat 3 is expected to be left out,
            // although both have a report.
            int done = app.ExecuteScalar(insertApplier, P("@member", member), P("@stat", 4), P("@file", file));
            int notDone = app.ExecuteScalar(insertApplier, P("@member", member), P("@stat", 3), P("@file", file));
            // The JSON in repo_analysis supplies activity, sum and grade. Its checked forms are
            // 0.9, "77.123" and "B".
            string insertReport = "insert into iv_report_result (applier_idx, que_type, repo_analysis, repo_process) values (@applier, 'T', '{\"activity\":\"4.5\",\"sum\":77.1234,\"grade\":\"B\"}', 2)";
            app.ExecuteNonQuery(insertReport, P("@applier", done));
            app.ExecuteNonQuery(insertReport, P("@applier", notDone));
            try
            {
                Data.SchoolCode = asSchool ? code.ToString() : "";
                var model = new StudentModel();

                // With an empty SchoolCode the model shows a fixed manager title instead of a
                // university name.
                Assert.Equal(asSchool ? uniName : "하이버프인터뷰 매니저 관리자", model.schoolName);
                Assert.DoesNotContain(model.InterviewResultList, s => s.aidx == notDone.ToString());
                var row = Assert.Single(model.InterviewResultList, s => s.aidx == done.ToString());
                Assert.Equal("홍길동", row.name);
                // major comes from uni_major of the row named by mem_ex_2, and Mmajor holds that
                // row's uni_name.
                Assert.Equal("컴퓨터공학과", row.major);
                Assert.Equal(uniName, row.Mmajor);
                Assert.Equal("A.I. 면접완료", row.status);
                Assert.Equal("보기", row.ai_result);
                // The report link carries the member idx as midx and the applier idx as aidx.
                Assert.Equal("https://interview.tallerex.example/linkSchool?midx=" + member + "&aidx=" + done, row.ai_reporturl);
                // The stored "4.5" is expected back as 0.9, compared to six decimal places.
                Assert.Equal(0.9, row.activity, 6);
                // A sum of 77.1234 is expected as text cut to three decimals, "77.123".
                Assert.Equal("77.123", row.score);
                Assert.Equal("B", row.grade);
            }
            finally
            {
                // Data.SchoolCode is static, so it is reset before the rows are removed and cannot
                // leak into other tests.
                Data.SchoolCode = null;
                app.ExecuteNonQuery("delete from iv_report_result where applier_idx in (@done, @notDone)", P("@done", done), P("@notDone", notDone));
                app.ExecuteNonQuery("delete from iv_applier where idx in (@done, @notDone)", P("@done", done), P("@notDone", notDone));
                app.ExecuteNonQuery("delete from iv_member where idx = @member", P("@member", member));
                app.ExecuteNonQuery("delete from iv_file where idx = @file", P("@file", file));
                app.ExecuteNonQuery("delete from iv_university where uni_code = @code", P("@code", code));
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Interview_list_loads_students_with_a_plain_school_number_or_an_unknown_major(bool asSchool)
        {
            var app = SqlHelper.GetInstanceNewApp(true);
            int code = Random.Shared.Next(100000000, 2000000000);
            string insertUni = "insert into iv_university (uni_name, uni_code, uni_major_code, uni_major, uni_type) values ('테스트대학교', @code, @majorCode, @major, 'U')";
            app.ExecuteNonQuery(insertUni, P("@code", code), P("@majorCode", 1), P("@major", "경영학과"));
            // School code + 1 has a single row with null major code and major, which gives a
            // school without majors.
            app.ExecuteNonQuery(insertUni, P("@code", code + 1), P("@majorCode", DBNull.Value), P("@major", DBNull.Value));
            int file = app.ExecuteScalar("insert into iv_file (file_save_name, file_type) values ('thumb/a.jpg', 'A'); SELECT LAST_INSERT_ID();");
            // (school, major, school number): no major and a plain number, a major of no row, a school without majors
            var students = new[] { (code, "", "20231234"), (code, "999999999", "3/2"), (code + 1, "", "20231234") };
            var appliers = new System.Collections.Generic.List<int>();
            var members = new System.Collections.Generic.List<int>();
            foreach (var (school, major, number) in students)
            {
                int member = app.ExecuteScalar("insert into iv_member (mem_name, mem_ex_1, mem_ex_2, mem_ex_3) values ('홍길동', @school, @major, @number); SELECT LAST_INSERT_ID();",
                    P("@school", school.ToString()), P("@major", major), P("@number", number));
                int applier = app.ExecuteScalar("insert into iv_applier (mem_idx, app_reg_date, app_type, app_iv_stat, file_idx_thumb, delyn) values (@member, now(), 'M', 4, @file, 'N'); SELECT LAST_INSERT_ID();",
                    P("@member", member), P("@file", file));
                // The report has only a sum, so the list must load even without activity or grade.
                app.ExecuteNonQuery("insert into iv_report_result (applier_idx, que_type, repo_analysis, repo_process) values (@applier, 'T', '{\"sum\":70}', 2)", P("@applier", applier));
                members.Add(member);
                appliers.Add(applier);
            }
            try
            {
                Data.SchoolCode = asSchool ? code.ToString() : "";
                var list = new StudentModel().InterviewResultList;

                // With an empty mem_ex_2 and a plain school number, no major is found and major
                // stays null.
                Assert.Null(Assert.Single(list, s => s.aidx == appliers[0].ToString()).major);
                // When mem_ex_2 names no row, the "3/2" number is shown as grade 3 class 2 in
                // place of a major.
                Assert.Equal("3학년2반", Assert.Single(list, s => s.aidx == appliers[1].ToString()).major);
                // The school account sees only its own uni_code, so the student of code + 1 is
                // missing there but listed for the manager.
                Assert.Equal(asSchool ? 0 : 1, list.Count(s => s.aidx == appliers[2].ToString()));
            }
            finally
            {
                Data.SchoolCode = null;
                foreach (int applier in appliers)
                {
                    app.ExecuteNonQuery("delete from iv_report_result where applier_idx = @a", P("@a", applier));
                    app.ExecuteNonQuery("delete from iv_applier where idx = @a", P("@a", applier));
                }
                foreach (int member in members)
                    app.ExecuteNonQuery("delete from iv_member where idx = @m", P("@m", member));
                app.ExecuteNonQuery("delete from iv_file where idx = @file", P("@file", file));
                app.ExecuteNonQuery("delete from iv_university where uni_code in (@code, @code2)", P("@code", code), P("@code2", code + 1));
            }
        }

        /// <summary>
        /// value is typed object so DBNull.Value and ints pass through unchanged.
        /// </summary>
        private static MySqlParameter P(string name, object value)
        {
            return new MySqlParameter(name, value);
        }
    }
}
