// Stand-in for the Welririx platform: the detail-page wizard and the page editor. The platform's tools design a page
// class; the stand-ins let the user name the new page, or show the page being edited, and return what their callers read.
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Core.AgencyUtils
{
	/// <summary>Creates a detail page from the page class; the opener gets the namespace and the name of the new page.</summary>
	public class CreateDetailPageWizard : ChildVisualApplet
	{
		private const string m_Name = "ebPageName";
		private string m_Namespace;

		public Result InitView(string title, string pageClass, string popupMoniker, string defaultPath)
		{
			m_Namespace = pageClass.Substring(0, pageClass.LastIndexOf('.'));
			Welririx.UI.Web.Controls.Page page = new Welririx.UI.Web.Controls.Page();
			EditBox name = new EditBox();
			name.ID = m_Name;
			page.Controls.Add(name);
			return Runtime.OpenWindow(this, title, page);
		}

		/// <summary>Creates the page under the name typed and closes.</summary>
		public Result OnFinish()
		{
			string name = GetControlValue(m_Name).ToString().Trim();
			if (name.Length == 0)
				return SetValidationMessage(m_Name, "Name the page.");
			return CloseModalView(m_Namespace, name);
		}

		/// <summary>Leaves the wizard: the opener gets a null page name, the wizard's answer when aborted.</summary>
		public Result OnCancel()
		{
			return CloseModalView(new object[] { null });
		}
	}
}

namespace Welririx.Content.Editor
{
	/// <summary>Edits a page class; the opener gets the page, how the editor was left (1: closed) and its description.</summary>
	public class PageEditorApplet : ChildVisualApplet
	{
		private const string m_Name = "lblPageName";
		private string m_ClassName;
		private string m_Description;

		public Result InitView(bool isNew, string className, string title, string description)
		{
			m_ClassName = className;
			m_Description = description;
			Welririx.UI.Web.Controls.Page page = new Welririx.UI.Web.Controls.Page();
			Label name = new Label();
			name.ID = m_Name;
			name.Value = className;
			page.Controls.Add(name);
			return Runtime.OpenWindow(this, title, page);
		}

		public Result OnClose()
		{
			return CloseModalView(m_ClassName, 1, m_Description);
		}
	}
}
