// Stand-in for agsXMPP's XML element and element factory: a small working replacement of the
// members JalbeVel calls. Values are child tags and attributes, written out as XML.
using System;
using System.Collections.Generic;
using System.Security;
using System.Text;
using agsXMPP.protocol.client;

namespace agsXMPP.Xml.Dom
{
	public class Element
	{
		private Dictionary<string, string> attributes = new Dictionary<string, string>();
		public List<Element> ChildNodes = new List<Element>();
		public string TagName { get; set; }
		public string Namespace { get; set; }
		public string Value { get; set; }

		public Element()
		{
		}

		public Element(string tagName)
		{
			TagName = tagName;
		}

		public string GetAttribute(string name)
		{
			string value;
			attributes.TryGetValue(name, out value);
			return value;
		}

		public void SetAttribute(string name, string value)
		{
			attributes[name] = value;
		}

		public string GetTag(string tagName)
		{
			Element child = ChildNodes.Find(e => e.TagName == tagName);
			return child == null ? null : child.Value;
		}

		public void SetTag(string tagName, string value)
		{
			Element child = ChildNodes.Find(e => e.TagName == tagName);
			if (child == null)
			{
				child = new Element(tagName);
				ChildNodes.Add(child);
			}
			child.Value = value;
		}

		public Element SelectSingleElement(Type type)
		{
			return ChildNodes.Find(e => type.IsInstanceOfType(e));
		}

		public override string ToString()
		{
			return ToXml(null);
		}

		// A child in its parent's namespace leaves out the xmlns attribute and inherits it.
		private string ToXml(string parentNamespace)
		{
			StringBuilder xml = new StringBuilder("<" + TagName);
			if (Namespace != null && Namespace != parentNamespace)
				xml.Append(" xmlns='" + SecurityElement.Escape(Namespace) + "'");
			foreach (KeyValuePair<string, string> attribute in attributes)
				xml.Append(" " + attribute.Key + "='" + SecurityElement.Escape(attribute.Value) + "'");
			xml.Append(">" + SecurityElement.Escape(Value));
			foreach (Element child in ChildNodes)
				xml.Append(child.ToXml(Namespace ?? parentNamespace));
			return xml.Append("</" + TagName + ">").ToString();
		}
	}
}

namespace agsXMPP.Factory
{
	using agsXMPP.Xml.Dom;

	/// <summary>
	/// Maps a received element's tag name and namespace to the class it is read back as.
	/// </summary>
	public static class ElementFactory
	{
		private static Dictionary<string, Type> types = new Dictionary<string, Type>();

		static ElementFactory()
		{
			AddElementType("message", "jabber:client", typeof(Message));
		}

		public static void AddElementType(string tag, string ns, Type type)
		{
			lock (types)
				types[ns + " " + tag] = type;
		}

		public static Element GetElement(string tag, string ns)
		{
			Type type;
			lock (types)
				if (types.TryGetValue(ns + " " + tag, out type))
					return (Element)Activator.CreateInstance(type);
			Element element = new Element(tag);
			element.Namespace = ns;
			return element;
		}
	}
}
