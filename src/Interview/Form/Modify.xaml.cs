/*
 * Lists the signed-in company's interviews in a grid, newest first, and hands the one the user
 * picks to the Add window for editing. Loading the window runs the query once. The edit button and
 * a row double-click both go through EditInterview, which marks the item isEdit, opens Add with it
 * and closes this window.
 */
using DevExpress.Xpf.Core;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;

namespace ValreVio.Interview.Form
{
    /// <summary>
    /// Modify.xaml에 대한 상호 작용 논리 (인터뷰 관리)
    /// </summary>
    public partial class Modify : ThemedWindow
    {
        #region 1. 선언 및 초기화

        public Modify()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            GetInterviewData();
        }

        #endregion

        /// <summary>
        /// 회사의 인터뷰 목록을 최근 등록순으로 가져온다
        /// </summary>
        private void GetInterviewData()
        {
            SqlHelper dbHelper = SqlHelper.GetInstance();

            // The query is filtered by Data.CompanyID and ordered by i_date descending, so the
            // first grid row is the most recently registered interview.
            DataTable dt = dbHelper.ExecuteDataTable("select i_idx, c_idx, i_title, i_ai, i_opportunity, ic_category, i_question_list, i_memo, i_writer, i_date " +
                                                     "  from interview " +
                                                     " where c_idx = @c_idx " +
                                                     " order by i_date desc",
                                                     new MySqlParameter("@c_idx", Data.CompanyID));

            // Check : Null Check
            if (dt == null || dt.Rows.Count == 0)
            {
                // ExecuteDataTable returns null on failure, so a failed query and an empty result
                // both leave an empty grid instead of throwing.
                gridList.ItemsSource = null;
                return;
            }

            List<InterviewData> interviewList = new List<InterviewData>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow row = dt.Rows[i];
                InterviewData item = new InterviewData();
                // interviewNum is the row position plus one in this newest-first order, not the
                // stored key. Three rows give "1", "2" and "3", with "1" the latest, while idx
                // keeps the real i_idx.
                item.interviewNum = (i + 1).ToString();
                item.idx = Convert.ToInt32(row["i_idx"]);
                item.companyID = row["c_idx"].ToString();
                item.title = row["i_title"].ToString();
                item.isAI = Convert.ToBoolean(row["i_ai"]);
                item.isOpportunity = Convert.ToBoolean(row["i_opportunity"]);
                item.category = row["ic_category"].ToString();
                item.memo = row["i_memo"].ToString();
                item.writer = row["i_writer"].ToString();
                item.registerDate = Convert.ToDateTime(row["i_date"]);
                // date is a display copy of registerDate to the minute, so seconds are dropped.
                item.date = item.registerDate.ToString("yyyy-MM-dd HH:mm");

                // "3,7" -> ["3", "7"] (빈 값은 넣지 않는다)
                List<string> qList = new List<string>();
                // A NULL column turns into "" through ToString. It therefore gives an empty list,
                // not null, which QuestionAdd relies on when it checks questionList.Count.
                // Trimming turns " 3, ,7," into ["3", "7"].
                foreach (string q in row["i_question_list"].ToString().Split(','))
                {
                    if (q.Trim() != "")
                    {
                        qList.Add(q.Trim());
                    }
                }
                item.questionList = qList;

                interviewList.Add(item);
            }

            gridList.ItemsSource = interviewList;
        }

        /// <summary>
        /// 선택한 인터뷰를 수정 모드로 인터뷰 작성 화면(Add)에 넘긴다
        /// </summary>
        private void EditInterview()
        {
            // CurrentItem is the focused row's object. When no row is focused, the cast gives
            // null.
            InterviewData iData = gridList.CurrentItem as InterviewData;

            // Case : 선택된 인터뷰가 없다면
            if (iData == null)
            {
                ThemedMessageBox.Show("하이버프인터뷰 매니저", "수정할 인터뷰를 선택해 주세요", MessageBoxButton.OK);
                return;
            }

            // The flag rides on the same object that QuestionAdd later passes back to Add and on
            // to Confirm.
            iData.isEdit = true;

            Add add = new Add(iData);
            add.Show();
            Close();
        }

        private void btnModify_Click(object sender, RoutedEventArgs e)
        {
            EditInterview();
        }

        private void view_RowDoubleClick(object sender, DevExpress.Xpf.Grid.RowDoubleClickEventArgs e)
        {
            EditInterview();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
