// Stand-in for the Welririx platform: the event-handler editor. The platform's editor codes a formula; the stand-in
// lets the user name a handler of the event and saves it, so the calculation grids list it.
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.EventHandlers;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.EventMaintenance
{
	public class CodeEventApplet : ChildVisualApplet
	{
		private const string m_Name = "ebHandlerName";
		private EventHandler m_Handler;

		/// <summary>Codes a new handler of the owner's event.</summary>
		public Result InitView(string owner, string eventName, string kind)
		{
			return InitView(owner, eventName, kind, "", "");
		}

		/// <summary>Edits the handler named (or keyed) by method.</summary>
		public Result InitView(string owner, string eventName, string kind, string script, string method)
		{
			WelririxEvent welririxEvent = new WelririxEvent();
			welririxEvent.ProductFamilyName = Moniker.GetFamilyName(owner);
			welririxEvent.BusinessObjectName = Moniker.GetCompName(owner);
			welririxEvent.Name = eventName;
			Result result = welririxEvent.Load();
			if (result.HasFailed)
				return result;
			m_Handler = new EventHandler();
			foreach (EventHandler handler in welririxEvent.AssociatedEvents)
			{
				if (method.Length > 0 && (handler.HandlerKey.ToString() == method || handler.HandlerDisplayName == method))
					m_Handler = handler;
			}
			m_Handler.WelririxEvent = welririxEvent;
			Welririx.UI.Web.Controls.Page page = new Welririx.UI.Web.Controls.Page();
			EditBox name = new EditBox();
			name.ID = m_Name;
			name.Value = m_Handler.HandlerDisplayName;
			page.Controls.Add(name);
			return Runtime.OpenWindow(this, "Code " + eventName, page);
		}

		/// <summary>Saves the handler under the name typed and closes.</summary>
		public Result OnSave()
		{
			string name = GetControlValue(m_Name).ToString().Trim();
			if (name.Length == 0)
				return SetValidationMessage(m_Name, "Name the handler.");
			m_Handler.HandlerDisplayName = name;
			Result result = m_Handler.HandlerKey > 1 ? m_Handler.Update() : m_Handler.Add();
			if (result.IsSuccess)
				result = CloseModalView(true);
			return result;
		}
	}
}
