/*
 * XmlSerializer mapping for a results document, in which resData wraps obj items that each have a
 * name attribute and repeated filed elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace qlyPublicLibary
{
    /// <summary>
    /// 千里眼服务返回的xml: results{result, resMessage, updateTime, resData{obj}}
    /// </summary>
    [XmlRoot("results")]
    public class results
    {
        public string result;
        public string resMessage;
        public string updateTime;
        [XmlArray("resData"), XmlArrayItem("obj")]
        public List<obj> resData = new List<obj>();
    }

    public class obj
    {
        [XmlAttribute]
        public string name;
        /// <summary>
        /// There is no wrapper element, so each filed child maps directly: &lt;filed
        /// title="orderNo"&gt;A1&lt;/filed&gt; gives title orderNo and text A1.
        /// </summary>
        [XmlElement("filed")]
        public List<objFiled> filed = new List<objFiled>();
    }

    public class objFiled
    {
        [XmlAttribute]
        public string title;
        [XmlText]
        public string filed;
    }
}
