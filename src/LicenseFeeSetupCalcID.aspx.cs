/*
 * Implements a modal formula-selection popup. The page shows one grid, CalcGrid, and the applet
 * drives it. A caller opens the popup through an InitView overload, which opens the page in a 600
 * by 286 modal window and saves the owner, the event name, the selected ident and, in some
 * overloads, add, update and delete access IDs into applet state. InitialLoad reads that state
 * back, loads the named event for the owner's family and component, and fills the grid with one
 * row per associated event handler. The edit and new actions open a code-event child applet, with
 * RefreshGrid as the callback that rebuilds the rows. OnNavSelect returns the grid state to the
 * caller. OnDeleteCalculation deletes one handler inside a transaction, and CleanUpStateSettings
 * clears every state key InitView saves.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx;
using Welririx.Annotations;
using Welririx.UI.Validation.Common;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.Core.BusinessObjects;
using Welririx.CDR;
using Welririx.Licensing;
using Welririx.UI.Web.Events;
namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Summary description for LicenseFeeSetupCalcIDPopup.
	/// </summary>
	public class LicenseFeeSetupCalcIDPopup : Welririx.UI.Web.Controls.Page
	{
		/// <summary>
		/// This column shares its name with the "intName" key column that InitialLoad puts into the
		/// grid data, the column that holds each handler's key.
		/// </summary>
		protected Welririx.UI.Web.Controls.GridColumn intName;
		protected Welririx.UI.Web.Controls.NavigationBar PageNavBar;
		protected Welririx.UI.Web.Controls.Button button1;
		protected Welririx.UI.Web.Controls.Button button2;
		protected Welririx.UI.Web.Controls.Button button3;
		/// <summary>
		/// The applet reads this grid's posted state with GetControlValue("CalcGrid"), so the
		/// control id has to stay "CalcGrid".
		/// </summary>
		protected Welririx.UI.Web.Controls.Grid CalcGrid;
		/// <summary>
		/// Lets the applet reach CalcGrid after casting its Page to this type in InitialLoad.
		/// </summary>
		public Grid SelectionGrid{
			get{return this.CalcGrid;}
		}
		#region Page_Load

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
		}
		#endregion

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
		   
            this.Load += new System.EventHandler(this.Page_Load);
        }
		#endregion
	}

    public class LicenseFeeSetupCalcIDPopupApplet : ChildVisualApplet
    {
        public LicenseFeeSetupCalcIDPopupApplet(): base()
        {
        }

        /// <summary>
        /// The URL every InitView overload opens in the modal window, built from the applet's
        /// PagePath.
        /// </summary>
        protected override string PageUrl
        {
            get { return PagePath + "/LicenseFeeSetupCalcIDPopup.aspx"; }
        }

        /// <summary>
        /// The locally built Result is overwritten by the base call, so the method returns exactly
        /// what the base returns.
        /// </summary>
        protected override Result RetrieveStateSettings()
        {
            Result res = new Result();
            res = base.RetrieveStateSettings();
            return res;
        }
        protected override void SaveStateSettings(bool final)
        {
            base.SaveStateSettings(final);
        }
        /// <summary>
        /// Clears the six keys the InitView overloads save, after the base cleanup, so a later
        /// popup does not pick up the previous owner, event or access IDs.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            ClearStateValue("owner");
            ClearStateValue("event");
            ClearStateValue("selIdent");
            ClearStateValue("AddAccess");
            ClearStateValue("UpdAccess");
            ClearStateValue("DelAccess");
        }

        /// <summary>
        /// If the base call throws, the exception goes to the error box and res keeps its initial
        /// Result.Success, so callers see success even in that case.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result res = Result.Success;
            try
            {
                res = base.SetDefaultValues();

            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return res;
        }

        /// <summary>
        /// Uses the default "Formula Popup" title and a selected ident of -1. It saves no access
        /// IDs, so InitialLoad converts whatever state holds for them with Convert.ToInt32, which
        /// gives 0 for null.
        /// </summary>
        public Result InitView(string owner, string evtName)
        {
            return InitView(false, owner, evtName, -1, "");
        }
        public Result InitView(string owner, string evtName, string sPopupTitle)
        {
            return InitView(true, owner, evtName, -1, sPopupTitle);
        }
        /// <summary>
        /// Opens the modal window first, then saves state whatever the result of the open call. If
        /// OpenModalWindow throws, nothing is saved, the error box is shown and res stays
        /// Result.Success. For example, bUseTitle false ignores sPopupTitle and uses "Formula
        /// Popup".
        /// </summary>
        public Result InitView(bool bUseTitle, string owner, string evtName, int selectedIdent, string sPopupTitle)
        {
            Result res = Result.Success;
            try
            {
                if (bUseTitle)
                {
                    res = OpenModalWindow(PageUrl, 600, 286, sPopupTitle);
                }
                else
                    res = OpenModalWindow(PageUrl, 600, 286, "Formula Popup");

                SaveStateValue("owner", owner);
                SaveStateValue("event", evtName);
                SaveStateValue("selIdent", selectedIdent);

            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return res;
        }

        /// <summary>
        /// The access IDs are saved before delegating, and the delegated overload does not touch
        /// those keys, so all six values are in state when InitialLoad runs.
        /// </summary>
        public Result InitView(string owner, string evtName, string sPopupTitle, int nAddAccess, int nUpdAccess, int nDelAccess)
        {
            Result res = Result.Success;
            SaveStateValue("AddAccess", nAddAccess);
            SaveStateValue("UpdAccess", nUpdAccess);
            SaveStateValue("DelAccess", nDelAccess);

            res = InitView(true, owner, evtName, -1, sPopupTitle);
            return res;
        }
        public Result InitView(string owner, string evtName, string sPopupTitle, Guid nAddAccess, Guid nUpdAccess, Guid nDelAccess)
        {
            return InitView(owner, evtName, sPopupTitle, 0, 0, 0);
        }
        /// <summary>
        /// Same flow as the five-argument overload, but the three access IDs are saved together
        /// with the other state, after the window is opened and inside the same try.
        /// </summary>
        public Result InitView(bool bUseTitle, string owner, string evtName, int selectedIdent, string sPopupTitle, int nAddAccess, int nUpdAccess, int nDelAccess)
        {
            Result res = Result.Success;
            try
            {
                if (bUseTitle)
                {
                    res = OpenModalWindow(PageUrl, 600, 286, sPopupTitle);
                }
                else
                    res = OpenModalWindow(PageUrl, 600, 286, "Formula Popup");

                SaveStateValue("owner", owner);
                SaveStateValue("event", evtName);
                SaveStateValue("selIdent", selectedIdent);

                SaveStateValue("AddAccess", nAddAccess);
                SaveStateValue("UpdAccess", nUpdAccess);
                SaveStateValue("DelAccess", nDelAccess);
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return res;
        }


        /// <summary>
        /// Requires an earlier InitView call: "selIdent" is unboxed with a direct (int) cast, which
        /// throws if state holds null or a non-int. The access keys go through Convert.ToInt32
        /// instead, so a missing access value becomes 0.
        /// </summary>
        protected override Result InitialLoad()
        {
   			Result result = Result.Success;
            string owner = (string)GetStateValue("owner");
            string evtName = (string)GetStateValue("event");
            int key = (int)GetStateValue("selIdent");
            int nAddAccess = Convert.ToInt32(GetStateValue("AddAccess"));
            int nUpdAccess = Convert.ToInt32(GetStateValue("UpdAccess"));
            int nDelAccess = Convert.ToInt32(GetStateValue("DelAccess"));
    		// The "as" cast gives null if the hosting page is not a LicenseFeeSetupCalcIDPopup;
    		// the later SelectionGrid calls depend on it being this page.
    		LicenseFeeSetupCalcIDPopup view = this.Page as LicenseFeeSetupCalcIDPopup;
			DataTable dt = new DataTable();

			// The columns are added as untyped (string) columns; "intName" receives the handler
			// key and "dispName" its display name.
			dt.Columns.Add("dispName");
			dt.Columns.Add("intName");

			IWelririxEvent _welririxEvent;
            // The event component is created by name and identified by three values: the family
            // and component names parsed from the owner moniker, and the event name.
            _welririxEvent = (IWelririxEvent)ServerApplication.NewComponent("Welririx.Core.WelririxEvent",null /* owner */, this.CurrentUser);
			_welririxEvent.ProductFamilyName = Moniker.GetFamilyName(owner);
			_welririxEvent.BusinessObjectName = Moniker.GetCompName(owner);
			_welririxEvent.Name = evtName;

            // If the event fails to load, the grid is left empty and unconfigured, and the failure
            // result is returned to the framework.
            result = _welririxEvent.Load();
            if (result.IsSuccess)
			{
				// The associated handlers are loaded explicitly before they are enumerated; each
				// handler becomes one grid row.
				_welririxEvent.AssociatedEvents.Load();
				foreach (IEventHandler handler in _welririxEvent.AssociatedEvents)
				{
					DataRow dr = dt.NewRow();
					dr["intName"] = handler.HandlerKey;
					dr["dispName"] = handler.HandlerDisplayName;
					dt.Rows.Add(dr);
				}
			
				// Data is added before the key column is set to "intName", so grid selections and
				// deletions identify rows by handler key, which OnDeleteCalculation parses back to
				// an int.
				view.SelectionGrid.AddData(dt);
                view.SelectionGrid.KeyColumn = "intName";
                view.SelectionGrid.SortColumn = "dispName";
                // Applies the access IDs read from state to the grid's add, edit and delete access
                // settings; a value that was never saved arrives here as 0.
                view.SelectionGrid.AddAccessID = nAddAccess;
                view.SelectionGrid.EditAccessID = nUpdAccess;
                view.SelectionGrid.DeleteAccessID = nDelAccess;
			}
			return result;
		}

        /// <summary>
        /// Opens the code-event child applet with owner, event, "component", an empty string and
        /// the method name to edit; when the child finishes, RefreshGrid runs as the callback.
        /// </summary>
        public Result EditCalculation(string methodName)
        {
            Result result = Result.Success;

            string owner = (string)GetStateValue("owner");
            string evtName = (string)GetStateValue("event");
            GridState sel = (GridState)GetControlValue("CalcGrid");

            result = CallChildApplet("Welririx.EventMaintenance.CodeEventApplet", new EventDelegate(RefreshGrid), new object[] { owner, evtName, "component", ""
                                                                                                                    , methodName });
            return result;
        }

        /// <summary>
        /// Same child applet as EditCalculation, but with only owner, event and "component" and no
        /// method name, so it is opened for a new calculation.
        /// </summary>
        public Result CodeNewCalculation()
        {
            Result result = Result.Success;

            string owner = (string)GetStateValue("owner");
            string evtName = (string)GetStateValue("event");

              result = CallChildApplet("Welririx.EventMaintenance.CodeEventApplet", new EventDelegate(RefreshGrid),new object[] { owner, evtName, "component" });
            return result;
        }
        /// <summary>
        /// Closes the modal window and hands the whole CalcGrid state, including its selection,
        /// back to the opener.
        /// </summary>
        public Result OnNavSelect()
        {
            GridState data = (GridState)GetControlValue("CalcGrid");

            return this.CloseModalView(data);
        }
        /// <summary>
        /// Handles one deletion per call: only the first entry of DeletedKeys is parsed as an int
        /// handler key, so other deleted keys are not processed here.
        /// </summary>
        public Result OnDeleteCalculation()
        {
            string owner = (string)GetStateValue("owner");
            string evtName = (string)GetStateValue("event");

            GridState  Data = (GridState)GetControlValue("CalcGrid");
            int HandlerKey = int.Parse(Data.DeletedKeys[0].ToString());

            // Delete the selected grid
            IEventHandler _eventHandler;
            _eventHandler = (IEventHandler)ServerApplication.NewComponent("Welririx.Core.EventHandler", null /* owner */, this.CurrentUser);
            _eventHandler.HandlerKey = HandlerKey;
            // If the handler cannot be loaded, its result is returned at once and no transaction
            // is started.
            Result res = _eventHandler.Load();
            if (res.IsSuccess)
            {
                // Results are combined with +=, so success after Delete requires the transaction
                // start and the delete to succeed together; that combined result decides between
                // commit and rollback.
                res += _eventHandler.BeginTransaction();
                try
                {
                    res += _eventHandler.Delete();
                    if (res.IsSuccess)
                    {
                        _eventHandler.CommitTransaction();
                    }
                    else
                    {
                        _eventHandler.RollBackTransaction();
                    }
                }
                catch (Exception e)
                {
                    // On an exception the transaction is rolled back and the combined result is
                    // replaced by a new error result that carries the exception.
                    _eventHandler.RollBackTransaction();
                    res = new Result(30138, ResultSeverity.Error, "Exception deleting grid data", e);
                }
            }
            return res;
        }
        /// <summary>
        /// Called back by the child applet. It rebuilds the same two-column table as InitialLoad
        /// but adds it to the posted grid state with AddData(dt, false), and it does not set the
        /// key, sort or access settings again. If the event fails to load, an empty table is still
        /// added and the failure result is returned.
        /// </summary>
        public Result RefreshGrid(params object [] parms)
        {
            Result result = Result.Success;
            
            string owner = (string)GetStateValue("owner");
            string evtName = (string)GetStateValue("event");
            int key = (int)GetStateValue("selIdent");
            GridState Data = (GridState)GetControlValue("CalcGrid");
			DataTable dt = new DataTable();

			dt.Columns.Add("dispName");
			dt.Columns.Add("intName");

			IWelririxEvent _welririxEvent;
            _welririxEvent = (IWelririxEvent)ServerApplication.NewComponent("Welririx.Core.WelririxEvent", null /* owner */, this.CurrentUser);
			_welririxEvent.ProductFamilyName = Moniker.GetFamilyName(owner);
			_welririxEvent.BusinessObjectName = Moniker.GetCompName(owner);
			_welririxEvent.Name = evtName;

            result = _welririxEvent.Load();
			if (result.IsSuccess)
			{
				_welririxEvent.AssociatedEvents.Load();
				foreach (IEventHandler handler in _welririxEvent.AssociatedEvents)
				{
					DataRow dr = dt.NewRow();
					dr["intName"] = handler.HandlerKey;
					dr["dispName"] = handler.HandlerDisplayName;
					dt.Rows.Add(dr);
				}
			}

			Data.AddData(dt, false);

            return result;
        }
    }
}
