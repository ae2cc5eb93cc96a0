// Stand-in for the Welririx platform: the base of the CDR process-manager screens (a tree of setup nodes).
using Welririx.UI.Web;

namespace Welririx.CDR.CDRCommonApplet
{
	public class CDRProcessManagerAppletBase : VisualApplet
	{
	}
}
