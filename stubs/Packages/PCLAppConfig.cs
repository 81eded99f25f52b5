// Stand-in for the PCLAppConfig package, which no registry here serves: reads the appSettings of an
// App.config stream.
using System.Collections.Specialized;
using System.IO;
using System.Xml.Linq;

namespace PCLAppConfig
{
    /// <summary>
    /// The app settings read from the configuration stream.
    /// </summary>
    public static class ConfigurationManager
    {
        /// <summary>
        /// The values by key; an absent key reads as null.
        /// </summary>
        public static NameValueCollection AppSettings { get; } = new NameValueCollection();

        /// <summary>
        /// Loads every <c>&lt;appSettings&gt;&lt;add key value/&gt;</c> of the stream.
        /// </summary>
        public static void Initialise(Stream stream)
        {
            foreach (XElement add in XDocument.Load(stream).Root.Elements("appSettings").Elements("add"))
            {
                AppSettings[(string)add.Attribute("key")] = (string)add.Attribute("value");
            }
        }
    }
}
