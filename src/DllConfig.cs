/*
 * Points the current AppDomain's configuration file at a file under a given folder for as long as
 * an instance lives, then points it back on Dispose. The constructor saves the current
 * APP_CONFIG_FILE value and calls Switch with the new path; Dispose calls Switch with the saved
 * one. Switch sets the path and clears ConfigurationManager's private static caches by reflection,
 * so later lookups read the newly named file.
 */
using System;
using System.Reflection;
using System.Configuration;

namespace MinoTia.DllConfig
{
    public class DllConfig : IDisposable
    {
        private string _oldConfig;
        private bool _libCompat;

        public DllConfig(string path, string newConfig)
        {
            _libCompat = true;
            // Saved so Dispose can restore it; it is null when no APP_CONFIG_FILE entry is set.
            _oldConfig = AppDomain.CurrentDomain.GetData("APP_CONFIG_FILE") as string;
            Switch(System.IO.Path.Combine(path, newConfig));
        }

        protected void Switch(string config)
        {
            if (_libCompat)
            {
                AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", config);
                FieldInfo reset1 = typeof (ConfigurationManager).GetField("s_initState", BindingFlags.Static | BindingFlags.NonPublic);
                FieldInfo reset2 = typeof(ConfigurationManager).GetField("s_configSystem", BindingFlags.Static | BindingFlags.NonPublic);
                Type paths = typeof(ConfigurationManager).Assembly.GetType("System.Configuration.ClientConfigPaths");
                FieldInfo reset3 = paths == null ? null : paths.GetField("s_current", BindingFlags.Static | BindingFlags.NonPublic);
                // If any of the three private members is not found, only the path changes and the
                // caches are left as they are.
                if (reset1 != null && reset2 != null && reset3 != null)
                {
                    // Clearing the three cached fields makes the next settings lookup rebuild from the
                    // file named in APP_CONFIG_FILE.
                    reset1.SetValue(null, null);
                    reset2.SetValue(null, null);
                    reset3.SetValue(null, null);
                }
            }
        }

        public void Dispose()
        {
            // Switching back also clears the caches again, so settings from the swapped-in file
            // are not kept after disposal.
            Switch(_oldConfig);
        }
    }
}
