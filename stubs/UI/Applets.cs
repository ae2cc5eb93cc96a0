// Stand-in for the Welririx platform: the applet base classes that the module's screens derive from.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Security;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
	/// <summary>What the platform knows of the current request: the control that raised it and the values of the view.</summary>
	public class ViewContext
	{
		private readonly Hashtable m_ControlValues = new Hashtable();
		private readonly Hashtable m_Session = new Hashtable();

		public string SourceID { get; set; }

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

		public object GetByID(string id)
		{
			object component;
			return m_Components.TryGetValue(id, out component) ? component : null;
		}

		public void RemoveByID(string id)
		{
			m_Components.Remove(id);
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

	/// <summary>A screen: its state, its components, its view and the handlers the user runs.</summary>
	public class VisualApplet
	{
		#region Private Declarations
		private readonly Hashtable m_State = new Hashtable();
		private readonly ComponentList m_CompList = new ComponentList();
		private AppletRuntime m_Runtime;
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

		internal Result Load()
		{
			return InitialLoad();
		}

		internal Result GridAdd(GridState grid, string comp)
		{
			return AddGridRows(grid, comp);
		}

		internal Result GridUpdate(GridState grid, string comp)
		{
			return UpdateGridRows(grid, comp);
		}

		internal Result GridDelete(GridState grid, string comp)
		{
			return DeleteGridRows(grid, comp);
		}
		#endregion

		#region Properties
		public ComponentList CompList
		{
			get { return m_CompList; }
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

		protected virtual Result InitialLoad()
		{
			return Result.Success;
		}

		protected virtual void CleanUpStateSettings()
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

		protected void ClearStateValue(string name)
		{
			m_State.Remove(name);
		}
		#endregion

		#region Components
		protected object NewComponent(string moniker)
		{
			return ServerApplication.NewComponent(moniker, this, CurrentUser);
		}

		protected object NewComponent(string moniker, WelririxUser user)
		{
			return ServerApplication.NewComponent(moniker, this, user);
		}
		#endregion

		#region Controls
		protected Control FindControl(string id)
		{
			return m_Runtime.FindControl(this, id);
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
			BaseControl control = FindControl(id) as BaseControl;
			if (control == null)
				return new Result(100, ResultSeverity.Error, "Control " + id + " not found.");
			control.Value = value;
			return Result.Success;
		}

		protected Result EnableControl(string id, bool enable)
		{
			System.Web.UI.WebControls.WebControl control = FindControl(id) as System.Web.UI.WebControls.WebControl;
			if (control == null)
				return new Result(100, ResultSeverity.Error, "Control " + id + " not found.");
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
		protected void SetValidationMessage(string controlId, string message)
		{
			m_Runtime.Messages.Add("Validation " + controlId + ": " + message);
		}

		protected void OpenErrorBox(Exception exception)
		{
			m_Runtime.Messages.Add("Error: " + exception.Message);
		}

		/// <summary>The platform's localised text of a key; the stand-in holds no translations and shows the key.</summary>
		protected string LoadLocalString(string key)
		{
			return key;
		}
		#endregion

		#region Grids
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

		protected virtual Result DeleteGridRows(GridState grid, string comp)
		{
			return DeleteGridRows(grid);
		}

		protected virtual Result DeleteGridRows(GridState grid)
		{
			return Result.Success;
		}
		#endregion
	}
}
