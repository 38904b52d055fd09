/*
 * Shows a read-only summary of an interview that was assembled in earlier windows, then saves it
 * to the interview table, inserting a new row or updating the existing one depending on isEdit.
 * The previous button reopens QuestionAdd with the same InterviewData, so the values survive going
 * back. The question list holds question ids, and each id is turned into its text by a query
 * against a second database before it is listed. JobCategories reads iv_job_category and turns its
 * three depth columns into a flat list in which each item points to its parent's idx.
 */
using DevExpress.Xpf.Core;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;

using System.Windows;
using System.Windows.Controls;

namespace ValreVio.Interview.Form
{
    /// <summary>
    /// Confirm.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class Confirm : ThemedWindow
    {

        #region 1. 선언 및 초기화

        /// <summary>
        /// Set only by the constructor and shared by every handler. Window_Loaded skips the display
        /// when it is null.
        /// </summary>
        private InterviewData _iData;

        /// <summary>
        /// 확인 페이지 초기화
        /// </summary>
        /// <param name="iData"></param>
        public Confirm(InterviewData iData)
        {
            InitializeComponent();
            _iData = iData;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Check : Null Check
            if (_iData == null)
            {
                return;
            }
         
            GetAllData();
        }

        #endregion
        
        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            string _title = _iData.title;
            // Booleans are stored as the strings "1" and "0".
            string _opportunity = (_iData.isOpportunity) ? "1" : "0";
            string _ai = (_iData.isAI) ? "1" : "0";
            string _category = _iData.category;
            string _memo = _iData.memo;
            // The writer is the current user from Data.UserID, not a value carried in _iData.
            string _user = Data.UserID;
            string _companyIdx = _iData.companyID;

            string _questionList = "";
            foreach (string item in _iData.questionList)
            {
                _questionList += item + ",";
            }
            // Joins the ids and drops the trailing comma, so ["3","7"] becomes "3,7," and then
            // "3,7". An empty list leaves "", which the check below rejects.
            if (_questionList.Contains(','))
                _questionList = _questionList.Substring(0, _questionList.Length - 1);


            // Memo is not required. A null memo goes through EscapeSql as null, and C#
            // concatenation turns it into empty text.
            if (string.IsNullOrEmpty(_title) || string.IsNullOrEmpty(_opportunity) || string.IsNullOrEmpty(_category) || string.IsNullOrEmpty(_companyIdx) || string.IsNullOrEmpty(_questionList))
            {
                ThemedMessageBox.Show("cylerio 인터뷰", "인터뷰 생성에 필요한 모든 항목을 작성해주세요.", MessageBoxButton.OK);
                return;
            }

            // INSERT INTO INTERVIEW table
            SqlHelper dbHelper = SqlHelper.GetInstance();

            // isEdit decides between a new row and an update of the row whose i_idx matches
            // _iData.idx.
            if (!_iData.isEdit)
            {
                var query = "insert into interview  (i_title,  i_ai, i_opportunity, ic_category, i_question_list, i_memo,  i_writer, c_idx)  " +
                                         "values('" + EscapeSql(_title) + "','" + _ai + "', '" + _opportunity + "', '" + EscapeSql(_category) + "', '" + EscapeSql(_questionList) + "', '" + EscapeSql(_memo) + "',  '" + EscapeSql(_user) + "', '" + EscapeSql(_companyIdx) + "')";
                // The window closes only when at least one row is affected. Otherwise it stays
                // open and shows no message.
                if (dbHelper.ExecuteNonQuery(query) > 0)
                {
                    ThemedMessageBox.Show(null, "하이버프인터뷰 매니저", "인터뷰가 생성되었습니다. ", MessageBoxButton.OK, null, MessageBoxImage.None, false, MessageBoxOptions.None, WindowStartupLocation.CenterOwner, WindowTitleAlignment.Left, null);
                    Close();
                }
            }
            else // interview_edit // UPDATE
            {
                // Only updates stamp i_date, using the local clock in the "yyyy-MM-dd HH:mm:ss"
                // form.
                string nowTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                var query = "update interview " +
                                    "set i_title ='" + EscapeSql(_title) + "', i_ai='" + _ai + "',i_opportunity ='" + _opportunity + "', ic_category ='" + EscapeSql(_category) + "',i_question_list  ='" + EscapeSql(_questionList) + "',i_memo ='" + EscapeSql(_memo) + "',i_date ='" + nowTime + "', i_writer='" + EscapeSql(_user) + "' ,c_idx = '" + EscapeSql(_companyIdx) + "' " +
                                    "where i_idx ='" + _iData.idx.ToString() + "' ";
                
                if (dbHelper.ExecuteNonQuery(query) > 0)
                {
                    ThemedMessageBox.Show("cylerio 인터뷰", "인터뷰가 수정되었습니다.", MessageBoxButton.OK);
                    Close();
                }
            }
        }

        /// <summary>
        /// Escapes the value for use inside the single-quoted literals above and passes null
        /// through unchanged.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : MySqlHelper.EscapeString(value);
        }
        
        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            // The same InterviewData object is handed back, so anything changed here or earlier
            // stays in place.
            QuestionAdd questionAdd = new QuestionAdd(_iData);
            questionAdd.Show();

            Close();
        }

        private void GetAllData()
        {
            // Check : Null Check
            if(_iData == null)
            {
                return;
            }

            txtTitle.Text = _iData.title;
            txtCategory.Text = _iData.category;

            if (_iData.isAI)
                txtAI.Text = "A.I.면접";
            else
                txtAI.Text = "대면 면접";

            txtMemo.Text = _iData.memo;

            if (_iData.isOpportunity)
                txtOpportunity.Text = "ON";
            else
                txtOpportunity.Text = "OFF";

            // Questions are numbered from 1, so the first entry reads " 1. " followed by its text.
            int index = 1;
            foreach (string question in GetConvertStringSelectQuestionList(_iData.questionList))
            {
                ListBoxItem item = new ListBoxItem();
                item.Content = string.Format(" {0}. {1}", index++, question);
                lbQuestion.Items.Add(item);
            }
        }
        private List<string> GetConvertStringSelectQuestionList(List<string> selectQuestionList)
        {
            // The question texts come from a separate database than the interview table.
            SqlHelper newAppDB = SqlHelper.GetInstanceNewApp(true);
            List<string> stringSelectQuestionList = new List<string> { };
            foreach(var item in selectQuestionList)
            {
                // Empty ids are skipped, so they neither query the database nor use up a number in
                // the list.
                if (item != "")
                {
                    string question = newAppDB.ExecuteReader("SELECT que_question from iv_question where idx = " + item);
                    stringSelectQuestionList.Add(question);
                }
            }
            return stringSelectQuestionList;
        }
    }

    /// <summary>
    /// The category list is loaded as soon as the model is constructed. It is null when the query
    /// returns no rows.
    /// </summary>
    public class JobCategoryModel
    {
        public List<JobCategory> JobCategories { get; set; }
        public JobCategoryModel()
        {
            JobCategories jobCategories = new JobCategories();
            JobCategories = jobCategories.GetCategory();
        }
    }

    public class JobCategory
    {
        #region 선언 및 초기화
        /// <summary>
        /// Index
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// 부모 Index
        /// </summary>
        public int parentId { get; set; }
        /// <summary>
        /// 선택 이름
        /// </summary>
        public string name { get; set; }
        public JobCategory(int id, int parentId, string name)
        {
            this.id = id;
            this.parentId = parentId;
            this.name = name;
        }
        #endregion
    }
    public class JobCategories
    {  
        public List<JobCategory> GetCategory()
        {
            SqlHelper dbHelper = SqlHelper.GetInstanceNewApp(true);

            // 1. Query 작성

 
            string query = "select idx, job_depth_1, IFNULL(job_depth_2,0) as job_depth_2, " +
                                "IFNULL(job_depth_3,0) as job_depth_3, job_depth_text " +
                           "from iv_job_category " +
                          " where job_depth_1 >= 16 and delyn ='N'";

            // IFNULL turns a missing depth into 0, so a zero in job_depth_2 or job_depth_3 marks a
            // row as belonging to a higher level.
            DataTable dt = dbHelper.ExecuteDataTable(query);
      

            if(dt == null || dt.Rows.Count == 0)
            {
                return null;
            }

            List<JobCategory> categoryList = new List<JobCategory>();
            
            
            int parentIndex = 0;
            int depth1 = 0;
            int depth2 = 0;
            int depth3 = 0;
            string name = "";

            // 2. 반복문 끌리면서 데이터 넣어준다
            for(int i = 0; i < dt.Rows.Count; i++)
            {
                name = dt.Rows[i]["job_depth_text"].ToString();
                
                int idx = Convert.ToInt32(dt.Rows[i]["idx"]);
                depth1 = Convert.ToInt32(dt.Rows[i]["job_depth_1"]);
                depth2 = Convert.ToInt32(dt.Rows[i]["job_depth_2"]);
                depth3 = Convert.ToInt32(dt.Rows[i]["job_depth_3"]);

                JobCategory jobCategory = null;

                // Check : 1단계 카테고리라면
                //  Case: Parent index가 0
                if (depth1 > 0 && depth2 == 0 && depth3 == 0)
                {
                    // A first-level row is a root and gets parent 0.
                    parentIndex = 0;

                    //공통질문 일때는 (소프트스킬)을 붙인다.
                    if (name == "공통질문")
                    {
                        name += " (소프트스킬)";
                    }
                }
                // Check : 2단계 카테고리라면
                // Case : 같은 1단계 값을 가진 1단계 카테고리의 idx를 부모로 찾는다
                else if(depth1 > 0 && depth2 > 0 && depth3 == 0)
                {
                    // A second-level row such as (17,2,0) takes as its parent the idx of the
                    // first-level row (17,0,0).
                    parentIndex = Convert.ToInt32(dt.Select("job_depth_2 = '0' AND job_depth_3 = '0' and job_depth_1 = " + depth1.ToString())[0]["idx"]);
                }
                // Check : 3단계 카테고리라면
                // Case : 같은 1, 2단계 값을 가진 2단계 카테고리의 idx를 부모로 찾는다
                else if (depth1 > 0 && depth2 > 0 && depth3 > 0 )
                {
                    // A third-level row such as (17,2,5) takes as its parent the idx of the
                    // second-level row (17,2,0).
                    parentIndex = Convert.ToInt32(dt.Select("job_depth_2 = '" + depth2.ToString() + "' and job_depth_3 = '0' and job_depth_1 = " + depth1.ToString())[0]["idx"]);
                }

                // A row that fits none of the three patterns keeps the parentIndex left by the row
                // before it.
                jobCategory = new JobCategory(idx, parentIndex, name);
                
                // The row whose idx is 466 is moved to the front. All other rows keep the order
                // the query returned them in.
                if (idx == 466)
                {
                    categoryList.Insert(0, jobCategory);
                }
                else
                {
                    categoryList.Add(jobCategory);
                }
            }
            
            return categoryList;
        }
    }
}
