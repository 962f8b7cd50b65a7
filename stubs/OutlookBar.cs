// Stand-in for the Khendys.Controls OutlookBar control: frmAllUser only stores it, so it is an
// empty control.
namespace Khendys.Controls
{
	public class OutlookBar : System.Windows.Forms.Control
	{
	}
}
