using DevExpress.XtraReports.UI;

namespace ValreVio.Applicant.Report
{
    /// <summary>
    /// 지원자 이력서 보고서 (직접입력이 아닌 사이트의 지원자).
    /// Request 가 DataSource 에 지원자 목록을 넣고 ExportToPdf 로 PDF 를 만든다.
    /// </summary>
    public class Resume : XtraReport
    {
        public Resume()
        {
        }
    }
}
