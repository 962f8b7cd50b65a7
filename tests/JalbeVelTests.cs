// Runs against the prosody that prosody/start.sh starts, with its sample accounts.
using System;
using System.Collections.Concurrent;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using agsXMPP;
using agsXMPP.protocol.client;
using JalbeVel;
using Xunit;
using Message = agsXMPP.protocol.client.Message;

public class JalbeVelTests
{
	[Fact]
	public void WindowListsOthersAndSendsStatusQuery()
	{
		XmppClientConnection bob = Login("bob");
		ConcurrentQueue<Message> inbox = Inbox(bob);
		// The query's MsgID is parsed as a tick count and must not predate this moment, so a query
		// left from an earlier test cannot satisfy the wait.
		long start = DateTime.Now.Ticks;
		Program alice = Start("alice");
		string[] listed = alice.frmAll.listView1.Items.Cast<ListViewItem>().Select(i => (string)i.Tag).OrderBy(j => j).ToArray();
		// The signed-in user is expected to be missing from the list, and each item's Tag to hold
		// a Jid.
		Assert.Equal(new[] { "bob@localhost", "carol@localhost", "dave@localhost" }, listed);
		// Bob's messages arrive on his connection's reader thread, so Until keeps polling the
		// queue.
		Until(() => inbox.Any(m => m.SelectSingleElement(typeof(Receipt)) is Receipt r && r.IsReturned == "1" && r.Type == "系统" && long.Parse(r.MsgID) >= start));
		Close(bob, alice);
	}

	[Fact]
	public void ColumnClickSortsByThatColumn()
	{
		Program alice = Start("alice");
		// The handlers are private, so Call invokes them by reflection with a null sender.
		Call(alice.frmAll, "listView1_ColumnClick", new ColumnClickEventArgs(2));
		Assert.Equal(new[] { "分公司", "分公司", "总公司" }, alice.frmAll.listView1.Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text));
		Close(alice);
	}

	[Fact]
	public void WrongPasswordGivesNoConnection()
	{
		// A refused sign-in raises OnAuthError, which releases Login's wait with loggedIn still
		// false.
		Assert.Null(Program.Login(new Jid("alice@localhost"), "wrong"));
	}

	[Fact]
	public void ChatWindowSendsAndShowsReplies()
	{
		XmppClientConnection bob = Login("bob");
		ConcurrentQueue<Message> inbox = Inbox(bob);
		Program alice = Start("alice");
		Select(alice, "bob@localhost");
		Call(alice.frmAll, "listView1_DoubleClick", EventArgs.Empty);
		Form chat = (Form)Util.Forms["bob@localhost"];
		chat.Controls["txtInput"].Text = "你好";
		((Button)chat.Controls["btnSend"]).PerformClick();
		Until(() => inbox.Any(m => m.Body == "你好"));
		Message reply = new Message();
		reply.Type = MessageType.chat;
		reply.To = new Jid("alice@localhost");
		reply.Body = "收到";
		bob.Send(reply);
		// The reply reaches the window only through Program.Receive, which is queued with
		// BeginInvoke, so Until's DoEvents must pump it; 李四 is the writer's name taken from the
		// user table.
		Until(() => chat.Controls["txtHistory"].Text.Contains("李四"));
		Assert.Contains("收到", chat.Controls["txtHistory"].Text);
		// The incoming message reused the window opened by the double-click instead of opening
		// another.
		Assert.Same(chat, Util.Forms["bob@localhost"]);
		chat.Close();
		// The Closed handler removes the window from Util.Forms.
		Assert.False(Util.Forms.ContainsKey("bob@localhost"));
		// 发送消息 to one user whose Jid is written with capitals opens the chat too.
		((DataRow)alice.htAllUser["bob@localhost"])["Jid"] = "Bob@localhost";
		// The list view shows the changed row only after a re-sort.
		Call(alice.frmAll, "listView1_ColumnClick", new ColumnClickEventArgs(0));
		Select(alice, "Bob@localhost");
		Call(alice.frmAll, "menuItem1_Click", EventArgs.Empty);
		((Form)Util.Forms["Bob@localhost"]).Close();
		Close(bob, alice);
	}

	[Fact]
	public void SendToSeveralReachesEach()
	{
		XmppClientConnection bob = Login("bob"), carol = Login("carol");
		ConcurrentQueue<Message> bobInbox = Inbox(bob), carolInbox = Inbox(carol);
		Program alice = Start("alice");
		Select(alice, "bob@localhost", "carol@localhost");
		// Set up first: it runs from Application.Idle once the frmSend is open.
		Answer<frmSend>(f =>
		{
			f.Controls["txtBody"].Text = "开会";
			((Button)f.Controls["btnSend"]).PerformClick();
		});
		Call(alice.frmAll, "menuItem1_Click", EventArgs.Empty);
		Until(() => bobInbox.Any(m => m.Body == "开会") && carolInbox.Any(m => m.Body == "开会"));
		Close(bob, carol, alice);
	}

	[Fact]
	public void FindListsMatchesLiterally()
	{
		Program alice = Start("alice");
		// Values follow the users.txt column order, the last one filling the int image column.
		alice.dt.Rows.Add("O'Neil*", "离线", "", "", "", "x@localhost", 0);
		alice.dt.Rows.Add("O'Neilly", "离线", "", "", "", "y@localhost", 0);
		Assert.Equal(new[] { "王五" }, Find(alice, "五"));
		// The quote and asterisk must match literally: O'Neilly does not count as a match.
		Assert.Equal(new[] { "O'Neil*" }, Find(alice, "O'Neil*"));
		Close(alice);
	}

	[Fact]
	public void StatusAnswerSetsState()
	{
		Program bob = Start("bob");
		Program alice = Start("alice");
		// Bob runs a whole Program, so he answers alice's status query; carol never signs in and
		// keeps the state she was loaded with.
		Until(() => (string)((DataRow)alice.htAllUser["bob@localhost"])["state"] == "在线");
		Assert.Equal("离线", ((DataRow)alice.htAllUser["carol@localhost"])["state"]);
		Close(bob, alice);
	}

	[Fact]
	public void AddAsFriendReachesRoster()
	{
		Program alice = Start("alice");
		Select(alice, "carol@localhost");
		Call(alice.frmAll, "menuItem2_Click", EventArgs.Empty);
		// The test calls AddFriends itself, as Main's loop would after an OK.
		Assert.Equal(DialogResult.OK, alice.frmAll.DialogResult);
		alice.AddFriends();
		string roster = Path.Combine(Environment.GetEnvironmentVariable("PROSODY_DIR"), "localhost", "roster", "alice.dat");
		// Prosody writes the roster file under PROSODY_DIR once the subscription is handled.
		Until(() => File.Exists(roster) && File.ReadAllText(roster).Contains("carol@localhost"));
		Close(alice);
	}

	[Fact]
	public void MyChannelSurvivesTheServer()
	{
		Program bob = Start("bob");
		// Reads bob's private connection so a second handler can collect what Program also
		// receives.
		ConcurrentQueue<Message> inbox = Inbox(Conn(bob));
		XmppClientConnection alice = Login("alice");
		MyChannel sent = new MyChannel();
		PropertyInfo[] values = typeof(MyChannel).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
		// Guards that the loop below covers all 33 properties; the values carry XML special
		// characters to test escaping both ways.
		Assert.Equal(33, values.Length);
		foreach (PropertyInfo p in values)
			p.SetValue(sent, p.Name + " <'&\">");
		Message msg = new Message();
		msg.To = new Jid("bob@localhost");
		msg.ChildNodes.Add(sent);
		alice.Send(msg);
		// Only bob's Program constructor registered MyChannel with the ElementFactory, which lets
		// the reader build the class back.
		Until(() => inbox.Any(m => m.SelectSingleElement(typeof(MyChannel)) != null));
		object got = inbox.Select(m => m.SelectSingleElement(typeof(MyChannel))).First(c => c != null);
		foreach (PropertyInfo p in values)
			Assert.Equal(p.GetValue(sent), p.GetValue(got));
		Close(alice, bob);
	}

	private static XmppClientConnection Login(string user)
	{
		// The sample accounts share this password.
		XmppClientConnection conn = Program.Login(new Jid(user + "@localhost"), "123456");
		Assert.NotNull(conn);
		return conn;
	}

	private static Program Start(string user)
	{
		Program program = new Program(Login(user));
		// Show rather than ShowDialog, so the test keeps running.
		program.frmAll.Show();
		return program;
	}

	private static XmppClientConnection Conn(Program program)
	{
		return (XmppClientConnection)typeof(Program).GetField("xmppCon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(program);
	}

	private static void Close(params object[] users)
	{
		foreach (object user in users)
		{
			(user as XmppClientConnection ?? Conn((Program)user)).Close();
			if (user is Program)
				((Program)user).frmAll.Dispose();
		}
	}

	private static ConcurrentQueue<Message> Inbox(XmppClientConnection conn)
	{
		ConcurrentQueue<Message> inbox = new ConcurrentQueue<Message>();
		// The handler runs on the connection's reader thread, hence the concurrent queue.
		conn.OnMessage += (sender, msg) => inbox.Enqueue(msg);
		return inbox;
	}

	private static void Select(Program program, params string[] jids)
	{
		// Every other item is deselected, so only the given Jids end up selected.
		foreach (ListViewItem item in program.frmAll.listView1.Items)
			item.Selected = jids.Contains((string)item.Tag);
	}

	private static void Call(object form, string handler, EventArgs e)
	{
		form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, e });
	}

	// Answers the next modal dialog of type T once it is up.
	private static void Answer<T>(Action<T> answer) where T : Form
	{
		EventHandler idle = null;
		idle = (sender, e) =>
		{
			T dialog = Application.OpenForms.OfType<T>().FirstOrDefault();
			if (dialog == null)
				return;
			// Unhooked before answering so the answer runs just once.
			Application.Idle -= idle;
			answer(dialog);
		};
		Application.Idle += idle;
	}

	private static string[] Find(Program program, string name)
	{
		Answer<frmFindUser>(f =>
		{
			f.Controls["txtName"].Text = name;
			((Button)f.Controls["btnOK"]).PerformClick();
		});
		Call(program.frmAll, "menuItem4_Click", EventArgs.Empty);
		return program.frmAll.listView1.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
	}

	private static void Until(Func<bool> done)
	{
		// At most 500 rounds of 20 ms, about ten seconds; DoEvents runs queued Receive calls and
		// Idle handlers.
		for (int i = 0; i < 500 && !done(); i++)
		{
			Application.DoEvents();
			Thread.Sleep(20);
		}
		// Fails the test when the wait ran out.
		Assert.True(done());
	}
}
