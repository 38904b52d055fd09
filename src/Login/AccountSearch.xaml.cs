/*
 * Lets a user recover an account by phone number: one path shows the member ID with its last two
 * characters masked, the other resets the password after an SMS code check. The reset path runs
 * btnNumber_Click (format and membership checks), then RequestCertificationNum (generates a code,
 * encrypts number and code, calls the SMS server, starts a 120-second countdown), then
 * btnPhoneNumConfirm_Click (compares the entered code while time remains). The fields
 * certificationNum, certificationPhone, certificationPass, totalTime and timer carry state between
 * these handlers, and btnUpdatePwd_Click writes the new hashed password only once
 * certificationPass is true.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.WindowsUI;
using System;
using System.Data;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ValreVio.Login
{
    public partial class AccountSearch : ThemedWindow
    {
	    /// <summary>
	    /// Countdown for the current code; each new request stops the previous timer and replaces
	    /// it, and a correct code stops it.
	    /// </summary>
	    private DispatcherTimer timer;

        /// <summary>
        /// Seconds left to enter the code; reset to 120 per request and decremented once per tick,
        /// and a code only counts while it is above zero.
        /// </summary>
        private double totalTime = 120;

        /// <summary>
        /// The most recent generated code; empty until the first request, so no non-empty entry can
        /// match before a code is sent.
        /// </summary>
        private string certificationNum = "";

        /// <summary>
        /// Hyphen-free number captured when the code is sent; the password update targets this
        /// value, not whatever is in the text box later.
        /// </summary>
        private string certificationPhone = "";

        /// <summary>
        /// True only after a matching code was entered in time; cleared by a new request or a wrong
        /// entry, and required by btnUpdatePwd_Click.
        /// </summary>
        private bool certificationPass = false;
        public AccountSearch()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Hyphens are removed before the lookup, so "010-1234-5678" is searched as "01012345678",
        /// the same form IsCheckPhone and certificationPhone use.
        /// </summary>
        private void btnSearchID_Click(object sender, RoutedEventArgs e)
        {
            string phone = txtSearchPhone.Text.Trim();
            phone = phone.Replace("-", "");
            if(phone == "")
            {
                txtID.Text = "핸드폰 번호를 입력해주세요";
                return;
            }

            // An empty result is treated as no member; SearchID runs its query again for each of
            // its calls here and in the masking line.
            if(SearchID(phone) == "")
            {
                txtID.Text = "아이디가 조회되지 않습니다.\n가입하신 핸드폰 번호를 확인해주세요.";
                return;
            }

            // Keeps all but the last two characters and appends two asterisks, e.g. "kim1234"
            // becomes "kim12**".
            string maskID = SearchID(phone).Substring(0, SearchID(phone).Length - 2) + "**";

            txtID.Text = "고객님의 아이디는 " + maskID;
        }      

        /// <summary>
        /// The caller has already stripped hyphens; EscapeSql doubles quotes and backslashes before
        /// the value is placed in the query text.
        /// </summary>
        private string SearchID(string phone)
        {
            SqlHelper sql = SqlHelper.GetInstance();
            string query = "select m_id from member where m_mobile='" + EscapeSql(phone) + "'";

            return sql.ExecuteReader(query);
        }

        /// <summary>
        /// A new request clears the earlier verification and code box first, so a pass from a
        /// previous code cannot carry over to this one.
        /// </summary>
        private void btnNumber_Click(object sender, RoutedEventArgs e)
        {
            certificationPass = false;
            txtPhoneConfimMessage.Text = "";
            txtPhoneConfirm.Text = "";
            txtPhoneConfirm.Focus();

            // The number keeps its hyphens here because IsValidPhone requires them; they are
            // removed only when storing and querying.
            String phone = txtSearchPwdPhone.Text.Trim();

            if (phone == "")
            {
                txtPhoneMessage.Text = "휴대폰 번호를 입력해주세요.";
                return;
            }

            // 핸드폰 형식 체크
            if (IsValidPhone(phone) == true)
            {
                // IsCheckPhone strips hyphens itself before counting matching members.
                if (IsCheckPhone(phone) == false)
                {
                    txtPhoneMessage.Text = "사용자가 존재하지 않는 휴대폰입니다.";
                    return;
                }
                else
                {
                    WinUIMessageBox.Show("인증 메시지가 발송되었습니다.", "하이버프인터뷰 매니저", MessageBoxButton.OK);
                    txtPhoneMessage.Text = "";
                    txtPhoneConfimMessage.Text = "";
                    // Saved before sending so the later password update uses exactly the number
                    // that received the code.
                    certificationPhone = phone.Replace("-", "");
                    // 인증번호 전송
                    RequestCertificationNum(phone);
                }
            }
            else
            {
                txtPhoneMessage.Text = "잘못된 휴대전화 형식입니다.";
            }
        }

        // 사용자 확인
        private bool IsCheckPhone(string phone)
        {
            phone = phone.Replace("-", "");

            SqlHelper sql = SqlHelper.GetInstance();

            string query = "select count(m_idx) from member where m_mobile='" + EscapeSql(phone) + "' ";

            // Any count above zero passes, so a number shared by several members also counts as
            // existing.
            if (sql.ExecuteScalar(query) > 0)
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// Needs 01, one of 0,1,6,7,8,9, a hyphen, three or four digits, a hyphen and four digits,
        /// e.g. "010-1234-5678" or "011-123-4567"; "01012345678" fails. The pattern is not
        /// anchored, so a match anywhere in the text is enough.
        /// </summary>
        private bool IsValidPhone(string phone)
        {
            return Regex.IsMatch(phone, @"01{1}[016789]{1}-[0-9]{3,4}-[0-9]{4}");
        }

        /// <summary>
        /// Both hyphens and underscores are removed, so the number sent in the message is digits
        /// only.
        /// </summary>
        private void RequestCertificationNum(string phone)
        {
            phone = phone.Replace("-", "");
            phone = phone.Replace("_", "");
            //-- 인증번호 전송
            //-- script 에서는 암호화 하여 전송이 필요하며, C# 암호화 인증번호 전송 로직 추가
            //-- 암호화 key는 SHA256 사용하여 ASCII 방식으로 받아옴

            Util util = new Util();
            // IV
            byte[] iv = null;
            // 인증번호 생성
            certificationNum = util.GenerateRandomNo();

            //key값 base 64 말고 바이트 값 ascii로 바로 반환
            SHA256 sha256Hash = SHA256.Create();

            // Random key word of two random characters, a random number and two more random
            // characters; a fresh one is made per request.
            string keyWord = util.GenerateRandomString(2) + util.GenerateRandomNo() + util.GenerateRandomString(2);
            // The plaintext joins number and code with "||#", e.g. "01012345678||#" followed by
            // the code.
            string plain = phone + "||#" + certificationNum;

            // An all-zero 16-byte IV; the key is the 32-byte SHA-256 of the ASCII key word, so AES
            // runs with a 256-bit key.
            iv = new byte[16];
            Encryption encryption = new Encryption();
            string encrypted =  encryption.EncryptString(plain, sha256Hash.ComputeHash(Encoding.ASCII.GetBytes(keyWord)), iv);

            // The key word travels in clear in front of the Base64 ciphertext, so the key can be
            // rebuilt from the message itself by hashing that prefix.
            encrypted = keyWord + encrypted;

            // 인증번호 발송 요청
            using (WebClient client = new WebClient())
            {
                // A synchronous GET to the configured SmsServer address with the result in the sms
                // parameter; it blocks the window until the server answers, and if it throws, the
                // lines below that restart the countdown do not run.
                client.DownloadString(new ValreVio.Applicant.Common().GetAppConigValue("SmsServer") + "?sms=" + encrypted);
                
            }

            // Stopping the old timer keeps two timers from decrementing the same totalTime.
            if(timer != null)
            {
                timer.Stop();
            }

            totalTime = 120;
            txtTime.Visibility = Visibility.Visible;
            // CountDown 2분
            timer = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromMilliseconds(1000) };
            timer.Tick += new System.EventHandler(timer_tick);
            timer.Start();
        }

        /// <summary>
        /// Checks for zero before decrementing, so from 120 the display reads 00:01:59 after the
        /// first tick and 00:00:00 after 120 ticks, and the next tick hides it and shows the
        /// timeout message.
        /// </summary>
        private void timer_tick(object sender, EventArgs e)
        {
            if (totalTime == 0)
            {
                timer.Stop();
                txtTime.Visibility = Visibility.Hidden;
                txtPhoneConfimMessage.Text = "입력 시간을 초과하였습니다. 인증번호를 다시 받아주세요.";
                return;
            }

            totalTime--;

            // Formats the seconds as a time of day from DateTime's zero value, e.g. 75 seconds
            // shows 00:01:15.
            txtTime.Text = default(DateTime).AddSeconds(totalTime).ToString("HH:mm:ss");
        }

        /// <summary>
        /// Plain ordinal string equality; both values arrive trimmed.
        /// </summary>
        private bool IsMatchPwd(string pwd1, string pwd2)
        {
            if (pwd1 == pwd2)
            {
                return true;
            }

            return false;
        }

        // 영문, 숫자, 특수문자 조합
        private bool IsValidPwd(string pwd)
        {
            // 영문 필수, 숫자 필수, 특수문자 필수
            // 최소 5자 이상

            Regex regexLower = new Regex("[a-z]");
            Regex regexUpper = new Regex("[A-Z]");
            Regex regexDigit = new Regex("[0-9]");
            Regex regexSpecial = new Regex(@"[~!@\#$%^&*\()\=+|\\/:;?""<>']");

            // Needs at least one letter of either case, then a digit, one of the listed special
            // characters, and at least five characters; "ab1!x" passes, "abcd1" fails for lack of
            // a special character.
            if (!regexLower.IsMatch(pwd) && !regexUpper.IsMatch(pwd))            {                return false;            }

            if(!regexDigit.IsMatch(pwd) || !regexSpecial.IsMatch(pwd) || pwd.Length < 5)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks run in order: verification, both fields non-empty, fields equal, message label
        /// empty; only then is the password hashed and written.
        /// </summary>
        private void btnUpdatePwd_Click(object sender, RoutedEventArgs e)
        {
            if(!certificationPass)
            {
                WinUIMessageBox.Show("휴대폰 번호를 인증해 주세요", "하이버프인터뷰 매니저", MessageBoxButton.OK);
                return;
            }

            string phone = certificationPhone;

            // Trimming means leading and trailing spaces never become part of the stored password.
            string pwd = txtPwd.Password.Trim();

            string pwdConfirm = txtPwdConfirm.Password.Trim();

            // 비밀번호 빈값 체크
            if (string.IsNullOrEmpty(pwd) || string.IsNullOrEmpty(pwdConfirm))
            {
                WinUIMessageBox.Show("모든 항목을 입력해주세요.", "하이버프인터뷰 매니저", MessageBoxButton.OK);
                return;
            }

            if (!IsMatchPwd(pwd, pwdConfirm))
            {
                WinUIMessageBox.Show("비밀번호가 일치하지 않습니다.", "하이버프인터뷰 매니저", MessageBoxButton.OK);
                return;
            }

            // TextBox 검사
            if (txtPwdConfirmMessage.Text != "")
            {
                // Any text left in the confirmation message label blocks the update.
                WinUIMessageBox.Show("수정사항을 확인해주세요.", "하이버프인터뷰 매니저", MessageBoxButton.OK);
                return;
            }

            Util util = new Util();
            // Only the SHA-256 form produced by Util is stored, not the typed password.
            pwd = util.EncryptionSHA256(pwd);

            UpdatePwd(phone, pwd);
        }

        /// <summary>
        /// Every member row whose m_mobile equals the number gets the new hash; with zero rows
        /// updated nothing is shown and the window stays open.
        /// </summary>
        private void UpdatePwd(string phone, string pwd)
        {
            SqlHelper sql = SqlHelper.GetInstance();

            string query = "";

            // 비밀번호 변경
            query = "update  member set m_pwd =  '" + EscapeSql(pwd) + "'  where m_mobile = '" + EscapeSql(phone) + "'";

            Int32 rowsUpdated = sql.ExecuteNonQuery(query);

            if(rowsUpdated > 0)
            {
                WinUIMessageBox.Show("업데이트되었습니다.", "하이버프인터뷰 매니저", MessageBoxButton.OK);

                // 로그인 창으로 돌아가 새 비밀번호로 로그인한다
                this.Close();
            }
        }

        /// <summary>
        /// Doubles backslashes and single quotes for use inside quoted SQL literals, e.g. "O'Brien"
        /// becomes "O''Brien"; null stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("\\", "\\\\").Replace("'", "''");
        }

        private void btnFinish_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// A pass needs both an exact code match and time left. Because certificationNum starts
        /// empty and an empty entry returns early, the match branch is reachable only after
        /// RequestCertificationNum has set a code.
        /// </summary>
        private void btnPhoneNumConfirm_Click(object sender, RoutedEventArgs e)
        {
            string enteredNumber = txtPhoneConfirm.Text.Trim();

            if (enteredNumber == "")
            {
                txtPhoneConfimMessage.Text = "문자로 받은 인증번호를 입력해주세요.";
                return;
            }            

            if (certificationNum == enteredNumber && totalTime > 0)
            {
                txtPhoneConfimMessage.Text = "인증되었습니다.";
                timer.Stop();
                txtTime.Visibility = Visibility.Hidden;
                certificationPass = true;
            }
            else
            {
                txtPhoneConfimMessage.Text = "인증번호를 확인해주세요.";

                certificationPass = false;
            }
        }
    }
}
