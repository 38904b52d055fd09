/*
 * Fills a grid with one row per university. Each row has the name, URL, code and joined-member
 * count from the university tables, plus the join date and last visit of the member whose name
 * matches the school, read from the member table through a second connection. BindData runs once,
 * from the constructor, and replaces _apList; the grid receives only each Applicant's
 * PersonalInfo. The two check boxes switch the grid view between paging and the group panel, never
 * both at once.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using ValreVio.Applicant;
using ValreVio;
using MySql.Data.MySqlClient;

namespace InterviewSchool.Student.Form
{
    public partial class SchoolList : UserControl
    {
        /// <summary>
        /// Rebuilt by BindData; left empty when the query returns no schools, in which case the
        /// grid source is not touched.
        /// </summary>
        private List<Applicant> _apList;

        public SchoolList()
        {
            InitializeComponent();

            _apList = new List<Applicant>();

            BindData();
        }

        #region WinForm

        private void BindData()
        {
            if (_apList != null)
            {
                _apList.Clear();
            }

            var sqlHelper = ValreVio.SqlHelper.GetInstanceNewApp(true);
            // Each university is joined with its count of iv_member rows whose mem_ex_1 equals its
            // code. Schools with none get 0, type B is excluded, and the highest idx comes first.
            var query = @"SELECT uni_name AS name, uni_url AS url, uni_code AS code, IFNULL(m.mcount,0) AS mcount FROM iv_university 
                        LEFT OUTER JOIN(SELECT mem_name, mem_ex_1, COUNT(mem_ex_1) AS mcount FROM iv_member GROUP BY mem_ex_1) 
                        AS m ON uni_code = m.mem_ex_1 WHERE uni_type not in ('B') GROUP BY code ORDER BY idx desc";

            DataTable dt = sqlHelper.ExecuteDataTable(query);


            if (dt != null && dt.Rows.Count > 0)
            {
                // Builds the quoted, comma-separated name list for the IN clause; two schools A
                // and B give 'A','B' once the trailing comma is trimmed.
                string schoolNames = "";

                foreach (DataRow r in dt.Rows)
                    schoolNames += "'" + MySqlHelper.EscapeString(r["name"].ToString().Trim()) + "',";

                if (!string.IsNullOrEmpty(schoolNames))
                    schoolNames = schoolNames.TrimEnd(',');


                var mainSqlHelper = ValreVio.SqlHelper.GetInstance();
                // Only members below level 3 are read, newest m_idx first, so the first match per
                // name below is the most recent member.
                query = $"SELECT m_resigter_date, m_visit_date,m_name FROM member WHERE m_name in ({schoolNames}) and m_level <3 order by m_idx desc";
                DataTable memberTable = mainSqlHelper.ExecuteDataTable(query);

                dt.Columns.Add("select");
                dt.Columns.Add("count");
                dt.Columns.Add("job");

                _apList = new List<Applicant>();

                Util util = new Util();
                util.GetFilePath("직접입력");

                Applicant ap = null;

                foreach (DataRow r in dt.Rows)
                {
                    ap = new Applicant();
                    PersonalInfo pi = new PersonalInfo();

                    pi.MSchoolName = r["name"].ToString().Trim();
                    pi.MSchoolURL = r["url"].ToString().Trim();
                    pi.MJoinStudent = r["mcount"].ToString().Trim();

                    // When no member rows came back at all, both dates are set to empty; when rows
                    // exist but none matches this school, the dates are left unassigned.
                    if (memberTable.Rows.Count > 0)
                    {
                        // Single quotes are doubled to fit the DataTable.Select filter syntax.
                        var memberRows = memberTable.Select("m_name = '" + pi.MSchoolName.Replace("'", "''") + "'");

                        if (memberRows.Length > 0)
                        {
                            pi.MJoinDate = Convert.ToDateTime(memberRows[0]["m_resigter_date"]).ToString("yyyy.MM.dd");
                            pi.MLastLogin = Convert.ToDateTime(memberRows[0]["m_visit_date"]).ToString();
                        }
                    }
                    else
                    {
                        pi.MJoinDate = "";
                        pi.MLastLogin = "";
                    }

                    ap.personalInfo = pi;

                    _apList.Add(ap);
                }

                gridList.ItemsSource = _apList.Select(item => item.personalInfo).ToList();
            }
        }

        private void gridControl_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
            var pi = (PersonalInfo)gridList.CurrentItem;
        }

        private void OnRowMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var pi = gridList.CurrentItem;
        }

        private void OnRowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            int i = e.HitInfo.RowHandle;
        }

        #endregion //WinForm

        /// <summary>
        /// Paging and the group panel exclude each other: turning paging on hides the panel and
        /// unticks its box.
        /// </summary>
        private void cbAllowPaging_Checked(object sender, RoutedEventArgs e)
        {
            if (cbAllowPaging.IsChecked == true)
            {
                view.ShowGroupPanel = false;
                cbShowPanel.IsChecked = false;
                view.AllowPaging = true;
            }
            else
                view.AllowPaging = false;
        }

        /// <summary>
        /// Mirrors cbAllowPaging_Checked: showing the panel turns paging off and unticks the paging
        /// box.
        /// </summary>
        private void cbShowPanel_Checked(object sender, RoutedEventArgs e)
        {
            if (cbShowPanel.IsChecked == true)
            {
                view.AllowPaging = false;
                cbAllowPaging.IsChecked = false;
                view.ShowGroupPanel = true;
            }
            else
                view.ShowGroupPanel = false;
        }
    }
}
