// Stand-in for the Windows Runtime's Windows.Data.Xml.Dom (its contracts package is not served here):
// the members the notifier's Toast.cs calls, over System.Xml. Compiled into 009 only.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Windows.Data.Xml.Dom
{
    public interface IXmlNode
    {
        IXmlNode AppendChild(IXmlNode newChild);
    }

    public abstract class XmlNode : IXmlNode
    {
        internal readonly System.Xml.XmlNode Node;

        internal XmlNode(System.Xml.XmlNode node)
        {
            Node = node;
        }

        /// <summary>
        /// Only elements and text nodes are wrapped; any other node kind fails the cast to XmlText
        /// with InvalidCastException. The Windows Runtime's XmlNodeList, by contrast, holds nodes
        /// of every kind.
        /// </summary>
        internal static IXmlNode Wrap(System.Xml.XmlNode node)
        {
            var element = node as System.Xml.XmlElement;
            return element != null ? new XmlElement(element) : (IXmlNode)new XmlText((System.Xml.XmlText)node);
        }

        public IXmlNode AppendChild(IXmlNode newChild)
        {
            Node.AppendChild(((XmlNode)newChild).Node);
            return newChild;
        }
    }

    public sealed class XmlElement : XmlNode
    {
        internal XmlElement(System.Xml.XmlElement element) : base(element)
        {
        }

        public string GetAttribute(string attributeName)
        {
            return ((System.Xml.XmlElement)Node).GetAttribute(attributeName);
        }

        public void SetAttribute(string attributeName, string attributeValue)
        {
            ((System.Xml.XmlElement)Node).SetAttribute(attributeName, attributeValue);
        }
    }

    public sealed class XmlText : XmlNode
    {
        internal XmlText(System.Xml.XmlText text) : base(text)
        {
        }
    }

    public sealed class XmlNodeList : IEnumerable<IXmlNode>
    {
        private readonly List<IXmlNode> _nodes;

        internal XmlNodeList(System.Xml.XmlNodeList nodes)
        {
            _nodes = nodes.Cast<System.Xml.XmlNode>().Select(XmlNode.Wrap).ToList();
        }

        public IXmlNode this[int index]
        {
            get { return _nodes[index]; }
        }

        public IEnumerator<IXmlNode> GetEnumerator()
        {
            return _nodes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public sealed class XmlDocument
    {
        internal readonly System.Xml.XmlDocument Document = new System.Xml.XmlDocument();

        public XmlNodeList GetElementsByTagName(string tagName)
        {
            return new XmlNodeList(Document.GetElementsByTagName(tagName));
        }

        public XmlText CreateTextNode(string data)
        {
            return new XmlText(Document.CreateTextNode(data));
        }
    }
}
