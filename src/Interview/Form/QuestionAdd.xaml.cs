using DevExpress.Xpf.Core;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace ValreVio.Interview.Form
{
    /// <summary>
    /// QuestionAdd.xaml에 대한 상호 작용 논리 (인터뷰 작성 2단계: 질문 선택)
    /// </summary>
    public partial class QuestionAdd : ThemedWindow
    {
        #region 1. 선언 및 초기화

        /// <summary>
        /// Add 에서 넘어온 인터뷰 데이터. 선택한 질문의 idx 는 questionList 에 담아 Confirm 으로 넘긴다
        /// </summary>
        private InterviewData _iData;

        /// <summary>
        /// 직무 분류 (idx -> 트리 항목)
        /// </summary>
        private Dictionary<int, TreeViewItem> _categoryItems = new Dictionary<int, TreeViewItem>();

        /// <summary>
        /// 선택한 직무 분류의 질문 목록 (idx, question, select)
        /// </summary>
        private DataTable _dtQuestion;

        public QuestionAdd(InterviewData iData)
        {
            InitializeComponent();
            _iData = iData;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            GetCategoryData();

            // Case : 이미 고른 질문이 있다면(이전 / 수정) 첫 질문의 직무 분류를 열어 선택된 질문을 보여준다
            if (_iData.questionList.Count > 0)
            {
                string jobIdx = SqlHelper.GetInstanceNewApp(true).ExecuteReader("select job_idx from iv_question where idx = @idx",
                                                                               new MySqlParameter("@idx", _iData.questionList[0]));
                int idx;
                if (int.TryParse(jobIdx, out idx) && _categoryItems.ContainsKey(idx))
                {
                    TreeViewItem parent = _categoryItems[idx].Parent as TreeViewItem;
                    while (parent != null)
                    {
                        parent.IsExpanded = true;
                        parent = parent.Parent as TreeViewItem;
                    }
                    _categoryItems[idx].IsSelected = true;
                }
            }
        }

        #endregion

        /// <summary>
        /// 직무 분류를 부모 / 자식 트리로 채운다
        /// </summary>
        private void GetCategoryData()
        {
            JobCategoryModel model = new JobCategoryModel();

            // Check : Null Check
            if (model.JobCategories == null)
            {
                return;
            }

            foreach (JobCategory category in model.JobCategories)
            {
                TreeViewItem item = new TreeViewItem();
                item.Header = category.name;
                item.Tag = category.id;
                _categoryItems[category.id] = item;
            }

            foreach (JobCategory category in model.JobCategories)
            {
                // Case : 부모가 있다면 부모 밑에, 없다면 최상위에 넣는다
                if (category.parentId != 0 && _categoryItems.ContainsKey(category.parentId))
                {
                    _categoryItems[category.parentId].Items.Add(_categoryItems[category.id]);
                }
                else
                {
                    tvCategory.Items.Add(_categoryItems[category.id]);
                }
            }
        }

        private void tvCategory_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeViewItem item = tvCategory.SelectedItem as TreeViewItem;

            // Check : Null Check
            if (item == null)
            {
                return;
            }

            GetQuestionData((int)item.Tag);
        }

        /// <summary>
        /// 직무 분류의 질문을 가져오고, 이미 고른 질문은 선택 표시한다
        /// </summary>
        private void GetQuestionData(int jobIdx)
        {
            SqlHelper newAppDB = SqlHelper.GetInstanceNewApp(true);

            _dtQuestion = newAppDB.ExecuteDataTable("select idx, que_question as question " +
                                                    "  from iv_question " +
                                                    " where job_idx = @job_idx and delyn = 'N' " +
                                                    " order by idx",
                                                    new MySqlParameter("@job_idx", jobIdx));

            // Check : Null Check
            if (_dtQuestion == null)
            {
                gridQuestion.ItemsSource = null;
                return;
            }

            _dtQuestion.Columns.Add("select", typeof(bool));
            foreach (DataRow row in _dtQuestion.Rows)
            {
                row["select"] = _iData.questionList.Contains(row["idx"].ToString());
            }

            gridQuestion.ItemsSource = _dtQuestion.DefaultView;
        }

        /// <summary>
        /// 질문 선택 / 해제 : 선택한 순서대로 questionList 에 idx 를 넣고 뺀다
        /// </summary>
        private void chkQuestion_Click(object sender, RoutedEventArgs e)
        {
            CheckBox check = sender as CheckBox;

            // Check : Null Check
            if (check == null || check.Tag == null)
            {
                return;
            }

            string idx = check.Tag.ToString();
            bool isChecked = check.IsChecked == true;

            if (isChecked && !_iData.questionList.Contains(idx))
            {
                _iData.questionList.Add(idx);
            }
            else if (!isChecked)
            {
                _iData.questionList.Remove(idx);
            }

            // 목록을 다시 그려도 선택 표시가 남도록 행 값도 바꿔준다
            foreach (DataRow row in _dtQuestion.Rows)
            {
                if (row["idx"].ToString() == idx)
                {
                    row["select"] = isChecked;
                }
            }
        }

        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            // 같은 데이터로 돌아가므로 앞에서 입력한 값과 고른 질문이 유지된다
            Add add = new Add(_iData);
            add.Show();

            Close();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Case : 고른 질문이 없다면
            if (_iData.questionList.Count == 0)
            {
                ThemedMessageBox.Show("하이버프인터뷰 매니저", "질문을 선택해 주세요", MessageBoxButton.OK);
                return;
            }

            Confirm confirm = new Confirm(_iData);
            confirm.Show();

            Close();
        }
    }
}
