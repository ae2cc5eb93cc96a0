// Stand-in for the Welririx platform: handler delegates and the attribute that ties a handler to a control's event.
using System;
using Welririx.Core;

namespace Welririx.UI.Web.Events
{
	/// <summary>A callback: a child applet's or popup's result handed back to its opener.</summary>
	public delegate Result EventDelegate(params object[] info);

	/// <summary>Marks a handler as the one the platform runs for an event of a control.</summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public class EventHandlerAttribute : Attribute
	{
		public EventHandlerAttribute(string controlId, string eventName, Type argumentsType)
		{
			ControlId = controlId;
			EventName = eventName;
		}

		public string ControlId { get; private set; }
		public string EventName { get; private set; }
	}
}

namespace Welririx.UI.Web.SearchControl
{
	public class SearchControlEventArgs : EventArgs
	{
	}
}
