// Stand-in for VAIO Care's utilities: a cursor over one XML document.
using System.IO;
using System.Xml;

namespace VAIOCare.Utilities.KeyUtilities
{
    public class XMLWrapper
    {
        private XmlDocument _document = new XmlDocument();
        private XmlNode _node;

        public bool LoadXmlFile(string fileName)
        {
            try
            {
                _document.LoadXml(File.ReadAllText(fileName));
                _node = _document;
                return true;
            }
            catch (XmlException)
            {
                return false;
            }
        }

        public XMLWrapper FindChild(string name)
        {
            var child = _node.SelectSingleNode(name);
            return child == null ? null : new XMLWrapper { _document = _document, _node = child };
        }

        public bool FirstChild2()
        {
            var child = _node.SelectSingleNode("*");
            if (child == null)
            {
                return false;
            }
            _node = child;
            return true;
        }

        public void UpdateAttribute(string name, string value)
        {
            ((XmlElement)_node).SetAttribute(name, value);
        }

        public void GetRoot2()
        {
            _node = _document;
        }

        public void SaveXml(string fileName)
        {
            _document.Save(fileName);
        }
    }
}
