/*
 * Shows a company's interviewees in a grid and, when a row is clicked, loads that applicant's
 * resume PDF and A.I. report side by side. The constructor binds a new ApplicantModel, fills the
 * coupon counters, builds the toast service that ShowMessage needs, and sets grid grouping by
 * user. A click on a row's status text either answers a re-interview request, which updates rows
 * through both SqlHelper.GetInstanceNewApp and SqlHelper.GetInstance and then messages the
 * applicant, or marks the A.I. result as checked. Deleting removes applicants and final interviews
 * that no longer have applicants, then soft-deletes the linked suggestion rows. After each data
 * change the DataContext is replaced with a new ApplicantModel so the grid reloads.
 */
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.DocumentViewer;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.PdfViewer;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValreVio.Applicant.Form
{
    /// <summary>
    /// InterviewList.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class InterviewList : UserControl
    {
        /// <summary>
        /// Set once by SetNotification from the constructor; ShowMessage dereferences it, so
        /// SetNotification must run before any success message is shown.
        /// </summary>
        NotificationService _notice;

        public InterviewList()
        {
            InitializeComponent();
            this.DataContext = new ApplicantModel();

            GetCouponData();

            SetNotification();

            // The manager account groups rows by institution and not by interview title; every
            // other user groups by interview title only. A GroupIndex of -1 removes a column from
            // grouping.
            if (Data.UserID == "manager")
            {
                this.tabFilterName.Header = "기관";

                this.schoolNameColumn.Visible = true;
                this.gridList.Columns["schoolNameColumn"].GroupIndex = 0;

                this.gridList.Columns["interviewTitle"].GroupIndex = -1;
            }
            else
            {
                this.gridList.Columns["schoolNameColumn"].GroupIndex = -1;

                this.gridList.Columns["interviewTitle"].GroupIndex = 0;
            }
        }

        /// <summary>
        /// Convert.ToString turns null into an empty string, and the result is escaped for MySQL
        /// because every query below puts values inside single-quoted literals.
        /// </summary>
        private static string Escape(object value)
        {
            return MySql.Data.MySqlClient.MySqlHelper.EscapeString(Convert.ToString(value));
        }

        void SetNotification()
        {
            this._notice = new NotificationService();
            // FindResource throws if the key is missing, and the "as" cast yields null if the
            // resource is not a DataTemplate.
            DataTemplate mesageTemplate = FindResource("MessageTemplate") as DataTemplate;
            _notice.ApplicationId = "TallerexInterview";
            _notice.ApplicationName = "TallerexInterview";
            _notice.UseWin8NotificationsIfAvailable = true;
            _notice.CreateApplicationShortcut = true;
            _notice.CustomNotificationTemplate = mesageTemplate;
            _notice.CustomNotificationDuration = TimeSpan.FromSeconds(2);
            _notice.CustomNotificationPosition = NotificationPosition.TopRight;
            _notice.CustomNotificationVisibleMaxCount = 10;

            // Creates the shortcut under the same id and name that were just set on the service,
            // so both refer to one application identity.
            DevExpress.Data.ShellHelper.TryCreateShortcut(_notice.ApplicationId, _notice.ApplicationName, null);
        }

        /// <summary>
        /// Each ExecuteReader call returns one value as text: first the purchased coupon count,
        /// then the used count. An empty total means no coupon row was found, so both labels show
        /// the unlimited text. An empty used count leaves the remaining count equal to the total.
        /// </summary>
        private void GetCouponData()
        {
            SqlHelper helper = SqlHelper.GetInstance();
            string query = "select coupon.cp_cnt as cnt " +
                " from company JOIN " +
                " coupon on company.c_serial_number = coupon.cp_serial_number where company.c_idx = '"+ Escape(Data.CompanyID) + "'";

            // 총 결제 발급수.
            string totalCnt = helper.ExecuteReader(query);

            query =
                "select c_cp_use_cnt " +
                " from company where c_idx = '" + Escape(Data.CompanyID) + "'";

            // 사용된 수.
            string useCnt = helper.ExecuteReader(query);

            if (totalCnt != "")
            {
                this.txtTotalCnt.Text = totalCnt;

                if (useCnt != "")
                {
                    // Example: a total of "30" and a used count of "12" give a remaining count of
                    // 18; non-numeric text makes Convert.ToInt32 throw.
                    int rest = Convert.ToInt32(totalCnt) - Convert.ToInt32(useCnt);

                    this.txtRestCnt.Text = rest.ToString();
                }
                else
                {
                    this.txtRestCnt.Text = totalCnt;
                }
            }
            else
            {
                this.txtTotalCnt.Text = "무제한";
                this.txtRestCnt.Text = "무제한";
            }
        }

        private void view_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The cast below requires the grid's items to be Interviewee.
            if (this.gridList.CurrentItem == null) return;

            Interviewee interviewee = (Interviewee)this.gridList.CurrentItem;

            GetAllReport(interviewee);
        }

        /// <summary>
        /// A local file at Util.GetFilePath(fileName) + fileName is opened first. Otherwise the
        /// ResumeServer config value + apIdx + ".pdf" is probed with a blocking request of up to 15
        /// seconds before the URI goes to the viewer. An empty file name or a failed probe hides
        /// the viewer and shows txtMessage.
        /// </summary>
        private void GetResumeReport(string fileName, Interviewee interviewee)
        {
            if (!string.IsNullOrEmpty(fileName))
            {
                this.pdfResume.Visibility = Visibility.Visible;
                this.txtMessage.Visibility = Visibility.Hidden;

                Util util = new Util();

                string filePath = util.GetFilePath(fileName);

                // The two strings are joined without a separator, so the returned path must
                // already end with one.
                filePath += fileName;

                FileInfo fileInfo = new FileInfo(filePath);

                if (fileInfo.Exists)
                {
                    pdfResume.OpenDocument(filePath);
                }
                else
                {
                    Uri resumeUri = new Uri(new Common().GetAppConigValue("ResumeServer") + interviewee.apIdx + ".pdf", UriKind.RelativeOrAbsolute);

                    // A relative result, such as from an empty config value, stops here and leaves
                    // the viewer visible with its previous document.
                    if (!resumeUri.IsAbsoluteUri)
                    {
                        MessageBox.Show("The Address URI must be absolute. For example, 'http://www.microsoft.com'");
                        return;
                    }

                    bool isValidPath = true;

                    WebRequest webRequest = WebRequest.Create(resumeUri);
                    webRequest.Timeout = 15000; // 15 second timeout 

                    try
                    {
                        // The response is only opened to test that the URI can be reached. Any
                        // exception, including the WebException thrown for an error status or a
                        // timeout, marks the path as invalid.
                        webRequest.GetResponse().Dispose();
                    }
                    catch (Exception)
                    {
                        isValidPath = false;
                    }

                    if (!isValidPath)
                    {
                        this.pdfResume.Visibility = Visibility.Hidden;
                        this.txtMessage.Visibility = Visibility.Visible;

                        return;
                    }

                    pdfResume.DocumentSource = resumeUri;
                }
                
                
            }
            else
            {
                this.pdfResume.Visibility = Visibility.Hidden;
                this.txtMessage.Visibility = Visibility.Visible;
            }
        }

        private void btnStatus_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Text is the status label and Tag is the applicant's ap_ai_result value. The pre-send
            // label does nothing.
            if (((TextBlock)e.OriginalSource).Text != null && ((TextBlock)e.OriginalSource).Tag != null && ((TextBlock)e.OriginalSource).Text != "발송전")
            {
                string aiResult = ((TextBlock)e.OriginalSource).Tag.ToString();

                // For a re-interview label, Tag has the form name/oldApIdx/ + marker + reason.
                // Example: "A/57/재응시요청/no sound" splits into "A/57/" and "no sound", which gives
                // name "A", oldAppIdx "57" and reason "no sound". This block does not return after
                // the dialog, so the check marking below also runs.
                if (((TextBlock)e.OriginalSource).Text == "재응시요청")
                {
                    if (!aiResult.Contains("재응시요청/"))
                    {
                        return;
                    }

                    string[] result = aiResult.Split("재응시요청/");

                    string name = result[0].Split('/')[0];
                    string oldAppIdx = result[0].Split('/')[1];

                    string reasonOfReInterview = result[1].Replace("재응시요청/", "").Trim();

                    string msgText = name + "님이 " +
                                        "\r\n [" + reasonOfReInterview + "] 의 사유로 " +
                                        "\r\n재응시 요청을 하였습니다.\r\n" +
                                        name + "님의 재응시 요청을 수락하시겠습니까?";

                    // Yes accepts and No declines; Cancel leaves both stores unchanged.
                    MessageBoxResult mbResult =
                        ThemedMessageBox.Show(title: "cylerio 인터뷰",
                                 text: msgText,
                                 messageBoxButtons: System.Windows.MessageBoxButton.YesNoCancel,
                                 image: MessageBoxImage.Question);
                    if (mbResult == MessageBoxResult.Yes)
                    {
                        ReRequestInterview(oldAppIdx, name, true);
                    }
                    else if (mbResult == MessageBoxResult.No)
                    {
                        ReRequestInterview(oldAppIdx, name, false);
                    }
                }

                // Any label other than the view label marks the applicant as checked. It finds
                // ap_idx by an exact ap_ai_result match within the company, then sets
                // ap_ai_result_check to 1.
                if (((TextBlock)e.OriginalSource).Text != "보기")
                {
                    // ai_result_check = 확인 처리.
                    SqlHelper helper = SqlHelper.GetInstance();

                    string query = "select ap_idx from applicant where ap_ai_result = '" + Escape(aiResult) + "' and c_idx = '" + Escape(Data.CompanyID) + "'";
                    string idx = helper.ExecuteReader(query);

                    query =
                        "update applicant set ap_ai_result_check = 1 where ap_idx ='" + Escape(idx) + "'";

                    helper.ExecuteNonQuery(query);
                }
            }
        }

        /// <summary>
        /// idx is the old applicant's ap_idx. If the NewApp store has no matching suggestion row,
        /// the method returns with no message. Declining sets the again-request to answered with
        /// state N, then resets the applicant to pre-send with a refused status. Accepting resets
        /// app_iv_stat and sets the request to Y in one batch, sets the status to an A.I. interview
        /// request, moves the final interview end one day later and sends the interview message.
        /// Every update must report at least one affected row, or the failure box is shown.
        /// </summary>
        private void ReRequestInterview(string idx, string name, bool isYes)
        {
            bool isSucceeded = false;
            SqlHelper helper = SqlHelper.GetInstanceNewApp(true);

            string queryOld = "select app_idx, idx from iv_company_suggest_applicant where old_ap_idx='" + Escape(idx) + "' ";

            DataTable dtOld = helper.ExecuteDataTable(queryOld);

            if (dtOld == null || dtOld.Rows.Count <= 0) return;

            var applierIdx = dtOld.Rows[0]["app_idx"].ToString();

            var suggestApplicantIdx = dtOld.Rows[0]["idx"].ToString();

            if (!isYes)
            {
                // config_again_request에 재요청상태 ag_req_stat을 N
                string updateQuery = "update config_again_request set ag_req_stat='N', ag_req_com ='Y' where sug_app_idx='" + Escape(suggestApplicantIdx) + "'";
                if (helper.ExecuteNonQuery(updateQuery) > 0)
                {
                    // The applicant table is updated through GetInstance, while the suggestion
                    // tables above go through the NewApp helper.
                    helper = SqlHelper.GetInstance();

                    if (helper.ExecuteNonQuery("update applicant set ap_ai_result ='발송전', ap_status='재응시요청거절' where ap_idx='" + Escape(idx) + "'") > 0)
                    {
                        isSucceeded = true;
                        this.DataContext = new ApplicantModel();
                    }
                }
                else
                {
                    isSucceeded = false;
                }
            }
            else
            {
                string updateQuery =
                    @"update iv_applier set app_iv_stat=0 where idx='" + Escape(applierIdx) + "';" +
                    @"  update config_again_request set ag_req_com ='Y' , ag_req_stat='Y' where sug_app_idx='" + Escape(suggestApplicantIdx) + "'";

                if (helper.ExecuteNonQuery(updateQuery) > 0)
                {
                    helper = SqlHelper.GetInstance();

                    if (helper.ExecuteNonQuery("update applicant set ap_ai_result ='발송전', ap_status='A.I. 면접 요청' where ap_idx='" + Escape(idx) + "'") > 0)
                    {
                        string fEndQuery = "select f.f_idx as f_idx , f.f_end_date  as f_end_date  from final_interview as f join applicant  as a on a.f_idx = f.f_idx where a.ap_idx = '" + Escape(idx) + "'";
                        var fInterview = helper.ExecuteDataTable(fEndQuery);

                        // The end date is moved only when the join returns exactly one final
                        // interview; zero or several rows leave it as it is, and the accept still
                        // counts as a success.
                        if (fInterview != null && fInterview.Rows.Count == 1)
                        {
                            string finalInterviewIdx = fInterview.Rows[0]["f_idx"].ToString();

                            DateTime endDate;

                            if (DateTime.TryParse(fInterview.Rows[0]["f_end_date"].ToString(), out endDate))

                            {
                                endDate = Convert.ToDateTime(fInterview.Rows[0]["f_end_date"]);

                                // Example: an end of day N at 18:00 becomes day N+1 at 18:00,
                                // which is written back in the yyyy-MM-dd HH:mm:ss form.
                                endDate = endDate.AddDays(1);

                                var endtime = endDate.ToString("yyyy-MM-dd HH:mm:ss");

                                helper.ExecuteNonQuery("update final_interview set f_end_date ='" + endtime + "' where f_idx='" + Escape(finalInterviewIdx) + " '");
                            }
                        }

                        Util util = new Util();

                        util.SendInterviewMessage(idx);

                        isSucceeded = true;
                        this.DataContext = new ApplicantModel();
                    }
                    else
                    {
                        isSucceeded = false;
                    }
                }
                else
                {
                    isSucceeded = false;
                }
            }


            // Success shows a toast that depends on the answer; any failure shows a modal message
            // box.
            if (isSucceeded && isYes)
            {
                ShowMessage("하이버프인터뷰 매니저", name + "님에게 \r\n하이버프인터뷰 A.I.면접을\r\n요청하였습니다.");
            }
            else if (isSucceeded && !isYes)
            {
                ShowMessage("하이버프인터뷰 매니저", name + "님에게 \r\n하이버프인터뷰 A.I.면접 재요청을 \r\n거절하였습니다.");
            }
            else
            {
                string msgText = "죄송합니다. 인터뷰 전송에 실패하였습니다. 고객센터로 문의해주시겠습니까? ";

                ThemedMessageBox.Show(title: "하이버프인터뷰 매니저",
                                 text: msgText,
                                 messageBoxButtons: System.Windows.MessageBoxButton.OK,
                                 image: MessageBoxImage.Information);
            }
        }

        void ShowMessage(string caption, string content)
        {
            MessageModel message = new MessageModel();
            message.Caption = caption;
            message.Content = content;
            message.Time = string.Format("시각 : {0}", DateTime.Now);

            // ShowAsync is not awaited, so the caller continues while the toast is displayed.
            this._notice.CreateCustomNotification(message).ShowAsync();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // After Yes, the first pass uses GetInstance. For each selected applicant it reads
            // f_idx, deletes the applicant row scoped to the company, and deletes the final
            // interview when no applicant of the company still refers to it. The second pass
            // soft-deletes the linked NewApp rows.
            if (ThemedMessageBox.Show(title: "하이버프인터뷰 매니저",
                                 text: "지원자를 삭제하시겠어요?",
                                 messageBoxButtons: System.Windows.MessageBoxButton.YesNo,
                                 image: MessageBoxImage.Question) == MessageBoxResult.Yes)

            {
                // Counted before the reload at the end, which replaces the grid's data.
                int cnt = this.gridList.SelectedItems.Count;

                SqlHelper helper = SqlHelper.GetInstance();

                foreach (object item in this.gridList.SelectedItems)
                {
                    string idx = ((Interviewee)item).apIdx;
                    string query = "select f_idx from applicant where ap_idx = '" + Escape(idx) + "' and c_idx = '" + Escape(Data.CompanyID) + "'";
                    string finalInterviewIdx = helper.ExecuteReader(query);

                    if (helper.ExecuteNonQuery("delete from applicant  where ap_idx ='" + Escape(idx) + "' and c_idx = '" + Escape(Data.CompanyID) + "'") > 0)
                    {
                        // A count of 0 means the deleted applicant was the last one on that final
                        // interview.
                        if (helper.ExecuteScalar("select count(*) from applicant  where f_idx = '" + Escape(finalInterviewIdx) + "' and c_idx = '" + Escape(Data.CompanyID) + "'") == 0)
                        {
                            helper.ExecuteNonQuery("delete from final_interview  where f_idx = '" + Escape(finalInterviewIdx) + "' and c_idx = '" + Escape(Data.CompanyID) + "'");
                        }
                    }

                }

                helper = SqlHelper.GetInstanceNewApp(true);

                // SelectedItems still holds the same selection here because the DataContext is
                // replaced only after both passes.
                foreach (object applicant in this.gridList.SelectedItems)
                {
                    string applicantId = ((Interviewee)applicant).apIdx;

                    // iv_company_suggest_applicant -> applicant 테이블 외래키 연관성있음.
                    // applicant.ap_idx = iv_company_suggest_applicant.old_ap_idx

                    string queryOld = "SELECT sug_idx,idx  FROM iv_company_suggest_applicant WHERE old_ap_idx = '" + Escape(applicantId) + "'";

                    DataTable dtOld = helper.ExecuteDataTable(queryOld);

                    if (dtOld != null && dtOld.Rows.Count > 0)
                    {
                        string suggestIdx = dtOld.Rows[0]["sug_idx"].ToString();
                        string suggestApplicantIdx = dtOld.Rows[0]["idx"].ToString();

                        // iv_company_suggest_applicant.delyn = Y -> iv_company.suggest.delyn = Y 연관있음.
                        helper.ExecuteNonQuery("UPDATE iv_company_suggest_applicant SET delyn = 'Y', sug_app_del_date = NOW() WHERE old_ap_idx = '" + Escape(applicantId) + "'");

                        helper.ExecuteNonQuery("UPDATE iv_company_suggest SET delyn = 'Y' WHERE idx = '" + Escape(suggestIdx) + "'");

                        // config_again_request.delyn = Y;
                        helper.ExecuteNonQuery("UPDATE config_again_request SET delyn = 'Y', ag_req_mode_date = NOW() WHERE sug_app_idx = '" + Escape(suggestApplicantIdx) + "'");
                    }
                }

                this.DataContext = new ApplicantModel();

                ShowMessage("하이버프인터뷰 매니저", cnt.ToString() + "명의 지원자가 삭제되었습니다.");
            }
        }

        private void tabFilter_SelectionChanging(object sender, TabControlSelectionChangingEventArgs e)
        {
            // The event can be raised while InitializeComponent runs, before gridList is assigned.
            if (this.gridList == null) return;

            this.gridList.FilterString = String.Empty;
        }

        private void webReport_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            webReport.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;

            webReport.CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = false;// F5 새로고침, ctl + f 검색 .
        }



        void GetAllReport(Interviewee interviewee)
        {
            // The resume is loaded first; its URL probe can block for up to 15 seconds before the
            // report is loaded.
            GetResumeReport(interviewee.fileName, interviewee);
            GetAIReport(interviewee.ai_result);
        }
        private void GetAIReport(string result)
        {
            string processName = System.Diagnostics.Process.GetCurrentProcess().ProcessName + ".exe";

            // OpenSubKey returns null when the key does not exist, so the value is written only
            // when the key is already there.
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION", true))
            {
                key?.SetValue(processName, 0x2AF9, Microsoft.Win32.RegistryValueKind.DWord);
            }

            string reportUrl;
            // A null result, the pre-send label or a re-interview marker loads a fixed placeholder
            // page; any other result is used as the report URL itself.
            if (result == null || result == "발송전" || result.Contains("재응시요청/"))
            {
                reportUrl = "https://api.tallerex.com/interview/20/null_resume.php";
            }
            else
            {
                reportUrl = result;
            }

            Uri reportUri = new Uri(reportUrl, UriKind.RelativeOrAbsolute);

            // Visibility is reset on every call, so a hidden state from a previous row does not
            // carry over.
            this.webReport.Visibility = Visibility.Visible;
            this.txtMessageReport.Visibility = Visibility.Hidden;

            // The cannot-analyze text is not an absolute URI, so after this message the method
            // returns below without navigating.
            if (result == "분석불가")
            {
                this.webReport.Visibility = Visibility.Hidden;
                this.txtMessageReport.Visibility = Visibility.Visible;
                this.txtMessageReport.Text = "A.I 리포트가 분석 불가입니다. 재응시 요청을 기다리거나 새로 인터뷰를 보내보세요";
            }

            if (!reportUri.IsAbsoluteUri)
            {
                return;
            }
            else
            {
                webReport.Source = reportUri;
            }

        }
    }
}
