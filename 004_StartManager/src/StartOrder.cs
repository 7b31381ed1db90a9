/*
 * Defines the shape of a start-order XML file for XmlSerializer: a BootSettings root holding
 * repeated BootSetting elements, each with path, param, wait and startup children.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace StartManager
{
    [XmlRoot("BootSettings")]
    public class BootSettings
    {
        /// <summary>
        /// Repeated BootSetting elements directly under the root fill this list, with no wrapping
        /// element.
        /// </summary>
        [XmlElement("BootSetting")]
        public List<BootSetting> bootSettings { get; set; }
    }

    [XmlRoot("BootSetting")]
    public class BootSetting
    {
        [XmlElement("path")]
        public string path { get; set; }
        [XmlElement("param")]
        public string param { get; set; }
        [XmlElement("wait")]
        public bool wait { get; set; }
        [XmlElement("startup")]
        public bool startup { get; set; }
    }
}
