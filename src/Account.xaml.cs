/*
 * Drives the login window. Construction loads remembered credentials from the INI file and checks
 * connectivity; the parameterless constructor also asks the updater whether a newer version
 * exists, which can keep login disabled for the session. Login() hashes the typed password, looks
 * up the member row and decrypts stored passwords of a fixed length. It records every attempt; on
 * success it saves or clears the remembered credentials, updates visit counters and loads the
 * school code into the static Data store. Window_Loaded starts a login automatically only when
 * auto-login is allowed and credentials were remembered; that path fades the window before Main
 * opens, while manual logins open Main at once.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Reflection;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.WindowsUI;
using ValreVio.Login;
using InterviewUpdate;
using InterviewSchool;
using MySql.Data.MySqlClient;
using Application = System.Windows.Application;
using CheckBox = System.Windows.Controls.CheckBox;
using Encryption = ValreVio.Login.Encryption;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MessageBox = System.Windows.MessageBox;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
using Process = System.Diagnostics.Process;
using ProcessStartInfo = System.Diagnostics.ProcessStartInfo;
using TextBox = System.Windows.Controls.TextBox;
using Timer = System.Windows.Forms.Timer;

namespace ValreVio
{
    /// <summary>
    /// Interaction logic for Account.xaml
    /// </summary>
    public partial class Account : ThemedWindow, IUpdate
    {
        #region IUpdate 구현

        public string ApplicationName { get { return "TallerexValreVio"; } }
        public string ApplicationID { get { return "TallerexValreVio"; } }
        public Assembly ApplicationAssembly { get { return Assembly.GetExecutingAssembly(); } }
        public Window Context { get { return this; } }
        /// <summary>
        /// Returned through IUpdate; a new Uri is built on every access.
        /// </summary>
        public System.Uri UpdateXmlLocation { get { return new Uri("https://updates.example/data/install/schoolUpdate.xml"); } }

        public Image ApplicationIcon
        {
            get { return icon; }
            set { icon = value; }
        }

        /// <summary>
        /// Backing field for ApplicationIcon; null until something sets it.
        /// </summary>
        private Image icon;

        #endregion

        /// <summary>
        /// False only on the auto-login path of Window_Loaded, where Login() then fades the window
        /// and opens Main from anim_Completed; it is set true before the fade, so a later
        /// successful login opens Main directly.
        /// </summary>
        private bool _alreadyFaded;
        /// <summary>
        /// Set true by UpdateVersion when no update is found, or by the bool constructor; only
        /// Window_Loaded reads it.
        /// </summary>
        private bool _isAutoLogin;

        // 업데이트가 있으면 로그인 버튼을 다시 켜지 않는다
        private bool _isUpdate;

        /// <summary>
        /// The update check runs only when online; offline, _isAutoLogin stays false, so
        /// Window_Loaded never logs in automatically.
        /// </summary>
        public Account()
        {
            InitializeComponent();
            InitForm();

            if (!IsInternetConnected()) return;

            UpdateVersion();
        }

        /// <summary>
        /// This overload takes the auto-login flag from the caller and never calls UpdateVersion,
        /// so _isUpdate stays false and the login button is enabled whenever the connection check
        /// passes.
        /// </summary>
        public Account(bool isAutoLogin)
        {
            InitializeComponent();
            this._isAutoLogin = isAutoLogin;
            InitForm();

            if (!IsInternetConnected()) return;
        }

        private void UpdateVersion()
        {
            var ivUpdater = new Updater(this);
            // When an update exists, auto-login is cancelled and the login button is disabled;
            // _isUpdate stops IsInternetConnected from enabling it again.
            if (ivUpdater.IsUpdate())
            {
                _isAutoLogin = false;
                _isUpdate = true;
                btnLogin.IsEnabled = false;
            }
            else
            {
                _isAutoLogin = true;
            }

            // DoUpdate runs whether or not IsUpdate reported an update.
            ivUpdater.DoUpdate();
        }

        /// <summary>
        /// Checks the connection again, which also refreshes the offline UI. Auto-login needs both
        /// the flag and the remember box, which InitForm ticks only when the INI holds both an ID
        /// and a password.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!IsInternetConnected()) return;

            if (_isAutoLogin && cbRemeberLogin.IsChecked == true)
            {
                _alreadyFaded = false;
                this.Login();
            }
            else
                _alreadyFaded = true;
        }

        private void btnRegister_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Register register = new Register();
            register.Owner = this;
            register.ShowDialog();
        }

        private void btnClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void btnSearchID_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AccountSearch accountSearch = new AccountSearch();
            accountSearch.Owner = this;
            accountSearch.ShowDialog();
        }

        /// <summary>
        /// Clicking the offline message repeats the connection check and re-enables the inputs if
        /// it now succeeds.
        /// </summary>
        private void plConnectMsg_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsInternetConnected();
        }

        /// <summary>
        /// Returns the Util check result and switches the form between two states: offline, with
        /// inputs disabled and the offline image shown, or online. When online, the login button
        /// stays disabled while _isUpdate is set.
        /// </summary>
        private bool IsInternetConnected()
        {
            var util = new Util();

            var isInternetConnected = util.IsInternetConnected();
            if (!isInternetConnected)
            {
                imgOffline.Visibility = Visibility.Visible;
                plConnectMsg.Visibility = Visibility.Visible;
                plLoginMsg.Visibility = Visibility.Collapsed;
                txtID.IsEnabled = false;
                txtPwd.IsEnabled = false;
                btnLogin.IsEnabled = false;
                cbRemeberLogin.IsEnabled = false;
            }
            else
            {
                imgOffline.Visibility = Visibility.Hidden;
                plLoginMsg.Visibility = Visibility.Visible;
                plConnectMsg.Visibility = Visibility.Collapsed;
                txtID.IsEnabled = true;
                txtPwd.IsEnabled = true;
                btnLogin.IsEnabled = !_isUpdate;
                cbRemeberLogin.IsEnabled = true;
            }

            return isInternetConnected;
        }

        /// <summary>
        /// Shows the assembly version and prefills the form from the INI section. The remember box
        /// is ticked only when both the ID and the unprotected password are non-empty, and focus
        /// goes to the ID box or the login button to match.
        /// </summary>
        private void InitForm()
        {
            this.txtVersion.Text = "version " + ApplicationAssembly.GetName().Version.ToString();

            IniFile ini = new IniFile();
            string ID = ini.IniReadValue("하이버프인터뷰 매니저", "ID");
            string Password = UnprotectPassword(ini.IniReadValue("하이버프인터뷰 매니저", "Password"));

            if (string.IsNullOrEmpty(ID) || string.IsNullOrEmpty(Password))
            {
                cbRemeberLogin.IsChecked = false;
                txtID.Focus();
            }
            else
            {
                cbRemeberLogin.IsChecked = true;
                txtID.Text = ID;
                txtPwd.Password = Password;
                btnLogin.Focus();
            }
        }

        /// <summary>
        /// Returns the member's c_idx when a level-1 row for id exists and its stored password
        /// equals pwd; otherwise it shows an error box and returns an empty string. The caller
        /// passes pwd already run through Util.EncryptionSHA256, so the stored value is compared
        /// against that hashed form.
        /// </summary>
        private string Login(string id, string pwd)
        {
            var sqlHelper = SqlHelper.GetInstance();
            var query = "select c_idx, m_pwd from member where m_id='" + MySqlHelper.EscapeString(id) + "'  and m_level = 1";

            string companyid = "";
            string ps = "";

            var dt = sqlHelper.ExecuteDataTable(query);
            // If several rows match, the last row's values win; with no rows both values stay
            // empty, which fails the check below.
            foreach (DataRow r in dt.Rows)
            {
                companyid = r["c_idx"].ToString();
                ps = r["m_pwd"].ToString();
            }

            if (!string.IsNullOrEmpty(ps))
            {
                // Stored values exactly 110 characters long are decrypted first. The leading two
                // characters are hashed with SHA-256 to form the key, and the remaining 108
                // characters go to Encryption.DecryptString with a 16-byte IV.
                if (ps.Length == 110)
                {
                    using (Aes myAes = Aes.Create())
                    {
                        Util util = new Util();

                        Encryption encry = new Encryption();
                        SHA256 sha256Hash = SHA256.Create();
                        byte[] iv = new byte[16];

                        string strData = ps.Substring(2);
                        string strKey = ps.Substring(0, 2);

                        ps = encry.DecryptString(strData, sha256Hash.ComputeHash(Encoding.ASCII.GetBytes(strKey)), iv);
                    }
                }
            }

            // companyid must be non-empty as well, so a row with an empty c_idx is rejected even
            // when the password matches.
            if (companyid != "" && pwd == ps)
            {
                return companyid;
            }
            else
            {
                WinUIMessageBox.Show("없는 아이디 이거나 로그인 정보가 맞지 않습니다.", "하이버프인터뷰 매니저");
                return "";
            }
        }

        /// <summary>
        /// Pressing Enter in the password box logs in, then focus returns to the ID box.
        /// </summary>
        private void txtPwd_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                this.Login();
                txtID.Focus();
            }
        }

        /// <summary>
        /// Trims both fields and does nothing when either is empty. pwd is hashed for the lookup,
        /// while plainPwd keeps the trimmed plain text for the remember-me store.
        /// </summary>
        private void Login()
        {
            var id = txtID.Text.Trim();
            var pwd = txtPwd.Password.Trim();
            var plainPwd = txtPwd.Password.Trim();

            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(pwd)) return;

            bool isResult = true;
            // Written to login_result as the reason: 2 for a failed lookup, 0 for success.
            int failNumber = 0;

            Util util = new Util();

            pwd = util.EncryptionSHA256(pwd);

            var companyid = this.Login(id, pwd);
            if (companyid == "")
            {
                isResult = false;
                failNumber = 2;
            }
            else
            {
                IniFile ini = new IniFile();
                // Remembered credentials are rewritten on every successful login; unticking the
                // box clears both INI values, so InitForm leaves the form empty next time.
                if (cbRemeberLogin.IsChecked == true)
                {
                    ini.IniWriteValue("하이버프인터뷰 매니저", "ID", id);
                    ini.IniWriteValue("하이버프인터뷰 매니저", "Password", ProtectPassword(plainPwd));
                }
                else
                {
                    ini.IniWriteValue("하이버프인터뷰 매니저", "ID", "");
                    ini.IniWriteValue("하이버프인터뷰 매니저", "Password", "");
                }

                isResult = true;
                failNumber = 0;
            }

            // Written for failed and successful attempts alike, before any of the checks that
            // follow.
            this.WriteLoginResutl(id, isResult, failNumber);

            if (isResult)
            {
                this.Log(id, companyid);
                Data.UserID = id;
                Data.CompanyID = companyid;
                // The school code is found by matching uni_url against the user ID. Any user other
                // than manager with no match stops here and stays on this window, after the visit
                // has already been logged.
                Data.SchoolCode = SqlHelper.GetInstanceNewApp(true).ExecuteReader(
                   "select uni_code from iv_university where uni_url='" + MySqlHelper.EscapeString(Data.UserID) + "' limit 1");

                if (Data.UserID != "manager" && Data.SchoolCode == "")
                {
                    WinUIMessageBox.Show("아직 가입링크가 생성되지 않았습니다.\n나중에 다시 로그인을 시도해주세요.", "하이버프인터뷰 매니저");
                    return;
                }

                // Only the auto-login path fades: opacity goes to 0.3 over 1.5 seconds, and
                // anim_Completed opens Main.
                if (_alreadyFaded == false)
                {
                    _alreadyFaded = true;
                    DoubleAnimation anim = new DoubleAnimation(0.3, TimeSpan.FromSeconds(1.5));
                    anim.Completed += new EventHandler(anim_Completed);

                    this.BeginAnimation(UIElement.OpacityProperty, anim);
                }
                else
                {
                    Main main = new Main();
                    main.Show();
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Encrypts with Windows DPAPI bound to the current user and returns Base64; null or empty
        /// input is returned unchanged.
        /// </summary>
        private static string ProtectPassword(string password)
        {
            if (string.IsNullOrEmpty(password)) return password;

            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// Reverses ProtectPassword. Input that is not valid Base64, or that DPAPI cannot decrypt
        /// (for example data protected under another Windows user), is returned unchanged and used
        /// as the password text.
        /// </summary>
        private static string UnprotectPassword(string stored)
        {
            if (string.IsNullOrEmpty(stored)) return stored;

            try
            {
                byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(stored), null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(data);
            }
            catch (FormatException)
            {
                return stored;
            }
            catch (CryptographicException)
            {
                return stored;
            }
        }

        /// <summary>
        /// Runs when the fade ends: hides this window, shows Main, then closes this one.
        /// </summary>
        private void anim_Completed(object sender, EventArgs e)
        {
            this.Hide();
            Main main = new Main();

            main.Show();
            this.Close();
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            this.Login();
        }

        /// <summary>
        /// Increments m_visit_count and sets m_visit_date for the member, then appends a login_log
        /// row with the same timestamp. int.Parse needs the stored count to be numeric text; a
        /// stored 4 is written back as 5.
        /// </summary>
        private void Log(string id, string companyid)
        {
            SqlHelper helper = SqlHelper.GetInstance();

            var query = "select m_visit_count from member where m_id='" + MySqlHelper.EscapeString(id) + "'";

            int count = int.Parse(helper.ExecuteReader(query));

            count++;
            var visitDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            query = "update member set m_visit_date ='" + visitDate + "', m_visit_count ='" + count.ToString() + "' where " +
                "m_id = '" + MySqlHelper.EscapeString(id) + "' ";

            helper.ExecuteNonQuery(query);

            // companyid is inserted without quotes, as a numeric literal.
            query = "insert into login_log(m_id, date, c_idx) values('" + MySqlHelper.EscapeString(id) + "', '" + visitDate + "'," + companyid + ")";

            helper.ExecuteNonQuery(query);
        }

        /// <summary>
        /// UseShellExecute lets Process.Start open the URL with the default handler instead of
        /// searching for an executable.
        /// </summary>
        private void Linkhomepage()
        {
            string url = "https://homepage.example/interview.php";

            Process mProcess = new Process();
            mProcess.StartInfo = new ProcessStartInfo(url) { UseShellExecute = true };
            mProcess.Start();
        }

        /// <summary>
        /// Records an attempt in login_result with the first IPv4 address of this host, or an empty
        /// string when there is none; the bool goes into the SQL as the bare literal True or False.
        /// </summary>
        private void WriteLoginResutl(string id, bool isResult, int failNumber)
        {

            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
            string localIp = string.Empty;

            for (int i = 0; i < host.AddressList.Length; i++)
            {
                if (host.AddressList[i].AddressFamily == AddressFamily.InterNetwork)
                {
                    localIp = host.AddressList[i].ToString();
                    break;
                }
            }

            var sqlHelper = SqlHelper.GetInstance();
            var logDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            var query = "INSERT INTO login_result (login_id, login_ip, login_result," +
                      "login_reason, date ) VALUES ('" + MySqlHelper.EscapeString(id) + "', '" + localIp + "', " +
                      isResult.ToString() + ", '" + failNumber.ToString() + "', '" + logDate + "')" +
                      "; ";

            sqlHelper.ExecuteNonQuery(query);
        }
    }
}
