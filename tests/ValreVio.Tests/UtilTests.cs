/*
 * Tests Util.GetFilePath, which maps a site string to a folder under the application's Resume
 * directory. It creates that folder and returns its path with a trailing separator. The test
 * removes only a folder it created.
 */
using System;
using System.IO;
using Xunit;

namespace ValreVio.Tests
{
    public class UtilTests
    {
        /// <summary>
        /// "직접입력" maps to "Direct", other names map to themselves, and a resume file name keeps
        /// only the part before its first '_'.
        /// </summary>
        [Theory]
        [InlineData("직접입력", "Direct")]
        [InlineData("잡코리아-{0}", "잡코리아-{0}")]
        [InlineData("사람인-{0}_제목_이름_01012345678_k.pdf", "사람인-{0}")]  // a resume file name: the site is before the first '_'
        public void GetFilePath_makes_the_sites_resume_folder(string site, string folder)
        {
            // The random suffix makes the folder new on each run, so the existence check proves
            // that GetFilePath created it.
            string unique = Guid.NewGuid().ToString("N").Substring(0, 8);
            string expected = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resume", string.Format(folder, unique));
            bool existed = Directory.Exists(expected);
            try
            {
                string path = new Util().GetFilePath(string.Format(site, unique));

                // The returned path ends with a directory separator, so a file name can be
                // appended directly.
                Assert.Equal(expected + Path.DirectorySeparatorChar, path);
                Assert.True(Directory.Exists(path));
            }
            finally
            {
                if (!existed && Directory.Exists(expected))
                {
                    // Directory.Delete without recursion removes the folder only while it is
                    // empty.
                    Directory.Delete(expected);
                }
            }
        }
    }
}
