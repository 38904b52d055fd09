using DevExpress.Xpf.Core;
using MySql.Data.MySqlClient;
using System;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace ValreVio.Interview.Form
{
    /// <summary>
    /// Add.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class Add : ThemedWindow
    {
        #region 1. 선언 및 초기화

        /// <summary>
        /// Holds the interview being built or edited; after either constructor it is never null, so
        /// the later handlers read it without a check.
        /// </summary>
        private InterviewData _iData;

        /// <summary>
        /// Both flags default to true, so if no radio button raises Checked the interview is saved
        /// as an A.I. interview with retries allowed.
        /// </summary>
        bool _isAI = true;
        bool _isOpportunity = true;

        /// <summary>
        /// 새로 작성
        /// </summary>
        public Add()
        {
            InitializeComponent();
            _iData = null;
            if (_iData == null)
            {
                _iData = new InterviewData();
                _iData.companyID = Data.CompanyID;
            }
        }

        /// <summary>
        /// 다른 분류로 이동 
        /// </summary>
        /// <param name="iData"></param>
        public Add(InterviewData iData)
        {
            InitializeComponent();
            // A null argument falls back to a new interview for the current company, exactly as
            // the parameterless constructor does.
            _iData = iData;

            if (_iData == null)
            {
                _iData = new InterviewData();
                _iData.companyID = Data.CompanyID;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Fields are filled first, and then GetCategoryData replaces the combo box source and
            // selects row 0. Through SelectionChanged that overwrites txtCategory, which is why
            // the saved category is written back afterwards.
            GetAllData();
            GetCategoryData();
            txtCategory.Text = "";
            // If category is null this comparison is true and the loop below runs, and the null
            // comparison then matches no row.
            if (_iData.category != "")
            {
                txtCategory.Text = _iData.category;
                // If no row matches, categoryIndex ends equal to the item count, which is past the end of
                // the list, and the combo box is left with no selection.
                int categoryIndex = 0;
                foreach (DataRowView item in cbCategory.Items)
                {
                    if (item["category"].ToString() == _iData.category)
                    {
                        break;
                    }
                    categoryIndex++;
                }
                
                cbCategory.SelectedIndex = categoryIndex;
            }
        }

        private void GetAllData()
        {
            if(_iData == null) { return; }

            txtTitle.Text = _iData.title;
            txtCategory.Text = _iData.category;
            txtMemo.Text = _iData.memo;

            // The form has no face-to-face button, so for a non-A.I. interview nothing is checked
            // here and only the flag records the mode.
            if (_iData.isAI)
            {
                cbAI1.IsChecked = true;
                _isAI = true;
            }
            else
            {
                _isAI = false;
            }

            if (_iData.isOpportunity)
            {
                cbOpportunity1.IsChecked = true;
                _isOpportunity = true;
            }
            else
            {
                cbOpportunity2.IsChecked = true;
                _isOpportunity = false;
            }
        }

        private void btnCategoryDel_Click(object sender, RoutedEventArgs e)
        {
            // The Tag is bound to the category column, so it holds only the category name, and the
            // row's count column holds its number of interviews.
            string category = ((Button)e.OriginalSource).Tag.ToString();

            // Case : 분류에 인터뷰가 있다면 (예: "인사총무" 인터뷰 1개)
            if (((Button)e.OriginalSource).DataContext is DataRowView row && row["count"].ToString() != "")
            {
                var resultMsg = ThemedMessageBox.Show("하이버프인터뷰 매니저", category + " 에 해당하는 모든 인터뷰가 삭제됩니다. 삭제하시겠습니까?", MessageBoxButton.YesNo);

                // 모두 다 삭제하시겠습니까?
                if (resultMsg == MessageBoxResult.Yes)
                {
                    DeleteCategory(category);
                }
            }
            else
            {
                var resultMsg = ThemedMessageBox.Show("하이버프인터뷰 매니저", category + " 를 삭제하시겠습니까?", MessageBoxButton.YesNo);

                // 삭제하시겠습니까?
                if (resultMsg == MessageBoxResult.Yes)
                {
                    DeleteCategory(category);
                }
            }
            
        }

        private void DeleteCategory(string category)
        {
            SqlHelper dbHelper = SqlHelper.GetInstance();
            // Two statements in one command: first every interview in the category for this
            // company is removed, then the category row itself. The list is refreshed only if the
            // combined result reports affected rows.
            string sql = "delete from interview where ic_category ='" + EscapeSql(category) + "' and c_idx ='" + Data.CompanyID + "' ; delete from  interview_category where ic_category = '" + EscapeSql(category) + "' and c_idx = '" + Data.CompanyID + "'";
            
            if (dbHelper.ExecuteNonQuery(sql) > 0)
            {
                GetCategoryData();
            }
        }

        private static string EscapeSql(string value)
        {
            // Null passes through unchanged; every other value is escaped for use inside a
            // single-quoted MySQL literal.
            return value == null ? null : MySqlHelper.EscapeString(value);
        }

        #endregion

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Case : 조건에 맞지 않았다면
            if (!txtTitle.DoValidate() || cbCategory.SelectedIndex < 0)
            {
                return;
            }
            
            _iData.title = txtTitle.Text.Trim();

            // Case : 콤보 박스의 해당 인덱스의 카테고리를 선택했다면(이값을 가져와 인터뷰 데이터에 넣는다)
            DataRowView drv = (DataRowView)cbCategory.SelectedItem;

            if (string.IsNullOrEmpty(txtTitle.Text.Trim()))
            {
                ThemedMessageBox.Show("하이버프인터뷰 매니저", "인터뷰 제목을 입력해 주세요", MessageBoxButton.OK);
                return;
            }
            else if(drv == null)
            {
                ThemedMessageBox.Show("하이버프인터뷰 매니저", "인터뷰 분류를 선택해 주세요", MessageBoxButton.OK);
                return;
            }
            
            if (drv != null)
            {
                // Takes column 0 of the row, which the category query aliases as "category".
                var category = drv.Row.ItemArray[0];
                if (category != null)
                {
                    _iData.category = category.ToString();
                }
            }

            _iData.memo = txtMemo.Text;
            _iData.isOpportunity = _isOpportunity;
            _iData.isAI = _isAI;

            // QuestionAdd receives the same InterviewData instance, so whatever was set here
            // carries forward to the next window.
            QuestionAdd questionAdd = new QuestionAdd(_iData);
            questionAdd.Show();
            Close();
        }

        private void txtCategory_KeyDown(object sender, KeyEventArgs e)
        {
            // Case : 엔터를 눌렀다면
            if (e.Key == Key.Enter)
            {
                // An empty or whitespace-only box is rejected, since the insert trims the text.
                if (string.IsNullOrWhiteSpace(txtCategory.Text))
                {
                    ThemedMessageBox.Show("하이버프인터뷰 매니저", "카테고리를 입력해주세요.", MessageBoxButton.OK);
                    return;
                }

                InsertCategoryData();
            }
        }

        private void InsertCategoryData()
        {
            SqlHelper dbHelper = SqlHelper.GetInstance();
            string category = txtCategory.Text.Trim();

            // The upsert makes re-entering an existing category a no-op insert, so no
            // duplicate-key error is raised.
            string sqlCategory = "insert into interview_category (ic_category, c_idx) values ('" + EscapeSql(category) + "', '" + Data.CompanyID + "') on   duplicate key update ic_category = values(ic_category), c_idx = values(c_idx) ";
            
            if (dbHelper.ExecuteNonQuery(sqlCategory) > 0)
            {
                // Reloads the list with the new category preselected. If the insert affects no
                // rows, the list and selection stay as they were.
                GetCategoryData(category);
            }

            txtCategory.Text = category;
        }

        private void GetCategoryData(string selectCategory = "")
        {
            SqlHelper dbHelper = SqlHelper.GetInstance();

            // Company index 1 is listed next to the current company, so those shared categories
            // show up for every company.
            DataTable dtCategory = dbHelper.ExecuteDataTable("select ic_category as category, c_idx " +
                                                             "  from interview_category " +
                                                             " where ( c_idx = 1 or " +
                                                                    " c_idx = " + Data.CompanyID + ")");
                                                            
            // Check : Null Check
            if (dtCategory == null)
            {
                return;
            }

            // Interviews are counted per category for the current company only, the interviews
            // that DeleteCategory removes with the category.
            DataTable dtCategoryCount = dbHelper.ExecuteDataTable("select ic_category as category, COUNT(ic_category) as count, c_idx " +
                                     "  from interview " +
                                     " where c_idx = @c_idx " +
                                     " group by ic_category",
                                     new MySqlParameter("@c_idx", Data.CompanyID));

            // Check : Null Check
            if (dtCategoryCount == null)
            {
                return;
            }

            // 카테고리별 인터뷰 개수 컬럼 추가
            dtCategory.Columns.Add("count");
            
            string category = "";
            // Stays 0 when selectCategory is empty or matches no row, so the first category is
            // selected in that case.
            int selectedIndex = 0;
            for(int i = 0; i < dtCategory.Rows.Count; i++)
            {
                category = dtCategory.Rows[i]["category"].ToString().Trim();

                // Case : Index(Row)에 해당하는 카테고리를 선택해 놨다면 해당 하는 값을 넣어서 처리해 준다
                if (selectCategory == category)
                {
                    selectedIndex = i;
                }

                // Case : Index(Row)에 해당하는 카테고리 데이터에 인터뷰 데이터가 있다면
                DataRow[] matchRows = dtCategoryCount.Select("category='" + category.Replace("'", "''") + "'");
                if (matchRows != null && matchRows.Length != 0)
                {
                    dtCategory.Rows[i]["count"] = matchRows[0]["count"];
                }
            }

            // With zero rows the list is emptied too, so a deleted last category is not left listed.
            cbCategory.ItemsSource = dtCategory.DefaultView;

            // Check : null Check
            if (dtCategory.Rows.Count > 0)
            {
                cbCategory.SelectedIndex = selectedIndex;
            }
        }

        private void cbCategory_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 선택했다면
            if(cbCategory.SelectedItem == null)
            {
                return;
            }

            string category = ((DataRowView)cbCategory.SelectedItem)["category"].ToString();

            // 카테고리 Text Box를 갱신 해준다
            txtCategory.Text = category;
        }

        /// <summary>
        /// ComboBox의 선택된 값이 바뀌었을때 실행됨
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbCategory_SelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            // 선택했다면
            if (cbCategory.SelectedItem == null)
            {
                return;
            }

            string category = ((DataRowView)cbCategory.SelectedItem)["category"].ToString();
            txtCategory.Text = category;
        }

        // 인터뷰 제목 검토
        private void txtTitle_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            // Case : 조건에 밎지 않았다.
            if (e.Value == null)
            {
                e.IsValid = false;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Information;
                e.ErrorContent = "제목을 입력해주세요";
                return;
            }

            
            // Case : 조건에 맞았다.
            e.IsValid = true;
            e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.None;
            e.ErrorContent = "";
            return;
        }

        private void txtCategory_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            // Case : 직접입력을 통해 값을 지웠다
            if(e.Value == null)
            {
                e.IsValid = false;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Information;
                e.ErrorContent = "인터뷰 분류를 입력해주세요";
                return;
            }

            // Case : 정상적으로 값이 남아있다
            e.IsValid = true;
            e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.None;
            e.ErrorContent = "";
            return;
        }

        /// <summary>
        /// 인터뷰 방식 선택
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioButton1_Checked(object sender, RoutedEventArgs e)
        {
            var contents = (sender as RadioButton).Content;  // Content 값 읽기
            // The mode is chosen by the button's displayed text, so changing a Content label in
            // the XAML changes the behavior here.
            if(contents as string == "A.I.면접")
            {
                _isAI = true;
            }
            else
            {
                _isAI = false;
            }
        }

        /// <summary>
        /// 지원자 기회 선택
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioButton2_Checked(object sender, RoutedEventArgs e)
        {
            var contents = (sender as RadioButton).Content;  // Content 값 읽기
            // As above, the flag depends on the exact "YES" label.
            if (contents as string == "YES")
            {
                _isOpportunity = true;
            }
            else
            {
                _isOpportunity = false;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
