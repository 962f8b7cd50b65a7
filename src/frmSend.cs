using System;
using System.Collections;
using System.Windows.Forms;
using agsXMPP;
using agsXMPP.protocol.client;

namespace JalbeVel
{
	/// <summary>
	/// Sends one text to several users: one chat Message to each Jid in the list.
	/// </summary>
	public class frmSend : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblTo;
		private System.Windows.Forms.TextBox txtBody;
		private System.Windows.Forms.Button btnSend;
		private XmppClientConnection xmppCon;
		private ArrayList jidList;

		public frmSend(XmppClientConnection conn,ArrayList jidList)
		{
			InitializeComponent();
			this.xmppCon = conn;
			this.jidList = jidList;
			this.lblTo.Text = "发送给: " + String.Join("; ", (string[])jidList.ToArray(typeof(string)));
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblTo = new System.Windows.Forms.Label();
			this.txtBody = new System.Windows.Forms.TextBox();
			this.btnSend = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblTo
			// 
			this.lblTo.Location = new System.Drawing.Point(8, 8);
			this.lblTo.Name = "lblTo";
			this.lblTo.Size = new System.Drawing.Size(376, 32);
			this.lblTo.TabIndex = 2;
			// 
			// txtBody
			// 
			this.txtBody.Location = new System.Drawing.Point(8, 44);
			this.txtBody.Multiline = true;
			this.txtBody.Name = "txtBody";
			this.txtBody.Size = new System.Drawing.Size(376, 148);
			this.txtBody.TabIndex = 0;
			// 
			// btnSend
			// 
			this.btnSend.Location = new System.Drawing.Point(312, 200);
			this.btnSend.Name = "btnSend";
			this.btnSend.Size = new System.Drawing.Size(72, 24);
			this.btnSend.TabIndex = 1;
			this.btnSend.Text = "发送";
			this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
			// 
			// frmSend
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(392, 232);
			this.Controls.Add(this.btnSend);
			this.Controls.Add(this.txtBody);
			this.Controls.Add(this.lblTo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "frmSend";
			this.Text = "群发消息";
			this.ResumeLayout(false);

		}
		#endregion

		private void btnSend_Click(object sender, System.EventArgs e)
		{
			if(this.txtBody.Text.Length == 0) return;
			// One Message is reused, so the recipient is overwritten before each send.
			agsXMPP.protocol.client.Message msg = new agsXMPP.protocol.client.Message();
			msg.Type = MessageType.chat;
			msg.Body = this.txtBody.Text;
			foreach(string jid in this.jidList)
			{
				msg.To = new Jid(jid);
				this.xmppCon.Send(msg);
			}
			this.Close();
		}
	}
}
