/*
 * A dialog for entering a new applicant by hand or editing one. The constructor copies a
 * PersonalInfo into the controls, and the parameterless form starts blank with an editable title.
 * On save, btnUpdate_Click validates name and phone and writes control values back into that same
 * PersonalInfo, so the caller sees them. It then copies a chosen PDF into a folder under a derived
 * name and inserts or updates a row in applicant_direct. DialogResult becomes true only when the
 * database call reports at least one row; a file error sets it false. The resume copy needs
 * btnResumeDown_Click to have stored _fullPath first.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using MySql.Data.MySqlClient;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValreVio.Applicant.Form
{
    /// <summary>
    /// 메인페이지에서 지원자 인력 추가 클릭
    /// </summary>
    public partial class AddDirect : ThemedWindow
    {
        /// <summary>
        /// The same object the caller passed in. Edits are written into it before saving, so it
        /// holds them even when the save fails.
        /// </summary>
        public PersonalInfo _pInfo;
        private string _filename;
        /// <summary>
        /// Source PDF chosen in the browse dialog. It is null until a file is picked.
        /// </summary>
        string _fullPath;

        public AddDirect(PersonalInfo pInfo)
        {
            InitializeComponent();
            _pInfo = pInfo;
            GetData();
        }

        /// <summary>
        /// 새 지원자 추가: 빈 정보로 열고 채용 공고를 직접 입력하게 한다
        /// </summary>
        public AddDirect() : this(new PersonalInfo())
        {
            txtTitle.IsReadOnly = false;
        }


        /// <summary>
        /// Optional fields are copied only when they hold a value, so the combos keep their
        /// defaults otherwise.
        /// </summary>
        private void GetData()
        {
            if (_pInfo == null)
                return;

            txtTitle.Text              = _pInfo.jobTitle;
            txtCategory1.Text          = _pInfo.jobcategory1;
            txtCategory2.Text          = _pInfo.jobcategory2;
            txtName.Text               = _pInfo.name;
            if (!string.IsNullOrEmpty(_pInfo.phone))
                txtPhone.Text = _pInfo.phone;
            if (_pInfo.age != 0)
                cbAge.Text = _pInfo.age.ToString();
            if (!string.IsNullOrEmpty(_pInfo.gender))
                cbGender.Text = _pInfo.gender ;
            txtAddress.Text            = _pInfo.address;
            if (!string.IsNullOrEmpty(_pInfo.education))
                cbEducation.Text = _pInfo.education;
            txtMajor.Text              = _pInfo.schoolMajor;
            // The combo items are whole years from 1년 to 10년; intCareer counts months.
            if (_pInfo.intCareer != 0)
                cbCareer.Text = (_pInfo.intCareer / 12).ToString() + "년";

        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {            
            // Name and phone are the only required fields. Each validator rejects a null, empty or
            // blank value.
            if (!txtName.DoValidate())
                return;


            if (!txtPhone.DoValidate())
                return;
        


            string _name = txtName.Text.Trim();
            // Hyphens are dropped, so "010-0000-0000" is stored as "01000000000".
            string _phone = txtPhone.Text.Trim().Replace("-", "");
            string _jobTitle = txtTitle.Text.Trim();
            _pInfo.jobTitle = _jobTitle;
            
            _pInfo.name        = _name;
            _pInfo.phone       = _phone;
            // These are fixed values for every hand-entered applicant, and the registration date
            // is cleared.
            _pInfo.photo       = "pack://application:,,,/DevExpress.Images.v21.2;component/DevAV/View/Customers_32x32.png";
            _pInfo.gubun       = 2;
            _pInfo.site        = "직접입력";
            _pInfo.registerdate = "";



            string _age = "";
            // Each combo is written back only when it has a selection, so an empty combo keeps the
            // earlier value. The age text must be numeric, or Convert.ToInt32 throws.
            if (cbAge.EditValue != null)
            {
                _age = cbAge.EditText.ToString();
                _pInfo.age = Convert.ToInt32(_age);
            }

            string _gender = "";
            if (cbGender.EditValue != null)
            {
                _gender = cbGender.EditText;
                _pInfo.gender = _gender;
                // Gender text other than these two leaves intGender unchanged.
                if (_pInfo.gender == "남")
                    _pInfo.intGender = 1;
                else if (_pInfo.gender == "여")
                    _pInfo.intGender = 2;
            }


            string _education = "";
            if (cbEducation.EditValue != null)
            {
                _education = cbEducation.EditText;
                // The one selection fills three education fields.
                _pInfo.graduation = _education;
                _pInfo.education = _education;
                _pInfo.schoolGb = _education; 
            }


            string _major = "";
            // A cleared box keeps the previous major; whitespace-only text is stored as "" after
            // Trim.
            if (!string.IsNullOrEmpty(txtMajor.Text))
            {
                _major = txtMajor.Text.Trim();
                _pInfo.schoolMajor = _major;
            }


            string _careerYears = "";
            if (cbCareer.EditValue != null)
            {
                _careerYears = cbCareer.EditText.Replace("년","");
                // For example, "3년" becomes 36 months. SaveApplicant later strips every "년" from
                // the derived career text.
                _pInfo.intCareer = Convert.ToInt32(_careerYears) * 12;
                _pInfo.career = _pInfo.GetCareerValue(_pInfo.intCareer);

            }


            string _hopeSalary = "";
            if (cbSalary.EditValue != null)            
            {
                _hopeSalary = cbSalary.EditText;
                _pInfo.hopeSalary = _hopeSalary;
            }

            

            string _school = "";
            if (!string.IsNullOrEmpty(txtSchool.Text))
            {
                _school = txtSchool.Text.Trim();
                _pInfo.schoolName = _school;
            }

            string _address = "";
            if (!string.IsNullOrEmpty(txtAddress.Text))
            {
                _address = txtAddress.Text.Trim();
                _pInfo.address = _address;
            }

            // The label text acts as the flag for whether a file was picked; only a changed label
            // triggers the copy.
            if (checkResume.Text.Trim() != "선택된 파일 없음")
            {
                // The target name is built from job title, name and stripped phone, e.g.
                // 직접입력_<title>_<name>_01012345678.pdf, with characters a file name cannot hold
                // turned into '-'. The same applicant and posting therefore always map to one file.
                _filename = new Util().CheckFileName("직접입력_" + _jobTitle + "_" + _name + "_" + _phone + ".pdf");
                string _folder = new Util().GetFilePath("직접입력");

                // 이력서 폴더 만들기 (기존 폴더가 없으면 만들기)
                Util util = new Util();
                util.CreateDirectory(_folder);

                // The name is recorded before the copy, so it stays set even if copying fails.
                _pInfo.resumeFileName = _filename;

                try
                {
                    // Picking the stored copy itself needs no copy; deleting it first would lose it.
                    if (!string.Equals(_fullPath, System.IO.Path.Combine(_folder, _filename), StringComparison.OrdinalIgnoreCase))
                    {
                        // The old target is removed first because File.Copy without overwrite
                        // throws when the target exists.
                        if (System.IO.File.Exists(System.IO.Path.Combine(_folder, _filename)))  // Full Path 경로로 변경 
                        {
                            System.IO.File.Delete(System.IO.Path.Combine(_folder, _filename));
                        }

                        // A source path that no longer exists skips the copy silently, but the
                        // file name is still saved.
                        if (System.IO.File.Exists(_fullPath))
                        {
                            System.IO.File.Copy(_fullPath, System.IO.Path.Combine(_folder, _filename));
                        }
                    }
                }
                catch (Exception ex)
                {
                    util.LogWrite(ex.ToString());
                    // In a modal dialog this closes the window, and the database save is skipped.
                    this.DialogResult = false;
                    return;
                }
            }

            // 저장: 새 지원자는 INSERT, 수정은 ap_idx + c_idx 로 UPDATE (경력은 년 단위 숫자로 저장)
            if (SaveApplicant(string.IsNullOrEmpty(_pInfo.idx)) <= 0)
            {
                // The dialog stays open so the user can retry. An update that matches no row also
                // lands here.
                ThemedMessageBox.Show("cylerio 인터뷰", "지원자 정보를 저장하지 못했습니다.", MessageBoxButton.OK);
                return;
            }

            // 수정: 인력정보(personalInfoItem) 업데이트 후 닫기
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Sends a parameterized statement and returns ExecuteNonQuery's result, which the caller
        /// treats as rows affected. An insert fixes the site and the 발송전 status. An update matches
        /// both ap_idx and the current company, so another company's row is never changed.
        /// </summary>
        private int SaveApplicant(bool isNew)
        {
            string sql = isNew
                ? "insert into applicant_direct(ap_site, ap_title, ap_name, ap_phone, ap_age, ap_gender, ap_career, ap_major, ap_education, " +
                  "ap_address, ap_hope_salary, ap_school, ap_status, ap_resume, date, c_idx) " +
                  "values ('직접입력', @title, @name, @phone, @age, @gender, @career, @major, @education, " +
                  "@address, @salary, @school, '발송전', @resume, @date, @c_idx)"
                : "update applicant_direct set ap_title = @title, ap_name = @name, ap_phone = @phone, ap_age = @age, ap_gender = @gender, " +
                  "ap_career = @career, ap_major = @major, ap_education = @education, ap_address = @address, ap_hope_salary = @salary, " +
                  "ap_school = @school, ap_resume = @resume where ap_idx = @idx and c_idx = @c_idx";

            return SqlHelper.GetInstance().ExecuteNonQuery(sql,
                new MySqlParameter("@title", _pInfo.jobTitle ?? ""),
                new MySqlParameter("@name", _pInfo.name ?? ""),
                new MySqlParameter("@phone", _pInfo.phone ?? ""),
                new MySqlParameter("@age", _pInfo.age == 0 ? "" : _pInfo.age.ToString()),
                new MySqlParameter("@gender", _pInfo.gender ?? ""),
                new MySqlParameter("@career", (_pInfo.career ?? "").Replace("년", "")),
                new MySqlParameter("@major", _pInfo.schoolMajor ?? ""),
                new MySqlParameter("@education", _pInfo.education ?? ""),
                new MySqlParameter("@address", _pInfo.address ?? ""),
                new MySqlParameter("@salary", _pInfo.hopeSalary ?? ""),
                new MySqlParameter("@school", _pInfo.schoolName ?? ""),
                new MySqlParameter("@resume", _pInfo.resumeFileName ?? ""),
                new MySqlParameter("@date", DateTime.Now),
                new MySqlParameter("@idx", _pInfo.idx ?? ""),
                new MySqlParameter("@c_idx", Data.CompanyID));
        }

        // 이력서 파일 선택
        private void btnResumeDown_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Filter = "Pdf Files|*.pdf";
            // Cancelling keeps any earlier path and label.
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {                
                _fullPath = openFileDialog.FileName;
                // Only the file name is shown; btnUpdate_Click compares this label to decide
                // whether to copy.
                checkResume.Text = System.IO.Path.GetFileName(openFileDialog.FileName);
            }
        }

        private void txtPhone_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            // DoValidate in btnUpdate_Click raises this check. A null, empty or blank value fails
            // it with a critical error.
            if (e.Value == null || string.IsNullOrWhiteSpace(e.Value.ToString()))
            {
                e.IsValid = false;

                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                e.ErrorContent = "번호 입력해주세요";
            }
            else
            {
                e.IsValid = true;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.None;
                e.ErrorContent = "";
            }
        }

        private void txtName_Validate(object sender, DevExpress.Xpf.Editors.ValidationEventArgs e)
        {
            // Same rule as the phone check, with its own message.
            if (e.Value == null || string.IsNullOrWhiteSpace(e.Value.ToString()))
            {
                e.IsValid = false;

                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                e.ErrorContent = "이름을 입력해주세요";
            }
            else
            {
                e.IsValid = true;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.None;
                e.ErrorContent = "";
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult. _pInfo is untouched because writes happen only
            // in btnUpdate_Click.
            this.Close();
        }

        // 편집 박스 마우스 호버시 팝업 오픈
        private void cbAge_MouseEnter(object sender, MouseEventArgs e)
        {
            // The popup opens on hover only while the combo is closed and empty; once a value is
            // chosen, hovering does nothing.
            if (cbAge.IsPopupOpen == false && cbAge.EditValue == null)
                cbAge.IsPopupOpen = true;
        }

        private void cbGender_MouseEnter(object sender, MouseEventArgs e)
        {
            if (cbGender.IsPopupOpen == false && cbGender.EditValue == null)
                cbGender.IsPopupOpen = true;
        }

        private void cbSalary_MouseEnter(object sender, MouseEventArgs e)
        {
            if (cbSalary.IsPopupOpen == false && cbSalary.EditValue == null)
                cbSalary.IsPopupOpen = true;
        }

        private void cbEducation_MouseEnter(object sender, MouseEventArgs e)
        {
            if (cbEducation.IsPopupOpen == false && cbEducation.EditValue == null)
                cbEducation.IsPopupOpen = true;
        }

        private void cbCareer_MouseEnter(object sender, MouseEventArgs e)
        {
            if (cbCareer.IsPopupOpen == false && cbCareer.EditValue == null)
                cbCareer.IsPopupOpen = true;
        }

        
    }
}
