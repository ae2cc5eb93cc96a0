using System;
using Welririx.Core.Collections;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Core.Diagnostics;
using Welririx.Core.Business;
using Welririx.Core.Collections.AgencyManager;
using Welririx.Core.AgencyManager;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Summary description for LicenseApplicationDetailWiz.
	/// </summary>
	public class LicenseApplicationDetailWiz : Welririx.UI.Web.ChildVisualApplet
	{
		private const string m_CREATEPAGETITLE = "Create License Detail Type Page";
		private const string m_EDITPAGETITLE = "Edit License Detail Type Page";
		private const string m_DEFAULTPATH = "CDR/LicenseApplication/";

		//Error msgs
		private const string m_APPLICATIONTYPEFOUND = "Page is used by: \r\n\r\n"; //CSR 87253
		private const string m_APPLICATIONTYPE = "License Type"; //CSR 87253
		private const string m_DETAILTYPE = "Detail Type"; //CSR 87253
		
		/// <summary>
		/// Applet Constructor
		/// </summary>
		public LicenseApplicationDetailWiz()
		{
		}

		/// <summary>
		/// Initializes the inital load.
		/// </summary>
		/// <returns></returns>
		protected override Result InitialLoad()
		{
			Result result = Result.Success;
			// Restores the radio choice that InitView saved as a string, before the base load
			// renders the page.
			SetControlValue("rbaLicenseDetail1", (string)GetStateValue("RadioBtnSetting"));
			result = base.InitialLoad();
			return result;
		}

		public Result InitView(object val)
		{
			Result result = Result.Success;

			try
			{
				ILicenseDetailType dtlType = (ILicenseDetailType)val;
				string className = dtlType.ClassName;
				string description = dtlType.Description;
				// Defaults to 1 (create); a detail type that already has a class name starts on 2
				// (edit). A null ClassName throws here and comes back through the catch as result
				// 30138.
				int radioBtnSetting = 1;
				if(className.Length > 0)
				{
					radioBtnSetting = 2;
				}
				SaveStateValue("RadioBtnSetting", radioBtnSetting.ToString());
				SaveStateValue("ClassName", className);
				SaveStateValue("Description", description);

				// IsPageInUse reads this key back as an int to skip the detail type being edited.
				SaveStateValue("LicenseTypeKey", dtlType.LicenseDetailTypeKey);
				// Display the wizard
				result = base.OpenModalWindow(PagePath + "/LicenseDetail1.aspx", 320, 236, "License Details");
	
			}
			catch(Exception e)
			{
				result = new Result(30138, ResultSeverity.Error, "Exception opening the details wizard", e);
			}
			return result;
		}

		/// <summary>
		/// Removes the agency page extension.
		/// </summary>
		/// <param name="PageClass">The page class.</param>
		/// <returns></returns>
		[Obsolete("CSR #90437, This process is no longer required, it's now handled by the AgencyUtils Applet.")]
		private Result RemoveAgencyPageExtension(string PageClass)
		{
			Result result = Result.Success;
			return result;
		}

		/// <summary>
		/// Determines whether [is page in use] [the specified page].
		/// </summary>
		/// <param name="page">The page.</param>
		/// <returns>
		/// 	<c>true</c> if [is page in use] [the specified page]; otherwise, <c>false</c>.
		/// </returns>
		private bool IsPageInUse(string page)
		{
			bool inUse = false;
			Result result = Result.Success;

			string listOfProcTypes = ""; //CSR 87253
			//I need to find out if this is the matching type that equals page; if so...do not add entry to list.
			try 	//CSR 87253
			{ 		//CSR 87253
				//get the current License type to match it to the one we are editing...THUS leaving us with a list of Detail types.
				int currentLicenseDetailTypeKey = (int)GetStateValue("LicenseTypeKey"); //CSR 87253
				ILicenseDetailTypeCollection list = (ILicenseDetailTypeCollection)NewComponent("Welririx.CDR.BusinessLicense.LicenseDetailTypeCollection");
				result = list.Load();

				if(result.IsSuccess && list != null)			//CSR 87253
				{
					// The header is only shown when at least one other detail type matches,
					// because the box opens only once inUse is set.
					listOfProcTypes = m_APPLICATIONTYPEFOUND;	//CSR 87253
					foreach(ILicenseDetailType item in list)	//CSR 87253
					{
						// Only other detail types sharing this page count, so the one being edited
						// can keep its own page.
						if (item.ClassName == page && item.LicenseDetailTypeKey != currentLicenseDetailTypeKey) //CSR 87253
						{
							listOfProcTypes = listOfProcTypes + "License Type:\t" + item.LicenseType.LicenseType + "\r\n"; //CSR 87253
							listOfProcTypes = listOfProcTypes + "Detail Type:\t" + item.Description + "\r\n";  //CSR 87253
							inUse = true;
						}
					}
				}
				//after the check and if we found at least one hit...let's show the message. 
				if(inUse) 
				{ 
					OpenMessageBox(listOfProcTypes); //CSR 87253
				} 
			} 		//CSR 87253
			catch(Exception){} //CSR 87253

			// An exception during the check leaves inUse as set so far, so a failed load counts as
			// not in use.
			return inUse;

		}


		/// <summary>
		/// OnNext
		/// </summary>
		/// <returns>Results that indicate the success or failure of the operation.</returns>
		public Result OnNext()
		{
			Result result = Result.Success;

			string pageDir = m_DEFAULTPATH;//CSR80214 removed 'string PageDir = ""' setter and added "m_DEFAULTPATH"

			// The radio value must parse as an integer; values outside 1 to 4 fall through and
			// return Success without opening anything.
			int radioBtnVal = int.Parse( (string)GetControlValue( GetDecoratedName("rbaLicenseDetail1") ) ) ;

			string className = (string)GetStateValue("ClassName");
			string desc = (string)GetStateValue("Description");
			switch (radioBtnVal)
			{
				case 1: //CREATE FILES AND FORMS
					//CSR80214 replaced Welririx.Core.GlobalConstants.CREATEDETAILPAGEWIZ with LicenseDetail and CREATEPAGETITLE with m_CREATEPAGETITLE
					//CSR80214 replaced PageDir with m_DEFAULTPATH
					result = CallChildApplet("Welririx.Core.AgencyUtils.CreateDetailPageWizard", new EventDelegate(DetailCreatePageClosed), m_CREATEPAGETITLE, "Welririx.CDR.BusinessLicense.LicenseDetail", "Welririx.CDR.BusinessLicense.LicenseApplicationDetailsPopupApplet", m_DEFAULTPATH);
					break;
				case 2: //EDIT EXISTING FILES AND FORMS
					// Edit and remove act only when a class name was saved; otherwise OnNext does
					// nothing.
					if(className.Length > 0)
					{
						result = CallChildApplet("Welririx.Content.Editor.PageEditorApplet", new Welririx.UI.Web.Events.EventDelegate(DetailEditPageClosed), false, className, m_EDITPAGETITLE, desc);
						
					}
					break;
				case 3: //SELECT PRE-EXISTING FILES AND FORMS
					result = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseApplicationDetailsPopupApplet", new Welririx.UI.Web.Events.EventDelegate(SelectDetailPageClosed));
					break;
				case 4: //REMOVE FILES AND FORMS
					if(className.Length > 0)
					{
						
						// Return slots: [0] the class name when it is still in use, [1] 1 or
						// DialogResult.Delete, [2] the class name to delete. Delete is only sent
						// when no other detail type uses the page.
						object[] retVal = new object[3]{"",1,""};
						if (!IsPageInUse(className)) //CSR 87253
						{
							retVal[1] = (int)DialogResult.Delete;
							retVal[2] = className;
						}
						else 
						{ 
							retVal[0] = className; 
						} 
						CloseModalView(retVal); //CSR 87253
					}
					break;
			}
			
			return result;
		}

		/// <summary>
		/// Handles the closing of the detail edit page.
		/// </summary>
		/// <param name="val">The val.</param>
		/// <returns></returns>
		public Result DetailEditPageClosed(params object[] val)
		{
			Result result = Result.Success;
			return result;
		}

		/// <summary>
		/// Selects the detail page closed.
		/// </summary>
		/// <param name="val">The val.</param>
		/// <returns></returns>
		public Result SelectDetailPageClosed(params object[] val)
		{
			Result res = Result.Success;
			object[] retVal = new object[2]{"",3};
			// Closes only when both a namespace and a class name came back; otherwise the wizard
			// stays open. For example "Welririx.CDR.BusinessLicense" and "LicenseDetail" join to
			// "Welririx.CDR.BusinessLicense.LicenseDetail". Slot [1] is 3 here and 1 in
			// DetailCreatePageClosed, marking select rather than create.
			if(val.Length > 1 && val[0].ToString().Length > 0 && val[1].ToString().Length > 0)
			{
				//javascript can't find the type if the namespace is left out...so add it back in.
				retVal[0] = val[0].ToString() + "." + val[1].ToString(); 
				CloseModalView(retVal);
			}
			return res;
		}

		protected override void CleanUpStateSettings()
		{
			// Clears the four keys InitView saved, so a later run starts from fresh state.
			base.CleanUpStateSettings ();
			ClearStateValue("RadioBtnSetting");
			ClearStateValue("ClassName");
			ClearStateValue("Description");
			ClearStateValue("LicenseTypeKey");
		}

		/// <summary>
		/// DetailCreatePageClosed
		/// </summary>
		/// <param name="val">The val.</param>
		/// <returns>Results that indicate the success or failure of the operation.</returns>
		public Result DetailCreatePageClosed(params object[] val)
		{
			Result res = Result.Success;
			object[] retVal = new object[2]{"",1};
			// Same join rule as SelectDetailPageClosed, with slot [1] set to 1.
			if(val.Length > 1 && val[0].ToString().Length > 0 && val[1].ToString().Length > 0)
			{
				//javascript can't find the type if the namespace is left out...so add it back in.
				retVal[0] = val[0].ToString() + "." + val[1].ToString(); 
				CloseModalView(retVal);
			}
			return res;
		}
	}
}
