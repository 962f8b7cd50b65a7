using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using agsXMPP;
using agsXMPP.Factory;
using agsXMPP.Xml.Dom;
using agsXMPP.protocol.client;
using Khendys.Controls;

namespace JalbeVel
{
	/// <summary>
	/// Signs in, loads the user table and owns the all-users window: it answers status queries,
	/// hands incoming chat to frmChat and subscribes to the users that 加为好友 chose.
	/// </summary>
	public class Program
	{
		private XmppClientConnection xmppCon;
		// Received messages are handled on the thread that made this control.
		private Control invoker = new Control();
		private Image image = new Bitmap(16, 16);
		//全部用户, keyed by the lower-cased Jid
		public Hashtable htAllUser = new Hashtable();
		public DataTable dt = new DataTable("users");
		public frmAllUser frmAll;

		public Program(XmppClientConnection conn)
		{
			this.xmppCon = conn;
			ElementFactory.AddElementType("MyChannel", "Belretra:MyChannel", typeof(MyChannel));
			ElementFactory.AddElementType("Receipt", "Belretra:Receipt", typeof(Receipt));
			// The first line names the columns, in the list view's order, since a column click sorts
			// by the same index.
			string[] lines = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users.txt"));
			foreach(string name in lines[0].Split('\t'))
			{
				dt.Columns.Add(name, name == "image" ? typeof(int) : typeof(string));
			}
			for(int i = 1; i < lines.Length; i++)
			{
				DataRow dr = dt.Rows.Add(lines[i].Split('\t'));
				htAllUser[dr["Jid"].ToString().ToLower()] = dr;
			}
			IntPtr handle = invoker.Handle;
			this.xmppCon.OnMessage += new MessageHandler(this.xmppCon_OnMessage);
			this.frmAll = new frmAllUser(htAllUser, dt, xmppCon, new OutlookBar(), image, true);
		}

		[STAThread]
		static void Main(string[] args)
		{
			if(args.Length != 2)
			{
				MessageBox.Show("用法: JalbeVel.exe 帐号 密码", "提示");
				return;
			}
			XmppClientConnection conn = Login(new Jid(args[0]), args[1]);
			if(conn == null)
			{
				MessageBox.Show("登录失败，请检查帐号、密码和服务器", "提示");
				return;
			}
			Program program = new Program(conn);
			// 加为好友 closes the window with OK; any other way of closing it ends the program.
			while(program.frmAll.ShowDialog() == DialogResult.OK)
			{
				program.AddFriends();
			}
			conn.Close();
		}

		/// <summary>
		/// Signs in and waits for the answer; null when the server refuses or cannot be reached.
		/// </summary>
		public static XmppClientConnection Login(Jid jid, string password)
		{
			XmppClientConnection conn = new XmppClientConnection(jid.Server);
			ManualResetEvent done = new ManualResetEvent(false);
			bool loggedIn = false;
			conn.OnLogin += delegate(object sender) { loggedIn = true; done.Set(); };
			conn.OnAuthError += delegate(object sender, Element e) { done.Set(); };
			conn.OnError += delegate(object sender, Exception ex) { done.Set(); };
			conn.Open(jid.User, password);
			done.WaitOne();
			return loggedIn ? conn : null;
		}

		//加为好友
		public void AddFriends()
		{
			foreach(string jid in this.frmAll.RosterJidListStr)
			{
				this.xmppCon.PresenceManager.Subscribe(new Jid(jid));
			}
			this.frmAll.RosterJidListStr.Clear();
		}

		private void xmppCon_OnMessage(object sender, agsXMPP.protocol.client.Message msg)
		{
			invoker.BeginInvoke(new MessageHandler(this.Receive), new object[] { sender, msg });
		}

		private void Receive(object sender, agsXMPP.protocol.client.Message msg)
		{
			DataRow dr = htAllUser[msg.From.Bare.ToLower()] as DataRow;
			Receipt receipt = msg.SelectSingleElement(typeof(Receipt)) as Receipt;
			if(receipt != null && receipt.IsReturned == "1")
			{
				// A status query: the answer carries the same MsgID.
				agsXMPP.protocol.client.Message answer = new agsXMPP.protocol.client.Message();
				answer.Type = MessageType.chat;
				answer.To = msg.From;
				Receipt back = new Receipt();
				back.SendTime = DateTime.Now.ToString();
				back.Type = MsgType.系统.ToString();
				back.IsReturned = "0";
				back.MsgID = receipt.MsgID;
				answer.ChildNodes.Add(back);
				this.xmppCon.Send(answer);
			}
			else if(dr != null && receipt != null)
			{
				// The list view shows it after a re-sort or search.
				dr["state"] = "在线";
			}
			else if(dr != null && msg.Body != null)
			{
				frmChat frmchat = Util.Forms[dr["Jid"]] as frmChat;
				if(frmchat == null)
				{
					frmchat = new frmChat(new Jid(dr["Jid"].ToString()), xmppCon, dr["fullname"].ToString(), htAllUser, image, true);
					frmchat.Show();
				}
				frmchat.IncomingMessage(msg);
			}
		}
	}
}
