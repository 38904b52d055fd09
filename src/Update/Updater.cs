using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading;
using System.Windows;
using System.Xml;
using ValreVio;

namespace InterviewUpdate
{
    /// <summary>
    /// 업데이트 확인과 설치.
    /// UpdateXmlLocation 의 XML 형식 (루트 이름은 상관없고, appId 가 같은 첫 update 를 쓴다):
    /// <code>
    /// &lt;updates&gt;
    ///   &lt;update appId="TallerexValreVio"&gt;
    ///     &lt;version&gt;1.2.0.0&lt;/version&gt;                         필수: 새 버전
    ///     &lt;url&gt;https://.../ValreVioSetup.exe&lt;/url&gt;           필수: 설치 파일 (XML 위치 기준 상대 주소도 된다)
    ///     &lt;fileName&gt;ValreVioSetup.exe&lt;/fileName&gt;           선택: 임시 폴더에 저장할 이름 (없으면 url 의 이름)
    ///     &lt;md5&gt;0123456789abcdef0123456789abcdef&lt;/md5&gt;  선택: 있으면 내려받은 파일을 검사
    ///   &lt;/update&gt;
    /// &lt;/updates&gt;
    /// </code>
    /// 생성자는 IUpdateInfo 를 받는다: Account(IUpdate)를 그대로 넘기고, WPF 없는 테스트는 IUpdateInfo 만 구현한다.
    /// IsUpdate 는 WPF 형식을 쓰지 않는다. DoUpdate 는 IUpdate.Context 를 창 owner 로 쓴다.
    /// </summary>
    public class Updater
    {
        private const string Title = "하이버프인터뷰 매니저 업데이트";

        private static readonly HttpClient _http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        private readonly IUpdateInfo _app;

        // IsUpdate 가 찾은 새 버전 (없으면 null)
        private UpdateInfo _update;

        private bool _checked;

        public Updater(IUpdateInfo app)
        {
            _app = app;
        }

        /// <summary>
        /// 업데이트 XML 에 ApplicationID 의 더 높은 버전이 있으면 true. XML 을 읽지 못하면 false.
        /// </summary>
        public bool IsUpdate()
        {
            _checked = true;
            _update = null;

            try
            {
                UpdateInfo info = ReadUpdateXml(_app.UpdateXmlLocation, _app.ApplicationID);
                if (info == null)
                {
                    return false;
                }

                Version current = Normalize(_app.ApplicationAssembly.GetName().Version);
                if (info.Version > current)
                {
                    _update = info;
                    return true;
                }
            }
            catch (Exception ex)
            {
                new Util().LogWrite("Updater.IsUpdate: " + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// 새 버전이 있으면 사용자에게 묻고, 설치 파일을 임시 폴더에 내려받아 실행한 뒤 프로그램을 끝낸다.
        /// </summary>
        public void DoUpdate()
        {
            if (!_checked)
            {
                IsUpdate();
            }

            if (_update == null)
            {
                return;
            }

            IUpdate updatable = _app as IUpdate;
            Window owner = updatable == null ? null : updatable.Context;
            string current = Normalize(_app.ApplicationAssembly.GetName().Version).ToString();
            string question = "새 버전(" + _update.Version + ")이 있습니다. (현재 버전 " + current + ")\n\n" +
                              "지금 업데이트하시겠습니까?";

            if (Show(owner, question, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

            string installer;
            try
            {
                installer = Download(_update);
            }
            catch (Exception ex)
            {
                new Util().LogWrite("Updater.DoUpdate 다운로드 실패: " + ex.Message);
                Show(owner, "업데이트 파일을 내려받지 못했습니다.\n잠시 후 다시 시도해 주세요.", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (!string.IsNullOrEmpty(_update.Md5) && !Md5Matches(installer, _update.Md5))
            {
                new Util().LogWrite("Updater.DoUpdate: MD5 가 맞지 않습니다. (" + installer + ")");
                TryDelete(installer);
                Show(owner, "내려받은 업데이트 파일이 올바르지 않습니다.\n잠시 후 다시 시도해 주세요.", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            try
            {
                Process.Start(new ProcessStartInfo(installer) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                new Util().LogWrite("Updater.DoUpdate 실행 실패: " + ex.Message);
                Show(owner, "업데이트를 실행하지 못했습니다.\n고객센터에 문의 부탁드립니다.", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // 설치 프로그램이 파일을 바꿀 수 있도록 종료
            if (Application.Current != null)
            {
                Application.Current.Shutdown();
            }
        }

        private static UpdateInfo ReadUpdateXml(Uri location, string appId)
        {
            XmlDocument doc = LoadXml(location);

            XmlNodeList nodes = doc.SelectNodes("//update");
            if (nodes == null)
            {
                return null;
            }

            foreach (XmlNode node in nodes)
            {
                XmlAttribute idAttribute = node.Attributes == null ? null : node.Attributes["appId"];
                if (idAttribute == null || idAttribute.Value.Trim() != appId)
                {
                    continue;
                }

                Version version;
                if (!Version.TryParse(GetText(node, "version"), out version))
                {
                    return null;
                }

                string url = GetText(node, "url");
                if (url == "")
                {
                    return null;
                }

                UpdateInfo info = new UpdateInfo();
                info.Version = Normalize(version);
                info.Url = new Uri(location, url);
                info.FileName = GetText(node, "fileName");
                info.Md5 = GetText(node, "md5");
                return info;
            }

            return null;
        }

        private static XmlDocument LoadXml(Uri location)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            if (location.IsFile)
            {
                using (FileStream stream = File.OpenRead(location.LocalPath))
                using (XmlReader reader = XmlReader.Create(stream, settings))
                {
                    doc.Load(reader);
                }
            }
            else if (location.Scheme == Uri.UriSchemeHttp || location.Scheme == Uri.UriSchemeHttps)
            {
                using (CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromSeconds(15)))
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, location))
                using (HttpResponseMessage response = _http.Send(request, cts.Token))
                {
                    response.EnsureSuccessStatusCode();
                    using (Stream stream = response.Content.ReadAsStream(cts.Token))
                    using (XmlReader reader = XmlReader.Create(stream, settings))
                    {
                        doc.Load(reader);
                    }
                }
            }
            else
            {
                throw new NotSupportedException("지원하지 않는 주소입니다: " + location);
            }

            return doc;
        }

        // 임시 폴더에 설치 파일을 받아 경로를 돌려준다
        private string Download(UpdateInfo info)
        {
            string fileName = Path.GetFileName(info.FileName);
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = Path.GetFileName(info.Url.LocalPath);
            }

            if (string.IsNullOrEmpty(fileName))
            {
                fileName = _app.ApplicationID + "_setup.exe";
            }

            string target = Path.Combine(Path.GetTempPath(), fileName);

            if (info.Url.IsFile)
            {
                File.Copy(info.Url.LocalPath, target, true);
                return target;
            }

            using (CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromMinutes(10)))
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, info.Url))
            using (HttpResponseMessage response = _http.Send(request, cts.Token))
            {
                response.EnsureSuccessStatusCode();
                using (Stream source = response.Content.ReadAsStream(cts.Token))
                using (FileStream file = new FileStream(target, FileMode.Create, FileAccess.Write))
                {
                    source.CopyTo(file);
                }
            }

            return target;
        }

        private static bool Md5Matches(string path, string expected)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                string actual = Convert.ToHexString(MD5.HashData(stream));
                return string.Equals(actual, expected.Trim(), StringComparison.OrdinalIgnoreCase);
            }
        }

        private static void TryDelete(string path)
        {
            try
            {
                File.Delete(path);
            }
            catch (Exception)
            {
                // 지우지 못해도 다음 다운로드가 덮어쓴다
            }
        }

        private static MessageBoxResult Show(Window owner, string text, MessageBoxButton buttons, MessageBoxImage image)
        {
            if (owner != null)
            {
                return MessageBox.Show(owner, text, Title, buttons, image);
            }

            return MessageBox.Show(text, Title, buttons, image);
        }

        private static string GetText(XmlNode node, string name)
        {
            XmlNode child = node.SelectSingleNode(name);
            return child == null ? "" : child.InnerText.Trim();
        }

        // 1.2 와 1.2.0.0 을 같게 본다
        private static Version Normalize(Version version)
        {
            if (version == null)
            {
                return new Version(0, 0, 0, 0);
            }

            return new Version(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0));
        }

        private class UpdateInfo
        {
            public Version Version;
            public Uri Url;
            public string FileName;
            public string Md5;
        }
    }
}
