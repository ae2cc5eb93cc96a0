/*
 * Drives the editor for a review type's review detail types and the access group tied to each.
 * InitView stores the collection and the detail type in CompList and records whether this is an
 * add. OnReviewTypePopup opens the review type popup, and OnReviewTypePopupClosed writes the pick
 * back through a session key. OnSaveDetailType updates an existing detail type that has an access
 * item in one transaction. Otherwise it hands off to GetDetailTypeAccessGroupName, whose page
 * saves through OnSaveDetailAccessGroup; that builds the access group with
 * CreateReviewDetailTypeAccessGroup before adding or updating the detail type.
 */
using System;
using System.Collections;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Creates and edits a review detail type of a review type, with the access group that grants it.
	/// </summary>
	public class LicenseReviewDetailApplet : ChildVisualApplet
	{
		#region String Constants
		private const string m_REVIEWDETAILTYPECOLLECTION_ID = "ReviewDetailTypes";
		private const string m_REVIEWDETAILTYPE_ID = "ReviewDetailType";
		private const string m_IsNew = "IsNew";
		private const string ReviewDetailEditPage = "/LicenseReviewDetailsAddOn.aspx";
		private const string AccessGroupPage = "LicenseReviewDetailAccessGroup.aspx";
		private const string ReviewTypePopupAppletMoniker = "Welririx.CDR.BusinessLicense.LicenseReviewTypePopupApplet";
		#endregion

		#region Properties
		/// <summary>
		/// Keyed per applet instance; it holds the ID of the control that opened the review type
		/// popup until the close handler or cleanup removes it.
		/// </summary>
		protected string SessionPopupSource
		{
			get { return VContext.InstanceId + "_SOURCE"; }
		}
		#endregion

		#region State Setting Methods and overrides
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue("CurrentPage");
			ClearStateValue(m_IsNew);
			VContext.Session.Remove(SessionPopupSource);
		}
		#endregion

		#region Custom Methods
		/// <summary>
		/// The parameters are the ReviewDetailTypeCollection, the ReviewDetailType, and "Add" or "Update".
		/// </summary>
		public override Result InitView(object parameters)
		{
			Result result = Result.Success;
			try
			{
				// Anything but a three-item list leaves the window unopened and returns Success. A
				// parameter that isn't an ArrayList throws, and the catch shows it in an error box
				// while still returning Success.
				if (((ArrayList)parameters).Count == 3)
				{
					CompList.Add(((ArrayList)parameters)[0], m_REVIEWDETAILTYPECOLLECTION_ID);
					CompList.Add(((ArrayList)parameters)[1], m_REVIEWDETAILTYPE_ID);
					// Only the exact, case-sensitive "Add" marks a new detail type; any other
					// string means update.
					SaveStateValue(m_IsNew, ((string)((ArrayList)parameters)[2]) == "Add");
					result = OpenModalWindow(PagePath + ReviewDetailEditPage, 740, 356, "Review Details");
				}
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}
			return result;
		}

		public void OnRecordResultCancel()
		{
			// Both components are dropped before either close: new detail types close the modal,
			// existing ones the view.
			CompList.Clear();
			if ((bool)GetStateValue(m_IsNew))
			{
				CloseModalView();
			}
			else
			{
				CloseView();
			}
		}

		public Result OnReviewTypePopup()
		{
			IReviewDetailType rdt = (IReviewDetailType)CompList.GetByID(m_REVIEWDETAILTYPE_ID);
			VContext.Session[SessionPopupSource] = VContext.SourceID;
			return CallChildApplet(ReviewTypePopupAppletMoniker, new EventDelegate(OnReviewTypePopupClosed), new object[] { true, rdt.ReviewType.LicenseType.PrimaryKey, rdt.ReviewType.AddOnProcessState.ProcessStateKey });
		}

		/// <summary>
		/// Puts the code of the chosen review type in the control that opened the popup, and the review type in the detail type.
		/// </summary>
		public Result OnReviewTypePopupClosed(params object[] info)
		{
			Result rtn = Result.Success;
			if (info != null && info.Length > 0 && info[0] is GridState && VContext.Session[SessionPopupSource] != null)
			{
				string ctlName = (string)VContext.Session[SessionPopupSource];
				VContext.Session.Remove(SessionPopupSource);
				GridState gState = (GridState)info[0];
				// Every selected row is applied in turn, so with several rows the last one wins.
				// Key values of 1 or lower leave the review type unchanged, and a non-numeric key
				// makes int.Parse throw.
				foreach (GridState.GridRow row in gState.SelectedRows)
				{
					foreach (GridState.GridCell cell in row.Cells)
					{
						if (cell.Column.Bind == "ReviewType.Code")
						{
							rtn += SetControlValue(ctlName, cell.Value.ToString());
						}
						else if (cell.Column.Bind == "ReviewType.ReviewTypeKey" && int.Parse(cell.Value.ToString()) > 1)
						{
							IReviewDetailType rdt = (IReviewDetailType)CompList.GetByID(m_REVIEWDETAILTYPE_ID);
							rdt.ReviewType.ReviewTypeKey = int.Parse(cell.Value.ToString());
							rtn += rdt.ReviewType.LoadByKey();
						}
					}
				}
			}
			return rtn;
		}

		public Result OnSaveDetailType()
		{
			Result rtn = Result.Success;
			if (ValidatePageControls())
			{
				IReviewDetailType rdt = (IReviewDetailType)CompList.GetByID(m_REVIEWDETAILTYPE_ID);
				// A new detail type, or one with no access item (AccessId 1 or lower), must first
				// get an access group. The modal closes naming GetDetailTypeAccessGroupName, which
				// opens the access group page whose save writes the detail type.
				if ((bool)GetStateValue(m_IsNew) || rdt.AccessItem.AccessId <= 1)
				{
					rtn = CloseModalView("GetDetailTypeAccessGroupName", false);
				}
				else
				{
					// If the update fails, the transaction is rolled back and the window stays
					// open with the error.
					rtn = rdt.BeginTransaction();
					rtn += rdt.Update();
					if (rtn.IsSuccess)
					{
						rtn += rdt.CommitTransaction();
						rtn += CloseModalView();
					}
					else
					{
						rdt.RollBackTransaction();
					}
				}
			}
			return rtn;
		}

		public Result GetDetailTypeAccessGroupName()
		{
			Result rtn = Result.Success;
			IReviewDetailType rdt = (IReviewDetailType)CompList.GetByID(m_REVIEWDETAILTYPE_ID);
			if (rdt != null)
			{
				// Fits the default access name to the column: a 40-character description with a
				// column length of 30 keeps its first 30 characters.
				if (rdt.Description.Length > rdt.AccessItem.AccessNameColumnLength)
				{
					rdt.AccessItem.AccessName = rdt.Description.Substring(0, rdt.AccessItem.AccessNameColumnLength);
				}
				else
				{
					rdt.AccessItem.AccessName = rdt.Description;
				}
				SaveStateValue("CurrentPage", AccessGroupPage);
				rtn = OpenModalWindow(PagePath + "/" + AccessGroupPage, 470, 211, "Access Group Name");
			}
			return rtn;
		}

		public Result OnSaveDetailAccessGroup()
		{
			Result rtn = Result.Success;
			IReviewDetailType rdt = (IReviewDetailType)CompList.GetByID(m_REVIEWDETAILTYPE_ID);
			if (rdt != null)
			{
				Result rtnChk = Result.Success;
				// The path ends with the name twice, group then item, the same path
				// CreateReviewDetailTypeAccessGroup checks. Any positive id means the name is
				// taken under this review type, so nothing is saved.
				int ChkAccessId = CurrentUser.GetAccessId("CDR/Business License/Application Types/" + rdt.ReviewType.LicenseType.LicenseType + "/Review/"
					+ rdt.ReviewType.Code + "/Review Detail/" + rdt.AccessItem.AccessName + "/" + rdt.AccessItem.AccessName, ref rtnChk);
				if (ChkAccessId > 0)
				{
					SetValidationMessage("ebAccessGroupName", "The access group name already exists for another review detail type for this review type.");
				}
				else
				{
					// The group is built first so the detail type's AccessItem holds the new
					// access id when Add or Update writes it. The collection gets a new detail
					// type only after Add succeeds.
					rtn = CreateReviewDetailTypeAccessGroup(rdt);
					if (rtn.IsSuccess)
					{
						rdt.BeginTransaction();
						if ((bool)GetStateValue(m_IsNew))
						{
							rtn = rdt.Add();
							if (rtn.IsSuccess)
							{
								rtn = ((IReviewDetailTypeCollection)CompList.GetByID(m_REVIEWDETAILTYPECOLLECTION_ID)).Add(rdt);
							}
						}
						else
						{
							rtn = rdt.Update();
						}
						if (rtn.IsSuccess)
						{
							rtn = rdt.CommitTransaction();
							if (rtn.IsSuccess)
							{
								CloseModalView();
							}
						}
						else
						{
							rdt.RollBackTransaction();
						}
					}
				}
			}
			return rtn;
		}

		/// <summary>
		/// Adds the review detail type's access group under "Review Detail" of its review type's group, copying the
		/// review detail template; the detail type gets the group's access item.
		/// </summary>
		public Result CreateReviewDetailTypeAccessGroup(IReviewDetailType ReviewDetailType)
		{
			Result rtn = Result.Success;
			try
			{
				Result rtnChk = Result.Success;
				ReviewDetailType.ReviewType.LicenseType.LoadByKey();
				string sTypePath = "CDR/Business License/Application Types/" + ReviewDetailType.ReviewType.LicenseType.LicenseType + "/Review/" + ReviewDetailType.ReviewType.Code + "/Review Detail/";
				// IntGroup is the access id of the "Review Detail" item under the review type.
				// Nothing is created, and Success is returned, when that item is missing or an
				// item with this access name already exists there.
				int IntGroup = CurrentUser.GetAccessId(sTypePath + "Review Detail", ref rtnChk);
				if (CurrentUser.GetAccessId(sTypePath + ReviewDetailType.AccessItem.AccessName + "/" + ReviewDetailType.AccessItem.AccessName, ref rtnChk) == 0 && IntGroup > 0)
				{
					IAccessItem accessItem = (IAccessItem)NewComponent("Welririx.Core.AccessControl.AccessItem");
					accessItem.AccessId = IntGroup;
					accessItem.LoadByKey();
					ReviewDetailType.AccessItem.AccessGroup.AccessGroupParent.AccessGroupKey = accessItem.AccessGroup.AccessGroupKey;
					rtn += ReviewDetailType.AccessItem.AccessGroup.AccessGroupParent.LoadByKey();
					if (rtn.IsSuccess && !rtn.IsNoDataFound)
					{
						int rtnAccessId = 0;
						ReviewDetailType.AccessItem.AccessGroup.AccessGroupName = ReviewDetailType.AccessItem.AccessName;
						// The same key serves as the new group's source and as the origin that
						// CopyGroups copies into the new group.
						ReviewDetailType.AccessItem.AccessGroup.SourceGroupKey = 2257;
						ReviewDetailType.AccessItem.AccessGroup.Display = true;
						rtn += ReviewDetailType.AccessItem.AccessGroup.addAccessGrp(ref rtnAccessId);
						if (rtn.IsSuccess)
						{
							int copiedCount = 0;
							IAccessGroupCollection accGroupColl = (IAccessGroupCollection)NewComponent("Welririx.Core.AccessControl.AccessGroupCollection");
							rtn += accGroupColl.CopyGroups(2257, ReviewDetailType.AccessItem.AccessGroup.AccessGroupKey, ref copiedCount);
							// Points the detail type at the access item that addAccessGrp
							// returned, loading it for the save that follows.
							ReviewDetailType.AccessItem.AccessId = rtnAccessId;
							ReviewDetailType.AccessItem.LoadByKey();
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception becomes an error Result with code 30138 and is also shown in an
				// error box.
				rtn = new Result(30138, ResultSeverity.Error, "Exception creating the access group", ex);
				OpenErrorBox(ex);
			}
			return rtn;
		}
		#endregion
	}
}
