using System;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Sets the page of an inspection detail type: a new page is created, the page is edited, an existing detail page
	/// is chosen, or the page is removed. Closes with the class name and what was done (1: a new page was created,
	/// 2: an existing page was added, 4: the page was removed).
	/// </summary>
	public class LicenseInspectionDetailWiz : ChildVisualApplet
	{
		private const string m_CREATEPAGETITLE = "Create Inspection Detail Type Page";
		private const string m_EDITPAGETITLE = "Edit Inspection Detail Type Page";
		private const string m_DEFAULTPATH = "CDR/LicenseApplication/";
		private const int m_PageCreated = 1;
		private const int m_PageAdded = 2;
		private const int m_PageDeleted = 4;

		protected override Result InitialLoad()
		{
			SetControlValue("rbaLicenseDetail1", (string)GetStateValue("RadioBtnSetting"));
			return base.InitialLoad();
		}

		public override Result InitView(object val)
		{
			IInspectionDetailType dtlType = (IInspectionDetailType)val;
			string className = dtlType.ClassName == null ? "" : dtlType.ClassName;
			// A page already set opens the dialog on "2" (edit); otherwise it opens on "1"
			// (create). InitialLoad puts this value into the radio buttons.
			SaveStateValue("RadioBtnSetting", className.Length > 0 ? "2" : "1");
			SaveStateValue("ClassName", className);
			SaveStateValue("Description", dtlType.Description);
			return OpenModalWindow(PagePath + "/LicenseDetail1.aspx", 320, 236, "Inspection Details");
		}

		public Result OnNext()
		{
			Result result = Result.Success;
			string className = (string)GetStateValue("ClassName");
			// Radio values: 1 create, 2 edit, 3 choose an existing page, 4 remove. Any other value
			// returns success without closing the dialog.
			switch (int.Parse((string)GetControlValue(GetDecoratedName("rbaLicenseDetail1"))))
			{
				case 1:
					result = CallChildApplet("Welririx.Core.AgencyUtils.CreateDetailPageWizard", new EventDelegate(DetailCreatePageClosed), m_CREATEPAGETITLE, "Welririx.CDR.BusinessLicense.InspectionDetail", "Welririx.CDR.BusinessLicense.LicenseInspectionDetailsPopupApplet", m_DEFAULTPATH);
					break;
				case 2:
					// Edit and remove need a page on the detail type. Without one, nothing is
					// called and the dialog stays open.
					if (className.Length > 0)
					{
						result = CallChildApplet("Welririx.Content.Editor.PageEditorApplet", new EventDelegate(DetailEditPageClosed), false, className, m_EDITPAGETITLE, (string)GetStateValue("Description"));
					}
					break;
				case 3:
					result = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseInspectionDetailsPopupApplet", new EventDelegate(SelectDetailPageClosed));
					break;
				case 4:
					if (className.Length > 0)
					{
						result = CloseModalView(new object[] { className, m_PageDeleted });
					}
					break;
			}
			return result;
		}

		/// <summary>The page created: namespace, class.</summary>
		public Result DetailCreatePageClosed(params object[] val)
		{
			// Closes only when both namespace and class are non-empty. For example, "A.B" and
			// "Page" close with "A.B.Page" and code 1. Otherwise the wizard stays open.
			if (val.Length > 1 && val[0].ToString().Length > 0 && val[1].ToString().Length > 0)
			{
				return CloseModalView(new object[] { val[0].ToString() + "." + val[1].ToString(), m_PageCreated });
			}
			return Result.Success;
		}

		/// <summary>The page editor was left: the page stays the detail type's.</summary>
		public Result DetailEditPageClosed(params object[] val)
		{
			return Result.Success;
		}

		/// <summary>The page of the chosen detail type: namespace, class.</summary>
		public Result SelectDetailPageClosed(params object[] val)
		{
			// The popup sends "" and "" when no row was picked, and a class with no dot gives an
			// empty namespace. Both cases leave the wizard open. The third value, the key, is not
			// used here.
			if (val.Length > 1 && val[0].ToString().Length > 0 && val[1].ToString().Length > 0)
			{
				return CloseModalView(new object[] { val[0].ToString() + "." + val[1].ToString(), m_PageAdded });
			}
			return Result.Success;
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			// Clearing these keeps one detail type's settings from carrying into the next time the
			// wizard runs.
			ClearStateValue("RadioBtnSetting");
			ClearStateValue("ClassName");
			ClearStateValue("Description");
		}
	}
}
