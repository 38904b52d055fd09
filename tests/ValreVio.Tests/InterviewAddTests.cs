/*
 * Checks the count query of Add.GetCategoryData against the live database. A category name unique
 * to the run is inserted once for a neighbouring company and twice for a random company, and the
 * query for that company must count 2. The finally block deletes all three rows by category.
 */
using System;
using System.Data;
using System.Linq;
using MySql.Data.MySqlClient;
using Xunit;

namespace ValreVio.Tests
{
    public class InterviewAddTests
    {
        [Fact]
        public void Add_category_counts_only_the_current_companys_interviews()
        {
            var sql = SqlHelper.GetInstance();
            string category = "분류-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            // A random company number keeps earlier rows out of the count; company + 1 holds the
            // row that must not be counted.
            int company = new Random().Next(100000, 900000);
            string insert = "insert into interview (c_idx, ic_category) values (@c_idx, @category)";
            sql.ExecuteNonQuery(insert, new MySqlParameter("@c_idx", company + 1), new MySqlParameter("@category", category));
            sql.ExecuteNonQuery(insert, new MySqlParameter("@c_idx", company), new MySqlParameter("@category", category));
            sql.ExecuteNonQuery(insert, new MySqlParameter("@c_idx", company), new MySqlParameter("@category", category));
            try
            {
                // Add.GetCategoryData's count query
                DataTable dt = sql.ExecuteDataTable("select ic_category as category, COUNT(ic_category) as count, c_idx " +
                                         "  from interview " +
                                         " where c_idx = @c_idx " +
                                         " group by ic_category",
                                         new MySqlParameter("@c_idx", company.ToString()));

                // Single throws if the category forms no group or more than one.
                var row = dt.Select("category='" + category + "'").Single();
                Assert.Equal("2", row["count"].ToString());
            }
            finally
            {
                sql.ExecuteNonQuery("delete from interview where ic_category = @category", new MySqlParameter("@category", category));
            }
        }
    }
}
