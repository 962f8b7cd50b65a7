/*
 * Shows every known user except the signed-in account in a sortable detail list, and lets the user
 * open chats, send to several people, pick users to add, ask everyone for status and filter by
 * name. Rows come from the shared user table and a hashtable of those rows keyed by lowercased
 * Jid. Sorting and name search rebuild the list from the DataTable's view. Selection is turned
 * into Jid strings in RosterJidListStr, which the send and add menu items read.
 */
using System;
using System.Data;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using agsXMPP;
using agsXMPP.protocol;
using agsXMPP.protocol.client;
using Khendys.Controls;

namespace JalbeVel
{
	public class frmAllUser : System.Windows.Forms.Form
	{		
		public System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ImageList ilsRoster;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.ComponentModel.IContainer components;
		private XmppClientConnection xmppCon;
		private DataTable dt;
		private Jid jid;
		private OutlookBar outlookBar;
		private MenuItem menuItem4;
		private Image image;
		private bool isVisible;
		//排序
		private Hashtable htsort = new Hashtable();

		//全部用户
		private Hashtable htAllUser = new Hashtable();
		/// <summary>
		/// Filled by GetSelectedJidListStr; the send action clears it afterwards, but the add
		/// action leaves it filled when it sets the dialog result.
		/// </summary>
		public System.Collections.ArrayList RosterJidListStr = new System.Collections.ArrayList();	

		public frmAllUser(Hashtable htAllUser,DataTable dt,XmppClientConnection conn,OutlookBar outlookBar,Image image,bool isVisible)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.isVisible = isVisible;
			this.htAllUser = htAllUser;
			this.dt = dt;
			this.image = image;
			this.xmppCon = conn;
			// jid must be set before InitRoster, which uses it to leave the own account out of the
			// list.
			this.jid =  xmppCon.MyJID;
			this.InitRoster();	
			this.outlookBar = outlookBar;
			// Sends a status request to every other user as soon as the form is built.
			this.menuItem3_Click(this,null);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmAllUser));
			this.listView1 = new System.Windows.Forms.ListView();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.ilsRoster = new System.Windows.Forms.ImageList(this.components);
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.ContextMenu = this.contextMenu1;
			this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView1.FullRowSelect = true;
			this.listView1.Location = new System.Drawing.Point(0, 0);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(456, 273);
			this.listView1.TabIndex = 0;
			this.listView1.View = System.Windows.Forms.View.Details;
			this.listView1.DoubleClick += new System.EventHandler(this.listView1_DoubleClick);
			this.listView1.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listView1_ColumnClick);
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItem1,
																						 this.menuItem2,
																						 this.menuItem3,
																						 this.menuItem4});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.Text = "发送消息";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.Text = "加为好友";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 2;
			this.menuItem3.Text = "查看状态";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
			// 
			// ilsRoster
			// 
			this.ilsRoster.ImageSize = new System.Drawing.Size(16, 16);
			this.ilsRoster.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilsRoster.ImageStream")));
			this.ilsRoster.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 3;
			this.menuItem4.Text = "查找用户";
			this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
			// 
			// frmAllUser
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(456, 273);
			this.Controls.Add(this.listView1);
			this.Name = "frmAllUser";
			this.Text = "所有人列表";
			this.ResumeLayout(false);

		}
		#endregion

		private void listView1_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{		
			if(dt.Rows.Count < 1) return;

			//查看以前排序的痕迹
			if(htsort.Count > 0)
			{
				// Yes keeps the earlier sort keys so the clicked column becomes a further key; No
				// drops every key before the new one is added.
				if(MessageBox.Show("请确认在现有排序基础上继续排序(选是)\n还是重新排序(选否)","提示",MessageBoxButtons.YesNo) == DialogResult.No)
				{
					htsort.Clear();
					dt.DefaultView.Sort = "";
				}
			}

			//设置排序列
			setsort(dt.Columns[e.Column].ColumnName);
			
			
			string tsort = null;
			
			//设置每一列的排序情况
			for(int i = 0; i < htsort.Count; i++)
			{
				if(i == 0)
				{
					tsort = htsort[i.ToString()].ToString();
				}
				else
				{
					tsort = tsort + "," + htsort[i.ToString()].ToString();
				}
			}	

			dt.DefaultView.Sort = tsort;

			listView1.Items.Clear();

			for(int i = 0; i < dt.DefaultView.Count; i++)
			{
				// The own bare Jid is compared without regard to case and skipped.
				if(jid.Bare.ToLower() != dt.DefaultView[i].Row["Jid"].ToString().ToLower())
				{
					DataRow dr = dt.DefaultView[i].Row;
					ListViewItem lvi = new ListViewItem();
					lvi.ImageIndex = (int)dr["image"];
					lvi.Tag = dr["Jid"].ToString();
					// SubItems[0] is the item's own text, so after the five blanks the indexes 0
					// to 4 hold the five fields, with one blank left over.
					lvi.SubItems.AddRange(new String[5]{"","","","",""});
					lvi.SubItems[0].Text = dr["fullname"].ToString();
					lvi.SubItems[1].Text = dr["state"].ToString();
					lvi.SubItems[2].Text = dr["company"].ToString();
					lvi.SubItems[3].Text = dr["department"].ToString();
					lvi.SubItems[4].Text = dr["description"].ToString();
					listView1.Items.Add(lvi);
				}
			}
		}

		//设置某一列的排序格式
		private void setsort(string colname)
		{
			bool theset = false;

			int i = 0;

			// A stored entry matches when it begins with the column name; i then points at that
			// entry's key.
			for(i = 0; i < htsort.Count; i++)
			{
				if(htsort[i.ToString()].ToString().IndexOf(colname) == 0)
				{
					theset = true;
					break;
				}
			}

			if(!theset)
			{						
				// A column not sorted yet is appended as the lowest-priority key, ascending.
				htsort.Add(htsort.Count.ToString(),colname + " Asc");
				return;
			}

			// A column that is already a sort key keeps its place and flips between Asc and Desc.
			if(htsort[i.ToString()].ToString() == colname + " Asc")
			{
				htsort[i.ToString()] = colname + " Desc";
			}
			else
			{
				htsort[i.ToString()] = colname + " Asc";
			}
		}

		private void listView1_DoubleClick(object sender, System.EventArgs e)
		{
			if(this.listView1.SelectedItems.Count > 0)
			{
				// The Tag is lowercased to look up htAllUser, so its keys must be lowercased Jids.
				DataRow dr = htAllUser[this.listView1.SelectedItems[0].Tag.ToString().ToLower()] as DataRow;
				// No new chat window opens when Util.Forms already has an entry for this Jid.
				if(dr != null && !Util.Forms.ContainsKey(dr["Jid"]))
				{
					frmChat frmchat = new frmChat(new Jid((string)dr["Jid"]),this.xmppCon,dr["fullname"].ToString(),htAllUser,image,isVisible);
					frmchat.Show();
				}
			}
		}

		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			this.GetSelectedJidListStr();
			int count = this.RosterJidListStr.Count;
			if(count > 0)
			{
				// One selected user opens a chat window; more than one opens the modal group send
				// form with the whole Jid list.
				if(count == 1)//只有一人
				{
					DataRow dr = htAllUser[this.RosterJidListStr[0].ToString().ToLower()] as DataRow;
					if(!Util.Forms.ContainsKey(dr["Jid"]))
					{
						frmChat frmchat = new frmChat(new Jid(dr["Jid"].ToString()),this.xmppCon,dr["fullname"].ToString(),htAllUser,image,isVisible);
						frmchat.Show();
					}
				}
				else
				{
					frmSend frmsend = new frmSend(this.xmppCon,this.RosterJidListStr);
					frmsend.ShowDialog();
				}
			}

			this.RosterJidListStr.Clear();
		}

		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			this.GetSelectedJidListStr();
			int count = this.RosterJidListStr.Count;
			//添加好友
			if(count > 0)
			{
				// Setting DialogResult closes a modal form and hands the filled RosterJidListStr
				// back to whoever showed it.
				this.DialogResult = DialogResult.OK;
			}
		}

		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			// One message and receipt are built once and reused; only MsgID and To change for each
			// recipient.
			agsXMPP.protocol.client.Message msg = new agsXMPP.protocol.client.Message();
			msg.Type = MessageType.chat;
			Receipt receipt = new Receipt();
			receipt.SendTime = DateTime.Now.ToString(); 
			receipt.Type = MsgType.系统.ToString();
			receipt.IsReturned = "1";
			receipt.OverTime = "5";
			msg.ChildNodes.Add(receipt); 	
			foreach(DataRow dr in dt.Rows)
			{
				// Every row, the own one included, is set to offline before the requests go out.
				dr["state"] = "离线";
				if(this.jid.Bare.ToLower().CompareTo(dr["Jid"].ToString().ToLower()) != 0)
				{
					// The tick count gives each sent message its own MsgID.
					receipt.MsgID = DateTime.Now.Ticks.ToString(); 
					msg.To = new Jid(dr["Jid"].ToString());
					this.xmppCon.Send(msg);
				}
			}
		}

		private void InitRoster()
		{	
			// Clear removes columns as well as items, so the five columns are added again here.
			this.listView1.Clear();
			this.listView1.Columns.Add("姓名",75,HorizontalAlignment.Left);
			this.listView1.Columns.Add("状态",75,HorizontalAlignment.Left);
			this.listView1.Columns.Add("公司",150,HorizontalAlignment.Left);
			this.listView1.Columns.Add("部门",75,HorizontalAlignment.Left);
			this.listView1.Columns.Add("个性签名",150,HorizontalAlignment.Left);
			
			this.listView1.BeginUpdate();
			this.listView1.Items.Clear();			
			
			// Hashtable order is not fixed, so the first listing has no set order until a column
			// is clicked.
			foreach(DictionaryEntry de in this.htAllUser)
			{
				DataRow dr = de.Value as DataRow;
				if(de.Key.ToString() != this.jid.Bare.ToLower() && dr != null)
				{
					ListViewItem lvi = new ListViewItem();
					lvi.ImageIndex = (int)dr["image"];
					lvi.Tag = dr["Jid"].ToString();
					lvi.SubItems.AddRange(new String[5]{"","","","",""});
					lvi.SubItems[0].Text = dr["fullname"].ToString();
					lvi.SubItems[1].Text = dr["state"].ToString();
					lvi.SubItems[2].Text = dr["company"].ToString();
					lvi.SubItems[3].Text = dr["department"].ToString();
					lvi.SubItems[4].Text = dr["description"].ToString();
					listView1.Items.Add(lvi);
				}
			}
			this.listView1.EndUpdate();
		}

		private void GetSelectedJidListStr()
		{
			if(this.listView1.SelectedItems.Count > 0)
			{
				// Selected Tags are compared with row Jids by exact, case-sensitive match; a Jid
				// is added once for each row that matches.
				foreach(DataRow dr in this.dt.Rows)
				{
					foreach(ListViewItem lvi in listView1.SelectedItems)
					{
						if(dr["Jid"].ToString().CompareTo(lvi.Tag.ToString()) == 0)
						{
							this.RosterJidListStr.Add(dr["Jid"].ToString());
						}
					}
				}
			}
		}

		//转义过滤表达式中的特殊字符
		private static string EscapeLike(string value)
		{
			if(value == null) return "";
			StringBuilder sb = new StringBuilder();
			foreach(char c in value)
			{
				// A quote is doubled so it stays inside the quoted filter literal; wildcard and
				// bracket characters are wrapped in brackets so they match as themselves, e.g.
				// "a%b" gives "a[%]b".
				if(c == '\'') sb.Append("''");
				else if(c == '*' || c == '%' || c == '[' || c == ']') sb.Append("[").Append(c).Append("]");
				else sb.Append(c);
			}
			return sb.ToString();
		}

		private void menuItem4_Click(object sender, System.EventArgs e)
		{
			frmFindUser frmFind = new frmFindUser();
			if(frmFind.ShowDialog(this) == DialogResult.OK)
			{
				this.listView1.BeginUpdate();
				this.listView1.Items.Clear();
				// The escaped name is wrapped in % so any full name containing it matches; the
				// list is replaced only when the find dialog returns OK.
				foreach(DataRow dr in this.dt.Select("fullname like '%" + EscapeLike(frmFind.fullname) + "%'"))
				{
					if(jid.Bare.ToLower() == dr["Jid"].ToString().ToLower()) continue;
					ListViewItem lvi = new ListViewItem();
					lvi.ImageIndex = (int)dr["image"];
					lvi.Tag = dr["Jid"].ToString();
					lvi.SubItems.AddRange(new String[5]{"","","","",""});
					lvi.SubItems[0].Text = dr["fullname"].ToString();
					lvi.SubItems[1].Text = dr["state"].ToString();
					lvi.SubItems[2].Text = dr["company"].ToString();
					lvi.SubItems[3].Text = dr["department"].ToString();
					lvi.SubItems[4].Text = dr["description"].ToString();
					this.listView1.Items.Add(lvi);
				}
				this.listView1.EndUpdate();
			}
		}
	}
}
