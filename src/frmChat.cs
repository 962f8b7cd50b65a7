using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using agsXMPP;
using agsXMPP.protocol.client;

namespace JalbeVel
{
	/// <summary>
	/// The conversation with one user. It stands in Util.Forms under the Jid string while it is
	/// open, so a second double-click and incoming messages reuse it.
	/// </summary>
	public class frmChat : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtHistory;
		private System.Windows.Forms.TextBox txtInput;
		private System.Windows.Forms.Button btnSend;
		private XmppClientConnection xmppCon;
		private Jid jid;
		private Hashtable htAllUser;
		private Image image;
		private bool isVisible;

		public frmChat(Jid jid,XmppClientConnection conn,string fullname,Hashtable htAllUser,Image image,bool isVisible)
		{
			InitializeComponent();
			this.jid = jid;
			this.xmppCon = conn;
			this.htAllUser = htAllUser;
			this.image = image;
			this.isVisible = isVisible;
			this.Text = fullname;
			Util.Forms.Add(jid.ToString(), this);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.txtHistory = new System.Windows.Forms.TextBox();
			this.txtInput = new System.Windows.Forms.TextBox();
			this.btnSend = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// txtHistory
			// 
			this.txtHistory.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtHistory.Location = new System.Drawing.Point(0, 0);
			this.txtHistory.Multiline = true;
			this.txtHistory.Name = "txtHistory";
			this.txtHistory.ReadOnly = true;
			this.txtHistory.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtHistory.Size = new System.Drawing.Size(392, 232);
			this.txtHistory.TabIndex = 2;
			// 
			// txtInput
			// 
			this.txtInput.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtInput.Location = new System.Drawing.Point(0, 240);
			this.txtInput.Name = "txtInput";
			this.txtInput.Size = new System.Drawing.Size(320, 21);
			this.txtInput.TabIndex = 0;
			// 
			// btnSend
			// 
			this.btnSend.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSend.Location = new System.Drawing.Point(328, 238);
			this.btnSend.Name = "btnSend";
			this.btnSend.Size = new System.Drawing.Size(64, 24);
			this.btnSend.TabIndex = 1;
			this.btnSend.Text = "发送";
			this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
			// 
			// frmChat
			// 
			this.AcceptButton = this.btnSend;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(392, 266);
			this.Controls.Add(this.btnSend);
			this.Controls.Add(this.txtInput);
			this.Controls.Add(this.txtHistory);
			this.Name = "frmChat";
			this.Closed += new System.EventHandler(this.frmChat_Closed);
			this.ResumeLayout(false);

		}
		#endregion

		private void btnSend_Click(object sender, System.EventArgs e)
		{
			if(this.txtInput.Text.Length == 0) return;
			agsXMPP.protocol.client.Message msg = new agsXMPP.protocol.client.Message();
			msg.Type = MessageType.chat;
			msg.To = this.jid;
			msg.Body = this.txtInput.Text;
			this.xmppCon.Send(msg);
			this.AddLine(this.xmppCon.MyJID, msg.Body);
			this.txtInput.Clear();
			this.txtInput.Focus();
		}

		/// <summary>
		/// Shows a message from this user; the owner calls it on the UI thread.
		/// </summary>
		public void IncomingMessage(agsXMPP.protocol.client.Message msg)
		{
			this.AddLine(msg.From, msg.Body);
		}

		private void AddLine(Jid from, string body)
		{
			// htAllUser gives the writer's name; a writer not in it shows as the bare Jid.
			DataRow dr = htAllUser[from.Bare.ToLower()] as DataRow;
			string name = dr == null ? from.Bare : dr["fullname"].ToString();
			this.txtHistory.AppendText(name + "  " + DateTime.Now.ToString("HH:mm:ss") + "\r\n  " + body + "\r\n");
		}

		private void frmChat_Closed(object sender, System.EventArgs e)
		{
			Util.Forms.Remove(this.jid.ToString());
		}
	}
}
