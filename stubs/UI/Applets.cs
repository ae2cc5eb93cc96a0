// Stand-in for the Welririx platform: the applet base classes that the module's screens derive from.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Security;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.UI.Web
{
	/// <summary>What the platform knows of the current request: the control that raised it and the values of the view.</summary>
	public class ViewContext
	{
		private readonly Hashtable m_ControlValues = new Hashtable();
		private readonly Hashtable m_Session = new Hashtable();
		private readonly Hashtable m_Data = new Hashtable();

		public string SourceID { get; set; }

		/// <summary>Identifies the applet instance; keys in the session are made from it.</summary>
		public string InstanceId { get; set; }

		/// <summary>The page of the request.</summary>
		public Welririx.UI.Web.Controls.Page Page { get; set; }

		public Hashtable Data
		{
			get { return m_Data; }
		}

		public Hashtable ControlValues
		{
			get { return m_ControlValues; }
		}

		public Hashtable Session
		{
			get { return m_Session; }
		}
	}

	/// <summary>The applet's components by id.</summary>
	public class ComponentList
	{
		private readonly Dictionary<string, object> m_Components = new Dictionary<string, object>();

		public void Add(object component, string id)
		{
			m_Components[id] = component;
		}

		/// <summary>The user the applet's components work for.</summary>
		internal WelririxUser User { get; set; }

		/// <summary>Adds a new component of the moniker's class under the id.</summary>
		public void Add(string moniker, string id)
		{
			m_Components[id] = ServerApplication.NewComponent(moniker, null, User);
		}

		public object GetByID(string id)
		{
			object component;
			return m_Components.TryGetValue(id, out component) ? component : null;
		}

		public void RemoveByID(string id)
		{
			m_Components.Remove(id);
		}

		public void Remove(object component, string id)
		{
			m_Components.Remove(id);
		}

		public void Remove(object component)
		{
			foreach (KeyValuePair<string, object> entry in new Dictionary<string, object>(m_Components))
			{
				if (entry.Value == component)
					m_Components.Remove(entry.Key);
			}
		}

		public void Clear()
		{
			m_Components.Clear();
		}
	}

	public class BusObjPageItem
	{
		public BusObjPageItem(string page, string moniker, string componentId)
		{
			Page = page;
			Moniker = moniker;
			ComponentId = componentId;
		}

		public string Page { get; private set; }
		public string Moniker { get; private set; }
		public string ComponentId { get; private set; }
	}

	public class BusObjPageCollection : List<BusObjPageItem>
	{
	}

	public enum PageValidationMode
	{
		ValidateAll,
		DontCareAboutValidation
	}

	/// <summary>What a call to another applet's handler runs in: where it came from, and which applet.</summary>
	public class VisualContext
	{
		public VisualContext(string sourceId, Welririx.UI.Web.Controls.Page page, Hashtable args, object owner, string moniker, Hashtable data, object parent)
		{
			SourceID = sourceId;
			Moniker = moniker;
		}

		public string SourceID { get; private set; }
		public string Moniker { get; private set; }
	}

	/// <summary>A screen: its state, its components, its view and the handlers the user runs.</summary>
	public class VisualApplet
	{
		#region Private Declarations
		private readonly Hashtable m_State = new Hashtable();
		private readonly ComponentList m_CompList = new ComponentList();
		private AppletRuntime m_Runtime;
		private EventDelegate m_Callback;
		#endregion

		#region Runtime
		internal AppletRuntime Runtime
		{
			get { return m_Runtime; }
			set { m_Runtime = value; }
		}

		/// <summary>The platform opens the applet: default values, view, first load.</summary>
		internal Result Start()
		{
			Result result = SetDefaultValues();
			if (result.IsSuccess)
				result = InitView();
			if (result.IsSuccess)
				result = InitialLoad();
			return result;
		}

		internal virtual Result Load()
		{
			return InitialLoad();
		}

		internal Result Defaults()
		{
			return SetDefaultValues();
		}

		internal Result GridAdd(GridState grid)
		{
			bool bContinue;
			return BindAddedGridRows(grid, out bContinue);
		}

		internal Result GridUpdate(GridState grid)
		{
			bool bContinue;
			return BindUpdatedGridRows(grid, out bContinue);
		}

		internal Result Retrieve()
		{
			return RetrieveStateSettings();
		}

		internal void Save()
		{
			SaveStateSettings(false);
		}

		internal Result GridDelete(GridState grid, string comp)
		{
			return DeleteGridRows(grid, comp);
		}

		/// <summary>The callback that gets the result of this child applet.</summary>
		internal void CalledFrom(EventDelegate callback)
		{
			m_Callback = callback;
		}

		internal EventDelegate Callback
		{
			get { return m_Callback; }
		}
		#endregion

		#region Properties
		/// <summary>Nothing on the page has changed since it was saved.</summary>
		protected bool IsClean { get; set; }

		protected PageValidationMode PageValidationMode { get; set; }

		/// <summary>The handler's commands go to the window (not to a frame of it).</summary>
		protected bool PerformToWindow { get; set; }

		public ComponentList CompList
		{
			get
			{
				if (m_Runtime != null)
					m_CompList.User = m_Runtime.User;
				return m_CompList;
			}
		}

		public WelririxUser CurrentUser
		{
			get { return m_Runtime.User; }
		}

		public ViewContext VContext
		{
			get { return m_Runtime.Context; }
		}

		protected string PagePath
		{
			get { return "~/CDR/BusinessLicense"; }
		}

		protected virtual string PageUrl
		{
			get { return ""; }
		}

		/// <summary>The page of the applet's view.</summary>
		public Welririx.UI.Web.Controls.Page Page
		{
			get
			{
				Window window = m_Runtime.WindowOf(this);
				return window == null ? null : window.View as Welririx.UI.Web.Controls.Page;
			}
		}
		#endregion

		#region Lifecycle
		protected virtual Result SetDefaultValues()
		{
			return Result.Success;
		}

		public virtual Result InitView()
		{
			return PageUrl.Length > 0 ? SetViewPage(PageUrl) : Result.Success;
		}

		/// <summary>The start of a child applet called with one argument (e.g. a list of what it works on).</summary>
		public virtual Result InitView(object parameters)
		{
			return InitView();
		}

		protected virtual Result InitialLoad()
		{
			return Result.Success;
		}

		protected virtual void CleanUpStateSettings()
		{
		}

		/// <summary>Called before a request: the applet takes back what it keeps between requests.</summary>
		protected virtual Result RetrieveStateSettings()
		{
			return Result.Success;
		}

		/// <summary>Called after a request: the applet keeps what it needs for the next one.</summary>
		protected virtual void SaveStateSettings(bool final)
		{
		}

		public virtual Result GetMainBusObjPageCollection(out BusObjPageCollection BusObjColl)
		{
			BusObjColl = new BusObjPageCollection();
			return Result.Success;
		}

		protected Result SetViewPage(string url)
		{
			return m_Runtime.ShowView(this, url);
		}

		/// <summary>Closes every window of this applet.</summary>
		protected Result CloseView()
		{
			CleanUpStateSettings();
			return m_Runtime.CloseWindowsOf(this);
		}
		/// <summary>Opens a view of this applet as a modal window over the current one.</summary>
		protected Result OpenModalWindow(string url, int width, int height, string title)
		{
			return m_Runtime.OpenWindow(this, url);
		}

		/// <summary>
		/// Closes the top window. A child applet's callback gets the arguments; otherwise, when the first
		/// argument names a public handler of this applet, that handler runs with the rest.
		/// </summary>
		public Result CloseModalView(params object[] args)
		{
			return m_Runtime.CloseTop(this, args);
		}

		/// <summary>Makes the child applet and calls its InitView with the arguments.</summary>
		protected Result CallChildApplet(string moniker, EventDelegate callback, params object[] args)
		{
			return m_Runtime.CallChild(this, moniker, callback, args);
		}

		/// <summary>Makes the child applet with no callback and no arguments.</summary>
		protected Result CallChildApplet(string moniker)
		{
			return m_Runtime.CallChild(this, moniker, null, new object[0]);
		}

		/// <summary>The same, with the callback named by a handler of this applet.</summary>
		protected Result CallChildApplet(string moniker, string callback, params object[] args)
		{
			return m_Runtime.CallChild(this, moniker, (EventDelegate)Delegate.CreateDelegate(typeof(EventDelegate), this, callback), args);
		}

		/// <summary>Runs a handler of another applet class, as the platform does for a server-side event.</summary>
		public static Result CallEventProc(VisualContext context, string handler, object sender, object[] args)
		{
			return AppletRuntime.Current.CallEventProc(context.Moniker, handler, args);
		}

		/// <summary>The platform's search popup: the components of the moniker's class, picked by the field.</summary>
		protected Result SystemPopupSearch(string moniker, string field, EventDelegate callback)
		{
			return CallChildApplet(typeof(SystemSearchApplet).FullName, callback, moniker, field);
		}

		protected Result OpenGenericSearchWindow(EventDelegate callback, bool modal, bool effectiveOnly, string moniker, string field)
		{
			return SystemPopupSearch(moniker, field, callback);
		}

		/// <summary>Loads a user control into a container of the applet's view.</summary>
		protected Result SwapView(string containerId, string url)
		{
			CmdSwapView command;
			return SwapView(containerId, url, out command);
		}

		protected Result SwapView(string containerId, string url, out CmdSwapView command)
		{
			command = new CmdSwapView(containerId, url);
			Window window = m_Runtime.WindowOf(this);
			if (window == null || !(window.View is Welririx.UI.Web.Controls.Page))
				return new Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "No view to swap " + url + " into.");
			return ((Welririx.UI.Web.Controls.Page)window.View).AddCommand(command);
		}
		#endregion

		#region State
		protected void SaveStateValue(string name, object value)
		{
			m_State[name] = value;
		}

		protected object GetStateValue(string name)
		{
			return m_State[name];
		}

		protected T GetStateValue<T>(string name)
		{
			object value = m_State[name];
			return value == null ? default(T) : (T)value;
		}

		protected void ClearStateValue(string name)
		{
			m_State.Remove(name);
		}
		#endregion

		#region Components
		protected IComponent NewComponent(string moniker)
		{
			return ServerApplication.NewComponent(moniker, this, CurrentUser);
		}

		/// <summary>Makes the component whose interface is T.</summary>
		protected T NewComponent<T>()
		{
			Type type = typeof(T).IsInterface ? ServerApplication.FindType(typeof(T).Namespace + "." + typeof(T).Name.Substring(1)) : typeof(T);
			return (T)ServerApplication.NewComponent(type.FullName, this, CurrentUser);
		}

		protected IComponent NewComponent(string moniker, object user)
		{
			return ServerApplication.NewComponent(moniker, this, user);
		}
		#endregion

		#region Controls
		protected Control FindControl(string id)
		{
			return m_Runtime.FindControl(this, id);
		}

		/// <summary>The decorated name of a control: its id, prefixed by the containers it was swapped into.</summary>
		protected string GetDecoratedName(string id)
		{
			foreach (KeyValuePair<string, Control> control in m_Runtime.ControlsOf(this))
			{
				if (control.Value.ID == id)
					return control.Key;
			}
			return id;
		}

		/// <summary>The value of the first control whose decorated name contains the text.</summary>
		protected object GetControlValueContaining(string part)
		{
			foreach (KeyValuePair<string, Control> control in m_Runtime.ControlsOf(this))
			{
				if (control.Key.IndexOf(part) >= 0 && control.Value is BaseControl)
					return ((BaseControl)control.Value).Value;
			}
			return null;
		}

		/// <summary>The same, as some callers spell it.</summary>
		protected object GetControlValContaining(string part)
		{
			return GetControlValueContaining(part);
		}

		protected Result SetControlValueContaining(string part, object value)
		{
			foreach (KeyValuePair<string, Control> control in m_Runtime.ControlsOf(this))
			{
				if (control.Key.IndexOf(part) >= 0 && control.Value is BaseControl)
				{
					((BaseControl)control.Value).Value = value;
					return Result.Success;
				}
			}
			return new Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "Control " + part + " not found.");
		}

		protected T FindControl<T>(string id) where T : Control
		{
			return FindControl(id) as T;
		}

		protected object GetControlValue(string id)
		{
			BaseControl control = FindControl(id) as BaseControl;
			return control == null ? null : control.Value;
		}

		protected Result SetControlValue(string id, object value)
		{
			// "grid!column": a cell of the row the user is editing.
			Grid grid = id.IndexOf('!') > 0 ? FindControl(id.Substring(0, id.IndexOf('!'))) as Grid : null;
			if (grid != null)
			{
				grid.Editor[id.Substring(id.IndexOf('!') + 1)] = value;
				return Result.Success;
			}
			BaseControl control = FindControl(id) as BaseControl;
			if (control == null)
				return new Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "Control " + id + " not found.");
			control.Value = value;
			// The browser posts the value back: a bound control writes its field.
			if (!string.IsNullOrEmpty(control.Bind) && !(this is Welririx.Search.SearchApplet))
				return Binding.Write(this, control.Bind, value);
			return Result.Success;
		}

		protected Result EnableControl(string id, bool enable)
		{
			System.Web.UI.WebControls.WebControl control = FindControl(id) as System.Web.UI.WebControls.WebControl;
			if (control == null)
				return new Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "Control " + id + " not found.");
			control.Enabled = enable;
			return Result.Success;
		}

		protected Result ValidateChildApplets()
		{
			return Result.Success;
		}

		/// <summary>Every control marked Required has a value; the empty ones get a message.</summary>
		protected bool ValidatePageControls()
		{
			bool valid = true;
			foreach (KeyValuePair<string, Control> control in m_Runtime.ControlsOf(this))
			{
				BaseControl box = control.Value as BaseControl;
				if (box != null && box.Required && box.Visible && box.Value.ToString().Length == 0)
				{
					SetValidationMessage(control.Key, "A value is required.");
					valid = false;
				}
			}
			return valid;
		}
		#endregion

		#region Messages
		protected Result SetValidationMessage(string controlId, string message)
		{
			m_Runtime.Messages.Add("Validation " + controlId + ": " + message);
			return Result.Success;
		}

		protected void OpenErrorBox(Exception exception)
		{
			Console.Error.WriteLine(exception);
			m_Runtime.Messages.Add("Error: " + exception.Message);
		}

		protected Result OpenMessageBox(string message)
		{
			m_Runtime.Messages.Add("Message: " + message);
			return Result.Success;
		}

		/// <summary>Asks the user; the callback gets the button the user answers with ("Yes", "No", ...).</summary>
		protected Result OpenMessageBox(string message, CmdShowMessageBox.MessageBoxType type, EventDelegate callback, CmdShowMessageBox.MessageBoxButton defaultButton)
		{
			m_Runtime.Ask(message, type, callback);
			return Result.Success;
		}

		/// <summary>The same, with the default button among several.</summary>
		protected Result OpenMessageBox(string message, CmdShowMessageBox.MessageBoxType type, EventDelegate callback, CmdShowMessageBox.MessageBoxButton[] defaultButtons)
		{
			m_Runtime.Ask(message, type, callback);
			return Result.Success;
		}

		protected Result LoadLocalString(ref string text, string key)
		{
			text = LoadLocalString(key);
			return Result.Success;
		}

		/// <summary>The text of a key from the strings shipped with the applet's class (X.resx beside X.cs).</summary>
		protected string LoadLocalString(string key)
		{
			return LoadLocalString(key, new object[0]);
		}

		/// <summary>The same, its arguments filled in; a Type among them names the class whose strings hold the key.</summary>
		protected string LoadLocalString(string key, params object[] args)
		{
			Type owner = GetType();
			List<object> values = new List<object>();
			foreach (object arg in args)
			{
				if (arg is Type)
					owner = (Type)arg;
				else
					values.Add(arg);
			}
			string text = new ResourceManager(owner).GetString(key);
			return string.Format(text == null ? key : text, values.ToArray());
		}
		#endregion

		#region Grids
		/// <summary>The platform hands the rows the user added to the applet.</summary>
		protected virtual Result BindAddedGridRows(GridState grid, out bool bContinue)
		{
			bContinue = true;
			return AddGridRows(grid, grid.Grid.Bind);
		}

		protected virtual Result BindUpdatedGridRows(GridState grid, out bool bContinue)
		{
			bContinue = true;
			return UpdateGridRows(grid, grid.Grid.Bind);
		}

		protected virtual Result AddGridRows(GridState grid, string comp)
		{
			return AddGridRows(grid);
		}

		protected virtual Result AddGridRows(GridState grid)
		{
			return Result.Success;
		}

		protected virtual Result UpdateGridRows(GridState grid, string comp)
		{
			return UpdateGridRows(grid);
		}

		protected virtual Result UpdateGridRows(GridState grid)
		{
			return Result.Success;
		}

		/// <summary>Deletes the rows' components from the collection the component list holds under the id.</summary>
		protected virtual Result DeleteGridRows(GridState grid, string comp)
		{
			IComponentCollection collection = CompList.GetByID(comp) as IComponentCollection;
			if (collection == null)
				return DeleteGridRows(grid);
			Result result = Result.Success;
			foreach (object key in grid.DeletedKeys)
			{
				foreach (IComponent item in collection)
				{
					if (Convert.ToInt32(item.PrimaryKey) == Convert.ToInt32(key))
					{
						result += item.Delete();
						break;
					}
				}
				collection.RemoveByKey(Convert.ToInt32(key));
			}
			return result;
		}

		protected virtual Result DeleteGridRows(GridState grid)
		{
			return Result.Success;
		}
		#endregion
	}
}

namespace Welririx.UI.Web
{
	/// <summary>An applet that another applet calls: it opens over its caller and hands its result back when it closes.</summary>
	public class ChildVisualApplet : VisualApplet
	{
	}
}

namespace Welririx.UI.Web
{
	/// <summary>The button that closed a wizard.</summary>
	public enum WizardButton
	{
		Finish = 4
	}

	/// <summary>Keys of the platform's web strings (labels of popup buttons).</summary>
	public static class WebStringKeys
	{
		public const int AccessInquiry = 3653;
		public const int AccessExplore = 3654;
		public const int AccessCancel = 3655;
	}
}
