/*
 * Defines a custom configuration section with one string property read from and written to its
 * test attribute.
 */
using System.Configuration;

namespace qlyClients
{
    class ConfigSectionData : ConfigurationSection
    {
        [ConfigurationProperty("test")]
        public string test
        {
            get { return (string)this["test"]; }
            set { this["test"] = value; }
        }
    }
}
