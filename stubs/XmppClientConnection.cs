// Stand-in for agsXMPP's client connection, Jid and Message: a small working replacement of the
// members JalbeVel calls. It logs in to a real XMPP server (SASL PLAIN, resource binding), writes
// each stanza when Send is called and reads the server's stanzas on a thread of its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using agsXMPP.Factory;
using agsXMPP.Xml.Dom;
using agsXMPP.protocol.client;

namespace agsXMPP
{
	public delegate void ObjectHandler(object sender);
	public delegate void ErrorHandler(object sender, Exception ex);
	public delegate void XmppElementHandler(object sender, Element e);

	public class Jid
	{
		private string jid;

		public Jid(string jid)
		{
			this.jid = jid;
		}

		public string User
		{
			get { return Bare.Substring(0, Math.Max(Bare.IndexOf('@'), 0)); }
		}

		public string Server
		{
			get { return Bare.Substring(Bare.IndexOf('@') + 1); }
		}

		/// <summary>user@server, in the case it was given.</summary>
		public string Bare
		{
			get { return jid.Split('/')[0]; }
		}

		public override string ToString()
		{
			return jid;
		}
	}

	public class XmppClientConnection
	{
		private TcpClient tcp;
		private Stream stream;
		private XmlReader reader;
		public string Server;
		public int Port = 5222;
		public Jid MyJID;
		public PresenceManager PresenceManager;
		public event ObjectHandler OnLogin;
		public event XmppElementHandler OnAuthError;
		public event ErrorHandler OnError;
		public event MessageHandler OnMessage;

		public XmppClientConnection(string server)
		{
			Server = server;
			PresenceManager = new PresenceManager(this);
		}

		/// <summary>Logs in in the background; OnLogin, OnAuthError or OnError tells how it went.</summary>
		public void Open(string username, string password)
		{
			Thread thread = new Thread(delegate() { Run(username, password); });
			thread.IsBackground = true;
			thread.Start();
		}

		public void Send(Element e)
		{
			Write(e.ToString());
		}

		public void Close()
		{
			Write("</stream:stream>");
			tcp.Close();
		}

		private void Run(string username, string password)
		{
			try
			{
				tcp = new TcpClient(Server, Port);
				stream = tcp.GetStream();
				OpenStream();
				byte[] plain = Encoding.UTF8.GetBytes("\0" + username + "\0" + password);
				Write("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='PLAIN'>" + Convert.ToBase64String(plain) + "</auth>");
				Element answer = ReadElement();
				if (answer.TagName != "success")
				{
					tcp.Close();
					OnAuthError?.Invoke(this, answer);
					return;
				}
				OpenStream();
				Write("<iq type='set' id='bind'><bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'/></iq>");
				MyJID = new Jid(ReadElement().ChildNodes[0].GetTag("jid"));
				Write("<presence/>");
				OnLogin?.Invoke(this);
				while (true)
				{
					Message msg = ReadElement() as Message;
					if (msg != null)
						OnMessage?.Invoke(this, msg);
				}
			}
			catch (Exception ex)
			{
				OnError?.Invoke(this, ex);
			}
		}

		// Opens a new stream to the server and reads its features.
		private void OpenStream()
		{
			Write("<stream:stream to='" + Server + "' xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams' version='1.0'>");
			reader = XmlReader.Create(stream);
			reader.MoveToContent();
			ReadElement();
		}

		// Reads the next whole element below the stream's root, building each child through the
		// ElementFactory so that mapped tags come back as their classes.
		private Element ReadElement()
		{
			Stack<Element> open = new Stack<Element>();
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					Element e = ElementFactory.GetElement(reader.LocalName, reader.NamespaceURI);
					bool empty = reader.IsEmptyElement;
					while (reader.MoveToNextAttribute())
						if (reader.NamespaceURI != "http://www.w3.org/2000/xmlns/")
							e.SetAttribute(reader.Name, reader.Value);
					if (open.Count > 0)
						open.Peek().ChildNodes.Add(e);
					if (!empty)
						open.Push(e);
					else if (open.Count == 0)
						return e;
				}
				else if (reader.NodeType == XmlNodeType.EndElement)
				{
					if (open.Count == 0)
						break;
					Element e = open.Pop();
					if (open.Count == 0)
						return e;
				}
				else if (open.Count > 0 && (reader.NodeType == XmlNodeType.Text || reader.NodeType == XmlNodeType.CDATA))
				{
					open.Peek().Value += reader.Value;
				}
			}
			throw new IOException("The server closed the stream.");
		}

		private void Write(string xml)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(xml);
			lock (this)
				stream.Write(bytes, 0, bytes.Length);
		}
	}
}

namespace agsXMPP.protocol.client
{
	public delegate void MessageHandler(object sender, Message msg);

	public enum MessageType
	{
		chat
	}

	public class Message : Element
	{
		public Message()
		{
			TagName = "message";
			Namespace = "jabber:client";
		}

		public MessageType Type
		{
			set { SetAttribute("type", value.ToString()); }
		}

		public Jid To
		{
			set { SetAttribute("to", value.ToString()); }
		}

		public Jid From
		{
			get { return new Jid(GetAttribute("from")); }
		}

		public string Body
		{
			get { return GetTag("body"); }
			set { SetTag("body", value); }
		}
	}

	public class PresenceManager
	{
		private XmppClientConnection xmppCon;

		public PresenceManager(XmppClientConnection con)
		{
			xmppCon = con;
		}

		/// <summary>Asks the server for a subscription to that user's presence, which puts the user in the roster.</summary>
		public void Subscribe(Jid to)
		{
			Element presence = new Element("presence");
			presence.SetAttribute("to", to.ToString());
			presence.SetAttribute("type", "subscribe");
			xmppCon.Send(presence);
		}
	}
}
