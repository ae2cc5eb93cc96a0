// Stand-in for the Welririx platform: the base of the CDR process-manager screens (a tree of setup nodes).
using System;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.CDRCommonApplet
{
	public class CDRProcessManagerAppletBase : VisualApplet
	{
		/// <summary>Whether the screen is cloning an application type.</summary>
		protected bool IsCloningApplication { get; set; }

		/// <summary>Offers the responsible account holders in the drop-down.</summary>
		protected Result SetRespAccountHolderDropDownProperties(string controlId)
		{
			DropDownBox box = FindControl(controlId) as DropDownBox;
			if (box == null)
				return Result.Success;
			box.Items.Clear();
			foreach (string name in Enum.GetNames(typeof(CDRRespAccountHolder)))
			{
				DropDownItem item = new DropDownItem();
				item.Text = name;
				item.Value = name;
				box.AddItem(item);
			}
			return Result.Success;
		}
	}
}
