/*
 * Lists directly entered applicants in a DevExpress grid, previews the chosen applicant's PDF
 * resume, and lets the user add, edit, delete and bulk-import applicants from an Excel sheet.
 * BindData is the one reload path: it queries applicant_direct joined to member, refills the
 * shared _apList in place and binds the grid to the same PersonalInfo objects. Each confirmed add,
 * edit or delete, and every finished import, reloads through it. Selection changes write
 * isSelected flags onto those shared objects, and Request counts the flags to choose the next
 * view. The Excel import runs on a BackgroundWorker: ReadExcel validates the sheet,
 * ImportExcelFile checks for duplicates and inserts the rows, and the completion handler reloads
 * the grid.
 */
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;

using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;


using ValreVio.Applicant;
using DevExpress.Data;
using DevExpress.Docs;
using DevExpress.Office;
using DevExpress.Spreadsheet;
using DevExpress.Xpf.WindowsUI;
using System.Text.RegularExpressions;
using ValreVio.Applicant.Form;
using WaitIndicator = Interview.Default.WaitIndicator;

namespace ValreVio.Direct.Form
{
    /// <summary>
    /// ListDirect.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ListDirect : UserControl
    {
        /// <summary>
        /// Serves as the control's DataContext. Its IsWaitIndicatorVisible flag is turned on when
        /// an upload starts and off when the worker completes.
        /// </summary>
        WaitIndicator _wait;
        /// <summary>
        /// Built by SetNotification in the constructor. ShowMessage depends on it, so
        /// SetNotification must run before any message is shown.
        /// </summary>
        private NotificationService _notice;
        /// <summary>
        /// A new worker is created for each upload, so handlers from an earlier upload stay
        /// attached to the earlier instance.
        /// </summary>
        private BackgroundWorker _wkJob;
        /// <summary>
        /// The caller's list. BindData clears and refills this same instance, and Request passes it
        /// on, so the caller and the next view see the rows the grid shows.
        /// </summary>
        List<Applicant.Applicant> _apList = null;
        /// <summary>
        /// Order matters here. InitializeComponent creates the named controls, BindData fills
        /// _apList, and only then can the first row's resume be previewed.
        /// </summary>
        public ListDirect(List<Applicant.Applicant> apList)
        {

            this.InitializeComponent();
            this._apList = apList;
            this._wait = new WaitIndicator();
            this.DataContext = this._wait;
            // The resume layout panel starts hidden.
            this.dockManager.DockController.Hide(this.layoutResume);
            SetNotification();
            BindData();
            // After BindData this list holds the query result ordered by ap_idx descending, so the
            // preview shows the newest applicant.
            if (_apList != null)
            {
                if (_apList.Count > 0)
                {
                    GetResumeReport(_apList[0].personalInfo);
                }
            }
            // An empty SchoolCode is the all-companies mode, which matches BindData's m_level
            // filter. In this mode the member-name column is shown, rows are grouped by it, and
            // all groups are expanded.
            if (Data.SchoolCode == "")
            {
                this.schoolNameColumn.Visible = true;
                this.gridList.Columns["schoolNameColumn"].GroupIndex = 0;
                this.gridList.AutoExpandAllGroups = true;
            }
        }
        /// <summary>
        /// Configures the notification service that ShowMessage uses: the "MessageTemplate"
        /// resource as the layout, 2 seconds on screen, the bottom-right corner, and at most 10
        /// notifications at once.
        /// </summary>
        private void SetNotification()
        {

            this._notice = new NotificationService();

            var dt = FindResource("MessageTemplate") as DataTemplate;

            _notice.ApplicationId = "TallerexInterview";
            _notice.ApplicationName = "TallerexInterview";

            _notice.UseWin8NotificationsIfAvailable = true;
            _notice.CreateApplicationShortcut = true;
            _notice.CustomNotificationTemplate = dt;
            _notice.CustomNotificationDuration = TimeSpan.FromSeconds(2);
            _notice.CustomNotificationPosition = DevExpress.Mvvm.UI.NotificationPosition.BottomRight;

            _notice.CustomNotificationVisibleMaxCount = 10;

            // Registers a shortcut for the same ApplicationId and ApplicationName that the service
            // was just given.
            ShellHelper.TryCreateShortcut(_notice.ApplicationId, _notice.ApplicationName);
        }

        /// <summary>
        /// Doubles backslashes, then single quotes, so a value can be placed inside a quoted SQL
        /// literal. For example, O'Neil becomes O''Neil and a\b becomes a\\b. Null is returned as
        /// null, and string concatenation then treats it as empty.
        /// </summary>
        private static string EscapeSql(string value)
        {
            if (value == null)
            {
                return value;
            }
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Shows one applicant's resume in the PDF viewer. It tries the stored file name first,
        /// then a name suffixed with an ap_idx from the database, and shows txtMessage when neither
        /// file exists.
        /// </summary>
        private void GetResumeReport(PersonalInfo pInfo)
        {
            // In SQL LIKE, '_' matches any single character, so name Kim and phone 0101234 give
            // '%Kim_0101234%'. This matches any file name containing Kim, one character, then
            // 0101234.
            string apIdxQuery = @"SELECT a.ap_idx from applicant_direct as d JOIN applicant as a on d.ap_name = a.ap_name WHERE a.ap_filename LIKE '%" + EscapeSql(pInfo.name) + "_" + EscapeSql(pInfo.phone) + "%'";
            // Both views are hidden first, so only the branch that finds a file makes one visible
            // again.
            this.txtMessage.Visibility = Visibility.Collapsed;
            this.pdfResume.Visibility = Visibility.Collapsed;
            if (pInfo != null)
            {

                Util util = new Util();
                string fileName = util.GetFilePath(pInfo.site) + pInfo.resumeFileName;
                // String concatenation never yields null, so this early return happens only when
                // both GetFilePath and resumeFileName give empty text. Both views then stay
                // hidden.
                if (fileName == null || fileName == "")
                {
                    return;
                }
                else
                {
                    FileInfo file = new FileInfo(fileName);
                    if (file.Exists == true)
                    {
                        this.pdfResume.OpenDocument(fileName);
                        this.pdfResume.Visibility = Visibility.Visible;

                    }
                    else
                    {
                        // The fallback suffix is the ap_idx returned by the join on name and file
                        // pattern. For example, path\x.pdf with suffix 42 becomes path\x_42.pdf.
                        // The rewritten name is used only when the suffix is non-empty and the
                        // file exists.
                        string suffix = SqlHelper.GetInstance().ExecuteReader(apIdxQuery);
                        // Replace changes every ".pdf" in the path, not only the extension. A name
                        // without ".pdf" stays unchanged.
                        fileName = fileName.Replace(".pdf", "_" + suffix + ".pdf");
                        FileInfo suffixedFile = new FileInfo(fileName);
                        if (!string.IsNullOrEmpty(suffix) && suffixedFile.Exists == true)
                        {
                            this.pdfResume.OpenDocument(fileName);
                            this.pdfResume.Visibility = Visibility.Visible;

                            return;
                        }
                        // Reached when neither the plain file nor a suffixed file can be opened.
                        this.txtMessage.Visibility = Visibility.Visible;
                    }

                }

            }
        }
        /// <summary>
        /// Reloads the grid. It runs one of two queries depending on SchoolCode, turns each row
        /// into an Applicant with a PersonalInfo, appends it to _apList and binds the grid to the
        /// PersonalInfo objects.
        /// </summary>
        private void BindData()
        {
            if (_apList != null)
            {
                _apList.Clear();
            }
            SqlHelper sqlhelper = SqlHelper.GetInstance();

            var sql = "";
            // Empty SchoolCode loads every row whose member has m_level 1. Otherwise only rows of
            // Data.CompanyID are loaded. Both queries order by ap_idx descending.
            if (Data.SchoolCode == "")
            {
                sql = "select ap_idx as idx, " +
                          "ap_resume as resume, " +
                          "ap_site as site, " +
                          "ap_title as title, " +
                          "ap_name as name, " +
                          "ap_phone as phone, " +
                          "ap_age as age, " +
                          "ap_gender as gender, " +
                          "ap_career as career, " +
                          "ap_address as address, " +
                          "ap_education as education, " +

                          "ap_major as major," +
                          "ap_school as school, " +
                          "ap_hope_salary as salary, " +
                          "date, ap_status as status, " +
                          "date as registerdate , " +
                          "m.m_name from applicant_direct as ad join member as m on ad.c_idx = m.c_idx where m.m_level = 1 order by ap_idx desc";
            }
            else
            {
                sql = "select ap_idx as idx, " +
                                "ap_resume as resume, " +
                                "ap_site as site, " +
                                "ap_title as title, " +
                                "ap_name as name, " +
                                "ap_phone as phone, " +
                                "ap_age as age, " +
                                "ap_gender as gender, " +
                                "ap_career as career, " +
                                "ap_address as address, " +
                                "ap_education as education, " +

                                "ap_major as major," +
                                "ap_school as school, " +
                                "ap_hope_salary as salary, " +
                                "date, ap_status as status, " +
                                "date as registerdate , " +
                                "m.m_name from applicant_direct as ad join member as m on ad.c_idx = m.c_idx where ad.c_idx = " + Data.CompanyID + " order by ap_idx desc";
            }
            DataTable dt = sqlhelper.ExecuteDataTable(sql);

            // Adds extra columns to the table. Of these, the loop below writes only photo and
            // view; the grid itself is bound to PersonalInfo objects, not to this table.
            dt.Columns.Add("select");
            dt.Columns.Add("photo");
            dt.Columns.Add("filename");
            dt.Columns.Add("view");
            dt.Columns.Add("personalQuestion1");
            dt.Columns.Add("personalQuestion2");
            dt.Columns.Add("personalQuestion3");
            // With no rows the grid is unbound, and _apList stays empty because it was cleared at
            // the start.
            if (dt.Rows.Count <= 0)
            {

                this.gridList.ItemsSource = null;
                return;
            }
            Util util = new Util();
            string path = util.GetFilePath("직접입력");
            Applicant.Applicant applicant = null;
            foreach (DataRow r in dt.Rows)
            {
                applicant = new Applicant.Applicant();
                PersonalInfo personalInfo = new PersonalInfo();
                // Throws if date is empty or unparsable.
                personalInfo.applyDate = DateTime.Parse(r["date"].ToString()).ToString("yyyy/MM/dd HH:mm");
                personalInfo.idx = r["idx"].ToString();
                personalInfo.site = r["site"].ToString();
                personalInfo.name = r["name"].ToString();
                personalInfo.gender = r["gender"].ToString();
                personalInfo.phone = r["phone"].ToString();

                // An empty age becomes 0. Any other text goes through Convert.ToInt32, which
                // throws on non-numeric values.
                personalInfo.age = string.IsNullOrEmpty(r["age"].ToString()) ? 0 : Convert.ToInt32(r["age"].ToString());
                personalInfo.jobTitle = r["title"].ToString();
                personalInfo.hopeSalary = r["salary"].ToString();

                personalInfo.education = r["education"].ToString();
                personalInfo.schoolName = r["school"].ToString();
                // "3" gives career "3년" and intCareer 36. An empty value or "신입" is copied as is,
                // and intCareer keeps its default.
                if (r["career"].ToString() != "" && r["career"].ToString() != "신입")
                {
                    personalInfo.career = r["career"].ToString() + "년";
                    // 면접 요청은 경력을 개월 수(intCareer)로 보낸다.
                    personalInfo.intCareer = Convert.ToInt32(r["career"].ToString()) * 12;


                }
                else
                {
                    personalInfo.career = r["career"].ToString();
                }
                personalInfo.address = r["address"].ToString();
                personalInfo.schoolMajor = r["major"].ToString();
                personalInfo.status = r["status"].ToString();






                // "남" and "여" pick the matching icon path. Any other gender value leaves photo
                // null.
                if (personalInfo.gender == "남")
                {
                    personalInfo.photo = "/Images/Icon/man-large.png";
                }
                else if (personalInfo.gender == "여")
                {
                    personalInfo.photo = "/Images/Icon/woman-large.png";
                }
                else
                {
                    personalInfo.photo = null;
                }
                r["photo"] = personalInfo.photo;
                // view holds "보기" only when the resume column has a file name.
                personalInfo.view = String.IsNullOrEmpty(r["resume"].ToString()) ? "" : "보기";

                r["view"] = personalInfo.view;
                personalInfo.resumeFileName = r["resume"].ToString();

                personalInfo.applyDate = DateTime.Parse(r["date"].ToString()).ToString("yyyy/MM/dd HH:mm");
                personalInfo.status = r["status"].ToString();
                if ((string)r["gender"] == "남")
                {
                    personalInfo.photo = "/Images/Icon/man-large.png";
                    r["photo"] = "/Images/Icon/man-large.png";

                }
                else if ((string)r["gender"] == "여")
                {
                    personalInfo.photo = "/Images/Icon/woman-large.png";
                    r["photo"] = "/Images/Icon/woman-large.png";
                }
                else
                {
                    r["photo"] = null;
                }


                if (r["resume"] == null || r["resume"].ToString() == "")
                {
                    r["view"] = "";
                }
                else
                {
                    r["view"] = "보기";
                }
                personalInfo.view = r["view"].ToString();
                personalInfo.resumeFileName = r["resume"].ToString();

                // The member name is shown in the column used for grouping in all-companies mode.
                personalInfo.schoolNameColumn = r["m_name"].ToString();
                applicant.personalInfo = personalInfo;
                this._apList.Add(applicant);
            }

            // The bound list is new, but its items are the same PersonalInfo objects held in
            // _apList. isSelected flags set through the grid can therefore be read through
            // _apList.
            gridList.ItemsSource = this._apList.Select(ap => ap.personalInfo).ToList();

        }
        /// <summary>
        /// A double-click toggles the clicked row's selection.
        /// </summary>
        private void OnRowDoubleClick(object sender, DevExpress.Xpf.Grid.RowDoubleClickEventArgs e)
        {
            var rowHandle = e.HitInfo.RowHandle;
            if (this.gridList.GetSelectedRowHandles().Contains(rowHandle))
                this.gridList.UnselectItem(rowHandle);
            else
                this.gridList.SelectItem(rowHandle);
        }

        /// <summary>
        /// Opens the edit dialog for the current row. When the dialog returns true, the grid is
        /// reloaded and the user is notified.
        /// </summary>
        private void btnModify_Click(object sender, RoutedEventArgs e)
        {

            var pInfo = gridList.CurrentItem as PersonalInfo;

            if (pInfo != null)
            {
                if (new AddDirect(pInfo).ShowDialog() == true)
                {

                    BindData();
                    ShowMessage("cylerio 인터뷰", string.Format("{0}님의 정보가 수정되었습니다. ", pInfo.name));
                    // The reload creates new PersonalInfo objects that carry no earlier isSelected
                    // flag, so the interview button is disabled and greyed to match.
                    btnInterview.IsEnabled = false;
                    this.btnInterview.Background = new SolidColorBrush(Color.FromRgb(194, 194, 194));
                }
            }


        }
        /// <summary>
        /// Deletes each selected applicant after a Yes/No confirmation. A deleted row with a resume
        /// name also has its file removed. The notification reports the sum of affected rows.
        /// </summary>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (gridList.SelectedItems.Count > 0)
            {
                var msg = ThemedMessageBox.Show(null, "cylerio 인터뷰", "선택하신 지원자를 삭제 하시겠습니까?", MessageBoxButton.YesNo, null, MessageBoxImage.Question);

                if (msg == MessageBoxResult.Yes)
                {
                    var sel = gridList.SelectedItems.Cast<PersonalInfo>().ToList();
                    int cntDeleted = 0;

                    foreach (var s in sel)
                    {
                        // SqlHelper is a shared instance obtained through GetInstance.
                        SqlHelper sqlhelper = SqlHelper.GetInstance();

                        var idx = s.idx;
                        // The delete is limited to the current company, so in the all-companies
                        // view rows of other companies are not removed by this statement, and
                        // their resume files are kept and they are not counted as deleted.
                        var query = @"delete from  applicant_direct where ap_idx ='" + EscapeSql(idx) + "' and c_idx = '" + Data.CompanyID + "'";
                        var deleted = sqlhelper.ExecuteNonQuery(query);
                        cntDeleted += deleted;
                        string resumeDirPath = AppDomain.CurrentDomain.BaseDirectory + @"Resume\Direct";

                        string filePath = "";
                        // The file is touched only when the database delete affected a row and a
                        // resume name exists.
                        if (deleted > 0 && !string.IsNullOrEmpty(s.resumeFileName))
                        {
                            Util util = new Util();
                            string fName = util.GetFilePath(s.site);
                            filePath = util.GetFilePath(s.site) + s.resumeFileName;
                            try
                            {
                                // Releases the viewer's document first, so the preview does not
                                // hold the file that is about to be opened and deleted.
                                pdfResume.DocumentSource = null;

                                // Path.Combine returns filePath unchanged when filePath is rooted.
                                // When it is relative, the path is resolved under Resume\Direct.
                                var file = new FileInfo(Path.Combine(resumeDirPath, filePath));
                                // Opening with FileShare.None throws when another handle has the
                                // file open. The exception lands in the catch, which logs it and
                                // skips the delete for this applicant.
                                using (FileStream stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None))
                                {
                                    stream.Close();
                                }
                                if (new FileInfo(filePath).Exists == true)
                                {
                                    File.Delete(Path.Combine(resumeDirPath, filePath));
                                }
                                else
                                {
                                    // The message is shown once for each applicant whose file is
                                    // not found.
                                    ThemedMessageBox.Show("cylerio 인터뷰", "이력서를 찾을 수 없습니다.", MessageBoxButton.OK);

                                }
                            }
                            catch (Exception ex)
                            {
                                util.LogWrite(ex.ToString());
                            }
                        }
                    }

                    // The grid is reloaded once, after every selected row has been processed.
                    BindData();
                    ShowMessage("cylerio 인터뷰", string.Format("{0}명의 지원자 정보가 삭제되었습니다.", cntDeleted.ToString()));
                    btnInterview.IsEnabled = false;
                    this.btnInterview.Background = new SolidColorBrush(Color.FromRgb(194, 194, 194));
                }
                else
                {
                    // Choosing No marks the event handled and changes nothing.
                    e.Handled = true;
                    return;
                }
            }
            else
            {
                WinUIMessageBox.Show("삭제할 지원자를 선택해주세요");
            }
        }
        /// <summary>
        /// The notification always reports one added applicant when the dialog returns true.
        /// </summary>
        private void btnInsert_Click(object sender, RoutedEventArgs e)
        {
            if (new AddDirect().ShowDialog() == true)
            {

                BindData();
                ShowMessage("cylerio 인터뷰", "1명의 지원자 정보가 추가되었습니다.");
            }

        }
        private void OnRowMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            // A click that leaves no current row does nothing.
            if (gridList.CurrentItem == null)
            {
                return;
            }
            var pInfo = gridList.CurrentItem as PersonalInfo;
            var util = new Util();
            string fileName = pInfo.resumeFileName;
            fileName = util.CheckFileName(fileName);
            // The preview follows whichever row is current after the click.
            GetResumeReport(pInfo);
        }

        /// <summary>
        /// Rebuilds the isSelected flags from the grid selection and enables the interview button
        /// only when something is selected.
        /// </summary>
        private void gridControl_SelectionChanged(object sender, DevExpress.Xpf.Grid.GridSelectionChangedEventArgs e)
        {
            var sel = gridList.CurrentItem as PersonalInfo;


            // Flags are cleared on every applicant first, so rows that were deselected lose their
            // flag.
            _apList.ForEach(c => c.personalInfo.isSelected = false);

            // The Select sets isSelected as a side effect. The final ToList forces it to run;
            // without that call no flag would be set.
            var selApList = gridList.SelectedItems.Cast<PersonalInfo>().ToList().Select(c => { c.isSelected = true; return c; }).ToList();

            if (selApList.Count == 0)
            {
                btnInterview.IsEnabled = false;
                // No selection makes the button grey and disabled. Any selection enables it and
                // gives it a different colour.
                this.btnInterview.Background = new SolidColorBrush(Color.FromRgb(194, 194, 194));
            }
            else
            {
                btnInterview.IsEnabled = true;
                this.btnInterview.Background = new SolidColorBrush(Color.FromRgb(65, 150, 245));
            }

        }
        /// <summary>
        /// The import runs on a BackgroundWorker with the wait indicator shown. The completion
        /// handler reloads the grid and hides the indicator, whatever the import did, and shows the
        /// error if the import failed.
        /// </summary>
        private void btnUpload_Click(object sender, RoutedEventArgs e)
        {
            var ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Filter = "Excel 통합 문서|*.xlsx";

            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {

                _wait.IsWaitIndicatorVisible = true;

                var path = ofd.FileName;

                // The worker's DoWork runs off the UI thread. RunWorkerCompleted is raised back on
                // the thread that started the worker.
                _wkJob = new BackgroundWorker();
                _wkJob.WorkerReportsProgress = true;
                _wkJob.WorkerSupportsCancellation = true;

                _wkJob.DoWork += _wkJob_DoWork;
                _wkJob.RunWorkerCompleted += _wkJob_RunWorkerCompleted;

                // The chosen path reaches DoWork as e.Argument.
                _wkJob.RunWorkerAsync(path);




            }

        }
        /// <summary>
        /// Any exception thrown by the import is caught by the worker and handed to the completion
        /// handler in e.Error.
        /// </summary>
        private void _wkJob_DoWork(object sender, DoWorkEventArgs e)
        {
            this.ImportExcelFile(e.Argument.ToString());
        }
        private void _wkJob_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            BindData();
            _wait.IsWaitIndicatorVisible = false;
            if (e.Error != null)
            {
                ThemedMessageBox.Show("cylerio 인터뷰", "엑셀 파일을 가져오지 못했습니다.\n" + e.Error.Message, MessageBoxButton.OK);
            }
        }
        /// <summary>
        /// Imports validated sheet rows into applicant_direct. Every row is checked against the
        /// database before any insert, so one existing applicant stops the whole import with
        /// nothing written.
        /// </summary>
        private void ImportExcelFile(string path)
        {
            var title = "";
            var name = "";
            var phone = "";
            var age = "";
            var career = "";
            var gender = "";
            var hopeSalary = "";
            string address = "";
            string education = "";
            string school = "";
            string major = "";

            string resume = null;
            DataTable dt = ReadExcel(path);
            // A null table means ReadExcel found invalid cells or duplicate rows and has already
            // told the user.
            if (dt == null)
                return;

            //중복 체크
            foreach (DataRow r in dt.Rows)
            {
                // duplicateCheck returns false when a matching row exists. The first such row ends
                // the import.
                if (duplicateCheck(r["공고이름"].ToString().Trim(), r["이름"].ToString().Trim(), r["연락처"].ToString().Trim()) == false)
                {
                    MessageBox.Show(r["이름"].ToString().Trim() + "님이 해당 공고에 이미 등록되어 있습니다.", "cylerio 인터뷰");
                    return;
                }
            }

            foreach (DataRow r in dt.Rows)
            {
                title = r["공고이름"].ToString().Trim();
                name = r["이름"].ToString().Trim();
                phone = r["연락처"].ToString().Trim();
                age = r["나이"].ToString().Trim();
                gender = r["성별"].ToString().Trim();
                hopeSalary = r["희망연봉"].ToString().Trim();
                address = r["주소"].ToString().Trim();
                education = r["최종학력"].ToString().Trim();
                school = r["학교"].ToString().Trim();
                major = r["전공"].ToString().Trim();
                // Removing "년" turns "3년" into "3", the numeric form that BindData multiplies into
                // months.
                career = r["경력"].ToString().Trim().Replace("년", "");

                // resume is overwritten only by non-empty values. It is used below only when this
                // row's own resume cell is non-empty, so it then holds this row's path.
                if (r["이력서"].ToString() != "")
                {
                    resume = r["이력서"].ToString();
                }

                SqlHelper sqlhelper = SqlHelper.GetInstance();
                string sql = "";
                string resumefilename = "";

                if (r["이력서"].ToString() != "")
                {
                    // For title A, name B and phone 01012345678 the stored name is
                    // 직접입력_A_B_01012345678.pdf. GetResumeReport later searches for the name_phone
                    // part of such a name.
                    resumefilename = "직접입력_" + title + "_" + name + "_" + phone + ".pdf";
                }
                else
                {
                    resumefilename = "";
                }

                // Each row is stored with site "직접입력", status "발송전", the current local time and
                // the current company ID.
                sql = "insert into applicant_direct(ap_site, ap_title,ap_name,ap_phone,ap_age, ap_gender,ap_career, ap_major, ap_education," +
                      "ap_address, ap_hope_salary, ap_school, ap_status, ap_resume, date,  c_idx " +
                      " ) " +
                      " values ('직접입력', " +
                      "'" + EscapeSql(title) + "', " +
                      "'" + EscapeSql(name) + "'," +
                      "'" + EscapeSql(phone) + "'," +
                      "'" + EscapeSql(age) + "'," +
                      "'" + EscapeSql(gender) + "'," +
                      "'" + EscapeSql(career) + "'," +
                      "'" + EscapeSql(major) + "', " +
                      "'" + EscapeSql(education) + "', " +
                      "'" + EscapeSql(address) + "', " +
                      "'" + EscapeSql(hopeSalary) + "'," +
                      "'" + EscapeSql(school) + "'," +
                      "'발송전'," +
                      "'" + EscapeSql(resumefilename) + "'," +
                      "'" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "'," +
                      "'" + Data.CompanyID + "')";
                var result = sqlhelper.ExecuteNonQuery(sql);
                // The resume is copied only after the insert affected a row.
                if (result > 0 && r["이력서"].ToString() != "")
                {

                    Saveresume(resume, resumefilename);
                }

            }



        }
        /// <summary>
        /// Validates the first worksheet and returns its rows as a table. Invalid cells get a red
        /// border; if any are marked, the workbook is saved over the file, opened with its default
        /// program, and null is returned.
        /// </summary>
        public DataTable ReadExcel(string filePath)
        {
            using Workbook workbook = new Workbook();
            workbook.LoadDocument(filePath, DocumentFormat.Xlsx);
            Worksheet worksheet = workbook.Worksheets[0];

            // Data rows start at zero-based row 2; the first two rows are not read. The data
            // range's RowCount is the exclusive upper bound.
            int rowCount = worksheet.GetDataRange().RowCount;
            // Borders are reset on 14 columns, but only columns 0 to 11 are validated and read.
            int columnCount = 14;
            int cntExcel = 0;
            for (int i = 2; i < rowCount; i++)
            {
                for (int j = 0; j < columnCount; j++)
                {
                    // Old borders are removed first, so marks from an earlier failed run disappear
                    // from cells that now pass.
                    worksheet.Cells[i, j].Formatting.Borders.RemoveBorders();
                    // Columns 0 to 2 (title, name, phone) are required. An empty value there is
                    // marked.
                    if (j == 0 || j == 1 || j == 2)
                    {
                        if (worksheet.Cells[i, j].Value.ToString() == "")
                        {
                            worksheet.Cells[i, j].Formatting.Borders.SetOutsideBorders(System.Drawing.Color.Red, DevExpress.Spreadsheet.BorderLineStyle.Thin);
                            cntExcel++;
                        }
                    }
                    // The length and format rules below apply only to non-empty cells, so optional
                    // columns may be left blank.
                    if (worksheet.Cells[i, j].Value.ToString() != "")
                    {

                        string value = worksheet.Cells[i, j].Value.ToString();
                        if (j == 0)
                        {
                            if (value.Length < 0 || value.Length > 20)
                            {
                                worksheet.Cells[i, j].Formatting.Borders.SetOutsideBorders(System.Drawing.Color.Red, DevExpress.Spreadsheet.BorderLineStyle.Thin);
                                cntExcel++;
                            }
                        }
                        if (j == 1)
                        {
                            if (value.Length > 10)
                            {
                                worksheet.Cells[i, j].Formatting.Borders.SetOutsideBorders(System.Drawing.Color.Red, DevExpress.Spreadsheet.BorderLineStyle.Thin);
                                cntExcel++;
                            }
                        }
                        if (j == 2)
                        {
                            // The phone column must pass IsValidPhone. A number written with
                            // dashes, such as 010-1234-5678, has 13 characters and is marked.
                            if (IsValidPhone(value) == false)
                            {
                                worksheet.Cells[i, j].Formatting.Borders.SetOutsideBorders(System.Drawing.Color.Red, DevExpress.Spreadsheet.BorderLineStyle.Thin);
                                cntExcel++;
                            }
                        }
                        if (j == 3)
                        {
                            if (value.Length > 3)
                            {
                                worksheet.Cells[i, j].Formatting.Borders.SetOutsideBorders(System.Drawing.Color.Red, DevExpress.Spreadsheet.BorderLineStyle.Thin);
                                cntExcel++;
                            }
                        }
                        if (j == 4)
                        {
                            if (value.Length > 2)
                            {
                                worksheet.Cells[i, j].Formatting.Borders.SetOutsideBorders(System.Drawing.Color.Red, DevExpress.Spreadsheet.BorderLineStyle.Thin);
                                cntExcel++;
                            }
                        }
                        if (j == 5)
                        {
                            if (value.Length > 50)
                            {
                                worksheet.Cells[i, j].Formatting.Borders.SetOutsideBorders(System.Drawing.Color.Red, DevExpress.Spreadsheet.BorderLineStyle.Thin);
                                cntExcel++;
                            }
                        }
                        if (j == 6)
                        {
                            if (value.Length > 50)
                            {
                                worksheet.Cells[i, j].Formatting.Borders.SetOutsideBorders(System.Drawing.Color.Red, DevExpress.Spreadsheet.BorderLineStyle.Thin);
                                cntExcel++;
                            }
                        }
                        if (j == 7)
                        {
                            if (value.Length > 20)
                            {
                                worksheet.Cells[i, j].Formatting.Borders.SetOutsideBorders(System.Drawing.Color.Red, DevExpress.Spreadsheet.BorderLineStyle.Thin);
                                cntExcel++;
                            }
                        }
                        if (j == 8)
                        {
                            if (value.Length > 20)
                            {
                                worksheet.Cells[i, j].Formatting.Borders.SetOutsideBorders(System.Drawing.Color.Red, DevExpress.Spreadsheet.BorderLineStyle.Thin);
                                cntExcel++;
                            }
                        }
                        if (j == 9)
                        {
                            if (value.Length > 20)
                            {
                                worksheet.Cells[i, j].Formatting.Borders.SetOutsideBorders(System.Drawing.Color.Red, DevExpress.Spreadsheet.BorderLineStyle.Thin);
                                cntExcel++;
                            }
                        }
                        if (j == 10)
                        {
                            if (value.Length > 10)
                            {

                                worksheet.Cells[i, j].Formatting.Borders.SetOutsideBorders(System.Drawing.Color.Red, DevExpress.Spreadsheet.BorderLineStyle.Thin);
                                cntExcel++;
                            }
                        }
                        if (j == 11)
                        {
                            // The resume column holds a file path. A value of 1000 characters or
                            // more is marked without checking the file system; a shorter one must
                            // name an existing .pdf file.
                            if (value.Length < 1000)
                            {
                                if (IsValidResume(value) == false)
                                {
                                    worksheet.Cells[i, j].Formatting.Borders.SetOutsideBorders(System.Drawing.Color.Red, DevExpress.Spreadsheet.BorderLineStyle.Thin);
                                    cntExcel++;
                                }
                            }
                            else
                            {
                                worksheet.Cells[i, j].Formatting.Borders.SetOutsideBorders(System.Drawing.Color.Red, DevExpress.Spreadsheet.BorderLineStyle.Thin);
                                cntExcel++;
                            }
                        }

                    }
                }
            }
            // Saving writes the red borders into the user's chosen file, and the shell opens it so
            // the marked cells can be seen.
            if (cntExcel > 0)
            {
                workbook.SaveDocument(filePath);
                Process.Start(new ProcessStartInfo(filePath)
                {
                    UseShellExecute = true
                });
                return null;
            }
            else
            {
                // The column names are the same ones ImportExcelFile reads, in spreadsheet column
                // order 0 to 11.
                DataTable dt = new DataTable();
                dt.Columns.Add("공고이름");
                dt.Columns.Add("이름");
                dt.Columns.Add("연락처");
                dt.Columns.Add("나이");
                dt.Columns.Add("성별");
                dt.Columns.Add("희망연봉");
                dt.Columns.Add("주소");
                dt.Columns.Add("최종학력");
                dt.Columns.Add("학교");
                dt.Columns.Add("전공");
                dt.Columns.Add("경력");
                dt.Columns.Add("이력서");
                for (int i = 2; i < rowCount; i++)
                {
                    DataRow dr = dt.NewRow();
                    dr[0] = worksheet.Cells[i, 0].Value.ToString();
                    dr[1] = worksheet.Cells[i, 1].Value.ToString();
                    dr[2] = worksheet.Cells[i, 2].Value.ToString();
                    dr[3] = worksheet.Cells[i, 3].Value.ToString();
                    dr[4] = worksheet.Cells[i, 4].Value.ToString();
                    dr[5] = worksheet.Cells[i, 5].Value.ToString();
                    dr[6] = worksheet.Cells[i, 6].Value.ToString();
                    dr[7] = worksheet.Cells[i, 7].Value.ToString();
                    dr[8] = worksheet.Cells[i, 8].Value.ToString();
                    dr[9] = worksheet.Cells[i, 9].Value.ToString();
                    dr[10] = worksheet.Cells[i, 10].Value.ToString();
                    dr[11] = worksheet.Cells[i, 11].Value.ToString();
                    dt.Rows.Add(dr);
                }
                // Rows are grouped by title, name and phone. Any group with more than one row
                // rejects the whole file.
                if (dt.AsEnumerable().GroupBy(r => new { 공고이름 = r["공고이름"], 이름 = r["이름"], 연락처 = r["연락처"] })
                .Where(gr => gr.Count() > 1)
                .ToList().Count() > 0)
                {
                    // ReadExcel runs on the import's worker thread, so the message box is shown on
                    // the UI thread.
                    Dispatcher.Invoke(() => ThemedMessageBox.Show("cylerio 인터뷰", "공고이름, 이름, 연락처가 동일한 지원자가 존재합니다.\n다시 엑셀 파일을 확인해  주세요.", MessageBoxButton.OK));
                    return null;
                }
                return dt;
            }
        }
        /// <summary>
        /// Builds a MessageModel with caption, content and the current time, and shows it through
        /// the service set up by SetNotification.
        /// </summary>
        private void ShowMessage(string caption, string content)
        {
            var message = new MessageModel();

            message.Caption = caption;
            message.Content = content;
            message.Time = string.Format("시각 : {0}", DateTime.Now);

            _notice.CreateCustomNotification(message).ShowAsync();
        }

        /// <summary>
        /// Downloads the sample spreadsheet from the URL stored under the "SampleFile" app setting.
        /// Only a WebException is caught and reported.
        /// </summary>
        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            var sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.Filter = "Excel Files|*.xlsx;*.xlsm";
            sfd.Title = "이력서 샘플을 다른 이름으로 저장해 주세요";
            sfd.FileName = "sample_new";

            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var url = new ValreVio.Applicant.Common().GetAppConigValue("SampleFile");


                try
                {
                    using (var client = new WebClient())
                    {
                        client.DownloadFile(url, sfd.FileName);
                    }
                }
                catch (WebException)
                {
                    ThemedMessageBox.Show("cylerio 인터뷰", "샘플 파일을 받지 못했습니다.\n네트워크 연결을 확인해 주세요.", MessageBoxButton.OK);
                }
            }
        }

        /// <summary>
        /// Looks up the top-level category (jc_step2 = 0) that shares jc_step1 with the given
        /// category, and reports whether it equals parentCategory.
        /// </summary>
        private bool IsValidCategory(string category, string parentCategory)
        {
            SqlHelper sqlhelper = SqlHelper.GetInstance();


            var query = @"select jc_category from job_category where jc_step1 in (select jc_step1 from job_category where jc_category =  '" + EscapeSql(category) + "' ) and jc_step2 = 0";
            var topCategory = sqlhelper.ExecuteReader(query);

            // The call is made on parentCategory, so a null parentCategory throws instead of
            // returning false.
            if (parentCategory.Equals(topCategory))
            {
                return true;



            }
            else
            {


                return false;
            }
        }

        /// <summary>
        /// Accepts 10 or 11 characters that match a mobile pattern, for example 01012345678. The
        /// regex is anchored, so the whole text must match.
        /// </summary>
        private bool IsValidPhone(string phone)
        {
            bool isValidPhoneNumber = false;

            // The pattern itself allows only 10 or 11 characters ("01", one digit, then 7 or 8
            // digits). The length check therefore only skips the regex for other lengths.
            if (phone.Length == 10 || phone.Length == 11)
            {
                isValidPhoneNumber = Regex.IsMatch(phone, @"^01{1}[016789]{1}[0-9]{7,8}$");
            }

            return isValidPhoneNumber;
        }
        /// <summary>
        /// Requires an existing file whose extension is exactly ".pdf". The comparison is
        /// case-sensitive, so a.PDF is rejected.
        /// </summary>
        private bool IsValidResume(string path)
        {

            if (File.Exists(path))
            {
                if (Path.GetExtension(path) != ".pdf")
                {
                    return false;
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Copies a resume into Resume\Direct under the application folder. The folder is created
        /// if needed, and any file already stored under the target name is removed first.
        /// </summary>
        private void Saveresume(string path, string finename)
        {
            string resumeDirPath;
            
            resumeDirPath = AppDomain.CurrentDomain.BaseDirectory + @"Resume\Direct";
            CheckDirectory(resumeDirPath);
            try
            {

                // File.Copy without overwrite throws when the target exists, so an older copy is
                // deleted first.
                if (File.Exists(Path.Combine(resumeDirPath, finename)))
                {
                    File.Delete(Path.Combine(resumeDirPath, finename));
                }

                // A source path that does not exist is skipped without a message. Copy and delete
                // errors are logged.
                if (File.Exists(path))
                {
                    File.Copy(path, Path.Combine(resumeDirPath, finename));
                    
                   
                    
                }
            }
            catch (Exception ex)
            {
                Util util = new Util();
                util.LogWrite(ex.ToString());
            }


        }
        /// <summary>
        /// Creates the folder when it does not exist; an existing folder is left as is.
        /// </summary>
        private void CheckDirectory(string directoryPath)
        {
            DirectoryInfo di = new DirectoryInfo(directoryPath);

            if (di.Exists == false)
            {
                di.Create();
            }
        }
        /// <summary>
        /// Returns true when no applicant_direct row has the same title, name and phone. The query
        /// has no company filter, so matches from any company count.
        /// </summary>
        private Boolean duplicateCheck(string title, string name, string phone)
        {
            SqlHelper sqlhelper = SqlHelper.GetInstance();

            var query = @"select count(*) from applicant_direct where ap_title = '" + EscapeSql(title) + "' and ap_name =  '" + EscapeSql(name) + "' and  ap_phone ='" + EscapeSql(phone) + "' ";
            var count = sqlhelper.ExecuteScalar(query);

            if (count > 0)
            {
                return false;

            }
            else
            {


                return true;
            }
        }

        private void btnInterview_Click(object sender, RoutedEventArgs e)
        {
            Request();
        }
        /// <summary>
        /// Counts the applicants flagged by the selection handler and replaces this control's
        /// content with the next view. Request receives the full _apList, not only the flagged
        /// entries.
        /// </summary>
        private void Request()
        {
            var cnt = 0;
            if (this._apList != null)
            {
                cnt = this._apList.Where(ap => ap.personalInfo.isSelected == true).Count();
            }
            else
            {
                cnt = 0;
            }


            if (cnt > 0)
            {
                // Setting Content removes the grid and its panels from this control.
                this.Content = new Request(this._apList);
            }
            else
            {
                this.Content = new NoRequest();
            }
        }
    }
}
