/*
 * A dialog that takes the user through a three-level job category choice. Each level is loaded
 * from iv_job_category and pruned to entries that have questions in iv_question under their leaf
 * categories. Picking level 1 fills level 2, and picking level 2 fills level 3. Each handler
 * stores the chosen codes in step1–step3 and clears the deeper ones. The fields are public, so the
 * codes can still be read after Close: Cancel empties them, and Confirm closes only when all three
 * are set.
 */
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.WindowsUI;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValreVio.Applicant.Form
{
    /// <summary>
    /// JobCategory.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class JobCategory : WinUIDialogWindow
    {
        /// <summary>
        /// Depth codes of the current choice; an empty string means that level has no choice, which
        /// Confirm_Click checks.
        /// </summary>
        public string step1 = "";
        public string step2 = "";
        public string step3 = "";

        public JobCategory()
        {
            InitializeComponent();
            GetCategoryData();
        }

        private static string Escape(object value)
        {
            return MySql.Data.MySqlClient.MySqlHelper.EscapeString(Convert.ToString(value));
        }

        private void GetCategoryData()
        {
            SqlHelper helper = SqlHelper.GetInstanceNewApp(true);
            // Loads only top-level rows, with depth 2 and 3 null, the depth-1 range limits and no
            // deleted rows.
            string query = "select job_depth_1, job_depth_2, job_depth_3, job_depth_text from iv_job_category where job_depth_2 is null and job_depth_3 is null and job_depth_1 >= 16 and  job_depth_1 != 33  and delyn ='N'";

            DataTable dt = helper.ExecuteDataTable(query);

            foreach (DataRow row in dt.Rows)
            {
                string depth1 = row["job_depth_1"].ToString();

                // Runs one count query per row. A level-1 entry with no questions under any
                // non-deleted leaf is marked deleted, which hides it from the DefaultView bound
                // below.
                if (helper.ExecuteScalar("select  count(*) from iv_question where job_idx in (select idx from iv_job_category where job_depth_1 ='" + Escape(depth1) + "' and job_depth_3 is not null and delyn ='N')") == 0)
                {
                    row.Delete();
                }
            }

            this.cbCategory1.ItemsSource = dt.DefaultView;
            this.cbCategory1.DisplayMemberPath = "job_depth_text";
            this.cbCategory1.SelectedItem = "job_depth_1";
        }
        private void cbCategory1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = (ComboBox)sender;

            var selected = cb.Items.GetItemAt(cb.SelectedIndex) as System.Data.DataRowView;
            // Column 0 is job_depth_1 because the select lists it first.
            string value = selected.Row.ItemArray[0].ToString();

            SqlHelper helper = SqlHelper.GetInstanceNewApp(true);
            string query =
                "select job_depth_1, job_depth_2, job_depth_3,  job_depth_text from iv_job_category where job_depth_1 = '" + Escape(value) + "' and job_depth_2 is not null and job_depth_3 is null and delyn ='N'";

            DataTable dt = helper.ExecuteDataTable(query);

            ObservableCollection<string> list = new ObservableCollection<string>();

            foreach (DataRow row in dt.Rows)
            {
                list.Add(row["job_depth_text"].ToString());

                string depth1 = row["job_depth_1"].ToString();
                string depth2 = row["job_depth_2"].ToString();

                // The same pruning as level 1, narrowed to this depth-1/depth-2 pair.
                if (helper.ExecuteScalar("select  count(*) from iv_question where job_idx in (select idx from iv_job_category where job_depth_1 ='" + Escape(depth1) + "' and job_depth_2 ='" + Escape(depth2) + "' and job_depth_3 is not null and delyn ='N')") == 0)
                {
                    row.Delete();
                }
            }

            this.cbCategory2.ItemsSource = dt.DefaultView;
            this.cbCategory2.DisplayMemberPath = "job_depth_text";
            this.cbCategory2.IsDropDownOpen = true;

            step1 = value;
            // A new level 1 voids the level-2/3 choices made under the old one.
            step2 = "";
            step3 = "";
        }

        private void cbCategory2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = (ComboBox)sender;

            // SelectedIndex is -1 when no item is selected, for example after cbCategory1 replaces
            // this combo's ItemsSource.
            if (cb.SelectedIndex == -1)
            {
                return;
            }

            var selected = cb.Items.GetItemAt(cb.SelectedIndex) as DataRowView;
            string value = selected.Row.ItemArray[0].ToString();
            // Columns 0 and 1 are job_depth_1 and job_depth_2, so the pair names the level-2
            // entry.
            string code = selected.Row.ItemArray[1].ToString();

            SqlHelper helper = SqlHelper.GetInstanceNewApp(true);
            string query =
            "select job_depth_1, job_depth_2, job_depth_3, job_depth_text from iv_job_category where job_depth_1 = '" + Escape(value) + "' and job_depth_2  = '" + Escape(code) + "'  and job_depth_3 is not null and delyn ='N'";

            DataTable dt = helper.ExecuteDataTable(query);

            ObservableCollection<string> list = new ObservableCollection<string>();

            foreach (DataRow row in dt.Rows)
            {
                list.Add(row["job_depth_text"].ToString());

                string depth1 = row["job_depth_1"].ToString();
                string depth2 = row["job_depth_2"].ToString();
                string depth3 = row["job_depth_3"].ToString();

                if (helper.ExecuteScalar("select  count(*) from iv_question where job_idx in (select idx from iv_job_category where job_depth_1 ='" + Escape(depth1) + "' and job_depth_2 ='" + Escape(depth2) + "' and job_depth_3 ='" + Escape(depth3) + "') and delyn ='N'") == 0)
                {
                    row.Delete();
                }
            }

            this.cbCategory3.ItemsSource = dt.DefaultView;
            this.cbCategory3.DisplayMemberPath = "job_depth_text";
            this.cbCategory3.IsDropDownOpen = true;

            step1 = value;
            step2 = code;
            step3 = "";
        }


        private void cbCategory3_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // All three codes are read again from the combos' current selections. A null level-2
            // or level-3 selection leaves the earlier step value unchanged.
            DataRowView category1 = (DataRowView)cbCategory1.SelectedItem;
            DataRowView category2 = (DataRowView)cbCategory2.SelectedItem;
            DataRowView category3 = (DataRowView)cbCategory3.SelectedItem;

            // Columns 0, 1 and 2 are the depth codes, the same the earlier handlers keep.
            step1 = category1[0].ToString();

            if (category2 != null) { step2 = category2[1].ToString(); }

            if (category3 != null) { step3 = category3[2].ToString(); }
        }

        private void cbCategory1_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!cbCategory1.IsDropDownOpen)
            {
                cbCategory1.IsDropDownOpen = true;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Clears the codes so that, after the dialog closes, empty strings show that nothing
            // was chosen.
            this.step1 = "";
            this.step2 = "";
            this.step3 = "";
            this.Close();
        }

        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            // Blocks closing until every level has a code; the dialog stays open after the error
            // box.
            if (step1 == "" || step2 == "" || step3 == "")
            {
                DevExpress.Xpf.Core.ThemedMessageBox.Show(title: "cylerio 인터뷰",
                                 text: "직무 카테고리를 모두 선택해 주세요.",
                                 messageBoxButtons: System.Windows.MessageBoxButton.OK,
                                 image: MessageBoxImage.Error);

                return;
            }
            this.Close();
        }
    }
}
