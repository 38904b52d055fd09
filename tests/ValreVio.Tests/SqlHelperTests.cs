/*
 * Tests SqlHelper from GetInstance against the login_log table. The cases are a batched insert
 * that returns its key, Korean text that round-trips with affected-row counts, the values returned
 * when no row matches, and the fallback values when the SQL fails. The tests show that
 * ExecuteReader gives the first column as a string and ExecuteScalar gives an int.
 */
using System;
using MySql.Data.MySqlClient;
using ValreVio;
using Xunit;

namespace ValreVio.Tests
{
    public class SqlHelperTests
    {
        [Fact]
        public void Batch_ending_in_last_insert_id_returns_the_new_key()
        {
            var helper = SqlHelper.GetInstance();
            // ExecuteScalar reads the last statement of the batch, so the result is the new
            // login_log idx and not the insert's row count.
            int key = helper.ExecuteScalar("insert into login_log (m_id, date, c_idx) values (@id, now(), 0); SELECT LAST_INSERT_ID();",
                new MySqlParameter("@id", "batch-test"));

            Assert.True(key > 0);
            Assert.Equal("batch-test", helper.ExecuteReader("select m_id from login_log where idx = @idx", new MySqlParameter("@idx", key)));
            helper.ExecuteNonQuery("delete from login_log where idx = @idx", new MySqlParameter("@idx", key));
        }

        [Fact]
        public void Korean_text_round_trips_and_NonQuery_counts_the_rows()
        {
            var helper = SqlHelper.GetInstance();
            // The GUID suffix makes the m_id unique, so the delete below must hit exactly the two
            // rows inserted here.
            string id = "한글사용자-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var param = new MySqlParameter("@id", id);
            try
            {
                // One parameter is bound to both VALUES tuples. ExecuteNonQuery returns the
                // affected-row count, which is 2 here.
                Assert.Equal(2, helper.ExecuteNonQuery("insert into login_log (m_id, c_idx) values (@id, 1), (@id, 2)", param));
                Assert.Equal(id, helper.ExecuteReader("select m_id from login_log where m_id = @id limit 1", new MySqlParameter("@id", id)));
            }
            finally
            {
                // Asserting 2 again confirms that the Korean m_id matched in the WHERE clause
                // exactly as it was stored.
                Assert.Equal(2, helper.ExecuteNonQuery("delete from login_log where m_id = @id", new MySqlParameter("@id", id)));
            }
        }

        [Fact]
        public void No_row_gives_empty_string_and_zero()
        {
            var helper = SqlHelper.GetInstance();
            string query = "select c_idx from login_log where m_id = @id";
            string id = Guid.NewGuid().ToString("N");

            // With no matching row, ExecuteReader gives "" and ExecuteScalar gives 0 rather than
            // null or an exception.
            Assert.Equal("", helper.ExecuteReader(query, new MySqlParameter("@id", id)));
            Assert.Equal(0, helper.ExecuteScalar(query, new MySqlParameter("@id", id)));
        }

        [Fact]
        public void Failing_sql_gives_the_failure_values_without_throwing()
        {
            var helper = SqlHelper.GetInstance();
            string query = "select * from no_such_table";

            // Each method catches the SQL error itself and returns a fixed value: null for a
            // table, 0 for counts and scalars, and "" for reader text.
            Assert.Null(helper.ExecuteDataTable(query));
            Assert.Equal(0, helper.ExecuteNonQuery("delete from no_such_table"));
            Assert.Equal("", helper.ExecuteReader(query));
            Assert.Equal(0, helper.ExecuteScalar(query));
        }
    }
}
