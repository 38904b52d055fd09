using System;
using System.Configuration;
using System.Data;
using MySql.Data.MySqlClient;

namespace ValreVio
{
    /// <summary>
    /// MySQL 접근 도우미. GetInstance 는 MAIN(회사/지원자) DB, GetInstanceNewApp 은 APP(학교/질문) DB.
    /// 연결 문자열은 App.config 의 connectionStrings(MAIN, APP)에서 읽는다.
    /// 매 호출마다 연결을 열고 닫으며(풀링), ';' 로 나눈 여러 문장도 한 번에 실행된다.
    /// 실행이 실패하면 예외를 던지지 않고 Util.LogWrite 로 남긴 뒤 실패 값을 돌려준다.
    /// </summary>
    public class SqlHelper
    {
        private readonly string _connectionString;

        private SqlHelper(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// MAIN DB
        /// </summary>
        public static SqlHelper GetInstance()
        {
            return new SqlHelper(GetConnectionString("MAIN"));
        }

        /// <summary>
        /// APP DB. 모든 호출부가 true 를 넘긴다; 값은 쓰이지 않고 호출부 시그니처를 위해 남겨 둔다.
        /// </summary>
        public static SqlHelper GetInstanceNewApp(bool isNewApp)
        {
            return new SqlHelper(GetConnectionString("APP"));
        }

        /// <summary>
        /// 첫 번째 결과 집합을 DataTable 로. 실패하면 null.
        /// </summary>
        public DataTable ExecuteDataTable(string sql, params MySqlParameter[] parameters)
        {
            try
            {
                using (MySqlConnection conn = CreateConnection())
                using (MySqlCommand cmd = CreateCommand(conn, sql, parameters))
                using (MySqlDataAdapter adapter = new MySqlDataAdapter(cmd))
                {
                    DataTable dt = new DataTable();
                    adapter.Fill(dt);
                    return dt;
                }
            }
            catch (Exception ex)
            {
                WriteError("ExecuteDataTable", sql, ex);
                return null;
            }
        }

        /// <summary>
        /// 영향 받은 행 수(여러 문장이면 합계). 실패하면 0 (호출부는 "> 0" 또는 "== 0" 으로 검사한다).
        /// </summary>
        public int ExecuteNonQuery(string sql, params MySqlParameter[] parameters)
        {
            try
            {
                using (MySqlConnection conn = CreateConnection())
                using (MySqlCommand cmd = CreateCommand(conn, sql, parameters))
                {
                    conn.Open();
                    return cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                WriteError("ExecuteNonQuery", sql, ex);
                return 0;
            }
        }

        /// <summary>
        /// 행이 있는 첫 결과 집합의 첫 행, 첫 열 값을 문자열로. 행이 없거나 NULL 이거나 실패하면 "".
        /// </summary>
        public string ExecuteReader(string sql, params MySqlParameter[] parameters)
        {
            object value = FirstValue("ExecuteReader", sql, parameters);
            return value == null ? "" : value.ToString();
        }

        /// <summary>
        /// 값(NULL 아님)이 있는 첫 결과 집합의 첫 행, 첫 열을 int 로.
        /// "insert ...; SELECT LAST_INSERT_ID();" 이면 새 키를 돌려준다. 없거나 실패하면 0.
        /// </summary>
        public int ExecuteScalar(string sql, params MySqlParameter[] parameters)
        {
            object value = FirstValue("ExecuteScalar", sql, parameters);
            return value == null ? 0 : Convert.ToInt32(value);
        }

        // 여러 문장 중 값이 있는 첫 결과의 첫 칸 (없으면 null)
        private object FirstValue(string method, string sql, MySqlParameter[] parameters)
        {
            try
            {
                using (MySqlConnection conn = CreateConnection())
                using (MySqlCommand cmd = CreateCommand(conn, sql, parameters))
                {
                    conn.Open();
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        do
                        {
                            if (reader.FieldCount > 0 && reader.Read() && !reader.IsDBNull(0))
                            {
                                return reader.GetValue(0);
                            }
                        }
                        while (reader.NextResult());
                    }
                }
            }
            catch (Exception ex)
            {
                WriteError(method, sql, ex);
            }

            return null;
        }

        private MySqlConnection CreateConnection()
        {
            return new MySqlConnection(_connectionString);
        }

        private static MySqlCommand CreateCommand(MySqlConnection conn, string sql, MySqlParameter[] parameters)
        {
            MySqlCommand cmd = new MySqlCommand(sql, conn);
            cmd.Parameters.AddRange(parameters);
            return cmd;
        }

        private static string GetConnectionString(string name)
        {
            return ConfigurationManager.ConnectionStrings[name].ConnectionString;
        }

        private static void WriteError(string method, string sql, Exception ex)
        {
            new Util().LogWrite("SqlHelper." + method + " 실패: " + ex.Message + Environment.NewLine + "SQL: " + sql);
        }
    }
}
