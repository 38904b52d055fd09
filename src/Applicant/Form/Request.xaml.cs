/*
 * A WPF user control that sends interview requests to a list of applicants. The constructor fills
 * the manager list, the interview category filter, the saved interview list and the first
 * job-category level from the database. The three job-category combos cascade: each selection
 * loads the next level, keeping only entries that have questions. The user either picks a saved
 * interview, which BindInterviewData shows, or switches to random-question mode, and txtMemo's
 * content tells btnOK_Click which one was chosen. btnOK_Click validates the form, asks for
 * confirmation in a Send dialog, narrows _applicantList to selected applicants and calls
 * InsertData, which writes one final_interview row and one applicant row per selected applicant
 * and handles each applicant's message and resume file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.WindowsUI;
using DevExpress.XtraPrinting;
using Interview.Default;
using ValreVio.Applicant.Report;
using ValreVio.Applicant.SearchSite;
using ValreVio.Interview.Form;
using Newtonsoft.Json;
using WaitIndicator = Interview.Default.WaitIndicator;

namespace ValreVio.Applicant.Form
{
    public partial class Request : UserControl
    {
        /// <summary>
        /// Applicants handed in by the caller; btnOK_Click replaces this list with only the
        /// selected ones before InsertData runs, and InsertData writes the chosen category texts
        /// into each personalInfo.
        /// </summary>
        List<Applicant> _applicantList;

        /// <summary>
        /// Created for each confirmed send in btnOK_Click, made visible before InsertData and
        /// hidden after it returns.
        /// </summary>
        private WaitIndicator wait = null;

        private BackgroundWorker _wkJob;

        /// <summary>
        /// Depth codes of the current job-category selection: cbCategory1's handler writes step1,
        /// cbCategory2's writes step1 and step2, and cbCategory3's writes all three.
        /// </summary>
        private string step1 = "";
        private string step2 = "";
        private string step3 = "";

        public Request(List<Applicant> applicantList)
        {
            InitializeComponent();

            // The list must be assigned before InitForm, which counts the selected applicants in
            // it to fill txtSelectMessage.
            _applicantList = applicantList;
            InitForm();
            GetCategoryData();
            GetInterveiwData();
            GetJobCategoryData();
        }

        /// <summary>
        /// Escapes quotes and backslashes with MySqlHelper so the value can sit inside a
        /// single-quoted SQL literal; a null result concatenates as an empty string, so a null
        /// field ends up as ''.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value == null ? null : MySql.Data.MySqlClient.MySqlHelper.EscapeString(value);
        }

        /// <summary>
        /// Opens the Add window modeless; nothing from it is read back into this form.
        /// </summary>
        private void btnMakeNew_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Add winAdd = new Add();
            winAdd.Show();
        }

        /// <summary>
        /// Switches to random-question mode, reading the summary from the first applicant, so
        /// _applicantList must hold at least one entry. The txtMemo text set below is the marker
        /// btnOK_Click compares against to take the random branch.
        /// </summary>
        private void btnMakeRandom_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // 직무(jobcategory3)가 없는 직접입력 지원자는 공고 제목으로 보낸다.
            txtTitle.Content = _applicantList[0].personalInfo.jobcategory3 ?? _applicantList[0].personalInfo.jobTitle;
            // Shows the first two category texts joined by a slash, e.g. jobcategory1 "A" and
            // jobcategory2 "B" give "A/B".
            txtCategory.Content = $"{_applicantList[0].personalInfo.jobcategory1}/{_applicantList[0].personalInfo.jobcategory2}";
            txtMemo.Content = "질문 랜덤 발송";
            txtAI.Content = "A.I.면접";
            txtOpportunity.Content = "재응시 가능";
            // Clearing the interview selection fires lvInterview_SelectionChanged with a null
            // item, which returns early, so the random-mode labels set above are not overwritten.
            lvQeustion.Items.Clear();
            lvInterview.SelectedItem = null;
        }

        /// <summary>
        /// Looks up each question id's text in iv_question and joins the texts with "##". For ids
        /// ["3", "", "7"] the loop builds "T3##T7##" and the trim below gives "T3##T7".
        /// </summary>
        private string GetSelectQuestionList(List<string> selectQuestionList)
        {
            // An empty list returns "" before any connection is requested.
            if (selectQuestionList.Count == 0)
            {
                return "";
            }

            SqlHelper sql = SqlHelper.GetInstanceNewApp(true);

            string resultList = "";

            foreach (string q in selectQuestionList)
            {
                // Empty ids come from splitting a question list that has a trailing or doubled
                // comma in GetInterveiwData; they are skipped rather than queried.
                if (q != "")
                {
                    string sqlText = "select que_question as question  from iv_question where idx = '" + SqlEscape(q) + "'";
                    string questionText = sql.ExecuteReader(sqlText);
                    resultList += questionText + "##";
                }
            }

            // Every appended text ends in "##", so a non-empty result always ends with the
            // separator and exactly those two characters are cut off.
            if (resultList != "")
            {
                if (resultList.Last().ToString() == "#")
                {
                    resultList = resultList.Substring(0, resultList.Length - 2);
                }
            }

            return resultList;
        }

        /// <summary>
        /// Validation runs in a fixed order, and each failure shows a message and returns before
        /// the Send dialog. Only after the user confirms in that dialog is anything written.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            //* interview idx,  title 
            InterviewData interview = (InterviewData)lvInterview.SelectedItem;
            // txtMemo is only set by BindInterviewData or random mode, so a null here means
            // neither a saved interview nor random mode was chosen. interview may still be null in
            // random mode; it is only dereferenced in the template branch below.
            if (txtMemo.Content == null)
            {
                WinUIMessageBox.Show("인터뷰를 선택해주세요.", "하이버프인터뷰");
                return;
            }

            bool isAI;
            string idx;
            string title;
            string qList;
            string manager = txtManager.Text.Trim();
            string managerPhone = txtManagerPhone.Text.Trim();
            string managerEmail = txtManagerEmail.Text.Trim();
            // Defaults to 30 when no answer-time box is checked; the boxes are tested in this
            // order and the first checked one wins, so with 45 and 90 both checked the value is
            // "45".
            string answerTime = "30";
            // The count shown in txtSelectMessage, which InitForm sets to the number of selected
            // applicants; it feeds the Send dialog and the result messages only.
            string selectCount = txtSelectMessage.Text;
            if (cbHalf.IsChecked == true)
            {
                answerTime = "30";
            }
            else if (cbFourtyFive.IsChecked == true)
            {
                answerTime = "45";
            }
            else if (cbSixty.IsChecked == true)
            {
                answerTime = "60";
            }
            else if (cbNinety.IsChecked == true)
            {
                answerTime = "90";
            }

            string startDate = "";

            string category1 = cbCategory1.Text.Trim();
            string category2 = cbCategory2.Text.Trim();
            string category3 = cbCategory3.Text.Trim();

            // Template mode: everything comes from the saved interview, and its question ids are
            // resolved to "##"-joined texts stored later as f_q_list.
            if (txtMemo.Content != null && txtMemo.Content.ToString() != "질문 랜덤 발송")
            {
                isAI = interview.isAI;
                idx = interview.idx.ToString();
                title = interview.title;
                qList = GetSelectQuestionList(interview.questionList);
                startDate = "";

            }
            else
            {
                // Random mode always counts as an A.I. interview, uses interview id "1" and sends
                // no fixed question list.
                isAI = true;
                idx = "1";
                title = txtTitle.Content.ToString(); ;
                qList = "";
                startDate = "";

            }

            string endDate = "";

            // Only the date part is compared, so a start time earlier today is still accepted
            // while any earlier day is rejected.
            if (dateStart.EditValue != null)
            {
                DateTime enableSendTime = (DateTime)dateStart.EditValue;
                if (enableSendTime.Date < DateTime.Now.Date)
                {
                    WinUIMessageBox.Show("인터뷰 시작일이 오늘 이전으로 설정되어있습니다.");
                    return;
                }
            }

            // With no start date, startDate stays "" and the required-field check below rejects
            // the form.
            if (dateStart.EditValue != null)
            {
                DateTime enableSendTime = (DateTime)dateStart.EditValue;
                startDate = enableSendTime.ToString("yyyy-MM-dd HH:mm:ss");
            }

            // Unlike the start date, the end date has its own check and message.
            if (dateEnd.EditValue == null)
            {
                WinUIMessageBox.Show("인터뷰 기한을 선택해주세요.");
                return;
            }

            // Start after end is rejected; equal values pass.
            if (dateStart.EditValue != null && (DateTime)dateStart.EditValue > (DateTime)dateEnd.EditValue)
            {
                WinUIMessageBox.Show("인터뷰 종료일을 시작일 보다 뒤로 설정해주세요.");
                return;
            }

            endDate = ((DateTime)dateEnd.EditValue).ToString("yyyy-MM-dd HH:mm:ss");
            string reportSend = "1";

            // An unset category combo still shows its placeholder text, so the placeholder counts
            // as missing input alongside the empty strings.
            if (idx == "" || title == "" || manager == "" || managerPhone == ""
                || managerEmail == "" || startDate == "" || endDate == "" || answerTime == "" || category1 == "유형을 선택해 주세요" || category2 == "유형을 선택해 주세요" || category3 == "유형을 선택해 주세요")
            {
                // When a category is missing, its own message is shown instead of the general one.
                if (category1 == "유형을 선택해 주세요" || category2 == "유형을 선택해 주세요" || category3 == "유형을 선택해 주세요")
                {
                    WinUIMessageBox.Show("인터뷰 직무 유형을 선택해주세요.");
                    return;
                }

                WinUIMessageBox.Show("입력란의 모든 항목을 빠짐없이 입력해주세요.");
                return;

            }

            // The Send dialog is modal, so the isSend flag read next reflects the user's choice in
            // it.
            WinUIDialogWindow win = new WinUIDialogWindow
            {
                Content = new Send(title, manager, managerPhone, startDate, endDate, selectCount)
            };
            win.ShowDialogWindow();

            if (((Send)win.Content).isSend)
            {
                wait = new WaitIndicator();
                wait.IsWaitIndicatorVisible = true;
                // The narrowed list stays in the field, so any later send from this control only
                // sees these applicants.
                _applicantList = _applicantList.Where(ap => ap.personalInfo.isSelected).ToList();
                
                int errorCount = InsertData(isAI, idx, title, manager, managerPhone, managerEmail, startDate, endDate, reportSend, qList, answerTime, category1, category2, category3);
                // Counted after the narrowing, so it is the number of selected applicants.
                int totalCandidate = _applicantList.Count;
                wait.IsWaitIndicatorVisible = false;
                // InsertData returns -1 when no final_interview row could be found or created,
                // otherwise the number of failed applicant inserts. With 5 selected and 2
                // failures, the message reports 5 - 2 = 3 sent.
                if (errorCount == -1)
                {
                    WinUIMessageBox.Show("인터뷰 전송에 실패하였습니다. 고객센터로 문의해주시겠습니까? ");
                }
                else if (errorCount == 0)
                {
                    WinUIMessageBox.Show($"cylerio 인터뷰 A.I. 인터뷰 요청이 {selectCount}명에게  \r\n성공적으로 발송되었습니다.");
                }
                else
                {
                    WinUIMessageBox.Show($"cylerio 인터뷰 A.I. 인터뷰 요청이 {selectCount}명 중  {(totalCandidate - errorCount)}명에게 \r\n 발송되었습니다.");
                }
            }
        }

        /// <summary>
        /// Steps run in this order: stamp category texts on the applicants, resolve the texts to
        /// depth codes, build the job-step key, find or create the final_interview row, then insert
        /// and process each selected applicant. Returns -1 or the count of applicant rows that
        /// failed to insert.
        /// </summary>
        private int InsertData(bool isAi, string idx, string title, string manager, string managerPhone, string managerEmail, string startDate, string endDate, string reportSend, string qList, string answerTime, string category1, string category2, string category3)
        {
            int errorCount = 0;

            // 데이터베이스에 전송
            SqlHelper sql = SqlHelper.GetInstanceNewApp(true);
            // 지원자의 직군, 직무 정보1 ~ 4 : 폼에서 선택한 직군, 직무 1, 2, 3 데이터
            // ResumeBrowse폼의 선택한 지원자 데이터를 가지고 있는 _applicantList 의 각 personalInfo 에 들고있도록 한다.
            foreach (var app in _applicantList)
            {
                // The display texts are stored before the local variables are replaced with codes,
                // so ap_job1 to ap_job3 below and the resume report carry the texts, not the
                // codes.
                app.personalInfo.jobcategory1 = category1;
                app.personalInfo.jobcategory2 = category2;
                app.personalInfo.jobcategory3 = category3;
            }
            // Each lookup uses the code found by the previous one, so a level-two or level-three
            // text is resolved only within the chosen parent branch; the job_depth_1 >= 16 filter
            // matches the one used to fill cbCategory1.
            string sqlText = "select job_depth_1 from iv_job_category where job_depth_text ='" + SqlEscape(category1) + "' and job_depth_2 is null and job_depth_3 is null and job_depth_1 >= 16 and delyn ='N'";
            category1 = sql.ExecuteReader(sqlText);
            sqlText = "select job_depth_2 from iv_job_category where job_depth_text ='" + SqlEscape(category2) + "' and job_depth_1 = '" + SqlEscape(category1) + "' and job_depth_3 is null and job_depth_1 >= 16 and delyn ='N' ";
            category2 = sql.ExecuteReader(sqlText);
            // Level three returns both the row idx (stored on the applicant as ap_jidx) and its
            // depth code.
            sqlText = "select idx, job_depth_3 from iv_job_category where job_depth_text ='" + SqlEscape(category3) + "' and job_depth_1 = '" + SqlEscape(category1) + "' and job_depth_2 = '" + SqlEscape(category2) + "' and job_depth_1 >= 16 and delyn ='N'";
            DataTable category3Table = sql.ExecuteDataTable(sqlText);
            string jIdx = "";

            // If several rows match, the last one wins; if none match, jIdx stays "" and category3
            // keeps the display text.
            foreach (DataRow row in category3Table.Rows)
            {
                jIdx = row["idx"].ToString();
                category3 = row["job_depth_3"].ToString();
            }
            // The three codes joined by underscores, e.g. codes 17, 3 and 5 give "17_3_5"; it is
            // part of the match key for reuse and becomes the applicant title when idx is "0".
            string jStep = string.Format("{0}_{1}_{2}", category1, category2, category3);

            // 채용공고 insert

            SqlHelper sqlInstance = SqlHelper.GetInstance();

            // Looks for an existing row with the same start and end day, answer time, manager,
            // interview id, job step and company, so repeated sends with the same settings put
            // applicants under one final_interview row. A result of 0 means none was found.
            int final_interview_key = sqlInstance.ExecuteScalar("SELECT f_idx from final_interview where DATE(f_start_date) = DATE('" + startDate + "')  and DATE(f_end_date) = DATE('" + endDate + "') and f_answer_time  ='" + SqlEscape(answerTime) + "'and  f_manager='" + SqlEscape(manager) + "' and i_idx = '" + SqlEscape(idx) + "' and f_job_step = '" + SqlEscape(jStep) + "'  and c_idx = '" + Data.CompanyID + "'");
            if (final_interview_key == 0)
            {
                // The insert and SELECT LAST_INSERT_ID() run as one command so the new key comes
                // back from the same call; the dates were formatted in btnOK_Click.
                final_interview_key = sqlInstance.ExecuteScalar("insert into final_interview  (i_idx, f_start_date,f_end_date,f_writer,f_manager,f_manager_phone,f_manager_email, f_report_send, c_idx, f_q_list, f_job_step, f_answer_time) values ('" + SqlEscape(idx) + "', '" + startDate + "','" + endDate + "','" + Data.UserID + "','" + SqlEscape(manager) + "','" + SqlEscape(managerPhone) + "','" + SqlEscape(managerEmail) + "', '" + SqlEscape(reportSend) + "', '" + Data.CompanyID + "' ,'" + SqlEscape(qList) + "','" + SqlEscape(jStep) + "' ,'" + SqlEscape(answerTime) + "'); SELECT LAST_INSERT_ID();");
            }
            // Without a valid key no applicant rows are written and the whole send counts as
            // failed.
            if (final_interview_key <= 0)
            {
                errorCount = -1;
            }
            else
            {
                foreach (var app in _applicantList)
                {
                    // Repeats the selection filter from btnOK_Click, so only selected applicants
                    // are inserted whatever list this is called with.
                    if (app.personalInfo.isSelected)
                    {
                        string ap_site = "";
                        string ap_status = "";
                        string ap_ai_result = "";
                        string ap_personal_q_info = "";
                        string ap_name = "";
                        string ap_phone = "";
                        string ap_gender = "";
                        string ap_age = "";
                        string ap_photo = "";
                        string ap_career = "";
                        string ap_hopeSalary = "";
                        string ap_addr = "";
                        string ap_schoolName = "";
                        string ap_schoolMajor = "";
                        string ap_education = "";
                        string ap_job1 = "";
                        string ap_job2 = "";
                        string ap_job3 = "";
                        ap_site = app.personalInfo.site;
                        // Interview id "0" titles every applicant with the job-step key; any other
                        // id, including "1" for random mode, uses the applicant's own jobTitle.
                        if (idx == "0")
                        {
                            if (jStep != "")
                            {
                                title = jStep;
                            }
                        }
                        else
                        {
                            title = app.personalInfo.jobTitle;
                        }

                        string ap_title = title;
                        ap_name = app.personalInfo.name;
                        ap_phone = app.personalInfo.phone;
                        // Hyphens are removed so the phone is stored as digits only, e.g.
                        // "12-34-56" becomes "123456"; this form also goes into
                        // ap_personal_q_info.
                        if (ap_phone.Contains("-"))
                        {
                            ap_phone = ap_phone.Replace("-", "");
                        }

                        ap_gender = app.personalInfo.gender;
                        ap_age = app.personalInfo.age.ToString();
                        ap_photo = app.personalInfo.photo;
                        ap_career = app.personalInfo.intCareer.ToString();
                        ap_job1 = app.personalInfo.jobcategory1;
                        ap_job2 = app.personalInfo.jobcategory2;
                        ap_job3 = app.personalInfo.jobcategory3;
                        // schoolGb is preferred and education is used only when schoolGb is null;
                        // an empty schoolGb is kept.
                        ap_education = app.personalInfo.schoolGb;
                        if (ap_education == null)
                        {
                            ap_education = app.personalInfo.education;
                        }

                        ap_addr = app.personalInfo.address;
                        ap_schoolName = app.personalInfo.schoolName;
                        ap_schoolMajor = app.personalInfo.schoolMajor;
                        ap_hopeSalary = app.personalInfo.hopeSalary;
                        // Key built as site_title_name_phone, e.g. "S_T_N_123". CreateResumeFile
                        // names the PDF from it and DirectApplicantDelete tests it for the
                        // direct-entry site value.
                        ap_personal_q_info = ap_site + "_" + ap_title + "_" + ap_name + "_" + ap_phone;
                        string ap_orginal_idx = app.personalInfo.idx;

                        //인터뷰 결과 상태 추가
                        if (isAi)
                        {
                            // The status pair depends only on isAi, so random mode always gets the
                            // A.I. pair; these fixed texts go into the insert unescaped.
                            ap_status = "A.I. 면접 요청";
                            ap_ai_result = "발송전";
                        }
                        else
                        {
                            ap_status = "대면 면접 요청";
                            ap_ai_result = "해당없음";
                        }

                        // A one-line summary of school grade, score, scale, career and license
                        // count, built by GetResumeInfo.
                        string resumeInfo = GetResumeInfo(app);

                        // One row per applicant linked to final_interview by f_idx, again
                        // returning the new key through LAST_INSERT_ID().
                        sqlText = "insert into applicant (f_idx,ap_site,ap_title,ap_name,ap_phone,ap_photo, ap_age, ap_gender,ap_career, ap_hopeSalary, ap_school, ap_major, ap_education,ap_address,  ap_status, ap_job_category1, ap_job_category2,  ap_job_category3, ap_jidx, ap_personal_q_info, ap_ai_result, ap_resume_info, c_idx )  values ('" + final_interview_key.ToString() + "', '" + SqlEscape(ap_site) + "','" + SqlEscape(ap_title) + "','" + SqlEscape(ap_name) + "','" + SqlEscape(ap_phone) + "', '" + SqlEscape(ap_photo) + "','" + SqlEscape(ap_age) + "','" + SqlEscape(ap_gender) + "','" + SqlEscape(ap_career) + "','" + SqlEscape(ap_hopeSalary) + "','" + SqlEscape(ap_schoolName) + "','" + SqlEscape(ap_schoolMajor) + "', '" + SqlEscape(ap_education) + "', '" + SqlEscape(ap_addr) + "','" + ap_status + "','" + SqlEscape(ap_job1) + "','" + SqlEscape(ap_job2) + "','" + SqlEscape(ap_job3) + "', '" + SqlEscape(jIdx) + "', '" + SqlEscape(ap_personal_q_info) + "', '" + ap_ai_result + "','" + SqlEscape(resumeInfo) + "','" + Data.CompanyID + "'); SELECT LAST_INSERT_ID();";
                        sqlInstance = SqlHelper.GetInstance();
                        int applicantKey = sqlInstance.ExecuteScalar(sqlText);

                        // Only a positive key leads to the message, the resume file and the
                        // cleanup; any other value counts one failure.
                        if (applicantKey > 0)
                        {
                            //지원자 CP등록
                            Util util = new Util();
                            // The message is sent with the new applicant key before the resume
                            // file exists.
                            util.SendInterviewMessage(applicantKey.ToString());

                            //PDF화일 생성
                            CreateResumeFile(app, applicantKey, ap_personal_q_info);
                            //지원자의 경우 파일사용후 데이터 삭제
                            DirectApplicantDelete(ap_orginal_idx, applicantKey, ap_personal_q_info);
                        }
                        else
                        {
                            // A failed insert does not stop the loop; later applicants are still
                            // processed.
                            errorCount += 1;
                        }
                    }
                }
            }

            return errorCount;
        }

        /// <summary>
        /// Fills cbCategory1 with top-level job categories (no depth 2 or 3, code at least 16, not
        /// 33, not deleted), keeping only those with at least one active question under any of
        /// their level-three entries.
        /// </summary>
        private void GetJobCategoryData()
        {

            SqlHelper sql = SqlHelper.GetInstanceNewApp(true);
            var jobDataResult1 = sql.ExecuteDataTable("select job_depth_1, job_depth_2, job_depth_3, job_depth_text from iv_job_category where job_depth_2 is null and job_depth_3 is null and job_depth_1 >= 16 and  job_depth_1 != 33 and delyn ='N'");

            // A null table leaves cbCategory1 unbound; the other category loaders have no such
            // check.
            if (jobDataResult1 == null) return;

            foreach (DataRow row in jobDataResult1.Rows)
            {
                var job1_depth1 = row["job_depth_1"].ToString();

                var questionCount = sql.ExecuteScalar("select  count(*) from iv_question where job_idx in (select idx from iv_job_category where job_depth_1 =" + job1_depth1 + " and job_depth_3 is not null) and delyn ='N'");

                // Delete marks the row so the DefaultView bound below no longer shows it, which
                // hides categories that would lead to no questions.
                if (questionCount == 0)
                {
                    row.Delete();
                }
            }

            cbCategory1.ItemsSource = jobDataResult1.DefaultView;
            cbCategory1.DisplayMemberPath = "job_depth_text";
            cbCategory1.SelectedItem = "job_depth_1";
        }
        /// <summary>
        /// While nothing is chosen the combo shows its placeholder text, so hovering over it opens
        /// the list to prompt the first choice.
        /// </summary>
        private void cbCategory1_MouseEnter(object sender, MouseEventArgs e)
        {
            if (cbCategory1.Text == "유형을 선택해 주세요")
            {
                if (cbCategory1.IsDropDownOpen == false)
                {
                    cbCategory1.IsDropDownOpen = true;
                }
            }
        }
        /// <summary>
        /// Reads the job_depth_1 code from column 0 of the selected row and loads the level-two
        /// entries under it, hiding those whose level-three children have no active questions.
        /// </summary>
        private void cbCategory1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //sender로 들어온 object를 ComboBox형으로 형변환하여 comboBox 변수에 저장 
            ComboBox comboBox = (ComboBox)sender;
            //(sender)작업을 완료한 comboBox에 선택된 값을 key변수에 저장 
            string key = ((DataRowView)comboBox.Items.GetItemAt(comboBox.SelectedIndex)).Row.ItemArray[0].ToString();

            //대분류에 해당되는 모집분야1를 뿌리고 선택 열어줌; 

            SqlHelper sql = SqlHelper.GetInstanceNewApp(true);
            // key is inserted as a bare number, taken from the selected row's first column.
            string sqlText = "select job_depth_1, job_depth_2, job_depth_3,  job_depth_text from iv_job_category where job_depth_1 = " + key + " and job_depth_2 is not null and job_depth_3 is null and delyn ='N'";
            var jobDataResult2 = sql.ExecuteDataTable(sqlText);
            ObservableCollection<string> TempCategory2 = new ObservableCollection<string>();

            foreach (DataRow row in jobDataResult2.Rows)
            {
                TempCategory2.Add(row["job_depth_text"].ToString());
                var job2_depth1 = row["job_depth_1"].ToString();// Depth1 값
                var job2_depth2 = row["job_depth_2"].ToString();// Depth2 값
                var questionCount = sql.ExecuteScalar("select  count(*) from iv_question where job_idx in (select idx from iv_job_category where job_depth_1 =" + job2_depth1 + " and job_depth_2 =" + job2_depth2 + " and job_depth_3 is not null) and delyn ='N'");

                if (questionCount == 0)
                {
                    row.Delete();
                }
            }

            // Rebinding can clear cbCategory2's selection; its handler returns on index -1 for
            // that case.
            cbCategory2.ItemsSource = jobDataResult2.DefaultView;
            cbCategory2.DisplayMemberPath = "job_depth_text";

            // Opening the next list right away leads the user straight to level two.
            cbCategory2.IsDropDownOpen = true;
            step1 = key;

        }

        /// <summary>
        /// Reads depth codes 1 and 2 from columns 0 and 1 of the selected level-two row and loads
        /// the matching level-three entries, hiding those with no active questions for their exact
        /// code triple.
        /// </summary>
        private void cbCategory2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;
            //selectedIndex 는 -1값 이므로 처리. 
            //selectedIndex -1 이면 RETURN
            if (comboBox.SelectedIndex == -1)
            {
                return;
            }

            //(sender)작업을 완료한 comboBox에 선택된 값을 key변수에 저장 
            string key = ((DataRowView)comboBox.Items.GetItemAt(comboBox.SelectedIndex)).Row.ItemArray[0].ToString();

            //(sender)작업을 완료한 comboBox에 선택된 값을 key변수에 저장 
            string key2 = ((DataRowView)comboBox.Items.GetItemAt(comboBox.SelectedIndex)).Row.ItemArray[1].ToString();

            //중분류에 해당되는 모집분야2를 뿌리고 선택 열어줌; 

            SqlHelper sql = SqlHelper.GetInstanceNewApp(true);
            // Both codes are inserted as bare numbers from the selected row's first two columns.
            string sqlText = "select job_depth_1, job_depth_2, job_depth_3, job_depth_text from iv_job_category where job_depth_1 = " + key + " and job_depth_2  = " + key2 + "  and job_depth_3 is not null and delyn ='N'";
            var jobDataResult3 = sql.ExecuteDataTable(sqlText);
            ObservableCollection<string> TempCategory3 = new ObservableCollection<string>();

            foreach (DataRow row in jobDataResult3.Rows)
            {
                TempCategory3.Add(row["job_depth_text"].ToString());
                var job3_depth1 = row["job_depth_1"].ToString();// Depth1 값
                var job3_depth2 = row["job_depth_2"].ToString();// Depth2 값
                var job3_depth3 = row["job_depth_3"].ToString();// Depth3 값
                var questionCount = sql.ExecuteScalar("select  count(*) from iv_question where job_idx in (select idx from iv_job_category where job_depth_1 =" + job3_depth1 + " and job_depth_2 =" + job3_depth2 + " and job_depth_3 =" + job3_depth3 + ") and delyn ='N'");

                if (questionCount == 0)
                {
                    row.Delete();
                }
            }
            cbCategory3.ItemsSource = jobDataResult3.DefaultView;
            cbCategory3.DisplayMemberPath = "job_depth_text";

            // Opening the next list right away leads the user to level three.
            cbCategory3.IsDropDownOpen = true;
            step1 = key;
            step2 = key2;

        }

        private void cbCategory3_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Columns 0, 1 and 2 are the depth codes, the same cbCategory1/2 store in step1 and
            // step2. job1 is not null-checked.
            DataRowView job1 = (DataRowView)cbCategory1.SelectedItem;
            DataRowView job2 = (DataRowView)cbCategory2.SelectedItem;
            DataRowView job3 = (DataRowView)cbCategory3.SelectedItem;



            step1 = job1[0].ToString();

            // job2 and job3 are null when those combos have nothing selected, for example after a
            // rebind; the previous step value is then kept.
            if (job2 != null)
            {
                step2 = job2[1].ToString();
            }
            if (job3 != null)
            {
                step3 = job3[2].ToString();
            }

        }


        /// <summary>
        /// Produces the resume PDF named after personal_q_info and the applicant key, uploads it,
        /// and records the name on the applicant row. Direct-entry applicants already have an
        /// uploaded file, which is renamed; for other sites a Resume report is rendered.
        /// </summary>
        private void CreateResumeFile(Applicant app, int ap_key, string personal_q_info)
        {
            Util util = new Util();

            // Paths below are built by plain concatenation with this folder string; no separator
            // is added.
            string uploadFolder = util.GetFilePath(app.personalInfo.site);
            // For personal_q_info "S_T_N_123" and key 42 the name is based on "S_T_N_123_42.pdf",
            // after CheckFileName.
            String outFileName = util.CheckFileName(personal_q_info + "_" + ap_key.ToString() + ".pdf");
            bool update = false;
            // The direct-entry branch copies the existing file to the new name instead of
            // generating a report.
            if (app.personalInfo.site == "직접입력")
            {
                String oldOutputPath = uploadFolder + app.personalInfo.resumeFileName;
                String newOutputPath = uploadFolder + outFileName;
                // From here uploadFolder holds the full new path, used for the existence check and
                // the upload.
                uploadFolder += outFileName;
                if (new FileInfo(oldOutputPath).Exists)
                {
                    // File.Copy without overwrite throws an IOException if a file with the new
                    // name already exists; the old file is deleted only after the copy succeeds.
                    File.Copy(oldOutputPath, newOutputPath);
                    File.Delete(oldOutputPath);

                    // Only a moved file marks the row for update; if the direct-entry file is
                    // missing, ap_filename is not written.
                    update = true;
                }

                string fileName = app.personalInfo.resumeFileName;
                FileInfo fileInfo = new FileInfo(uploadFolder);
                // Uploads only when the applicant had a resume file name and the renamed file is
                // present.
                if (string.IsNullOrEmpty(fileName) == false)
                {
                    if (fileInfo.Exists)
                    {
                        String uploadUrl = new Common().GetAppConigValue("ResumeUploadServer");
                        util.UploadFile(uploadUrl, uploadFolder, ap_key.ToString());
                    }
                }
            }
            else
            {
                update = true;
                // PDF 파일 생성  
                ValreVio.Applicant.Report.Resume report = new ValreVio.Applicant.Report.Resume();
                // The report takes a list as its data source, so the single applicant is wrapped
                // in a one-item list.
                List<Applicant> list = new List<Applicant>();
                list.Add(app);
                report.DataSource = list;

                PdfExportOptions options = new PdfExportOptions();
                // The file is written as PDF/A-2b.
                options.PdfACompatibility = PdfACompatibility.PdfA2b;


                uploadFolder += outFileName;
                string locFileFullName = uploadFolder;
                report.ExportToPdf(locFileFullName, options);

                String uploadUrl = new Common().GetAppConigValue("ResumeUploadServer");
                // The file is uploaded under the applicant key right after it is written.
                util.UploadFile(uploadUrl, locFileFullName, ap_key.ToString());
            }

            SqlHelper sql = SqlHelper.GetInstance();
            string sqlText = "";
            // Dropping ".pdf" gives the stored key, e.g. "S_T_N_123_42", so ap_personal_q_info
            // ends up carrying the applicant key as well.
            string updatepersonalQ = outFileName.Replace(".pdf", "");
            if (update)
            {
                sqlText = "update applicant set ap_filename = '" + SqlEscape(outFileName) + "', ap_personal_q_info ='" + SqlEscape(updatepersonalQ) + "'  where ap_idx='" + ap_key.ToString() + "'; ";
                sql.ExecuteNonQuery(sqlText);
            }
        }

        /// <summary>
        /// Removes the direct-entry source row and the local PDF once the applicant row exists and
        /// CreateResumeFile has uploaded the file, so it must run after CreateResumeFile.
        /// </summary>
        private void DirectApplicantDelete(string ap_direct_idx, int ap_key, string personal_q_info)
        {
            // A substring test on the whole key, whose first part is the site value.
            if (personal_q_info.Contains("직접입력"))
            {
                SqlHelper sql = SqlHelper.GetInstance();
                // The source row is matched by its own idx and the current company.
                String sqlText = "delete from applicant_direct where ap_idx ='" + SqlEscape(ap_direct_idx) + "' and c_idx = '" + Data.CompanyID + "'";
                sql.ExecuteNonQuery(sqlText);

                Util util = new Util();
                string uploadFolder = util.GetFilePath("직접입력");
                // This rebuilds the same path CreateResumeFile used for direct entry: folder +
                // personal_q_info + "_" + key + ".pdf", with the same characters turned into '-'.
                String outFileName = uploadFolder + util.CheckFileName(personal_q_info + "_" + ap_key.ToString() + ".pdf");
                FileInfo fileInfo = new FileInfo(outFileName);

                // Only an existing local file is deleted; a missing one is skipped without error.
                if (fileInfo.Exists)
                {
                    fileInfo.Delete();
                }
            }
        }

        /// <summary>
        /// Returns the q_idx values of user-defined questions stored for the given key,
        /// comma-joined, e.g. rows 4 and 9 give "4,9".
        /// </summary>
        private string GetPersonalQuestions(string personal_q_info)
        {
            SqlHelper sql = SqlHelper.GetInstance();
            string sqlText = "select q_idx from question where qt_category  ='user defined' and q_personal_q_info ='" + SqlEscape(personal_q_info) + "' and c_idx='" + Data.CompanyID + "'";
            var result = sql.ExecuteDataTable(sqlText);

            var result_string = "";
            foreach (DataRow row in result.Rows)
            {
                result_string += row["q_idx"].ToString() + ",";
            }
            // Strips the trailing comma; with no rows the string is "" and is returned unchanged.
            if (result_string.LastIndexOf(',') > 0)
            {
                result_string = result_string.Remove(result_string.Length - 1, 1);
            }

            return result_string;
        }

        /// <summary>
        /// Turns question ids into numbered display lines; the counter only advances on non-empty
        /// ids, so ["3", "", "7"] gives "1. T3" and "2. T7".
        /// </summary>
        private List<string> GetQuestionList(List<string> selectQuestionList)
        {
            SqlHelper sql = SqlHelper.GetInstanceNewApp(true);
            List<string> questionList = new List<string>();
            int k = 1;
            foreach (string q in selectQuestionList)
            {
                if (q != "")
                {
                    string sqlText = "select que_question as question  from iv_question  where  idx='" + SqlEscape(q) + "'";
                    string questionText = sql.ExecuteReader(sqlText);

                    questionList.Add(k + ". " + questionText);
                    k++;
                }
            }

            return questionList;
        }
        /// <summary>
        /// Shows the chosen saved interview in the summary labels and question list; the memo
        /// written to txtMemo is what btnOK_Click later checks to tell template mode from random
        /// mode.
        /// </summary>
        private void BindInterviewData(InterviewData idata)
        {
            txtTitle.Content = idata.title;
            txtCategory.Content = idata.category;
            txtMemo.Content = idata.memo;
            txtAI.Content = idata.isAI ? "A.I.면접" : "대면 면접";
            txtOpportunity.Content = idata.isOpportunity ? "재응시 가능" : "재응시 불가";

            // One query per question id, so the list reflects the current question texts.
            List<string> questionList = GetQuestionList(idata.questionList);

            lvQeustion.Items.Clear();
            foreach (string q in questionList)
            {
                lvQeustion.Items.Add(q);
            }
        }

        /// <summary>
        /// The selection is null when random mode clears it or the list is rebound; nothing is
        /// shown then.
        /// </summary>
        private void lvInterview_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lvInterview.SelectedItem == null)
            {
                return;
            }
            InterviewData interview = (InterviewData)lvInterview.SelectedItem;
            BindInterviewData(interview);
        }

        /// <summary>
        /// Fills phone and e-mail for the chosen manager from the member table, clearing both when
        /// there is no selection or no matching member.
        /// </summary>
        private void ManagerName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;
            // The items are name/id pairs added by InitForm, so the value path is set to "ID"
            // before SelectedValue is read.
            comboBox.SelectedValuePath = "ID";
            string managerid = (string)comboBox.SelectedValue;
            if (managerid == null)
            {
                txtManagerPhone.Text = "";
                txtManagerEmail.Text = "";
                return;
            }
            SqlHelper sql = SqlHelper.GetInstance();
            var query = "select m_name, m_mobile, m_mail from member where m_id='" + SqlEscape(managerid) + "'; ";
            DataTable dt = sql.ExecuteDataTable(query);
            // Only the first matching member row is used.
            if (dt.Rows.Count > 0)
            {
                txtManagerPhone.Text = dt.Rows[0]["m_mobile"].ToString();
                txtManagerEmail.Text = dt.Rows[0]["m_mail"].ToString();
                txtManager.SelectedValue = managerid;
                txtManager.SelectedValuePath = "ID";
                txtManager.DisplayMemberPath = "Name";
            }
            else
            {
                txtManagerPhone.Text = "";
                txtManagerEmail.Text = "";
            }
        }
        /// <summary>
        /// Reloads the company's members into the manager list and prefills phone and e-mail for
        /// the logged-in user.
        /// </summary>
        private void InitForm(string picBox = "")
        {
            txtManager.Items.Clear();
            SqlHelper sqlInstance = SqlHelper.GetInstance();
            var query = "select m_name as name, m_id as id, m_mobile, m_mail from member where c_idx = " + Data.CompanyID;
            DataTable dt = sqlInstance.ExecuteDataTable(query);

            // If the company has no member rows, the loop body never runs and the count, dates and
            // manager selection below are not set here.
            foreach (DataRow row in dt.Rows)
            {
                var name = row["name"].ToString();
                var mobile = row["m_mobile"].ToString();
                var mail = row["m_mail"].ToString();
                var id = row["id"].ToString();
                txtManager.Items.Add(new NameIDpair<string, string>(name, id));
                if (id == Data.UserID)
                {
                    txtManagerPhone.Text = mobile;
                    txtManagerEmail.Text = mail;
                }
                // Shows how many applicants are selected; btnOK_Click passes this text on as
                // selectCount.
                int count = this._applicantList.Where(x => x.personalInfo.isSelected == true).Count();
                txtSelectMessage.Text = count.ToString();

                dateStart.EditValue = DateTime.Now;
                // The default window starts now and ends 72 hours later.
                dateEnd.EditValue = DateTime.Now.AddDays(3);

                // Preselects the logged-in user as manager, matched through the pair's ID.
                txtManager.SelectedValue = Data.UserID;
                txtManager.SelectedValuePath = "ID";
                txtManager.DisplayMemberPath = "Name";
            }
        }

        /// <summary>
        /// Fills the interview category filter: an all-items entry first, then categories of c_idx
        /// 1 and of the current company.
        /// </summary>
        private void GetCategoryData()
        {
            cbCategory.Items.Clear();

            string sqlText = "select ic_category as category, c_idx   from interview_category where ( c_idx = 1 or  c_idx = " + Data.CompanyID + ")";
            DataTable dt = SqlHelper.GetInstance().ExecuteDataTable(sqlText);

            // 전체 option 추가
            cbCategory.Items.Add("전체");
            // Index 0 is always the all-items entry, which GetInterveiwData treats as no filter.
            foreach (DataRow row in dt.Rows)
            {
                string category = row["category"].ToString();

                cbCategory.Items.Add(category);
            }
            cbCategory.SelectedIndex = 0;
        }

        /// <summary>
        /// Loads the company's saved interviews, newest first, optionally filtered by category, and
        /// binds them to lvInterview as InterviewData items.
        /// </summary>
        private void GetInterveiwData(string category = "")
        {
            var searchText = "";

            var query = "select * from interview where  c_idx = '" + Data.CompanyID + "'";

            // An empty category or the all-items entry leaves the query unfiltered.
            if (category != "" && category != "전체")
            {
                query += " and  ic_category='" + SqlEscape(category) + "'";
            }
            //검색어가 있으면 검색어가 들어간 항목이 먼저 소팅되고 생성일자 순으로 , 검색어가 없으면 그냥 생성일자순으로
            if (searchText != "")
            {
                query += " order by  i_title like '%" + SqlEscape(searchText) + "%' desc, i_date  desc ";
            }
            else
            {
                query += " order by  i_date  desc ";
            }

            SqlHelper sqlInstance = SqlHelper.GetInstance();
            DataTable dt = sqlInstance.ExecuteDataTable(query);

            // An empty result unbinds the list, so no stale interviews remain.
            if (dt.Rows.Count == 0)
            {
                lvInterview.ItemsSource = null;
                return;
            }
            List<InterviewData> interviewList = new List<InterviewData>();
            foreach (DataRow row in dt.Rows)
            {
                InterviewData item = new InterviewData();
                item.idx = Convert.ToInt32(row["i_idx"]);
                item.companyID = row["c_idx"].ToString();
                item.title = row["i_title"].ToString();
                item.isOpportunity = Convert.ToBoolean(row["i_opportunity"]);
                item.isAI = Convert.ToBoolean(row["i_ai"]);
                item.category = row["ic_category"].ToString();
                List<string> qList = new List<string>();
                // The stored list is split on commas, so "3,7," gives "3", "7" and ""; the empty
                // entries are skipped later by GetQuestionList and GetSelectQuestionList.
                string[] qarray = row["i_question_list"].ToString().Split(",");
                foreach (string q in qarray)
                {
                    qList.Add(q);
                }
                item.questionList = qList;
                item.memo = row["i_memo"].ToString();
                interviewList.Add(item);
            }

            if (searchText != "")
            {
                if (interviewList.Count > 0)
                {
                    interviewList[0].order = 1;
                }
            }
            lvInterview.ItemsSource = interviewList;

            if (searchText != "")
            {
                if (interviewList.Count > 0)
                {
                    lvInterview.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Reloads the interview list for the chosen category text.
        /// </summary>
        private void cbCategory_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            if (cbCategory.SelectedItem == null)
            {
                return;
            }
            string selectCategory = cbCategory.SelectedItem.ToString();
            GetInterveiwData(selectCategory);
        }

        /// <summary>
        /// Reruns the constructor's loads except the job categories, so the dates and manager are
        /// reset as well.
        /// </summary>
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            InitForm();
            GetCategoryData();
            GetInterveiwData("");

        }

        /// <summary>
        /// Deep-copies a list by a JSON round trip with Json.NET; only what serializes survives the
        /// copy.
        /// </summary>
        public static List<T> CloneList<T>(List<T> oldList)
        {
            string json = JsonConvert.SerializeObject(oldList);
            return JsonConvert.DeserializeObject<List<T>>(json);
        }

        /// <summary>
        /// Builds the resume summary "학교:{grade}/학점:{score}/만점:{scale}/경력:{career}/자격증:{count}"
        /// stored as ap_resume_info. License count and school fields stay empty when their info
        /// objects are null.
        /// </summary>
        private string GetResumeInfo(Applicant app)
        {
            SqlHelper sql = SqlHelper.GetInstanceNewApp(true);

            string school = app.personalInfo.schoolName;
            string career = app.personalInfo.intCareer.ToString();

            string license = "";
            if (app.licenseInfo != null)
            {
                license = app.licenseInfo.licenseCount.ToString(); ;
            }

            string score = "";
            string schoolUnityGrade = "";
            string totalGrade ="";
            // Score and school grade are only looked up when school info exists.
            if (app.schoolInfo != null)
            {

                totalGrade = app.schoolInfo.totalScore.ToString();
                score = app.schoolInfo.score.ToString();
                string sqlText = "";
                // The scale text picks the report_grade column the score is matched in, and a4 of
                // that row replaces it, e.g. scale "4.3" with score "3.8" reads a4 where a2 =
                // '3.8'. Any other scale text keeps the raw score.
                if (totalGrade == "4")
                {
                    sqlText = "select a4 from report_grade where a1 = '" + SqlEscape(score) + "'";
                    score = sql.ExecuteReader(sqlText);
                }
                else if (totalGrade == "4.3")
                {
                    sqlText = "select a4 from report_grade where a2 = '" + SqlEscape(score) + "'";
                    score = sql.ExecuteReader(sqlText);
                }
                else if (totalGrade == "4.5")
                {
                    sqlText = "select a4 from report_grade where a3 = '" + SqlEscape(score) + "'";
                    score = sql.ExecuteReader(sqlText);
                }

                // School names are shortened before a prefix or substring match in report_school.
                // Order matters: the graduate-school suffixes go first, and "대학교대학원" must become
                // "대" before "대학교" is replaced.
                string schoolShortName = school.Replace("대학원(석사)", "").Replace("대학원(박사)", "")
                    .Replace("국립", "")
                    .Replace("대학교대학원", "대")
                    .Replace("대학교", "대")
                    .Replace("대학", "대")
                    .Replace(" ", "");
                // The shortened name, e.g. "국립가나대학교 대학원(석사)" shortened to "가나대", is matched as a
                // prefix of a2 or anywhere in a3.
                sqlText = "select a1 from report_school where a2 like '" + SqlEscape(schoolShortName) + "%' or a3 like '%" + SqlEscape(schoolShortName) + "%';";

                schoolUnityGrade = sql.ExecuteReader(sqlText);

                // A school that matches no row gets grade "0" instead of an empty value.
                if (schoolUnityGrade == "")
                {
                    schoolUnityGrade = "0";
                }
            }
            else
            {
                // Without school info all three school fields are empty in the summary.
                score = "";
                schoolUnityGrade = "";
                totalGrade = "";
            }

            // E.g. grade 2, score 3.5, scale 4.5, career 3 and one license give
            // "학교:2/학점:3.5/만점:4.5/경력:3/자격증:1".
            return "학교:" + schoolUnityGrade + "/학점:" + score + "/만점:" + totalGrade + "/경력:" + career + "/자격증:" + license;
        }
    }
}
