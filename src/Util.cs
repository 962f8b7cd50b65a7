using System.Collections;

namespace JalbeVel
{
	public class Util
	{
		/// <summary>
		/// The open chat windows, keyed by the Jid string as it stands in the user table.
		/// </summary>
		public static Hashtable Forms = new Hashtable();
	}
}
