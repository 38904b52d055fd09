/*
 * Hosts the main window of the interview manager: it sets up desktop notifications, greets the
 * signed-in user, and fills the central grid with a starting view that depends on whether the user
 * is "manager". Ribbon click handlers swap that grid's single view or open modal dialogs. The
 * login-log handler queries the database, reformats dates and writes a CSV that is then opened by
 * the shell. A network-address watcher is subscribed on load and removed on close or on its first
 * event. MessageModel carries the caption, content and time shown in each custom notification.
 */
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using ValreVio.Applicant;
using ValreVio.Applicant.Form;
using ValreVio.Direct.Form;
using ValreVio.Interview.Form;
using ValreVio.Login;
using ValreVio.Student.Form;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.IO;
using System.Text;
using DevExpress.Data;

namespace ValreVio
{
    /// <summary>
    /// Main.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class Main : ThemedWindow
    {

        /// <summary>
        /// Created by SetNotification and used by ShowMessage, so SetNotification must run before
        /// any message is shown.
        /// </summary>
        NotificationService _notice;
        public Main()
        {
            InitializeComponent();
            Init();
        }

        private void Init()
        {


            // Runs first because ShowMessage below relies on _notice already existing.
            SetNotification();

            ShowMessage("하이버프인터뷰 매니저", Data.UserID + "님 반갑습니다! ");



            // Only the "manager" account gets the register button, the manager menu and the school
            // list as its first view; every other user starts on the register list.
            if (Data.UserID == "manager")
            {
                btnRegister.IsVisible = true;
                managerMenu.IsVisible = true;
                InterviewSchool.Student.Form.SchoolList form = new InterviewSchool.Student.Form.SchoolList();
                gridMain.Children.Add(form);
            } else
            {
                RegisterList form = new RegisterList();
                gridMain.Children.Add(form);
            }

            SetWindowSize();
        }
        /// <summary>
        /// 윈도우 크기조절
        /// 
        /// 화면 너비가 창 너비보다 80픽셀 이상 넓지 않으면 최대화
        /// </summary>
        private void SetWindowSize()
        {
            double screen_width = SystemParameters.MaximizedPrimaryScreenWidth;

            // Both branches maximize, so the window is maximized whenever the screen is less than
            // Width + 80 wide. Example: Width 1300 on a 1366 screen gives 1366 < 1380, so it is
            // maximized; on a 1920 screen it keeps its size.
            if(screen_width <= this.Width)
            {
                this.WindowState = WindowState.Maximized;
            } else if(screen_width > this.Width && screen_width < (this.Width + 80))
            {
                this.WindowState = WindowState.Maximized;
            }

            
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        // OS에서 알림 메시지 서비스 초기 세팅
        private void SetNotification()
        {
            // NotificationService 초기화.
            _notice = new NotificationService();
            // The "MessageTemplate" resource renders each MessageModel; `as` leaves the template
            // null if the resource is not a DataTemplate.
            DataTemplate msgTemplate = FindResource("MessageTemplate") as DataTemplate;
            _notice.ApplicationId = "TallerexInterview";
            _notice.ApplicationName = "TallerexInterview";
            // When native toasts are available they are used; otherwise the custom settings below
            // apply: 2-second display, bottom right, at most 10 visible at once.
            _notice.UseWin8NotificationsIfAvailable = true;
            _notice.CreateApplicationShortcut = true;
            _notice.CustomNotificationTemplate = msgTemplate;
            _notice.CustomNotificationDuration = TimeSpan.FromSeconds(2);
            _notice.CustomNotificationPosition = NotificationPosition.BottomRight;
            _notice.CustomNotificationVisibleMaxCount = 10;

            // Tries to create a shortcut registered under the same id and name set on the service
            // above.
            ShellHelper.TryCreateShortcut(_notice.ApplicationId, _notice.ApplicationName, null);
        }


        // 메시지 전달
        private void ShowMessage(string caption, string content)
        {
            var msgModel = new MessageModel();

            msgModel.Caption = caption;
            msgModel.Content = content;
            // The time line is stamped when the message is built, using the current culture's
            // default date format.
            msgModel.Time = string.Format("시각 : {0}", DateTime.Now);
            // ShowAsync is not awaited, so Init continues while the notification is displayed.
            _notice.CreateCustomNotification(msgModel).ShowAsync();
        }


        //기본 모니터에서 실행되고 있는지 또는 보조 모니터에서 실행되고 있는지 확인
        public bool IsPrimaryScreen(Window window)
        {
            // Gets the native handle so the WinForms Screen API can locate the monitor holding the
            // window.
            var hwnd = new System.Windows.Interop.WindowInteropHelper(window).Handle;
            var currentScreen = System.Windows.Forms.Screen.FromHandle(hwnd);

            if (currentScreen.Primary)
            {
                // running on primary screen…
                return true;
            }
            return false;
        }


        private void ThemedWindow_Loaded(object sender, RoutedEventArgs e)
        {

            // 네트워크 주소 변경 이벤트 등록
            NetworkChange.NetworkAddressChanged += AddressChangedCallback;
        }


        // 창이 닫히면 네트워크 주소 변경 이벤트 해제
        private void ThemedWindow_Closed(object sender, EventArgs e)
        {
            // Removing the handler here keeps the static event from calling back into a closed
            // window.
            NetworkChange.NetworkAddressChanged -= AddressChangedCallback;
        }

        // 네트워크 주소가 바뀌고 네트워크를 사용할 수 있으면 Account 화면으로 이동한다. 
        private void AddressChangedCallback(object sender, EventArgs e)
        {
            // Unsubscribes before anything else, so this handler acts at most once; when the
            // network is unavailable it simply stops listening.
            NetworkChange.NetworkAddressChanged -= AddressChangedCallback;
            if (NetworkInterface.GetIsNetworkAvailable())
            {
                // The network event does not arrive on the UI thread, so window work is marshalled
                // through the dispatcher.
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    Account account = new Account();
                    account.Show();
                    // Closes every open window whose title differs from the caption string, then
                    // this window itself.
                    foreach (Window w in Application.Current.Windows)
                    {
                        if (w.Title != "하이버프인터뷰 매니저")
                        {
                            w.Close();
                        }
                    }
                    this.Close();
                }));
            }
        }

        private void btnManagerMenu_Click(object sender, ItemClickEventArgs e)
        {

            // Each menu handler clears the grid first, so only one view is hosted at a time and
            // every click builds a fresh instance.
            gridMain.Children.Clear();

            InterviewSchool.Student.Form.SchoolList form = new InterviewSchool.Student.Form.SchoolList();
            gridMain.Children.Add(form);

        }

        private void btnStudentRegister_Click(object sender, ItemClickEventArgs e)
        {
            gridMain.Children.Clear();

            RegisterList form = new RegisterList();
            gridMain.Children.Add(form);
        }

        private void btnStduentInterview_Click(object sender, ItemClickEventArgs e)
        {
            gridMain.Children.Clear();

            ValreVio.Student.Form.InterviewList form = new Student.Form.InterviewList();
            gridMain.Children.Add(form);
        }


        private void btnRequestApplicant_Click(object sender, ItemClickEventArgs e)
        {
            gridMain.Children.Clear();
            // 인터뷰 대기자 보내는 화면
            ListDirect form = new ListDirect(new List<Applicant.Applicant>());
            gridMain.Children.Add(form);
        }

        private void btnInterviewList_Click(object sender, ItemClickEventArgs e)
        {
            gridMain.Children.Clear();


            ValreVio.Applicant.Form.InterviewList form = new Applicant.Form.InterviewList();
            gridMain.Children.Add(form);
        }

        private void btnCreateInterview_Click(object sender, ItemClickEventArgs e)
        {
            // Opened modally with no owner set, unlike the Modify dialog below.
            Add window = new Add();
            window.ShowDialog();
        }

        private void btnManageInterview_Click(object sender, ItemClickEventArgs e)
        {
            Modify window = new Modify();
            window.Owner = this;
            window.ShowDialog();
        }

        private void btnLogDown_Click(object sender, ItemClickEventArgs e)
        {
            SqlHelper helper = SqlHelper.GetInstance();
            // The company id is escaped before being placed inside the quoted literal.
            string sql = "select m_id as 'ID', date as 'Login', logout_date as 'Logout' from  login_log where c_idx='" + MySql.Data.MySqlClient.MySqlHelper.EscapeString(Data.CompanyID ?? "") + "'";
            DataTable dtResults = helper.ExecuteDataTable(sql);

            // A null or empty result shows a notice and stops before any file is created.
            if (dtResults == null || dtResults.Rows.Count == 0)
            {
                MessageBox.Show("로그인 데이터가 없습니다. ", "하이버프인터뷰 매니저");
                return;
            }

            foreach (DataRow dr in dtResults.Rows)
            {
                // A database NULL reads as an empty string through ToString, so missing login or
                // logout times are left unchanged; filled ones become e.g. "2023/05/01 09:30".
                if (dr["Login"] != null && dr["Login"].ToString() != "")
                {
                    DateTime datetime = DateTime.Parse(dr["Login"].ToString());
                    dr["Login"] = datetime.ToString("yyyy/MM/dd HH:mm");
                }
                if (dr["Logout"] != null && dr["Logout"].ToString() != "")
                {
                    DateTime datetime = DateTime.Parse(dr["Logout"].ToString());
                    dr["Logout"] = datetime.ToString("yyyy/MM/dd HH:mm");
                }
            }


            // The file goes to Resume\Log under the program folder, named with today's date;
            // FileMode.Create overwrites an export made earlier the same day, and a missing folder
            // throws into the catch below.
            string resualts_path = AppDomain.CurrentDomain.BaseDirectory + "Resume\\Log";
            string time = System.DateTime.Today.ToString("yyyyMMdd");
            string strFilePath = resualts_path + "\\로그인기록_" + time + ".csv";
            try
            {


                // 파일 생성
                FileStream fileStream = new FileStream(strFilePath, FileMode.Create, FileAccess.Write);
                StreamWriter writer = new StreamWriter(fileStream, Encoding.UTF8);

                // 1 첫번쨰 헤더 라인 쓰기
                string line = string.Join(",", dtResults.Columns.Cast<object>());
                writer.WriteLine(line);

                // i : rows(2nd loop)
                foreach (DataRow dr in dtResults.Rows)
                {
                    // Each row's values are joined with commas as they are, in column order.
                    line = string.Join(",", dr.ItemArray);
                    writer.WriteLine(line);
                }

                // The writer is closed before the process starts so the data is flushed to disk
                // before the file is opened.
                writer.Close();
                fileStream.Close();

                Process p = new Process();
                // With UseShellExecute the path is opened by the application associated with .csv
                // files.
                p.StartInfo = new ProcessStartInfo(strFilePath)
                {
                    UseShellExecute = true //UseShellExecute가 true 면 Verbs 속성을 사용할 수 있다. 
                };
                p.Start();
            }
            catch(System.Exception ex)
            {
                // Any failure while writing or opening the file shows a warning and writes the
                // exception text to the log through Util.
                ThemedMessageBox.Show(null, "하이버프인터뷰 매니저", "로그인 데이터다운로드에 실패하였습니다. 고객센터에 문의 부탁드립니다.", MessageBoxButton.OK, null, MessageBoxImage.Warning);
                Util hlpUtil = new Util();
                hlpUtil.LogWrite(ex.ToString());
            }

        }


        private void btnRegister_Click(object sender, ItemClickEventArgs e)
        {
            ValreVio.Login.Register pop = new ValreVio.Login.Register();
            // Owned by this window and shown modally, so the main window waits until the dialog
            // closes.
            pop.Owner = this;
            pop.ShowDialog();
        }

        private void btnHompage_Click(object sender, ItemClickEventArgs e)
        {
            // UseShellExecute makes the address open in the default browser.
            Process.Start(new ProcessStartInfo
            {
                FileName = "https://www.tallerex.com/interview.php",
                UseShellExecute = true
            });
        }

        // 로그아웃
        private void btnLogout_Click(object sender, ItemClickEventArgs e)
        {

            Util HlpUtil = new Util();
            // Logs the user out through Util before this window closes.
            HlpUtil.Logout();

            this.Close();
        }
    }

    /// <summary>
    /// Holds three string dependency properties, each defaulting to an empty string, which
    /// ShowMessage fills and the notification template displays.
    /// </summary>
    public class MessageModel : DependencyObject
    {

        public static readonly DependencyProperty CaptionProperty =
                DependencyProperty.Register("Caption", typeof(string), typeof(MessageModel), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(string), typeof(MessageModel), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty TimeProperty =
            DependencyProperty.Register("Time", typeof(string), typeof(MessageModel), new PropertyMetadata(string.Empty));


        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        public string Content
        {
            get { return (string)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public string Time
        {
            get { return (string)GetValue(TimeProperty); }
            set { SetValue(TimeProperty, value); }
        }
    }
}
