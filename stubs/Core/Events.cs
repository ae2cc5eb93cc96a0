// Stand-in for the Welririx platform: business events and the handlers (formulas) written for them.
using System.Collections.Generic;
using Welririx.Core.Business;
using Welririx.Core.EventHandlers;

namespace Welririx.Core
{
	/// <summary>A handler of an event: a formula the user codes and names.</summary>
	public interface IEventHandler : IComponent
	{
		int HandlerKey { get; set; }
		string HandlerDisplayName { get; set; }
		IWelririxEvent WelririxEvent { get; set; }
	}

	public interface IEventHandlerCollection : IComponentCollection
	{
	}

	public class EventHandlerCollection : ComponentCollection<EventHandler>, IEventHandlerCollection
	{
	}

	/// <summary>An event of a business object, found by family, object and name; its handlers are the formulas for it.</summary>
	public interface IWelririxEvent : IComponent
	{
		int WelririxEventKey { get; set; }
		string ProductFamilyName { get; set; }
		string BusinessObjectName { get; set; }
		string Name { get; set; }
		IEventHandlerCollection AssociatedEvents { get; set; }
	}

	public class WelririxEvent : Component, IWelririxEvent
	{
		public int WelririxEventKey { get; set; }
		public string ProductFamilyName { get; set; }
		public string BusinessObjectName { get; set; }
		public string Name { get; set; }
		public IEventHandlerCollection AssociatedEvents { get; set; }

		/// <summary>Loads the event; an event the platform has not met yet is registered.</summary>
		public override Result Load()
		{
			Result result = base.Load();
			if (result.IsNoDataFound)
				result = Add();
			return result;
		}
	}
}

namespace Welririx.Core.EventHandlers
{
	/// <summary>
	/// The component of moniker "Welririx.Core.EventHandler". Its class is not named so: views of the module write
	/// "new EventHandler(...)" under "using System; using Welririx.Core;", which such a class would make ambiguous.
	/// </summary>
	public class EventHandler : Component, IEventHandler
	{
		protected override string KeyName
		{
			get { return "HandlerKey"; }
		}

		public int HandlerKey { get; set; }
		public string HandlerDisplayName { get; set; }
		public IWelririxEvent WelririxEvent { get; set; }

		/// <summary>Finds the handler by the display name set, among its event's handlers when the event is set.</summary>
		public override Result LoadByID()
		{
			int eventKey = WelririxEvent == null ? 0 : WelririxEvent.WelririxEventKey;
			foreach (Dictionary<string, object> row in ComponentStore.Table(GetType()).Values)
			{
				if (string.Compare((string)row["HandlerDisplayName"], HandlerDisplayName, true) == 0 && (eventKey == 0 || (int)row["WelririxEvent"] == eventKey))
				{
					HandlerKey = (int)row["HandlerKey"];
					return LoadByKey();
				}
			}
			return Result.NoDataFound;
		}
	}
}
