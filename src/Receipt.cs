using agsXMPP.Xml.Dom;
namespace JalbeVel
{
	/// <summary>
	/// A receipt carried inside a message, as MyChannel is: each property is a child tag. The
	/// status query sends one with IsReturned "1"; the answer comes back with the same MsgID and
	/// IsReturned "0".
	/// </summary>
	public class Receipt:Element
	{
		public Receipt()
		{
			base.TagName="Receipt";
			base.Namespace="Belretra:Receipt";
		}
		public string SendTime
		{
			get {return base.GetTag("SendTime");}
			set {base.SetTag("SendTime", value);}
		}
		public string Type
		{
			get {return base.GetTag("Type");}
			set {base.SetTag("Type", value);}
		}
		public string IsReturned
		{
			get {return base.GetTag("IsReturned");}
			set {base.SetTag("IsReturned", value);}
		}
		public string OverTime
		{
			get {return base.GetTag("OverTime");}
			set {base.SetTag("OverTime", value);}
		}
		public string MsgID
		{
			get {return base.GetTag("MsgID");}
			set {base.SetTag("MsgID", value);}
		}
	}

	/// <summary>
	/// What a Receipt is about; its name travels as the Receipt's Type.
	/// </summary>
	public enum MsgType
	{
		系统
	}
}
