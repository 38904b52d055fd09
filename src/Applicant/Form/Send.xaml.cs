using DevExpress.Xpf.Core;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
namespace ValreVio.Applicant.Form
{
    /// <summary>
    /// Interaction logic for Send.xaml
    /// </summary>
    public partial class Send : UserControl
    {
        /// <summary>
        /// Starts false, so if the window is closed without either button (for example with the
        /// title bar close), the caller reads this as a cancel; only Send sets it true.
        /// </summary>
        public bool isSend = false;
        public Send(string title, string manager, string phone, string startD, string endD, string applicantCount)
        {
            InitializeComponent();
            txtCompany.Text = getCompanyName(Data.CompanyID);
            txtTitle.Text = "각 지원자의 채용부문이 입력 됩니다.";
            // Needs at least 16 characters or Substring throws; keeps the date and hour-minute
            // part and swaps "-" for ".".
            txtStartDate.Text = "[" + startD.Substring(0, 16).Replace("-", ".") + "]";
            txtEndDate.Text = "[" + endD.Substring(0, 16).Replace("-", ".") + "]";
            txtManager.Text = manager;
            txtPhone.Text = phone;
            txtNotice2.Text = "지원자 " + applicantCount + "명";
            txtNotice3.Text = "에게 A.I. 비대면 인터뷰 요청 문자를";
        }
        private string getCompanyName(string cidx)
        {

            SqlHelper sqlh = SqlHelper.GetInstance();
            // A null id becomes an empty string, so the query matches no row instead of failing.
            string safeCidx = cidx == null ? "" : MySql.Data.MySqlClient.MySqlHelper.EscapeString(cidx);
            string sqlq = "select c_name from company where c_idx='" + safeCidx + "' ";
            string c_name = sqlh.ExecuteReader(sqlq);
            if (c_name != "")
            {
                return c_name;
            }
            else
            {
                return "";
            }

        }
        private void btnSend_Click(object sender, RoutedEventArgs e)
        {     
            isSend = true;
            ((Window)this.Parent).Close();
        }
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            isSend = false;
            ((Window)this.Parent).Close();
        }
    }
}
