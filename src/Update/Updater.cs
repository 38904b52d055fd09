using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Windows;
using System.Xml;
using ValreVio;

namespace InterviewUpdate
{
    /// <summary>
    /// 업데이트 확인과 설치.
    /// UpdateXmlLocation 의 XML 형식 (appId 가 같은 첫 update 를 쓴다):
    /// <code>
    /// &lt;updates&gt;
    ///   &lt;update appId="TallerexValreVio"&gt;
    ///     &lt;version&gt;1.2.0.0&lt;/version&gt;
    ///     &lt;url&gt;https://.../ValreVioSetup.exe&lt;/url&gt;
    ///   &lt;/update&gt;
    /// &lt;/updates&gt;
    /// </code>
    /// </summary>
    public class Updater
    {
        private const string Title = "하이버프인터뷰 매니저 업데이트";

        private readonly IUpdateInfo _app;

        // IsUpdate 가 찾은 새 버전과 설치 파일 (없으면 null)
        private Version _newVersion;
        private Uri _installerUrl;

        public Updater(IUpdateInfo app)
        {
            _app = app;
        }

        /// <summary>
        /// 업데이트 XML 에 ApplicationID 의 더 높은 버전이 있으면 true. XML 을 읽지 못하면 false.
        /// </summary>
        public bool IsUpdate()
        {
            _installerUrl = null;

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(_app.UpdateXmlLocation.AbsoluteUri);

                foreach (XmlNode node in doc.SelectNodes("//update"))
                {
                    if (node.Attributes["appId"] == null || node.Attributes["appId"].Value != _app.ApplicationID)
                    {
                        continue;
                    }

                    Version version = Version.Parse(node.SelectSingleNode("version").InnerText.Trim());
                    if (version > _app.ApplicationAssembly.GetName().Version)
                    {
                        _newVersion = version;
                        _installerUrl = new Uri(node.SelectSingleNode("url").InnerText.Trim());
                    }
                    break;
                }
            }
            catch (Exception ex)
            {
                new Util().LogWrite("Updater.IsUpdate: " + ex.Message);
            }

            return _installerUrl != null;
        }

        /// <summary>
        /// 새 버전이 있으면 사용자에게 묻고, 설치 파일을 임시 폴더에 내려받아 실행한 뒤 프로그램을 끝낸다.
        /// </summary>
        public void DoUpdate()
        {
            if (_installerUrl == null)
            {
                return;
            }

            IUpdate updatable = _app as IUpdate;
            Window owner = updatable == null ? null : updatable.Context;

            if (MessageBox.Show(owner, "새 버전(" + _newVersion + ")이 있습니다.\n지금 업데이트하시겠습니까?", Title,
                    MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            try
            {
                string installer = Path.Combine(Path.GetTempPath(), Path.GetFileName(_installerUrl.LocalPath));
                using (HttpClient http = new HttpClient())
                {
                    File.WriteAllBytes(installer, http.GetByteArrayAsync(_installerUrl).GetAwaiter().GetResult());
                }

                Process.Start(new ProcessStartInfo(installer) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                new Util().LogWrite("Updater.DoUpdate: " + ex.Message);
                MessageBox.Show(owner, "업데이트에 실패하였습니다.\n고객센터에 문의 부탁드립니다.", Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // 설치 프로그램이 파일을 바꿀 수 있도록 종료
            Application.Current.Shutdown();
        }
    }
}
