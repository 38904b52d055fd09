/*
 * Runs against the live MySQL database behind SqlHelper.GetInstance(). The database tests insert
 * their own rows under a freshly made id and delete them in a finally block. The login test
 * repeats Account.Login's lookup in StoredPassword and checks that both stored password forms come
 * back as the SHA-256 form of the typed password. Parallel runs are turned off for the whole
 * assembly because the tests write the static Data fields.
 */
using System;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using MySql.Data.MySqlClient;
using ValreVio.Login;
using Xunit;

// Tests set the static Data.UserID/CompanyID/SchoolCode, so none may run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValreVio.Tests
{
    public class AccountTests
    {
        // What Account.Login(id, pwd) does with the member row, up to its "pwd == ps" check.
        private static string StoredPassword(string id, out string companyId)
        {
            // Account's own query
            string query = "select c_idx, m_pwd from member where m_id='" + MySqlHelper.EscapeString(id) + "'  and m_level = 1";
            // With no matching row both outputs stay empty; with several rows, the last one read
            // wins.
            companyId = "";
            string ps = "";
            foreach (DataRow r in SqlHelper.GetInstance().ExecuteDataTable(query).Rows)
            {
                companyId = r["c_idx"].ToString();
                ps = r["m_pwd"].ToString();
            }

            // The 110-character form is the Register one: its first two characters are hashed with
            // SHA-256 into the key, and the rest is decrypted with an IV of 16 zero bytes. Any
            // other length is returned as stored.
            if (ps.Length == 110)
            {
                byte[] key = SHA256.Create().ComputeHash(Encoding.ASCII.GetBytes(ps.Substring(0, 2)));
                ps = new Encryption().DecryptString(ps.Substring(2), key, new byte[16]);
            }
            return ps;
        }

        [Theory]
        [InlineData(true)]   // Register: NewEncryption, the 110-character form Account decrypts
        [InlineData(false)]  // AccountSearch: plain EncryptionSHA256, compared as stored
        public void Login_accepts_the_stored_password_and_rejects_a_wrong_one(bool registerForm)
        {
            var util = new Util();
            // 't' plus 12 hex digits gives a 13-character id that no earlier run or real member is
            // likely to share.
            string id = "t" + Guid.NewGuid().ToString("N").Substring(0, 12);
            string stored = registerForm ? util.NewEncryption("Pass#word1") : util.EncryptionSHA256("Pass#word1");
            // m_level must be 1, because the lookup reads only level-1 members.
            SqlHelper.GetInstance().ExecuteNonQuery("insert into member (c_idx, m_id, m_pwd, m_level) values (4242, @id, @pwd, 1)",
                new MySqlParameter("@id", id), new MySqlParameter("@pwd", stored));
            try
            {
                string ps = StoredPassword(id, out string companyId);

                Assert.Equal("4242", companyId);
                // Either way, Login compares against the SHA-256 form of the typed password, so
                // both stored forms must come back to exactly that string.
                Assert.Equal(util.EncryptionSHA256("Pass#word1"), ps);
                Assert.NotEqual(util.EncryptionSHA256("Pass#word2"), ps);
            }
            finally
            {
                SqlHelper.GetInstance().ExecuteNonQuery("delete from member where m_id = @id", new MySqlParameter("@id", id));
            }
        }

        [Fact]
        public void Encryption_keeps_non_ascii_text()
        {
            var encryption = new Encryption();
            byte[] key = SHA256.Create().ComputeHash(Encoding.ASCII.GetBytes("ab"));

            string encrypted = encryption.EncryptString("홍길동||#1234", key, new byte[16]);

            Assert.Equal("홍길동||#1234", encryption.DecryptString(encrypted, key, new byte[16]));
            // Different names under the same key must not give the same applicant-index string.
            Assert.NotEqual(encryption.ConvertEncryptStringForApplicantIndex("홍길동", "ab"), encryption.ConvertEncryptStringForApplicantIndex("김철수", "ab"));
        }

        [Fact]
        public void SetLogout_stamps_only_the_users_last_login_row()
        {
            var sql = SqlHelper.GetInstance();
            string id = "t" + Guid.NewGuid().ToString("N").Substring(0, 12);
            string insert = "insert into login_log (m_id, date, c_idx) values (@id, now(), 4242); SELECT LAST_INSERT_ID();";
            // Two rows for the user and one for a near id (id + "x") show that only the user's
            // newest row is stamped. Each insert returns its idx through LAST_INSERT_ID.
            int older = sql.ExecuteScalar(insert, new MySqlParameter("@id", id));
            int last = sql.ExecuteScalar(insert, new MySqlParameter("@id", id));
            int other = sql.ExecuteScalar(insert, new MySqlParameter("@id", id + "x"));
            try
            {
                Data.UserID = id;
                Data.CompanyID = "4242";
                new Util().SetLogout();

                string stamped = "select count(*) from login_log where logout_date is not null and idx = @idx";
                Assert.Equal(1, sql.ExecuteScalar(stamped, new MySqlParameter("@idx", last)));
                Assert.Equal(0, sql.ExecuteScalar(stamped, new MySqlParameter("@idx", older)));
                Assert.Equal(0, sql.ExecuteScalar(stamped, new MySqlParameter("@idx", other)));
            }
            finally
            {
                // Cleared so that later tests do not run as this user.
                Data.UserID = null;
                Data.CompanyID = null;
                sql.ExecuteNonQuery("delete from login_log where m_id in (@id, @other)", new MySqlParameter("@id", id), new MySqlParameter("@other", id + "x"));
            }
        }
    }
}
