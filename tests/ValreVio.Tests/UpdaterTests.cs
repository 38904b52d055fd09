/*
 * Tests Updater.IsUpdate against an update XML written to a temporary file and passed by file Uri.
 * The cases expect true only when the entry's appId matches ApplicationID and its version is above
 * the version of SqlHelper's assembly. They expect false when the file does not exist.
 */
using System;
using System.IO;
using System.Reflection;
using InterviewUpdate;
using Xunit;

namespace ValreVio.Tests
{
    public class UpdaterTests
    {
        /// <summary>
        /// A stub IUpdateInfo whose assembly is SqlHelper's, so the Updater compares against the
        /// same version the test reads.
        /// </summary>
        private class UpdateInfo : IUpdateInfo
        {
            public string ApplicationName { get { return "하이버프인터뷰 매니저"; } }
            public string ApplicationID { get { return "TallerexValreVio"; } }
            public Assembly ApplicationAssembly { get { return typeof(SqlHelper).Assembly; } }
            public Uri UpdateXmlLocation { get; set; }
        }

        [Theory]
        [InlineData("TallerexValreVio", 1, true)]    // newer version
        [InlineData("TallerexValreVio", 0, false)]   // same version
        [InlineData("TallerexValreVio", -1, false)]  // older version
        [InlineData("OtherApp", 1, false)]           // newer, but for another program
        public void IsUpdate_is_true_only_for_a_newer_version_of_this_program(string appId, int majorStep, bool expected)
        {
            Version current = typeof(SqlHelper).Assembly.GetName().Version;
            var offered = new Version(current.Major + majorStep, current.Minor, current.Build, current.Revision);
            string file = Path.Combine(Path.GetTempPath(), "update-" + Guid.NewGuid().ToString("N") + ".xml");
            // One update entry holding appId, version and a setup url is the whole XML the Updater
            // reads.
            File.WriteAllText(file, "<updates><update appId=\"" + appId + "\"><version>" + offered + "</version>" +
                                    "<url>https://updates.example/ValreVioSetup.exe</url></update></updates>");
            try
            {
                // new Uri on an absolute path gives a file: Uri, so the XML is read from disk.
                var updater = new Updater(new UpdateInfo { UpdateXmlLocation = new Uri(file) });

                Assert.Equal(expected, updater.IsUpdate());
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void IsUpdate_is_false_when_the_xml_cannot_be_read()
        {
            string missing = Path.Combine(Path.GetTempPath(), "update-" + Guid.NewGuid().ToString("N") + ".xml");

            // The GUID name is never written, so the read fails and IsUpdate returns false instead
            // of throwing.
            Assert.False(new Updater(new UpdateInfo { UpdateXmlLocation = new Uri(missing) }).IsUpdate());
        }
    }
}
