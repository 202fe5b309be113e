/*
 * Checks that a DllConfig scope points ConfigurationManager.AppSettings at the named file, that a
 * nested scope overrides the outer one, and that disposing each scope brings back the settings
 * that were active before it.
 */
using System.Configuration;
using System.IO;
using Xunit;

namespace MinoTia.DllConfig.Tests
{
    public class DllConfigTests
    {
        private static void Write(string dir, string name, string value)
        {
            // Each file holds a single appSettings entry under key k, so the value read back shows
            // which file is active.
            File.WriteAllText(Path.Combine(dir, name), "<configuration><appSettings><add key=\"k\" value=\"" + value + "\" /></appSettings></configuration>");
        }

        [Fact]
        public void SwitchesNestedAndRestores()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            Write(dir, "a.config", "a");
            Write(dir, "b.config", "b");
            using (new DllConfig(dir, "a.config"))
            {
                Assert.Equal("a", ConfigurationManager.AppSettings["k"]);
                using (new DllConfig(dir, "b.config"))
                {
                    Assert.Equal("b", ConfigurationManager.AppSettings["k"]);
                }
                Assert.Equal("a", ConfigurationManager.AppSettings["k"]);
            }
            // The null means the default configuration, active again after both scopes end, must
            // not define k.
            Assert.Null(ConfigurationManager.AppSettings["k"]);
        }
    }
}
