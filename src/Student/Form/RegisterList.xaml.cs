/*
 * Loads registered members from the database and shows each one's PersonalInfo in a grid. The
 * manager account queries every member whose school code belongs to a university row whose type is
 * not 'B'. Any other account queries only the members of Data.SchoolCode. A second query on
 * iv_university resolves school and major names while each row is mapped into an Applicant. Paging
 * and the group panel are toggled against each other, and the export handlers write the grid view
 * to a dated file in Documents and open it with the shell.
 */
using DevExpress.Mvvm.Native;
using DevExpress.Spreadsheet;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using ValreVio.Applicant;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Core.Native;
using Path = System.IO.Path;
using System.Data.SqlTypes;

namespace ValreVio.Student.Form
{
    public partial class RegisterList : UserControl
    {
        /// <summary>
        /// Holds one Applicant per loaded row; the grid is bound to a separate list of their
        /// PersonalInfo objects, not to this list.
        /// </summary>
        List<Applicant.Applicant> _apList;

        public RegisterList()
        {
            InitializeComponent();

            _apList = new List<Applicant.Applicant>();

            // The wait cursor covers the database queries in BindData and is reset to the default
            // afterwards.
            Mouse.OverrideCursor = Cursors.Wait;

            BindData();

            Mouse.OverrideCursor = null;
        }

        void BindData()
        {
            if (_apList != null)
                _apList.Clear();

            SqlHelper helper = SqlHelper.GetInstanceNewApp(true);
            string strSql = "";

            if (Data.UserID == "manager")
            {
                // In the manager query mem_ex_2 comes back as majorNum, and the major and
                // schoolName columns come from subqueries on iv_university. The job column joins,
                // with ", ", the job_depth_text of every category that is listed in the member's
                // recruit categories of type 'M' that are not deleted.
                strSql = "SELECT idx, mem_name AS name, mem_tel AS phone, mem_gender AS gender ,mem_age AS age, mem_ex_1 AS school, mem_reg_date AS date, mem_visit_date AS visitDate, mem_visit_count AS visitCount, mem_email AS email, mem_pay AS salary, mem_education AS education, mem_address AS address, mem_career AS career,  mem_ex_2 AS majorNum, mem_ex_3 AS schoolNumber, (select uni_name from iv_university where m.mem_ex_2 = idx) as schoolName, (SELECT uni_major from iv_university WHERE m.mem_ex_2 = idx) AS major, (SELECT GROUP_CONCAT(job_depth_text SEPARATOR ', ') from iv_job_category WHERE FIND_IN_SET(iv_job_category.idx, (SELECT GROUP_CONCAT(DISTINCT job_idx SEPARATOR ',') FROM iv_member_recruit_category AS mr WHERE mr.mem_rec_type = 'M' AND mr.delyn = 'N' AND mr.mem_idx = m.idx))) AS job FROM iv_member AS m WHERE m.mem_ex_1 is not null and mem_ex_1 !='' and mem_ex_1 in (select uni_code from iv_university where  uni_type!='B') ORDER BY idx desc";
            }
            else
            {
                // Here mem_ex_2 is returned directly as major, a university idx that is matched
                // against dtMajor in the loop below; there are no schoolName or majorNum columns.
                strSql = "SELECT idx, mem_name AS name, mem_tel AS phone, mem_gender AS gender ,mem_age AS age, mem_ex_1 AS school, mem_reg_date AS date, mem_visit_date AS visitDate, mem_visit_count AS visitCount, mem_email AS email, mem_pay AS salary, mem_education AS education, mem_address AS address, mem_career AS career,  mem_ex_2 AS major, mem_ex_3 AS schoolNumber, (SELECT GROUP_CONCAT(job_depth_text SEPARATOR ', ') from iv_job_category WHERE FIND_IN_SET(iv_job_category.idx, (SELECT GROUP_CONCAT(DISTINCT job_idx SEPARATOR ',') FROM iv_member_recruit_category AS mr WHERE mr.mem_rec_type = 'M' AND mr.delyn = 'N' AND mr.mem_idx = m.idx))) AS job FROM iv_member AS m WHERE mem_ex_1 =" + Data.SchoolCode + " ORDER BY  idx desc ";
            }

            DataTable dt = helper.ExecuteDataTable(strSql);
            DataTable dtMajor = null;

            string schoolName = "";
            if (Data.UserID == "manager")
            {
                dtMajor = helper.ExecuteDataTable("select idx, uni_name, uni_code, uni_major  from iv_university WHERE uni_type not in ('B')");
                schoolName = "누리면접 매니저 관리자";
            }
            else
            {
                dtMajor = helper.ExecuteDataTable("select idx, uni_name, uni_major_code, uni_major from iv_university where uni_code = " + Data.SchoolCode);
                // Takes the school name from the first university row for the school code, so this
                // assumes at least one such row exists.
                schoolName = dtMajor.Rows[0]["uni_name"].ToString();
            }

            this.txtSchoolName.Text = schoolName;

            // The school name is already shown at this point; with no rows, the grid keeps
            // whatever ItemsSource it had before.
            if (dt == null || dt.Rows.Count <= 0)
                return;

            _apList = new List<Applicant.Applicant>();

            Util util = new Util();
            util.GetFilePath("직접입력");

            Applicant.Applicant ap = null;

            DataRow[] drMajor = null;

            foreach (DataRow dr in dt.Rows)
            {
                ap = new Applicant.Applicant();

                PersonalInfo personalInfo = new PersonalInfo();

                // A date that cannot be parsed leaves applyDate unset instead of failing;
                // visitDate below is handled the same way.
                if (DateTime.TryParse(dr["date"].ToString(), out DateTime date))
                {
                    personalInfo.applyDate = date.ToString("yyyy/MM/dd HH:mm");
                }
                personalInfo.idx = dr["idx"].ToString();
                personalInfo.site = schoolName;
                personalInfo.name = dr["name"].ToString();
                personalInfo.gender = dr["gender"].ToString();
                personalInfo.phone = dr["phone"].ToString();
                // An empty age becomes 0; any other text goes through Convert.ToInt32.
                personalInfo.age = string.IsNullOrEmpty(dr["age"].ToString()) ? 0 : Convert.ToInt32(dr["age"].ToString());
                personalInfo.hopeSalary = dr["salary"].ToString();
                personalInfo.education = dr["schoolNumber"].ToString();
                personalInfo.career = dr["career"].ToString();
                personalInfo.address = dr["address"].ToString();
                // An empty or zero visit count is stored as 1, for example "" becomes 0 and then
                // 1, so a listed member always shows at least one visit.
                personalInfo.visitCount = dr["visitCount"].ToString() == "" ? 0 : Convert.ToInt32(dr["visitCount"].ToString());
                if (personalInfo.visitCount == 0)
                {
                    personalInfo.visitCount = 1;
                }
                
                if (DateTime.TryParse(dr["visitDate"].ToString(), out DateTime visitDate))
                {
                    personalInfo.visitDate = visitDate.ToString("yyyy/MM/dd HH:mm");
                }

                if (Data.UserID == "manager")
                {
                    personalInfo.schoolName = dr["schoolName"].ToString();

                    // Finds the member's university by uni_code and uses the name from the first
                    // match as the search text.
                    drMajor = dtMajor.Select("uni_code = '" + dr["school"]?.ToString() + "'");

                    personalInfo.visitSchoolSearch = drMajor[0]["uni_name"].ToString().Trim();

                    if (!string.IsNullOrEmpty(dr["major"].ToString()))
                    {
                        // The major is found by idx through majorNum, and the first matching row
                        // gives its name.
                        drMajor = dtMajor.Select("idx = '" + dr["majorNum"].ToString() + "'");
                        personalInfo.schoolMajor = drMajor[0]["uni_major"].ToString().Trim();
                    }
                    else
                    {
                        personalInfo.schoolMajor = "-";
                    }

                }
                else
                {
                    personalInfo.schoolName = schoolName;

                    // The assignment inside the condition fills drMajor, so the major branch runs
                    // only when major is non-empty and matches at least one university row.
                    if ( !string.IsNullOrEmpty(dr["major"].ToString())
                        && (drMajor = dtMajor.Select("idx = '" + dr["major"].ToString() + "'")).Length > 0)
                    {
                        personalInfo.schoolMajor = drMajor[0]["uni_major"].ToString().Trim();
                        personalInfo.visitSchoolSearch = drMajor[0]["uni_major"].ToString().Trim();
                    }
                    else if (personalInfo.education.Contains('/'))
                    {
                        schoolMajor.Header = "학년/반";
                        string[] educations = personalInfo.education.Split('/');
                        personalInfo.visitSchoolSearch = educations[0] + "학년" + educations[1] + "반";
                        personalInfo.schoolMajor = educations[0] + "학년" + educations[1] + "반";
                    }
                    else
                    {
                        // When there is neither a major nor a grade/class value, the member's name
                        // is used as the search text and both school fields show "-".
                        personalInfo.visitSchoolSearch = dr["name"].ToString();
                        personalInfo.schoolMajor = "-";
                        personalInfo.education = "-";
                    }
                }
                
                personalInfo.jobTitle = dr["job"].ToString();

                // Only the two listed gender values get a placeholder photo; any other value
                // leaves photo null.
                if (personalInfo.gender == "남")
                {
                    personalInfo.photo = "/Image/nophoto_man.png";
                }
                else if (personalInfo.gender == "여")
                {
                    personalInfo.photo = "/Image/nophoto_woman.png";
                }
                else
                {
                    personalInfo.photo = null;
                }
                ap.personalInfo = personalInfo;
                _apList.Add(ap);
            }

            // ToList builds a new list, so later changes to _apList do not reach the grid until
            // BindData runs again.
            this.gridList.ItemsSource = _apList.Select(ap => ap.personalInfo).ToList();
        }

        private void gridControl_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            var data = (PersonalInfo)gridList.CurrentItem;
        }
        private void OnRowMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var currentItem = this.gridList.CurrentItem;
        }

        private void OnRowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            RowHandle rowHandle = e.HitInfo.RowHandle;
        }

        private void cbAllowPaging_Checked(object sender, RoutedEventArgs e)
        {
            if (this.cbAllowPaging.IsChecked == true)
            {
                this.view.ShowGroupPanel = false;
                this.cbShowPanel.IsChecked = false;
                this.view.AllowPaging = true;
            }
            else
            {
                this.view.AllowPaging = false;
            }
        }

        private void cbShowPanel_Checked(object sender, RoutedEventArgs e)
        {
            if (this.cbShowPanel.IsChecked == true)
            {
                this.view.AllowPaging = false;
                this.cbAllowPaging.IsChecked = false;
                this.view.ShowGroupPanel = true;
            }
            else
            {
                this.view.ShowGroupPanel = false;
            }
        }

        /// <summary>
        /// UseShellExecute makes the shell open the file with its associated application; any
        /// failure is shown in a message box with the exception text instead of being thrown.
        /// </summary>
        private void OpenFile(string path)
        {
            try
            {
                Process pr = new Process();
                pr.StartInfo = new ProcessStartInfo(path) { UseShellExecute = true };
                pr.Start();
            }
            catch (Exception ex)
            {
                ThemedMessageBox.Show("누리면접 매니저", ex.ToString() + " 파일을 열수없습니다. ", MessageBoxButton.OK);
            }
        }

        private void OnExportToXls(object sender, RoutedEventArgs e)
        {
            string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            // The file name carries only today's short date, so repeated exports of the same type
            // on the same day target the same path.
            folderPath += @"\highbuffinterview_" + DateTime.Today.ToShortDateString() + ".xlsx";

            this.view.ExportToXlsx(folderPath);

            OpenFile(folderPath);
        }

        private void OnExportToCsv(object sender, RoutedEventArgs e)
        {
            string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

            folderPath += @"\highbuffinterview_" + DateTime.Today.ToShortDateString() + ".csv";
            this.view.ExportToCsv(folderPath);

            OpenFile(folderPath);
        }

        private void OnExportToPng(object sender, RoutedEventArgs e)
        {
            string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

            folderPath += @"\highbuffinterview_" + DateTime.Today.ToShortDateString() + ".png";
            this.view.ExportToImage(folderPath);

            OpenFile(folderPath);
        }
    }
}
