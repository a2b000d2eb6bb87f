/*
 * Parses service XML: DeserializeXML maps a string onto any XmlSerializer type,
 * ResoveResultXmlString reads the root's direct children into name/value pairs, and TestLog writes
 * one line per log level. Neither parser catches errors, so malformed XML throws to the caller.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;
using log4net;

namespace qlyPublicLibary
{
    /// <summary>
    /// 解析千里眼服务返回的xml
    /// </summary>
    public static class ResolveXml
    {
        private static readonly ILog _log = LogManager.GetLogger("AllLog");

        public static T DeserializeXML<T>(string xml)
        {
            using (StringReader reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        //根节点下每个子节点的名称和值
        public static Dictionary<string, string> ResoveResultXmlString(string xml)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            foreach (XElement element in XElement.Parse(xml).Elements())
            {
                // A repeated name keeps its last value, and Value joins nested text, so
                // <a><b>1</b><c>2</c></a> gives "12".
                dic[element.Name.LocalName] = element.Value;
            }
            return dic;
        }

        public static void TestLog()
        {
            _log.Debug("Test Debug");
            _log.Info("Test Info");
            _log.Warn("Test Warn");
            _log.Error("Test Error");
            _log.Fatal("Test Fatal");
        }
    }
}
