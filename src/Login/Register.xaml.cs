/*
 * Runs a sign-up window. Per-field validators flag bad input and check the member table for
 * duplicate IDs, phone numbers and emails. A select-all checkbox and three agreement boxes are
 * kept in step. On register, the form values are gathered and checked. One or more iv_university
 * rows are then written through a second SqlHelper instance, one row per major when an .xlsx list
 * was picked. Only if that succeeds are a company row and then a member row, linked to it by the
 * new company id, inserted. The chosen Excel path is state shared by the file picker and the
 * import.
 */
using DevExpress.Xpf.WindowsUI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Spreadsheet;
using Convert = System.Convert;

namespace ValreVio.Login
{
    /// <summary>
    /// Register.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class Register : DevExpress.Xpf.Core.ThemedWindow
    {
        /// <summary>
        /// Path of the .xlsx major list picked in btnMajorDown_Click; read by ImportMajorExcelFile
        /// and reset to null when a company registration is given a major list.
        /// </summary>
        string _fullPath = null;

        /// <summary>
        /// Phone numbers that txtPhone_Validate accepts without querying for an existing member;
        /// they are compared in hyphenated form.
        /// </summary>
        string[] _superPhoneKeyList =
            {
                "010-0000-0001",
                "010-0000-0002",
                "010-0000-0003",
                "000-0000-0000"
            };

        public Register()
        {
            InitializeComponent();
        }

        private void txtID_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            if (e.Value == null)
                return;
            string id = e.Value.ToString();

            Regex regex_Num = new Regex(@"[0-9]");

            // Digits set an error here, but validation goes on, so the branches below may replace
            // the message; when the ID is free, the early return leaves this digit error in place.
            if (regex_Num.IsMatch(id))
            {
                e.IsValid = false;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                e.ErrorContent = "숫자를 빼고 입력해주세요.";
            }

            // Three or more characters leads to the duplicate lookup; "ab" gets the length message
            // without any query.
            if (id.Length > 2)
            {
                if (IsValidID(id))
                {
                    return;
                }
                else
                {
                    e.IsValid = false;
                    e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                    e.ErrorContent = "이미 사용중인 아이디입니다.";
                }
            }
            else
            {
                e.IsValid = false;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                e.ErrorContent = "3자이상, 10자이하 값을 입력해주세요.";
            }
        }

        private void txtName_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            if (e.Value == null)
                return;
            string name = e.Value.ToString();

            // Rejects the name when any listed special character appears, e.g. "Kim#" fails while
            // spaces and hyphens pass.
            Regex regex = new Regex(@"[~!@\#$%^&*\()\=+|\\/:;?""<>']");
            if (regex.IsMatch(name))
            {
                e.IsValid = false;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                e.ErrorContent = "특수문자를 제거해주세요";
                return;
            }
        }

        private void txtPwd_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            if (e.Value == null)
                return;
            string pwd = e.Value.ToString();
            if (IsValidPwd(pwd))
            {
                return;
            }
            else
            {
                e.IsValid = false;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                e.ErrorContent = "영문/숫자/특수문자 5~20자";
            }
        }

        private void txtPwdConfirm_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            if (e.Value == null)
                return;
            // Both sides are trimmed before comparing, so trailing spaces alone never cause a
            // mismatch; the confirm value is checked against txtPwd.Text.
            string pwd_confirm = e.Value.ToString().Trim();
            string pwd = txtPwd.Text.Trim();
            if (pwd == pwd_confirm)
            {
                return;
            }
            else
            {
                e.IsValid = false;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                e.ErrorContent = "비밀번호가 일치하지 않습니다.";
            }
        }

        private void txtPhone_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            if (e.Value == null)
                return;
            string phone = e.Value.ToString().Trim();
            // Anchored, so the whole input must be the number. The {1} quantifiers change nothing.
            if (System.Text.RegularExpressions.Regex.IsMatch(phone, @"^01{1}[016789]{1}-[0-9]{3,4}-[0-9]{4}$"))
            {
                // 수퍼 전화번호는 중복체크 생략
                foreach (string superPhone in _superPhoneKeyList)
                {
                    // This check runs before hyphens are removed, so list entries must keep the
                    // hyphenated form.
                    if (superPhone == phone)
                        return;
                }
                SqlHelper sqlHelper = SqlHelper.GetInstance();
                // Hyphens are stripped to match the stored form, since btnRegister_Click saves the
                // phone without them; "010-1234-5678" is looked up as "01012345678".
                phone = phone.Replace("-", "").Trim();
                string query = "select count(m_idx) from member where m_mobile='" + EscapeSql(phone) + "' ";
                // Any count above zero means another member already has this mobile number.
                if (sqlHelper.ExecuteScalar(query) > 0)
                {
                    e.IsValid = false;
                    e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                    e.ErrorContent = "이미 등록된 휴대폰 번호입니다.";
                }
            }
            else
            {
                e.IsValid = false;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                e.ErrorContent = "잘못된 휴대폰 번호 형식입니다.";
            }
        }

        private void txtEmail_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            if (e.Value == null)
                return;
            string mail = e.Value.ToString().Trim();
            if (System.Text.RegularExpressions.Regex.IsMatch(mail, @"[a-zA-Z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-zA-Z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-zA-Z0-9](?:[a-zA-Z0-9-]*[a-zA-Z0-9])?\.)+[a-zA-Z0-9](?:[a-zA-Z0-9-]*[a-zA-Z0-9])?"))
            {
                SqlHelper sqlHelper = SqlHelper.GetInstance();
                // The trimmed address is looked up exactly as typed; a count above zero marks it
                // as taken.
                string query = "select count(m_idx) from member where m_mail='" + EscapeSql(mail) + "' ";
                int result = sqlHelper.ExecuteScalar(query);
                if (result > 0)
                {
                    e.IsValid = false;
                    e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                    e.ErrorContent = "이미 등록된 이메일입니다.";
                }
            }
            else
            {
                e.IsValid = false;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                e.ErrorContent = "잘못된 이메일 형식입니다.";
            }
        }

        /// <summary>
        /// On hover, an unchecked select-all box ticks all three agreement boxes. A checked one
        /// clears them, unless the "SetUnCheck" marker is pending, in which case only the marker is
        /// cleared.
        /// </summary>
        private void cbAll_MouseEnter(object sender, MouseEventArgs e)
        {
            if (cbAll.IsChecked == true)
            {
                // A null Tag becomes an empty string so the ToString comparison below can run.
                if (cbAll.Tag == null)
                {
                    cbAll.Tag = "";
                }
                if (cbAll.Tag.ToString() == "SetUnCheck")
                {
                    cbAll.Tag = "";
                }
                else
                {
                    cb1.IsChecked = false;
                    cb2.IsChecked = false;
                    cb3.IsChecked = false;
                }
            }
            else
            {
                cb1.IsChecked = true;
                cb2.IsChecked = true;
                cb3.IsChecked = true;
            }
        }

        private void cbAll_Checked(object sender, RoutedEventArgs e)
        {
            cb1.IsChecked = true;
            cb2.IsChecked = true;
            cb3.IsChecked = true;
        }

        private void cbAll_Unchecked(object sender, RoutedEventArgs e)
        {
            if (cbAll.Tag == null)
            {
                cbAll.Tag = "";
            }
            // The "SetUnCheck" marker means cb123_Unchecked cleared this box because one child was
            // unticked; the other children keep their state and the marker is consumed.
            if (cbAll.Tag.ToString() == "SetUnCheck")
            {
                cbAll.Tag = "";
            }
            else
            {
                cb1.IsChecked = false; cb2.IsChecked = false; cb3.IsChecked = false;
            }
        }

        private void cb123_Checked(object sender, RoutedEventArgs e)
        {
            // Ticking the last of the three boxes also ticks cbAll; its Checked handler then sets
            // the three boxes again, which changes nothing.
            if (cb1.IsChecked == true && cb2.IsChecked == true && cb3.IsChecked == true)
            {
                cbAll.IsChecked = true;
            }
        }

        private void cb123_Unchecked(object sender, RoutedEventArgs e)
        {
            if (cbAll.IsChecked == true)
            {
                // The marker must be set before IsChecked changes, because cbAll_Unchecked runs
                // during that assignment and would otherwise untick the remaining boxes. For
                // example, unticking cb2 with all boxes ticked leaves cb1 and cb3 ticked.
                cbAll.Tag = "SetUnCheck";
                cbAll.IsChecked = false;
            }
        }

        private void tos_cb1_Click(object sender, RoutedEventArgs e)
        {
            var wnd = new Tos_Privacy();
            wnd.ShowDialog();
        }

        private void btnFinish_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult dlg = WinUIMessageBox.Show("현재 실행 창을 닫겠습니까?", "Confirmation", MessageBoxButton.YesNo);
            if (dlg == MessageBoxResult.No)
            {
                // Choosing No leaves the window open.
                e.Handled = true;
                return;
            }
            this.Close();
        }

        private void btnRegister_Click(object sender, RoutedEventArgs e)
        {
            string id = txtID.Text.Trim();
            string pwd = txtPwd.Password.Trim();
            // Hyphens are removed so the stored phone matches the form that txtPhone_Validate
            // queries.
            string phone = txtPhone.Text.Trim().Replace("-", "");
            string mail = txtEmail.Text.Trim();
            string name = txtName.Text.Trim();
            string address  = txtCompanyAddress.Text.Trim();
            // Fixed values that are not read from the form, so they always pass the empty check
            // below.
            string businessNum = "111-22-33333";
            string companyName = txtCompanyName.Text.Trim();
            string companySerialNum = "SCHOOLBIZ";

            // Convert.ToInt32 on a boxed bool? gives 1 for true and 0 for false or null.
            int isServiceAgree = Convert.ToInt32(cb1.IsChecked);
            int isSMSAgree = Convert.ToInt32(cb2.IsChecked);
            int isMailAgree = Convert.ToInt32(cb3.IsChecked);

            // The first ticked of the three type boxes wins; with none ticked, uniType stays empty
            // and is passed on as such.
            string uniType = "";
            if (cbUniversity.IsChecked == true)
            {
                uniType = "U";
            }
            else if (cbHighSchool.IsChecked == true)
            {
                uniType = "H";
            }
            else if (cbCompany.IsChecked == true)
            {
                uniType = "C";
            }

            // Any empty trimmed field stops the whole registration before any database write.
            if (string.IsNullOrEmpty(id) ||
                string.IsNullOrEmpty(pwd) ||
                string.IsNullOrEmpty(phone) ||
                string.IsNullOrEmpty(mail) ||
                string.IsNullOrEmpty(address) ||
                string.IsNullOrEmpty(businessNum) ||
                string.IsNullOrEmpty(companyName) ||
                string.IsNullOrEmpty(name) ||
                string.IsNullOrEmpty(companySerialNum)
                )
            {
                WinUIMessageBox.Show("모든 항목을 입력해주세요", "하이버프인터뷰 매니저", MessageBoxButton.OK);
                return;
            }
            if (isServiceAgree == 0)
            {
                WinUIMessageBox.Show("이용 약관의 동의가 필요합니다.", "하이버프인터뷰 매니저", MessageBoxButton.OK);
                return;
            }
            Util util = new Util();
            // The iv_university rows are written first. A zero result (no row written, no majors
            // read, or a company with a major list) stops before the company and member inserts.
            // The password goes through Util.NewEncryption only after that step.
            if (InsertDataUniversity(name, id, uniType) != 0)
            {
                pwd = util.NewEncryption(pwd);
                InsertData(id, pwd, phone, mail, address, businessNum, companyName, isServiceAgree, isSMSAgree, isMailAgree, name, companySerialNum);
            }
            else
            {
                WinUIMessageBox.Show("가입에 실패하였습니다", "하이버프인터뷰 매니저", MessageBoxButton.OK);
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter moves focus to the next control as Tab would, and marking the event
                // handled keeps the key from reaching the focused control.
                TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Next);
                UIElement elementWithFocus = Keyboard.FocusedElement as UIElement;
                if (elementWithFocus != null)
                {
                    elementWithFocus.MoveFocus(request);
                }
                e.Handled = true;
            }
        }

        private bool IsValidID(string id)
        {
            SqlHelper sqlHelper = SqlHelper.GetInstance();
            // Any existing member with this exact m_id makes the ID invalid.
            string query = "select count(m_idx) from member where m_id='" + EscapeSql(id) + "' ";
            int result = sqlHelper.ExecuteScalar(query);
            if (result > 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        // 영문, 숫자, 특수문자 포함 5자 이상
        private bool IsValidPwd(string pwd)
        {

            // Needs at least one letter of either case, a digit, one of the listed special
            // characters, and five or more characters: "ab1!x" passes, "abcde" lacks a digit and
            // "a1!" is too short.
            Regex regex_lower = new Regex(@"[a-z]");
            Regex regex_upper = new Regex(@"[A-Z]");
            Regex regex_Num = new Regex(@"[0-9]");
            Regex regex_spc = new Regex(@"[~!@\#$%^&*\()\=+|\\/:;?""<>']");

            if (!regex_lower.IsMatch(pwd) && !regex_upper.IsMatch(pwd))
            {
                return false;
            }
            else
            {
                if (regex_Num.IsMatch(pwd) && regex_spc.IsMatch(pwd))
                {
                    if (pwd.Length >= 5)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return false;
        }

        private void InsertData(string id, string pwd, string phone, string email, string address, string businessNum, string companyName, int isServiceAgree, int isSMSAgree, int isMailAgree, string name, string companySerialNum)
        {
            SqlHelper sqlHelper = SqlHelper.GetInstance();
            int lastIdx = 0;
            string query = "";
            // Register and expiry dates use DateTime's default culture format, with expiry 90 days
            // on; m_pwd_last_change below uses the fixed yyyy-MM-dd HH:mm:ss format instead.
            string registerDate = DateTime.Now.ToString();
            string expireDate = DateTime.Now.AddDays(90).ToString();
            // The insert and SELECT last_insert_id() run as one batch, so ExecuteScalar returns
            // the new company id, which becomes the member's c_idx.
            query = "insert into company (c_name, c_number, c_address, c_serial_number, c_resigter_date, c_expire_date) values ('" + EscapeSql(companyName) + "','" + EscapeSql(businessNum) + "','" + EscapeSql(address) + "','" + EscapeSql(companySerialNum) + "','" + registerDate + "','" + expireDate + "'); SELECT last_insert_id(); ";
            lastIdx = sqlHelper.ExecuteScalar(query);
            query = "insert into member (c_idx, m_id, m_pwd, m_mobile, m_mail, m_agree_service, m_agree_sms , m_agree_email, m_visit_count, m_name, m_pwd_last_change, m_level) " +
                                                     "values( '" + lastIdx.ToString() + "','" + EscapeSql(id) + "','" + EscapeSql(pwd) + "','" + EscapeSql(phone) + "','" + EscapeSql(email) + "','" +
                                                     isServiceAgree.ToString() + "','" + isSMSAgree.ToString() + "','" + isMailAgree.ToString() + "', 1, '" + EscapeSql(name) + "', '" +
                                                     DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "' , 1); ";
            int result = sqlHelper.ExecuteNonQuery(query);
            // Only a positive row count shows the success message and closes the window; otherwise
            // the window stays open with no message.
            if (result > 0)
            {

                WinUIMessageBox.Show("cylerio 인터뷰에 가입되었습니다.", "하이버프인터뷰 매니저", MessageBoxButton.OK);
                // Window.GetWindow on this window returns the window itself, so the registration
                // form closes.
                Window.GetWindow(this).Close();
            }
        }

        /// <summary>
        /// Returns 0 when nothing was written, 1 after per-major rows and 2 after a single row
        /// without majors; with majors, only the last insert's outcome decides the result.
        /// </summary>
        private int InsertDataUniversity(string name, string id, string uniType)
        {
            int result = 0;
            SqlHelper sqlHelper = SqlHelper.GetInstanceNewApp(true);

            // The new code is one above the current highest uni_code, e.g. 41 gives 42, and every
            // row written for this registration shares it.
            int uni_code  = Convert.ToInt32(sqlHelper.ExecuteReader("SELECT uni_code FROM iv_university ORDER BY uni_code DESC LIMIT 1;")) + 1;
            
            int templete = 0;


            List<string> majorData = new List<string>();

            // The placeholder text in checkMajor means no file was picked; any other text means
            // _fullPath holds a chosen .xlsx.
            if (checkMajor.Text.Trim() != "Excel 파일을 선택해 주세요")
            {
                if (uniType != "C")
                {
                    majorData = ImportMajorExcelFile();

                    if (majorData != null)
                    {
                        // Template numbers with a major list: H gives 2 and U gives 3, while an
                        // empty type keeps 0.
                        if (uniType == "H")
                        {
                            templete = 2;
                        }
                        else if (uniType == "U")
                        {
                            templete = 3;
                        }

                        // Major codes run from 1 in sheet order, so the first listed major gets
                        // uni_major_code 1; an empty list inserts nothing and leaves result at 0.
                        for (int i = 1; i <= majorData.Count; i++)
                        {
                            string query = "INSERT INTO iv_university (uni_name, uni_code, uni_major_code, uni_major, uni_url, uni_type, delyn, uni_template) VALUES " +
                                           "('" + EscapeSql(name) + "', '" + uni_code.ToString() + "', '" + i.ToString() + "', '" + EscapeSql(majorData[i - 1]) + "', '" + EscapeSql(id) + "', '" + EscapeSql(uniType) + "', 'N', '" + templete.ToString() + "');";

                            result = sqlHelper.ExecuteNonQuery(query) == 0 ? 0 : 1;
                        }
                    }
                }
                else
                {
                    WinUIMessageBox.Show("기업엔 학과를 넣을 수 없습니다.", "하이버프인터뷰 매니저", MessageBoxButton.OK);

                    // Clearing the path and restoring the placeholder resets the picker; result
                    // stays 0, so the caller also reports a failed sign-up.
                    _fullPath = null;
                    checkMajor.Text = "Excel 파일을 선택해 주세요";
                    
                }
            }
            else
            {
                // Without a major list, C and an empty type give template 0, H gives 1, and U also
                // keeps 0.
                if(uniType == "C")
                {
                    templete = 0;
                }
                else if (uniType == "H")
                {
                    templete = 1;
                }

                string query = "INSERT INTO iv_university (uni_name, uni_code, uni_url, uni_type, delyn, uni_template) VALUES " +
                "('" + EscapeSql(name) + "', '" + uni_code.ToString() + "', '" + EscapeSql(id) + "', '" + EscapeSql(uniType) + "', 'N', '" + templete.ToString() + "');";

                result = sqlHelper.ExecuteNonQuery(query) == 0 ? 0 : 2;
            }
            
            return result;
        }

        private void btnMajorDown_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Filter = "Excel Major Files|*.xlsx";

            // OK 버튼 누르면 function 호출.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                _fullPath = dialog.FileName;
                // The comparison is case-sensitive and runs after _fullPath is assigned;
                // checkMajor.Text changes only when the extension passes.
                if (Path.GetExtension(_fullPath) != ".xlsx")
                {
                    MessageBox.Show("엑셀 파일을 선택해 주세요");
                    return;
                }

                checkMajor.Text = Path.GetFileName(dialog.FileName);
            }
        }

        private List<string> ImportMajorExcelFile()
        {
            using Workbook workbook = new Workbook();
            // Reads column A of the first worksheet for as many rows as its data range spans and
            // skips blank values; the using declaration disposes the workbook when the method
            // returns.
            workbook.LoadDocument(_fullPath, DocumentFormat.Xlsx);

            // workSheet
            Worksheet worksheet = workbook.Worksheets[0];

            int rowCount = worksheet.GetDataRange().RowCount;

            List<string> majorData = new List<string>();

            for(int i = 0; i < rowCount; i++)
            {
                string major = worksheet.Cells[i, 0].Value.ToString();
                if(!string.IsNullOrEmpty(major))
                {
                    majorData.Add(major);
                }
            }

            return majorData;
        }

        private static string EscapeSql(string value)
        {
            // Escapes MySQL special characters for values placed inside quoted literals; null
            // passes through unchanged.
            return value == null ? null : MySql.Data.MySqlClient.MySqlHelper.EscapeString(value);
        }


    }
}
