using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using MySql.Data.MySqlClient;
using ValreVio.Login;

namespace ValreVio
{
    /// <summary>
    /// 공통 기능: 암호화, 난수, 이력서 폴더, 로그, 로그아웃, 메시지 서버, 파일 업로드.
    /// </summary>
    public class Util
    {
        private const string DirectSite = "직접입력";

        private const string RandomChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        private static readonly object _logLock = new object();

        // 요청마다 CancellationToken 으로 시간 제한을 둔다
        private static readonly HttpClient _http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        /// <summary>
        /// SHA-256 해시를 소문자 16진수 64자로. (AccountSearch 가 저장하고 Account.Login 이 비교하는 형식)
        /// </summary>
        public string EncryptionSHA256(string value)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(value ?? ""));
            return Convert.ToHexStringLower(hash);
        }

        /// <summary>
        /// 가입 시 저장하는 비밀번호(110자): 2자 키 + AES(SHA256(pwd)) base64 108자.
        /// Account.Login 은 앞 2자를 키로, 나머지를 DecryptString 으로 풀어 SHA256 값과 비교한다.
        /// </summary>
        public string NewEncryption(string pwd)
        {
            string key = GenerateRandomString(2);
            Encryption encryption = new Encryption();
            return key + encryption.ConvertEncryptString(EncryptionSHA256(pwd), key);
        }

        /// <summary>
        /// 문자 인증번호: 6자리 숫자 (앞자리 0 포함)
        /// </summary>
        public string GenerateRandomNo()
        {
            return RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
        }

        /// <summary>
        /// 영문 대소문자와 숫자로 된 length 자 문자열 (ASCII)
        /// </summary>
        public string GenerateRandomString(int length)
        {
            if (length <= 0)
            {
                return "";
            }

            char[] chars = new char[length];
            for (int i = 0; i < length; i++)
            {
                chars[i] = RandomChars[RandomNumberGenerator.GetInt32(RandomChars.Length)];
            }

            return new string(chars);
        }

        /// <summary>
        /// 사용할 수 있는 네트워크가 있으면 true
        /// </summary>
        public bool IsInternetConnected()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// 사이트별 이력서 폴더 (끝에 구분자 포함, 없으면 만든다).
        /// 직접입력 → &lt;앱 폴더&gt;\Resume\Direct\, 그 밖의 사이트 → &lt;앱 폴더&gt;\Resume\&lt;사이트&gt;\.
        /// 파일 이름("&lt;사이트&gt;_제목_이름_전화_키.pdf")을 넘겨도 첫 '_' 앞을 사이트로 본다.
        /// </summary>
        public string GetFilePath(string site)
        {
            string name = site ?? "";
            int underscore = name.IndexOf('_');
            if (underscore >= 0)
            {
                name = name.Substring(0, underscore);
            }

            name = name.Trim();

            string folder;
            if (name == DirectSite)
            {
                folder = "Direct";
            }
            else
            {
                folder = CheckFileName(name);
            }

            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resume", folder);
            CreateDirectory(path);

            return path.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// 폴더가 없으면 만든다 (실패는 로그만)
        /// </summary>
        public void CreateDirectory(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
            catch (Exception ex)
            {
                LogWrite("CreateDirectory(" + path + "): " + ex.Message);
            }
        }

        /// <summary>
        /// 파일 이름에 쓸 수 없는 문자를 '-' 로 (Common.CheckFileName)
        /// </summary>
        public string CheckFileName(string fileName)
        {
            return new ValreVio.Applicant.Common().CheckFileName(fileName);
        }

        /// <summary>
        /// &lt;앱 폴더&gt;\Resume\Log\Log_yyyyMMdd.txt 에 한 줄 추가. 예외를 던지지 않는다.
        /// </summary>
        public void LogWrite(string text)
        {
            try
            {
                string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resume", "Log");
                string file = Path.Combine(folder, "Log_" + DateTime.Now.ToString("yyyyMMdd") + ".txt");
                string line = "[" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "] " + text + Environment.NewLine;

                lock (_logLock)
                {
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(file, line, Encoding.UTF8);
                }
            }
            catch (Exception)
            {
                // 로그 실패는 무시
            }
        }

        /// <summary>
        /// 프로그램 종료/로그아웃: 로그인한 사용자의 마지막 login_log 행(가장 큰 idx)에 logout_date 기록.
        /// 로그인 전이면 아무것도 하지 않는다.
        /// </summary>
        public void SetLogout()
        {
            if (string.IsNullOrEmpty(Data.UserID) || string.IsNullOrEmpty(Data.CompanyID))
            {
                return;
            }

            string query = "update login_log set logout_date = NOW() " +
                           "where m_id = @m_id and c_idx = @c_idx order by idx desc limit 1";

            SqlHelper.GetInstance().ExecuteNonQuery(query,
                new MySqlParameter("@m_id", Data.UserID),
                new MySqlParameter("@c_idx", Data.CompanyID));
        }

        /// <summary>
        /// 로그아웃 후 로그인 창(자동 로그인, 업데이트 확인 없이)을 띄운다. Main 은 호출부가 닫는다.
        /// </summary>
        public void Logout()
        {
            SetLogout();

            // 로그인 정보 초기화 (프로그램 종료 시 SetLogout 이 다시 기록하지 않도록)
            Data.UserID = null;
            Data.CompanyID = null;

            Account account = new Account(false);
            account.Show();
        }

        /// <summary>
        /// 메시지 서버(App.config appSettings "MessageServer")에 지원자 키로 A.I. 면접 요청 발송을 요청한다.
        /// POST form: ap_idx=&lt;applicantKey&gt;. 실패는 로그만 남긴다.
        /// </summary>
        public void SendInterviewMessage(string applicantKey)
        {
            string server = new ValreVio.Applicant.Common().GetAppConigValue("MessageServer");
            if (string.IsNullOrWhiteSpace(server))
            {
                LogWrite("SendInterviewMessage: App.config 에 MessageServer 가 없습니다. (ap_idx=" + applicantKey + ")");
                return;
            }

            Post("SendInterviewMessage", server.Trim(), TimeSpan.FromSeconds(30), "ap_idx=" + applicantKey, () =>
                new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("ap_idx", applicantKey ?? "") }));
        }

        /// <summary>
        /// 파일을 url 로 업로드 (multipart/form-data: key=&lt;key&gt;, file=&lt;파일&gt;). 실패는 로그만 남긴다.
        /// </summary>
        public void UploadFile(string url, string localFile, string key)
        {
            Post("UploadFile", url, TimeSpan.FromMinutes(5), localFile + ", key=" + key, () =>
            {
                MultipartFormDataContent form = new MultipartFormDataContent();
                form.Add(new StringContent(key ?? ""), "key");
                form.Add(new StreamContent(File.OpenRead(localFile)), "file", Path.GetFileName(localFile));
                return form;
            });
        }

        // content 를 url 로 POST. 실패(응답 코드, 예외)는 로그만 남긴다.
        private void Post(string method, string url, TimeSpan limit, string detail, Func<HttpContent> createContent)
        {
            try
            {
                using (CancellationTokenSource cts = new CancellationTokenSource(limit))
                using (HttpContent content = createContent())
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url))
                {
                    request.Content = content;
                    using (HttpResponseMessage response = _http.Send(request, cts.Token))
                    {
                        if (!response.IsSuccessStatusCode)
                        {
                            LogWrite(method + ": " + (int)response.StatusCode + " " + response.ReasonPhrase + " (" + detail + ")");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogWrite(method + ": " + ex.Message + " (" + detail + ")");
            }
        }
    }
}
