/*
 * Static, process-wide slots; Account sets UserID, CompanyID and SchoolCode after a successful
 * login.
 */
using OpenQA.Selenium.Chrome;

namespace ValreVio
{
    public class Data
    {
        public static string Conn { get; set; }
        public static string UserID { get; set; }
        public static string CompanyID { get; set; }
        public static string SchoolCode { get; set; }
        public static ChromeDriver JobKoreaDriver { get; set; }
    }
}
