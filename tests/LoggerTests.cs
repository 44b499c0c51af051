/*
 * Checks that Logger writes into the set directory only while IsActivated is true.
 */
using System.IO;
using ARSS;
using Xunit;

namespace ARSS.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void LogsIntoDirectoryOnlyWhileActivated()
        {
            // The random folder has a subfolder that does not exist yet, so Log must create it,
            // and only this test's file can be found there.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "ClientLog");
            Logger.Instance.DirectoryName = dir;
            Logger.Instance.IsActivated = true;
            Logger.Instance.Log("System initialized.");
            Logger.Instance.IsActivated = false;
            Logger.Instance.Log("not written");

            string[] files = Directory.GetFiles(dir);
            Assert.Single(files);
            string text = File.ReadAllText(files[0]);
            Assert.Contains("System initialized.", text);
            Assert.DoesNotContain("not written", text);
        }
    }
}
