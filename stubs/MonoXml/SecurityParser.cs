// Stand-in for Mono's Mono.Xml.SecurityParser (not Mono's): System.Xml reads the text and the
// System.Security.SecurityElement tree is built from it.
using System.Security;
using System.Xml;

namespace Mono.Xml
{
    public class SecurityParser
    {
        private SecurityElement root;

        public void LoadXml(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            root = Build(doc.DocumentElement);
        }

        public SecurityElement ToXml()
        {
            return root;
        }

        private static SecurityElement Build(XmlElement node)
        {
            // Attributes are dropped; Mono's parser adds them to the element.
            SecurityElement element = new SecurityElement(node.Name);
            string text = null;
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child is XmlElement)
                {
                    element.AddChild(Build((XmlElement)child));
                }
                else if (child is XmlText)
                {
                    text += child.Value;
                }
            }
            if (text != null)
            {
                element.Text = SecurityElement.Escape(text);
            }
            return element;
        }
    }
}
