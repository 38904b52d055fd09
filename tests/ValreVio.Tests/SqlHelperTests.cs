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
            int key = helper.ExecuteScalar("insert into login_log (m_id, date, c_idx) values (@id, now(), 0); SELECT LAST_INSERT_ID();",
                new MySqlParameter("@id", "batch-test"));

            Assert.True(key > 0);
            Assert.Equal("batch-test", helper.ExecuteReader("select m_id from login_log where idx = " + key));
            helper.ExecuteNonQuery("delete from login_log where idx = " + key);
        }
    }
}
