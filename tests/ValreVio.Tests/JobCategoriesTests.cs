/*
 * Tests that JobCategories.GetCategory turns iv_job_category rows into a parent-linked list, with
 * row 466 placed first and renamed with a soft-skills suffix. The test saves any existing row 466,
 * then inserts its own rows through Add under random job_depth_1 groups so they cannot merge with
 * real groups. It reads the list and checks the links. A finally block deletes every inserted row
 * and puts the saved 466 back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySql.Data.MySqlClient;
using ValreVio.Interview.Form;
using Xunit;

namespace ValreVio.Tests
{
    public class JobCategoriesTests
    {
        /// <summary>
        /// One helper serves the inserts in Add, the query setup and the cleanup in the finally
        /// block.
        /// </summary>
        private static readonly SqlHelper App = SqlHelper.GetInstanceNewApp(true);

        // Inserts an iv_job_category row (null idx: AUTO_INCREMENT) and returns its idx.
        private static int Add(int? idx, int depth1, int? depth2, int? depth3, string text, string delyn = "N")
        {
            // The insert and SELECT LAST_INSERT_ID run as one batch on one command, so the scalar
            // is the key generated by this insert.
            int key = App.ExecuteScalar("insert into iv_job_category (idx, job_depth_1, job_depth_2, job_depth_3, job_depth_text, delyn) " +
                                        "values (@idx, @d1, @d2, @d3, @text, @delyn); SELECT LAST_INSERT_ID();",
                new MySqlParameter("@idx", (object)idx ?? DBNull.Value), new MySqlParameter("@d1", depth1),
                new MySqlParameter("@d2", (object)depth2 ?? DBNull.Value), new MySqlParameter("@d3", (object)depth3 ?? DBNull.Value),
                new MySqlParameter("@text", text), new MySqlParameter("@delyn", delyn));
            // An explicit idx is returned as given, because LAST_INSERT_ID reports only keys that
            // MySQL generated; the scalar is used only when idx is null.
            return idx ?? key;
        }

        [Fact]
        public void GetCategory_links_each_level_to_its_parent_and_puts_466_first_as_soft_skills()
        {
            int d = Random.Shared.Next(1000000, 2000000000);  // job_depth_1 of a decoy group; 466's group is d + 1
            // The snapshot is taken before the delete below, so the finally block can rebuild the
            // row exactly.
            DataTable old466 = App.ExecuteDataTable("select * from iv_job_category where idx = 466");
            // 466 is listed from the start, so cleanup removes the test's 466 even if a later
            // insert fails.
            var ids = new List<int> { 466 };
            try
            {
                // Row 466 may already be there (the real 공통질문): it is taken over here and put back below.
                App.ExecuteNonQuery("delete from iv_job_category where idx = 466");

                // The decoy top row takes an idx below every existing one (so the query returns it before 466).
                int lowest = Math.Min(App.ExecuteScalar("select ifnull(min(idx), 466) from iv_job_category"), 466);
                // Example: if the smallest idx is 100, the decoy gets 99; in an empty table the
                // fallback 466 gives 465.
                int top = Add(lowest > 1 ? lowest - 1 : (int?)null, d, null, null, "경영");
                // 466 heads group d + 1 as its top row (depth 2 and 3 null), so it is both first
                // in the list and the parent of the rows below.
                Add(466, d + 1, null, null, "공통질문");
                // first and second sit at depth 2, so their parent is the group's top row, 466.
                int first = Add(null, d + 1, 1, null, "커뮤니케이션");
                int second = Add(null, d + 1, 2, null, "문제해결");
                // Depth 2 = 2 and depth 3 = 1 place this row under second, which has the same
                // depth 2.
                int third = Add(null, d + 1, 2, 1, "분석력");
                // delyn "Y" marks the row deleted, and it must not appear in the list.
                int deleted = Add(null, d + 1, 3, null, "삭제됨", "Y");
                int belowRange = Add(null, 15, null, null, "범위밖");
                ids.AddRange(new[] { top, first, second, third, deleted, belowRange });

                List<JobCategory> list = new JobCategories().GetCategory();

                // The decoy has a lower idx but is expected after 466, so 466 is moved to the
                // front rather than kept in idx order.
                Assert.Equal(466, list[0].id);
                Assert.Equal(0, list[0].parentId);
                Assert.Equal("공통질문 (소프트스킬)", list[0].name);
                // Single shows that 466 is moved to the front and not also listed again in its idx
                // position.
                Assert.Single(list, c => c.id == 466);
                Assert.Contains(list, c => c.id == top && c.parentId == 0 && c.name == "경영");
                Assert.Contains(list, c => c.id == first && c.parentId == 466);
                Assert.Contains(list, c => c.id == second && c.parentId == 466);
                Assert.Contains(list, c => c.id == third && c.parentId == second);
                Assert.DoesNotContain(list, c => c.id == deleted || c.id == belowRange);
            }
            finally
            {
                // The ids go in as one comma-joined string, and find_in_set matches each idx
                // against it in a single delete.
                App.ExecuteNonQuery("delete from iv_job_category where find_in_set(idx, @ids)", new MySqlParameter("@ids", string.Join(",", ids)));
                foreach (DataRow r in old466.Rows)
                {
                    // "as int?" turns a DBNull depth into null, so Add writes NULL back. If no 466
                    // existed before, the loop writes nothing.
                    Add(466, Convert.ToInt32(r["job_depth_1"]), r["job_depth_2"] as int?, r["job_depth_3"] as int?,
                        r["job_depth_text"].ToString(), r["delyn"].ToString());
                }
            }
        }
    }
}
