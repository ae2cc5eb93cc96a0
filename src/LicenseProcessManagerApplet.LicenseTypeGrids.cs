/*
 * Builds the license-type tree under the process manager and swaps in the grid that matches a
 * selected node, taking integer keys out of node IDs by their prefixes ("CAF", "TYPE_", "ESI_",
 * "PSI_", "PSR_", "PSC_", "PSCS_") and by the positions of "@" or "@AT". The grid loaders keep
 * their collections in CompList under fixed IDs. A collection found there is cleared and reloaded,
 * and one not found is created and registered, so later requests get the same instance.
 * Endorsement handlers add, update and delete links between endorsement types and the cached
 * process state, then reload its Endorsements and refresh the grid. The endorsement popup stores
 * the calling control's source ID in session, and PopupClosed reads that entry, removes it and
 * fills the grid's editor row. Exceptions are caught and shown through OpenErrorBox rather than
 * passed on to callers.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.CDR.Common;
using Welririx.CDR.Common.Data;
using Welririx.CDR.Common.Data.Query;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Utility;
using Welririx.CDRCommon.QueryBuilder;
using CDRWorkflowCommon;
using Welririx.CDR.CDRCommonApplet;

namespace Welririx.CDR.BusinessLicense
{
	public partial class LicenseProcessManagerApplet : CDRProcessManagerAppletBase
	{
		/// <summary>
		/// Runs only for users with EditFeeTypeAccessID access. It queues a "Fees" node under
		/// nodeID, then queues the four deposit and charge child nodes under it, adding their
		/// Results together with +=. Without that access it returns Success and adds nothing.
		/// </summary>
		private Result AddFeesNode(int key, string nodeID, DetailsParentNodeType FeeNodeType)
		{
			Result result = Result.Success;
			try
			{
				if( CurrentUser.HasAccess(EditFeeTypeAccessID) )
				{
					string sFeeNodeID;
					// A "CAF" parent drops four characters, so "CAF_12" becomes "AF_12".
					if (nodeID.StartsWith("CAF"))
					{
						sFeeNodeID = "AF_" + nodeID.Substring(4);
					}
					else
					{
						// Other parents drop three characters and append the key and "@AT". For
						// example, "ABC12" with key 7 becomes "PF_12*7@AT".
						sFeeNodeID = "PF_" + nodeID.Substring(3) + "*" + key.ToString() + "@AT";
					}

					TreeNodeWeb oFeeAdded = new TreeNodeWeb(sFeeNodeID, "Fees");
					oFeeAdded.IconUrl = "none";
					Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, oFeeAdded, true));
						
					Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, sFeeNodeID));
					result += AddInitialDepositNode(key, FeeNodeType, sFeeNodeID);
					result += AddAdditionalDepositNode(key, FeeNodeType, sFeeNodeID);
					result += AddAtCostNode(key, FeeNodeType, sFeeNodeID);
					result += AddRegularNode(key, FeeNodeType, sFeeNodeID);
				}
				return result;
			}
			catch (Exception ex)
			{
				// The error is shown to the user. The caller still receives the Result gathered
				// before the throw, not a failure.
				OpenErrorBox(ex);
				return result;
			}
		}
		private Result PopulateApplicationType(string nodeID)
		{
			Result result = Result.Success;
			try 
			{
				int key = -1;
				// The key runs from index 5 to the last "@AT". For "TYPE_42@AT", LastIndexOf gives
				// 7, so Substring(5, 2) is "42".
				string sAppTypeKey = nodeID.Substring(5, nodeID.LastIndexOf("@AT")-5);
				key = int.Parse(sAppTypeKey);
				ILicenseType oAppType = (ILicenseType) NewComponent(ApplicationTypeMoniker, CurrentUser);
				if (oAppType == null)
				{
					throw new Exception("Failed to create LicenseType component.");
				}

				oAppType.LicenseTypeKey = key;
				result = oAppType.Load();
				// NoDataFound is treated as a failure even when IsSuccess is true, so a key with
				// no record adds no child nodes.
				if (!result.IsSuccess || result == Result.NoDataFound)
				{
					throw new ResultException("Unable to load license type for node", result);
				} 
				else 
				{
					result = AddActivitiesFeesNode(key, nodeID);
					result += AddProcessStatesNode(key, nodeID);
				}

				return result;
			}
			catch(Exception ex)
			{
				OpenErrorBox(ex);
				return result;
			}
		}
		/// <summary>
		/// The node is reset first, so its children are rebuilt rather than appended to old ones.
		/// "TYPE_" IDs expand as a single license type, and any other ID expands as a category.
		/// </summary>
		private Result PopulateApplicationTypesChildNodes(string nodeID)
		{
			Result result = Result.Success;
			try
			{
				Page.AddCommand(new CmdResetNode(m_PROCESSMANAGER_TREE_ID, nodeID));
				if (nodeID.StartsWith("TYPE_"))
				{
					return PopulateApplicationType(nodeID);
				}
				else
				{
					int nCategoryKey;
					// The root application-types node maps to m_RootKey. A category ID is the
					// number before its last "@AT", so "15@AT" gives 15.
					if (nodeID == m_APPLICATIONTYPES_ID)
					{
						nCategoryKey = m_RootKey;
					}
					else
					{
						// An ID without "@AT" makes Substring(0, -1) throw, and the catch below
						// reports it.
						nCategoryKey = int.Parse(nodeID.Substring(0, nodeID.LastIndexOf("@AT")));
					}
					return PopulateApplicationCategory(nCategoryKey, nodeID);
				}
			}
			catch(Exception ex) 
			{
				OpenErrorBox(ex);
			}
			return result;
		}
		/// <summary>
		/// The node to expand comes from the tree's selection state (ActionNodeId). When no
		/// TreeSelectionState is found, nothing is populated and Success is returned.
		/// </summary>
		public Result GetApplicationTypesChildNodes(string NodeId)
		{
			Result result = Result.Success;
			try
			{
				TreeSelectionState state = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
				if (state != null)
				{
					string nodeID = state.ActionNodeId;
					result = PopulateApplicationTypesChildNodes(nodeID);
				}
			}
			catch(Exception ex) 
			{
				OpenErrorBox(ex);
			}
			return result;
		}

		/// <summary>
		/// Popup parameters are [true, license type key, false]. Element 1 stays null when no
		/// license type is cached under m_AppTypeCompId.
		/// </summary>
		public Result LicenseEndorsmentTypePopup()
		{
			Result result = Result.Success;
			object[] pageParameters = new object[3];
			pageParameters[0] = true;
			pageParameters[2] = false;

			ILicenseType oAppType = (ILicenseType) CompList.GetByID(m_AppTypeCompId);
			if (oAppType != null)
			{
				pageParameters[1] = oAppType.LicenseTypeKey;
			}

			// PopupClosed reads this session entry to know which control receives the chosen code.
			// It must be written before the child applet is called.
			VContext.Session[this.SessionPopupSource] = VContext.SourceID;

			result = CallChildApplet("Welririx.CDR.BusinessLicense.LicenseEndorsementPopupApplet",
				new EventDelegate(PopupClosed),
				pageParameters);

			return result;
		}

		/// <summary>
		/// Each updated grid row reloads its existing link by key, points it at the row's
		/// endorsement type and the cached process state, and saves it.
		/// </summary>
		public Result OnUpdateEndorsementTypeProcessState()
		{	
			Result result = Result.Success;

			ILicenseProcessState processState = (ILicenseProcessState)CompList.GetByID(m_LicenseProcessState);
			GridState gs = (GridState)GetControlValueContaining("gridEndorsementProcessState");
			if (gs == null)
			{
				return new Result(ErrorCode.UnknownProblem, ResultSeverity.Abort, "Could not find grid or grids added rows in control list");
			}

			foreach(GridState.GridRow row in gs.UpdatedRows)
			{
				// After a row fails, the loop keeps going, but the remaining rows are skipped and
				// the failing Result is returned.
				if(result.IsSuccess)
				{
					int endorsementKey = int.Parse(row.Cells["gcEndorsementKey"].Value.ToString());
					if(processState.DoesEndorsementTypeExist(endorsementKey))
					{
						//ok scenario, means that the exact combination (key value) is already there
						OpenMessageBox("Endorsement type already exists for this milestone.");
						// A duplicate shows a message, leaves result unchanged and moves on to the
						// next row.
						continue;
					}

					IEndorsementProcessState endorsement = (IEndorsementProcessState)NewComponent("Welririx.CDR.BusinessLicense.EndorsementProcessState");
					if (endorsement != null)
					{
						endorsement.EndorsementProcessStateKey = int.Parse(row.Cells["gcEndorsementProcessStateKey"].Value.ToString());
						// The link is loaded before its keys are changed, so its other stored
						// fields are kept in the update.
						endorsement.LoadByKey();

						endorsement.EndorsementType.EndorsementTypeKey = endorsementKey;
						endorsement.ProcessState.ProcessStateKey = processState.ProcessStateKey;

						result = endorsement.UpdateEndorsementProcessState();
						if(result.IsSuccess)
						{
							// The reload and refresh happen after each successful row, so the grid
							// shows every change made so far.
							processState.Endorsements.Load();
							gs.Refresh(true);
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Deletes the link whose EndorsementProcessStateKey equals the grid's first deleted key.
		/// </summary>
		public Result OnDeleteEndorsementTypeProcessState()
		{
			Result result = Result.Success;

			ILicenseProcessState processState = (ILicenseProcessState)CompList.GetByID(m_LicenseProcessState);
			GridState gs = (GridState)GetControlValueContaining("gridEndorsementProcessState");
			if (gs == null)
			{
				return new Result(ErrorCode.UnknownProblem, ResultSeverity.Abort, "Could not find grid or grids added rows in control list");
			}

			try
			{
				// Only the first deleted key is used. An empty DeletedKeys list throws here and is
				// shown by OpenErrorBox, and the method then returns Success.
				int endorsementKey = (int) gs.DeletedKeys[0];
				foreach(IEndorsementProcessState endorsement in processState.Endorsements)
				{
					// When several links match, result holds the outcome of the last delete.
					if(endorsement.EndorsementProcessStateKey == endorsementKey)
					{
						result = endorsement.DeleteEndorsementProcessState();
					}
				}
				if(result.IsSuccess)
				{
					processState.Endorsements.Load();
					gs.Refresh(true);
				}
			}
			catch(Exception ex)
			{
				OpenErrorBox(ex);
			}

			return result;
		}

		/// <summary>
		/// Needs a license type in CompList. Without one, it returns Success and does nothing. A
		/// missing grid, or a grid with no added rows, returns an Abort Result.
		/// </summary>
		public Result OnAddEndorsementTypeProcessState()
		{
			Result result = Result.Success;

			ILicenseType appType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
			IEndorsementType endorsementType = (IEndorsementType)NewComponent("Welririx.CDR.BusinessLicense.EndorsementType");
			ILicenseProcessState processState = (ILicenseProcessState)CompList.GetByID(m_LicenseProcessState);

			if (appType != null)
			{
				GridState gs = (GridState)GetControlValueContaining("gridEndorsementProcessState");
				if (gs == null || gs.AddedRows.Count == 0)
				{
					return new Result(ErrorCode.UnknownProblem, ResultSeverity.Abort, "Could not find grid or grids added rows in control list");
				}
				try
				{
					foreach(object addedRow in gs.AddedRows)
					{
						GridState.GridRow row = (GridState.GridRow)addedRow;
						if(result.IsSuccess)
						{
							// A new link component is created for each added row, so rows never
							// share state.
							IEndorsementProcessState endorsement = (IEndorsementProcessState)Welririx.Core.ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.EndorsementProcessState", null, CurrentUser);
							endorsementType = (IEndorsementType)NewComponent("Welririx.CDR.BusinessLicense.EndorsementType");
							// The endorsement type key comes from the row's gcEndorsementKey cell
							// and is loaded in full before the link is built.
							endorsementType.EndorsementTypeKey = int.Parse(row.Cells["gcEndorsementKey"].Value.ToString());
							endorsementType.LoadByKey();

							endorsement.EndorsementType = endorsementType;
							endorsement.ProcessState = processState;
							
							// Rows whose type is already linked to this milestone are skipped with
							// a message, and nothing is added for them.
							if(processState.DoesEndorsementTypeExist(endorsementType.EndorsementTypeKey))
							{
								//ok scenario, means that the exact combination (key value) is already there
								OpenMessageBox("Endorsement type already exists for this milestone.");
								continue;
							}

							result = endorsement.AddEndorsementProcessState();
						}
					}
					// Unlike the update handler, the reload and refresh happen once after all
					// rows, and only if the last Result is a success.
					if(result.IsSuccess)
					{
						processState.Endorsements.Load();
						gs.Refresh(true);
					}
				}
				catch(Exception ex)
				{
					OpenErrorBox(ex);
				}
			}

			return result;
		}

		/// <summary>
		/// info[0] is the popup's GridState selection. Without a selection or the session source
		/// ID, the method returns at once.
		/// </summary>
		public Result PopupClosed(params object[] info)
		{
			if (info != null && info.Length > 0)
			{
				GridState selectionResult = info[0] as GridState;
				//Should only be 1 selection.
				if ((selectionResult == null) || (VContext.Session[SessionPopupSource] == null))
				{
					return Result.Success;
				}
				string idToReturnTo = (string)VContext.Session[SessionPopupSource];
				// The entry is removed before the grid is filled, so a later popup close cannot
				// reuse a stale target.
				VContext.Session.Remove(SessionPopupSource);

				GridState endorsements = (GridState)GetControlValueContaining("gridEndorsementProcessState");

				IEndorsementType endorsementType = (IEndorsementType) NewComponent("Welririx.CDR.BusinessLicense.EndorsementType");
				
				// When nothing is selected or the endorsement grid is missing, the session entry
				// is still removed but no values are written.
				if(selectionResult.SelectedKey != null && endorsements != null)
				{
					int endorsementTypeKey = Converter.CastToInt(selectionResult.SelectedKey);
					endorsementType.EndorsementTypeKey = endorsementTypeKey;
					endorsementType.LoadByKey();

					SetControlValue(idToReturnTo, endorsementType.Code);		
					// "_EDITOR_RECORD_" is the row key these calls use to address the grid's
					// editing row. The chosen type's key is written to gcEndorsementKey, where the
					// add and update handlers read it.
					endorsements.SetCellValue("_EDITOR_RECORD_", endorsements.Columns["gcDescription"], endorsementType.Description);
					endorsements.SetCellValue("_EDITOR_RECORD_", endorsements.Columns["gcEffective"], endorsementType.EffectiveDate);
					endorsements.SetCellValue("_EDITOR_RECORD_", endorsements.Columns["gcExpire"], endorsementType.ExpireDate);
					endorsements.SetCellValue("_EDITOR_RECORD_", endorsements.Columns["gcInitialMilestone"], endorsementType.InitialProcessState.Code);
					endorsements.SetCellValue("_EDITOR_RECORD_", endorsements.Columns["gcFinalMilestone"], endorsementType.FinalProcessState.Code);
					endorsements.SetCellValue("_EDITOR_RECORD_", endorsements.Columns["gcEndorsementKey"], endorsementTypeKey);
				}
			}
			return Result.Success;
		}

		/// <summary>
		/// bHandled is always set to true. An "ESI_" node loads endorsements for its license type
		/// and process state. Any other node only swaps in the endorsement control.
		/// </summary>
		public void LoadEndorsementGrid(string nodeID, out bool bHandled)	
		{
			bHandled = true;
			try
			{
				if (nodeID.StartsWith("ESI_"))
				{
					ILicenseType oAppType = (ILicenseType) CompList.GetByID(m_AppTypeCompId);
					IEndorsementTypeCollection oEndorsementCollection = (IEndorsementTypeCollection) CompList.GetByID(m_EndorTypeCollCompId);
					if (oEndorsementCollection != null)
					{
						// Clearing the cached collection, rather than replacing it, keeps the same
						// instance registered under m_EndorTypeCollCompId.
						oEndorsementCollection.Clear();
					} 
					else 
					{
						oEndorsementCollection = (IEndorsementTypeCollection) Welririx.Core.ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.EndorsementTypeCollection", null, CurrentUser);
						CompList.Add(oEndorsementCollection, m_EndorTypeCollCompId);
					}
					// For "ESI_42@AT7", "@" is at index 6, so the license type is Substring(4, 2)
					// = "42" and the process state is Substring(9) = "7", taken after "@" plus two
					// characters.
					int nAppTypeIDEnd = nodeID.IndexOf("@");
					if (oEndorsementCollection != null && nAppTypeIDEnd > 4)
					{
						SaveStateValue("PROCESSSTATE", "Endorsements");
						oEndorsementCollection.LicenseType = int.Parse(nodeID.Substring(4, nAppTypeIDEnd-4));
						oEndorsementCollection.AddOnProcessState = int.Parse(nodeID.Substring(nAppTypeIDEnd+3));
						oEndorsementCollection.Load();

						CmdSwapView oSwapView = null;
						SwapView("uccTypes", PagePath + "/LicenseEndorsementTypeAddOn.ascx",  out oSwapView);

					} 
					else 
					{
						// This message also appears when the ID has no "@" after at least one type
						// digit, because nAppTypeIDEnd is then not greater than 4.
						this.OpenMessageBox("Failed to create EndorsementTypeCollection component.");
					}
				} 
				else 
				{
					CmdSwapView oSwapView = null;
					SwapView("uccTypes", PagePath + "/LicenseEndorsementTypeAddOn.ascx",  out oSwapView);
				}
			}
			catch (Exception ex) 
			{
				OpenErrorBox(ex);
			}
		}
		/// <summary>
		/// A "PSI_" node loads inspection types for its license type and process state. Any other
		/// node shows the application types grid.
		/// </summary>
		public void LoadInspectionsGrid(string nodeID, out bool bHandled)
		{
			bHandled = true;
			Result result = Result.Success;
			try
			{
				if (nodeID.StartsWith("PSI_"))
				{
					ILicenseType oAppType = (ILicenseType) CompList.GetByID(m_AppTypeCompId);
					IInspectionTypeCollection oInspectionCollection = (IInspectionTypeCollection) CompList.GetByID(m_InspTypeCollCompId);
					if (oInspectionCollection != null)
					{
						oInspectionCollection.Clear();
					} 
					else
					{
						oInspectionCollection = (IInspectionTypeCollection) Welririx.Core.ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.InspectionTypeCollection", null, CurrentUser);
						CompList.Add(oInspectionCollection, m_InspTypeCollCompId);
					}
					if (oInspectionCollection != null)
					{
						SaveStateValue("PROCESSSTATE", "Inspections");
						oInspectionCollection.LicenseType = int.Parse(nodeID.Substring(4, nodeID.LastIndexOf("@")-4));
						// The process state is read only when at least three characters follow the
						// last "@". "PSI_8@AT3" gives 3, while "PSI_8@AT" falls back to 1.
						if (nodeID.LastIndexOf("@") < nodeID.Length - 3)
						{
							oInspectionCollection.AddOnProcessState = int.Parse(nodeID.Substring(nodeID.LastIndexOf("@")+3));
						} else {
							oInspectionCollection.AddOnProcessState = 1;
						}
						// The cached license type is given the same key, so it matches the grid's
						// data.
						oAppType.LicenseTypeKey = oInspectionCollection.LicenseType;
						oInspectionCollection.Load();

						CmdSwapView oSwapView = null;
						SwapView("uccTypes", this.PagePath + "/LicenseInspectionTypesGrid.ascx",  out oSwapView);

					} 
					else 
					{
						this.OpenMessageBox("Failed to create InspectionTypeCollection component.");
					}
				}
				else 
				{
					CmdSwapView oSwapView = null;
					SwapView("uccTypes", this.PagePath + "/LicenseApplicationTypesGrid.ascx",  out oSwapView);
				}
				return;
			}
			catch (Exception ex) 
			{
				OpenErrorBox(ex);
			}
		}
		/// <summary>
		/// Works like the inspections loader for "PSR_" nodes, except that the process state starts
		/// directly after the last "@".
		/// </summary>
		public void LoadReviewsGrid(string nodeID, out bool bHandled)
		{
			bHandled = true;

			try
			{
				if (nodeID.StartsWith("PSR_"))
				{
					ILicenseType oAppType = (ILicenseType) CompList.GetByID(m_AppTypeCompId);
					IReviewTypeCollection oReviewCollection = (IReviewTypeCollection) CompList.GetByID(m_ReviewTypeCollCompId);
					if (oReviewCollection != null)
					{
						oReviewCollection.Clear();
					} 
					else
					{
						oReviewCollection = (IReviewTypeCollection) Welririx.Core.ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ReviewTypeCollection", null, CurrentUser);
						CompList.Add(oReviewCollection, m_ReviewTypeCollCompId);
					}

					if (oReviewCollection != null)
					{
						SaveStateValue("PROCESSSTATE", "Reviews");

						oReviewCollection.LicenseType = int.Parse(nodeID.Substring(4, nodeID.LastIndexOf("@")-4));
						// "PSR_8@3" gives state 3, and "PSR_8@" falls back to 1.
						if (nodeID.LastIndexOf("@") < nodeID.Length - 1)
						{
							oReviewCollection.AddOnProcessState = int.Parse(nodeID.Substring(nodeID.LastIndexOf("@")+1));
						}
						else
						{
							oReviewCollection.AddOnProcessState = 1;
						}

						oAppType.LicenseTypeKey = oReviewCollection.LicenseType;
						oReviewCollection.Load();

						CmdSwapView oSwapView = null;
						SwapView("uccTypes",  this.PagePath + "/LicenseReviewTypesGrid.ascx",  out oSwapView);
					}
					else
					{
						this.OpenMessageBox("Failed to create ReviewTypeCollection component.");
					}
				}
				else 
				{
					CmdSwapView oSwapView = null;
					SwapView("uccTypes",  this.PagePath + "/LicenseApplicationTypesGrid.ascx",  out oSwapView);
				}
			}
			catch (Exception ex) 
			{
				OpenErrorBox(ex);
			}
		}
		/// <summary>
		/// Works like the inspections loader for "PSC_" nodes. The process state is read after "@"
		/// plus two characters and falls back to 1.
		/// </summary>
		public void LoadConditionsGrid(string nodeID, out bool bHandled)
		{
			bHandled = true;

			try
			{
				if (nodeID.StartsWith("PSC_"))
				{
					ILicenseType oAppType = (ILicenseType) CompList.GetByID(m_AppTypeCompId);

					IConditionTypeCollection oConditionCollection = (IConditionTypeCollection) CompList.GetByID(m_ConditionTypeCollCompId);
					if (oConditionCollection != null)
					{
						oConditionCollection.Clear();
					} 
					else
					{
						oConditionCollection = (IConditionTypeCollection) Welririx.Core.ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ConditionTypeCollection", null, CurrentUser);
						CompList.Add(oConditionCollection, m_ConditionTypeCollCompId);
					}

					if (oConditionCollection != null)
					{
						SaveStateValue("PROCESSSTATE", "Conditions");
						oConditionCollection.LicenseType = int.Parse(nodeID.Substring(4, nodeID.LastIndexOf("@")-4));
						// "PSC_8@AT4" gives state 4, and "PSC_8@AT" gives 1.
						if (nodeID.LastIndexOf("@") < nodeID.Length - 3)
						{
							oConditionCollection.AddOnProcessState = int.Parse(nodeID.Substring(nodeID.LastIndexOf("@")+3));
						} else {
							oConditionCollection.AddOnProcessState = 1;
						}
						oAppType.LicenseTypeKey = oConditionCollection.LicenseType;
						oConditionCollection.Load();

						CmdSwapView oSwapView = null;
						SwapView("uccTypes",  this.PagePath + "/LicenseConditionTypesGrid.ascx",  out oSwapView);
					}
					else
					{
						this.OpenMessageBox("Failed to create ConditionTypeCollection component.");
					}
				}
				else 
				{
					CmdSwapView oSwapView = null;
					SwapView("uccTypes",  this.PagePath + "/LicenseApplicationTypesGrid.ascx",  out oSwapView);
				}
			}
			catch (Exception ex) 
			{
				OpenErrorBox(ex);
			}
		}

		/// <summary>
		/// Adds one row per constraint to a server Grid: name, key, license type key, milestone
		/// key, and a gcSetting dropdown with the current Setting selected. A null argument adds
		/// nothing.
		/// </summary>
		private void LoadConstraintsGridData(Grid gConstraints, IConstraintCollection constraintsToLoad)
		{
			if (constraintsToLoad != null && gConstraints != null)
			{
				foreach (IConstraint oCon in constraintsToLoad)
				{
					// Options are built fresh for each row because they depend on that
					// constraint's control type and account configuration.
					ListDictionary oList = new ListDictionary();
					string rowKey = gConstraints.AddRow();

					gConstraints.SetCellData(rowKey, "gcConstraint",  oCon.ConstraintName);
					gConstraints.SetCellData(rowKey, "gcConstraintKey",  oCon.ConstraintKey);
					gConstraints.SetCellData(rowKey, "gcApplTypeKey",  oCon.LicenseTypeKey.LicenseTypeKey);
					gConstraints.SetCellData(rowKey, "gcMilestoneKey", oCon.Milestone.ProcessStateKey);

					SetEditOptions(ref oList, oCon, false);
			
					gConstraints.SetCellValueList(rowKey, "gcSetting", oList, oCon.Setting.ToString());
				}
			}
		}

		/// <summary>
		/// Does the same as the Grid overload, but for the posted GridState, which is used when the
		/// view is not swapped.
		/// </summary>
		private void LoadConstraintsGridData(GridState gsConstraints, IConstraintCollection constraintsToLoad)
		{
			if (constraintsToLoad != null && gsConstraints != null)
			{
				foreach (IConstraint oCon in constraintsToLoad)
				{
					ListDictionary oList = new ListDictionary();
					string rowKey = gsConstraints.AddRow();

					gsConstraints.SetCellData(rowKey, "gcConstraint",  oCon.ConstraintName);
					gsConstraints.SetCellData(rowKey, "gcConstraintKey",  oCon.ConstraintKey);
					gsConstraints.SetCellData(rowKey, "gcApplTypeKey",  oCon.LicenseTypeKey.LicenseTypeKey);
					gsConstraints.SetCellData(rowKey, "gcMilestoneKey", oCon.Milestone.ProcessStateKey);

					SetEditOptions(ref oList, oCon, false);
			
					gsConstraints.SetCellValueList(rowKey, "gcSetting", oList, oCon.Setting.ToString());
				}
			}
		}

		/// <summary>
		/// "PSCS_" nodes load milestone constraints under license type 1. Other nodes load
		/// license-type constraints under milestone 1. swapView chooses between swapping in a new
		/// control and refilling the grid state already posted back.
		/// </summary>
		public void LoadConstraintsGrid(string nodeID, bool swapView, out bool bHandled)
		{
			Result result = Result.Success;
			bHandled = true;

			try
			{
				IConstraintCollection oCollection = (IConstraintCollection) CompList.GetByID( m_ConstriantsCollCompId );
				if (oCollection != null)
				{
					oCollection.Clear();
				} 
				else 
				{
					oCollection = (IConstraintCollection) Welririx.Core.ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ConstraintCollection", null, CurrentUser);
					CompList.Add(oCollection, m_ConstriantsCollCompId);
				}

				if (nodeID.StartsWith("PSCS_"))
				{
					// Load states constraints (milestone).
					if (oCollection != null)
					{
						oCollection.LicenseTypeKey = 1; // Only Type 1 for state constraints.
						// The milestone is everything after the last "@", so "PSCS_3@12" gives 12.
						oCollection.Milestone = int.Parse(nodeID.Substring(nodeID.LastIndexOf("@")+1));
						oCollection.Load();
						if (swapView)
						{
							CmdSwapView oSwapView = null;
							SwapView("uccTypes", this.PagePath + "/LicenseConstraintsGrid.ascx",  out oSwapView);

							// The swapped-in control's Grid is found by ID, filled, then sorted by
							// constraint name in ascending order.
							Grid gConstraints = (Grid)FindControl("gConstraintsGrid");
							if (gConstraints != null)
							{
								LoadConstraintsGridData(gConstraints, oCollection);

								gConstraints.SortColumn = "gcConstraint";
								gConstraints.SortAscending = true;
							} 
							else 
							{
								this.OpenMessageBox("Failed to find Constraints grid.");
							}
						}
						else
						{
							GridState gConstraints = (GridState)this.GetControlValueContaining("gConstraintsGrid");
							if (gConstraints != null)
							{
								// Existing rows are cleared first so that reloading does not
								// duplicate them.
								gConstraints.ClearData();
								LoadConstraintsGridData(gConstraints, oCollection);
							} 
							else 
							{
								this.OpenMessageBox("Failed to find Constraints grid.");
							}
						}
					} 
					else 
					{
						this.OpenMessageBox("Failed to create ConstraintsCollection component.");
					}
				} 
				else 
				{
					if (oCollection != null)
					{
						// This branch assumes a six-character prefix. An ID of that form followed
						// by "9@…" gives license type 9.
						string sLicenseTypeKey = nodeID.Substring(6, nodeID.LastIndexOf("@")-6);

						oCollection.LicenseTypeKey = int.Parse(sLicenseTypeKey);
						oCollection.Milestone = 1;
						oCollection.Load();

						if (swapView)
						{
							CmdSwapView oSwapView = null;
							SwapView("uccTypes", this.PagePath + "/LicenseConstraintsGrid.ascx",  out oSwapView);

							Grid gConstraints = (Grid)FindControl("gConstraintsGrid");
							if (gConstraints != null)
							{
								LoadConstraintsGridData(gConstraints, oCollection);

								gConstraints.SortColumn = "gcConstraint";
								gConstraints.SortAscending = true;
							} 
							else 
							{
								this.OpenMessageBox("Failed to find Constraints grid.");
							}
						}
						else
						{
							GridState gConstraints = (GridState)this.GetControlValueContaining("gConstraintsGrid");
							if (gConstraints != null)
							{
								gConstraints.ClearData();
								LoadConstraintsGridData(gConstraints, oCollection);
							} 
						}
					} 
					else 
					{
						this.OpenMessageBox("Failed to create ConstraintsCollection component.");
					}
				}
				return;
			}
			catch (Exception ex) 
			{
				OpenErrorBox(ex);
			}
		}

		/// <summary>
		/// Fills _EditOptions with label/value pairs for the Setting dropdown, chosen by the
		/// constraint's control type. bInStart drops some options, and the loaders here always pass
		/// false.
		/// </summary>
		private void SetEditOptions(ref ListDictionary _EditOptions, IConstraint oCon, bool bInStart)
		{
			switch( oCon.ConstraintControlType )
			{
				case CDRConstraintControlEnum.ccDateText:
					// For external user or contact accounts, date fields offer only "Required".
					// Other accounts also get Default, NotPresent and, outside start, DisplayOnly.
					if (oCon.LicenseTypeKey.AccountTypeConfiguration != CDRAccountTypeConfiguration.ATC_EXTERNAL_USER_OR_CONTACT)
					{
                        _EditOptions.Add("Default Available", "Default");
                        if (!bInStart)
                            _EditOptions.Add("Display Only", "DisplayOnly");
                        _EditOptions.Add("Not Present", "NotPresent");
					}
					_EditOptions.Add("Required", "Required");
					break;
				// With bInStart false, grid and inspection popup constraints get all four options.
				// NotPresent is left out only in start.
				case CDRConstraintControlEnum.ccGrid:
					_EditOptions.Add("Default Available", "Default");
					_EditOptions.Add("Required", "Required");
					_EditOptions.Add("Display Only", "DisplayOnly");
					if (!bInStart)
						_EditOptions.Add("Not Present", "NotPresent");
					break;
				// Hidden constraints use the label "Default Required" for the Default value. In
				// start that is their only option.
				case CDRConstraintControlEnum.ccHidden:
					if (bInStart)
                        _EditOptions.Add("Default Required", "Default");
					else
					{
                        _EditOptions.Add("Default Required", "Default");
						_EditOptions.Add("Display Only", "DisplayOnly");
						_EditOptions.Add("Not Present", "NotPresent");
					}
					break;
				case CDRConstraintControlEnum.ccInspectionListPopup:
					_EditOptions.Add("Default Available", "Default");
					_EditOptions.Add("Required", "Required");
					_EditOptions.Add("Display Only", "DisplayOnly");
					if (!bInStart)
						_EditOptions.Add("Not Present", "NotPresent");
					break;
				case CDRConstraintControlEnum.ccInspectionPopup:
					_EditOptions.Add("Default Available", "Default");
					_EditOptions.Add("Required", "Required");
					_EditOptions.Add("Display Only", "DisplayOnly");
					if (!bInStart)
						_EditOptions.Add("Not Present", "NotPresent");
					break;
				// Any other control type always gets all four options, whatever bInStart is.
				default:
					_EditOptions.Add("Default Available", "Default");
					_EditOptions.Add("Required", "Required");
					_EditOptions.Add("Display Only", "DisplayOnly");
					_EditOptions.Add("Not Present", "NotPresent");
					break;
			}
		}
	}
}
