/*
 * Handles events from the license process-manager tree and its setup grids. It saves edited
 * constraint rows and copies each new setting to later milestones of the same license type. It
 * routes a selected tree node to the matching setup grid according to the node's prefix. It also
 * opens formula popups and stores the chosen handler key on the current fee type, and it swaps the
 * fee quantity and value editors. Components are shared through CompList by id. Each OnFee…Popup
 * method writes the source control id to the session under SessionPopupSource, and the matching
 * …Closed callback reads and removes that entry, so the popup must be opened before its callback
 * runs.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.UI.Web.Abstracts;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Delegates;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Events.Delegates;
using Welririx.UI.Web.Events.BaseClasses;
using Welririx.UI.Web.Events.EventDelegates;
using Welririx.UI.Web.WebAppSession.WebApplication.WebApplicationLogin;
using Welririx.UI.Web.HmValidationFramework;
using Welririx.UI.Web.WebServiceSession;
using Welririx.UI.Web.Filters;
using Welririx.UI.Web.Exceptions;
using Welririx.UI.Web.ClientLicense;
using Welririx.UI.Web;
using Welririx.UI.Web.WebAppState.CachePolicy;
using Welririx.UI.Web.WebAppState.WebSessionManagement;
using Welririx.UI.Web.Menus;
using Welririx.UI.Web.Navigation;
using Welririx.UI.Web.Files;
using Welririx.UI.Web.Cascading;
using Welririx.Core;
using Welririx.Core.Classes;
using Welririx.Core.Search;
using Welririx.Core.Search.SearchFilter;
using Welririx.Core.Data;
using Welririx.Core.IDProvider;
using Welririx.Core.Resources;
using Welririx.Core.Business;
using Welririx.Core.Business.VBScript;
using Welririx.Core.DataflowOperatives;
using Welririx.Common.VBRuleScript;
using Welririx.Common.VBRuleScript.CustomRuleObjects;
using Welririx.CDR;
using Welririx.CDR.BusinessLicense;
using Welririx.CDR.CDRCommonApplet;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// the Manager applet for Process Manager
	/// </summary>
	public partial class LicenseProcessManagerApplet : CDRProcessManagerAppletBase
	{
		#region EVENTS
		/// <summary>
		/// Saves each updated row of the constraints grid through one shared Constraint component.
		/// For each row it sets the keys, loads the component, maps the setting text, and runs
		/// begin, update, optional cascade, then commit or roll back. Afterwards it reloads the
		/// collection and redraws the grid.
		/// </summary>
		public Result OnUpdateConstraint()
		{

			Result ret = Result.Success;

			try
			{
				// The constraint collection must already be registered in CompList under
				// m_ConstriantsCollCompId; if it is not, the method returns error 100 before
				// touching the grid.
				IConstraintCollection oConstraintCollection = (IConstraintCollection)this.CompList.GetByID( m_ConstriantsCollCompId );

				if( oConstraintCollection == null )
				{
					return new Result( 100L, ResultSeverity.Error, "Could not load Constraint Collection from component list." );
				}
				int applTypeKey = oConstraintCollection.LicenseTypeKey;

				// One component instance serves every row, so each row overwrites the name, keys
				// and setting left by the previous row before it is loaded.
				IConstraint oConstraintComp			= (IConstraint) ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.Constraint", null, CurrentUser);
				
				if( oConstraintComp != null )
				{
					GridState oGridState = (GridState)this.GetControlValueContaining( "gConstraintsGrid" );
					// An absent grid state or one with no updated rows returns error 100, and
					// nothing is saved.
					if( oGridState == null || oGridState.UpdatedRows.Count == 0 )
					{
						return new Result( 100L, ResultSeverity.Error, "Could not find grid or updated rows in control list" );
					}
					try 
					{
						foreach (GridState.GridRow updatedRow in oGridState.UpdatedRows)
						{
							// After the first failed row, ret stays failed and every later row is
							// skipped, but the loop still runs to the end.
							if (ret.IsSuccess)
							{
								oConstraintComp.ConstraintName = updatedRow.Cells["gcConstraint"].Value.ToString();
								// int.Parse throws on an empty or non-numeric key cell; the inner
								// catch shows the error box, and the collection reload and grid
								// refresh after the loop are skipped.
								oConstraintComp.ConstraintKey = int.Parse(updatedRow.Cells["gcConstraintKey"].Value.ToString());
								oConstraintComp.LicenseTypeKey.LicenseTypeKey = int.Parse(updatedRow.Cells["gcApplTypeKey"].Value.ToString());
								oConstraintComp.LicenseTypeKey.LoadByKey();

								oConstraintComp.Milestone.ProcessStateKey = int.Parse(updatedRow.Cells["gcMilestoneKey"].Value.ToString());
								oConstraintComp.Milestone.LoadByKey();

								// The keys are set first so LoadByKey can find the stored
								// constraint. A row whose constraint is not found is skipped
								// without changing ret.
								ret = oConstraintComp.LoadByKey();
								if (ret.IsSuccess && !ret.IsNoDataFound)
								{
					
									// Setting text outside these five values leaves the setting
									// just loaded from storage unchanged. For example, "Required"
									// becomes CDRConstraintsEnum.REQUIRED, while "Hidden" keeps
									// the stored value.
									switch(updatedRow.Cells["gcSetting"].Value.ToString()) 
									{
										case "Default":
											oConstraintComp.Setting = CDRConstraintsEnum.DEFAULT;
											break;
										case "Available":
											oConstraintComp.Setting = CDRConstraintsEnum.AVAILABLE;
											break;
										case "Required":
											oConstraintComp.Setting = CDRConstraintsEnum.REQUIRED;
											break;
										case "DisplayOnly":
											oConstraintComp.Setting	= CDRConstraintsEnum.DISPLAYONLY;
											break;
										case "NotPresent":
											oConstraintComp.Setting = CDRConstraintsEnum.NOTPRESENT;
											break;
									}

									// Begin, commit and rollback all use the same transaction
									// name, "OnEditConstraint".
									ret = oConstraintComp.BeginTransaction("OnEditConstraint");
									if(ret.IsSuccess)
									{
										ret = oConstraintComp.Update();
										if(ret.IsSuccess)
										{
											// Update constraints on milestones that are after current milestone.
											if(oConstraintComp.Milestone.ProcessStateKey > 1 && oConstraintComp.Milestone.DisplayOrder > 0)
											{
												ret = setCascadingMilestone(oConstraintComp);
											}
					
											if(ret.IsSuccess)
											{
												ret = oConstraintComp.CommitTransaction("OnEditConstraint");
											}
											else
											{
												// The rollback's own result is not checked; ret
												// keeps the failure that caused it.
												oConstraintComp.RollBackTransaction("OnEditConstraint");
												this.OpenMessageBox( "Update failed on cascading milestones. Constraint cannot be updated." );
											}
										}
										else
										{
											oConstraintComp.RollBackTransaction("OnEditConstraint");
											this.OpenMessageBox( "Update failed. Constraint cannot be updated." );
										}
									}
								}
							}
						}
					
						// The collection is reloaded so the redrawn grid shows what was actually
						// stored.
						oConstraintCollection.Load();

						bool isEditable;
						// The grid node id comes from the last row processed. A license type key
						// above 1 gives "CSCAT_<key>@AT", so key 7 gives "CSCAT_7@AT". Otherwise
						// the id is "PSCS_XXXX@<milestone key>".
						if (oConstraintComp.LicenseTypeKey.LicenseTypeKey > 1)
							LoadConstraintsGrid("CSCAT_" + oConstraintComp.LicenseTypeKey.LicenseTypeKey + "@AT", false, out isEditable);
						else
							LoadConstraintsGrid("PSCS_XXXX" + "@" + oConstraintComp.Milestone.ProcessStateKey, false, out isEditable);
					}
					catch (Exception exc)
					{
						this.OpenErrorBox(exc);
					}
				}
			}
			catch(Exception exe)
			{
				// Errors raised before the grid loop, such as a failed cast from CompList, land
				// here; ret is returned as it stood.
				this.OpenErrorBox(exe);
			}
			

			return ret;
		}

		/// <summary>
		/// Copies the given constraint's setting to every constraint with the same license type
		/// (taken through its milestone), the same control type and a higher milestone display
		/// order. For example, editing at display order 3 updates the matching constraints at
		/// orders 4, 5 and beyond. If the collection cannot be created, or no rows match, it
		/// returns success and changes nothing.
		/// </summary>
		public Result setCascadingMilestone(IConstraint oConstraintComp)
		{
			Result ret = Result.Success;

			IConstraintCollection oConstraintCollection	= (IConstraintCollection) ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ConstraintCollection", this.CurrentUser);

			
			if( oConstraintCollection != null )
			{
				DBOperativeCollection oDBOperativeColl = new DBOperativeCollection();

				// All three filters apply together. The Greater comparison excludes the edited
				// milestone itself and every earlier one.
				oDBOperativeColl.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.Milestone.LicenseType.LicenseTypeKey", ComparisonOperator.Equal, oConstraintComp.Milestone.LicenseType.LicenseTypeKey));
				oDBOperativeColl.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.Milestone.DisplayOrder", ComparisonOperator.Greater, oConstraintComp.Milestone.DisplayOrder));
				oDBOperativeColl.Add(new IDOperativeByCommonID("CDR.BusinessLicense", "Constraint.ConstraintControlType", ComparisonOperator.Equal, oConstraintComp.ConstraintControlType));

				ret = oConstraintCollection.Load(oDBOperativeColl);

				if( ret.IsSuccess && !ret.IsNoDataFound )
				{
					// for each record update setting to parent object's.
					foreach(IConstraint oConstraint in oConstraintCollection)
					{
						oConstraint.Setting = oConstraintComp.Setting;
						// Each update's result is combined into ret with the Result + operator. A
						// failed update does not stop the loop, so every matching constraint is
						// still attempted.
						ret += oConstraint.Update();
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Reads the tree's action node and chooses a setup view by the node's prefix. Most
		/// branches take the collection from CompList, clearing it if present or creating and
		/// registering it if not. They then record PROCESSSTATE, parse the license type key out of
		/// the node id, load the collection, and swap the "uccTypes" view. It returns true for
		/// handled prefixes, and false when the tree state is missing, for "LCAT_", or for an
		/// unknown prefix.
		/// </summary>
		public bool LoadApplicationTypes(string nodeID)
		{
			bool ret = false;
			try
			{
				// Without tree selection state there is no node to act on, so the method returns
				// false and shows nothing.
				TreeSelectionState treeState = this.GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
				if (treeState == null)
				{
					return ret;
				}
				string actionNode = treeState.ActionNodeId;
				
				// If no license type component is registered under m_AppTypeCompId, the branches
				// that assign its key throw, and the outer catch shows the error box.
				ILicenseType oLicenseType = (ILicenseType) this.CompList.GetByID(m_AppTypeCompId);

				if (actionNode != null)
				{
					// "LCAT_" nodes are matched so they are not caught by a later prefix test, but
					// no view is loaded and the result stays false.
					if (actionNode.StartsWith("LCAT_"))
					{
					}
					else if (actionNode.StartsWith("ECAT_"))
					{
						IEndorsementTypeCollection oEndorsementTypeCollection = (IEndorsementTypeCollection) this.CompList.GetByID(m_EndorTypeCollCompId);
						if ( oEndorsementTypeCollection != null)
						{							
							oEndorsementTypeCollection.Clear();
						}
						else
						{
							oEndorsementTypeCollection = (IEndorsementTypeCollection) ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.EndorsementTypeCollection", null , CurrentUser);
							CompList.Add(oEndorsementTypeCollection , m_EndorTypeCollCompId);
						}
						if( oEndorsementTypeCollection != null )
						{
							this.SaveStateValue("PROCESSSTATE", "Endorsement");
							// This branch parses the nodeID argument rather than actionNode. The
							// key lies between index 5 and the last "@", so "ECAT_12@AT" gives
							// Substring(5, 7 - 5), which is "12".
							oEndorsementTypeCollection.LicenseType = int.Parse(nodeID.Substring(5, (nodeID.LastIndexOf("@")-5)));
							oEndorsementTypeCollection.Load();
							
							CmdSwapView tmpswapView = null;
							this.SwapView("uccTypes", PagePath + "/LicenseEndorsementType.ascx", out tmpswapView );											
						}
						else
						{
							this.OpenMessageBox("Failed to create EndorsementTypeCollection component.");
						}

						ret = true;
					}
					else if (actionNode.StartsWith("ICAT_"))
					{
						IInspectionTypeCollection oInspTypeCollection = (IInspectionTypeCollection) this.CompList.GetByID(m_InspTypeCollCompId);
						if ( oInspTypeCollection != null)
						{							
							oInspTypeCollection.Clear();
						}
						else
						{
							oInspTypeCollection = (IInspectionTypeCollection) ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.InspectionTypeCollection", null , CurrentUser);
							CompList.Add(oInspTypeCollection , m_InspTypeCollCompId);
						}
						if( oInspTypeCollection != null )
						{
							this.SaveStateValue("PROCESSSTATE", "Inspections");
							// The key lies between index 5 and the last "@AT". For example,
							// "ICAT_34@AT" gives Substring(5, 2), which is 34. The same key is
							// also set on the shared license type component.
							int LicenseTypeKey = int.Parse(actionNode.Substring(5, (actionNode.LastIndexOf("@AT")-5)));
							oInspTypeCollection.LicenseType = LicenseTypeKey;
							oLicenseType.LicenseTypeKey = LicenseTypeKey;
							oInspTypeCollection.Load();			
							CmdSwapView tmpswapView = null;
							this.SwapView("uccTypes", PagePath + "/LicenseInspectionTypesGridAddOn.ascx", out tmpswapView );
						}
						else
						{
							this.OpenMessageBox("Failed to create InspectionTypeCollection component.");
						}
						ret = true;	
					}
					else if (actionNode.StartsWith("SCAT_"))
					{
						IPeriodicInspectionScheduleSetupCollection oSetupCollection = (IPeriodicInspectionScheduleSetupCollection) this.CompList.GetByID(m_InspectionScheduleSetupCollCompId);
						if ( oSetupCollection != null)
						{							
							oSetupCollection.Clear();
						}
						else
						{
							oSetupCollection = (IPeriodicInspectionScheduleSetupCollection) ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.PeriodicInspectionScheduleSetupCollection", null , CurrentUser);
							CompList.Add(oSetupCollection , m_InspectionScheduleSetupCollCompId);
						}
						if( oSetupCollection != null )
						{
							// Unlike the other branches, PROCESSSTATE is set to the value of
							// m_InspectionScheduleSetupCompId rather than a literal name.
							this.SaveStateValue("PROCESSSTATE", m_InspectionScheduleSetupCompId);
							int LicenseTypeKey = int.Parse(actionNode.Substring(5, (actionNode.LastIndexOf("@AT")-5)));
							oSetupCollection.LicenseType = LicenseTypeKey;
							oLicenseType.LicenseTypeKey = LicenseTypeKey;
							oSetupCollection.Load();			
							CmdSwapView tmpswapView = null;
							this.SwapView("uccTypes", PagePath + "/LicenseInspectionSchedulesGridAddOn.ascx", out tmpswapView );
						}
						else
						{
							this.OpenMessageBox("Failed to create PeriodicInspectionScheduleSetupCollection component.");
						}
						ret = true;	
					}
					else if (actionNode.StartsWith("PCAT_"))
					{
						IReviewTypeCollection oRevTypeCollection = (IReviewTypeCollection) this.CompList.GetByID(m_ReviewTypeCollCompId);
						if ( oRevTypeCollection != null)
						{							
							oRevTypeCollection.Clear();
						}
						else
						{
							oRevTypeCollection = (IReviewTypeCollection) ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ReviewTypeCollection", null, CurrentUser);
							CompList.Add(oRevTypeCollection , m_ReviewTypeCollCompId);
						}
						if( oRevTypeCollection != null )
						{
							this.SaveStateValue("PROCESSSTATE", "Reviews");
							int LicenseTypeKey = int.Parse(actionNode.Substring(5, (actionNode.LastIndexOf("@AT")-5)));
							oRevTypeCollection.LicenseType = LicenseTypeKey;
							oLicenseType.LicenseTypeKey = LicenseTypeKey;
							oRevTypeCollection.Load();										
							this.CompList.Add(oRevTypeCollection , m_ReviewTypeCollCompId);
							CmdSwapView tmpswapView = null;
							this.SwapView("uccTypes", PagePath + "/LicenseReviewTypesGridAddOn.ascx", out tmpswapView );
						}
						else
						{
							this.OpenMessageBox("Failed to create ReviewTypeCollection component.");
						}
						ret = true;
					}
					else if (actionNode.StartsWith("CCAT_"))
					{
						IConditionTypeCollection oConditionTypeCollection = (IConditionTypeCollection) this.CompList.GetByID(m_ConditionTypeCollCompId);
						if ( oConditionTypeCollection != null)
						{							
							oConditionTypeCollection.Clear();
						}
						else
						{
							oConditionTypeCollection = (IConditionTypeCollection) ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ConditionTypeCollection", null, CurrentUser);
							CompList.Add(oConditionTypeCollection , m_ConditionTypeCollCompId);
						}
						if( oConditionTypeCollection != null )
						{
							this.SaveStateValue("PROCESSSTATE", "Conditions");
							int LicenseTypeKey = int.Parse(actionNode.Substring(5, (actionNode.LastIndexOf("@AT")-5)));
							oConditionTypeCollection.LicenseType = LicenseTypeKey;
							oLicenseType.LicenseTypeKey = LicenseTypeKey;
							oConditionTypeCollection.Load();										
							this.CompList.Add(oConditionTypeCollection , m_ConditionTypeCollCompId);
							CmdSwapView tmpswapView = null;
							this.SwapView("uccTypes", PagePath + "/LicenseConditionTypesGridAddOn.ascx", out tmpswapView );
						}
						else
						{
							this.OpenMessageBox("Failed to create ConditionTypeCollection component.");
						}
						ret = true;
					}
					else if (actionNode.StartsWith("PF_"))  // Process state Fees grid.
					{
						// "PF_" ids have the form "PF_<processStateKey>*<licenseTypeKey>@…". For
						// example, "PF_5*12@X" gives a process state of Substring(3, 1), which is
						// 5, and a license type of Substring(5, 7 - 5), which is 12. An id without
						// '*' or '@' produces a negative length, and the outer catch reports the
						// exception.
						int processStateKey = int.Parse(actionNode.Substring(3, (actionNode.IndexOf('*')-3)));
						int appTypeIdx = actionNode.IndexOf('*')+1;
						int appTypeKey = int.Parse(actionNode.Substring(appTypeIdx, (actionNode.IndexOf("@")-appTypeIdx)));
						oLicenseType.LicenseTypeKey = appTypeKey;
						oLicenseType.Load();
						// Setting AddOnProcessState before FeeTypes.Load limits the fee types to
						// that process state.
						oLicenseType.FeeTypes.AddOnProcessState = processStateKey;
						oLicenseType.FeeTypes.Load();
						CmdSwapView tmpswapView = null;
						this.SwapView("uccTypes", PagePath + "/LicenseFeeTypesGrid.ascx", out tmpswapView );
						ret = true;
					}
					else if (actionNode.StartsWith("AF_"))  // All Fees grid.
					{
						// The license type is cleared before its key is set, so no values from an
						// earlier node carry over. For example, "AF_12@…" loads type 12.
						oLicenseType.Clear();
						oLicenseType.LicenseTypeKey = int.Parse(treeState.ActionNodeId.Substring(3, (treeState.ActionNodeId.IndexOf("@")-3)));
						oLicenseType.Load();
						CmdSwapView tmpswapView = null;
						this.SwapView("uccTypes", PagePath + "/LicenseFeeTypesGridAddOn.ascx", out tmpswapView );
						ret = true;
					}
					else if(actionNode.StartsWith("CSAT_"))
					{
						oLicenseType.Clear();
						oLicenseType.LicenseTypeKey = int.Parse(actionNode.Substring(5, actionNode.LastIndexOf("@AT")-5));
						oLicenseType.Load();
						// This branch registers the freshly loaded license type under
						// m_AppTypeCompId so the status code grid can find it.
						this.CompList.Add(oLicenseType , m_AppTypeCompId);

						CmdSwapView tmpswapView = null;
						this.SwapView("uccTypes", PagePath + "/LicenseStatusCodesGrid.ascx", out tmpswapView );
						ret = true;
					}
					else if(actionNode.StartsWith("VCAT_"))
					{
						// Both the group and the group collection are taken from CompList or
						// created, and an existing group is cleared. The parsed key is stored as
						// "AppTypeKey" state in addition to PROCESSSTATE.
						IInspectionTypeCodeViolationGroupCollection oTypeCollection = (IInspectionTypeCodeViolationGroupCollection) this.CompList.GetByID(m_InspTypeCVGroupCollId);
						IInspectionTypeCodeViolationGroup oGroup = (IInspectionTypeCodeViolationGroup) this.CompList.GetByID(m_InspTypeCVGroupId);
						if (oGroup != null)
						{
							oGroup.Clear();	
						}
						else
						{	
							oGroup = (IInspectionTypeCodeViolationGroup) ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.InspectionTypeCodeViolationGroup", null , CurrentUser);
							base.CompList.Add(oGroup, m_InspTypeCVGroupId);
						}

						if(oTypeCollection != null)
						{
							oTypeCollection.Clear();
						}
						else
						{
							oTypeCollection	= (IInspectionTypeCodeViolationGroupCollection) ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.InspectionTypeCodeViolationGroupCollection", null , CurrentUser);
							base.CompList.Add( oTypeCollection, m_InspTypeCVGroupCollId );
						}

						if( oTypeCollection != null )
						{
							this.SaveStateValue("PROCESSSTATE", "InspectionTypeCodeViolationGroups");
							int applTypeKey = int.Parse(actionNode.Substring(5, actionNode.LastIndexOf("@AT")-5));
							SaveStateValue("AppTypeKey", applTypeKey);
							oTypeCollection.LoadByAppType(applTypeKey);
							oLicenseType.LicenseTypeKey = applTypeKey;
							this.CompList.Add(oTypeCollection , m_InspTypeCVGroupCollId);

							CmdSwapView tmpswapView = null;
							this.SwapView("uccTypes", PagePath + "/LicenseInspectionTypeCodeViolationGrid.ascx", out tmpswapView );
						}
						else
						{
							this.OpenMessageBox("Failed to create InspectionTypeCodeViolationGroupCollection component.");
						}
						ret = true;
					}
					else if(actionNode.StartsWith("RCAT_"))
					{
						// This mirrors the "VCAT_" branch for review types, using its own
						// component ids, state name and grid control.
						IReviewTypeCodeViolationGroupCollection oTypeCollection = (IReviewTypeCodeViolationGroupCollection) this.CompList.GetByID(m_ReviewTypeCVGroupCollId);
						IReviewTypeCodeViolationGroup oGroup = (IReviewTypeCodeViolationGroup) this.CompList.GetByID(m_ReviewTypeCVGroupId);
						if (oGroup != null)
						{
							oGroup.Clear();	
						}
						else
						{	
							oGroup = (IReviewTypeCodeViolationGroup) ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ReviewTypeCodeViolationGroup", null , CurrentUser);
							base.CompList.Add(oGroup, m_ReviewTypeCVGroupId);
						}

						if(oTypeCollection != null)
						{
							oTypeCollection.Clear();
						}
						else
						{
							oTypeCollection	= (IReviewTypeCodeViolationGroupCollection) ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ReviewTypeCodeViolationGroupCollection", null , CurrentUser);
							base.CompList.Add(oTypeCollection, m_ReviewTypeCVGroupCollId );
						}

						if( oTypeCollection != null )
						{
							this.SaveStateValue("PROCESSSTATE", "ReviewTypeCodeViolationGroups");
							int applTypeKey = int.Parse(actionNode.Substring(5, actionNode.LastIndexOf("@AT")-5));
							SaveStateValue("AppTypeKey", applTypeKey);
							oTypeCollection.LoadByAppType(applTypeKey);
							oLicenseType.LicenseTypeKey = applTypeKey;
							this.CompList.Add(oTypeCollection , m_ReviewTypeCVGroupCollId);

							CmdSwapView tmpswapView = null;
							this.SwapView("uccTypes", PagePath + "/LicenseReviewTypeCodeViolationGrid.ascx", out tmpswapView );
						}
						else
						{
							this.OpenMessageBox("Failed to create ReviewTypeCodeViolationGroupCollection component.");
						}
						ret = true;
					}
					else if(actionNode.StartsWith("CSCAT_"))
					{
						// Filter Application. Load Constraints - View for that application type
						LoadConstraintsGrid( nodeID, true, out ret);
					}
				}
				else
				{
					// With no action node, the application types grid is shown, and ret stays
					// false.
					CmdSwapView tmpswapView = null;
					this.SwapView("uccTypes", PagePath + "/LicenseApplicationTypesGrid.ascx", out tmpswapView );
				}
			}
			catch (Exception exc)
			{
				this.OpenErrorBox(exc);
			}
			return ret;
		}

		/// <summary>
		/// Called when the condition formula popup closes. It takes the source control id from the
		/// session and removes it so the entry is used only once. A selected key above 1 becomes
		/// the fee type's add-on condition handler. The selected row's "dispName" is written back
		/// to the source control even when the key is 1 or lower.
		/// </summary>
		public Result FeeConditionFormulaPopupClosed(params object[] val)
		{
            // If the session entry is missing, controlId stays an empty string rather than null,
            // so the null check below still passes.
            string controlId = "";
            IFeeType oFeeType = ((IFeeType)CompList.GetByID(m_FeeType));

            if (VContext.Session[SessionPopupSource] != null)
            {
                controlId = (string)VContext.Session[SessionPopupSource];
                VContext.Session.Remove(SessionPopupSource);
            }

            if (val != null && val.Length > 0 && val[0] is GridState)
            {
                GridState actualState = val[0] as GridState;

                if (actualState != null && actualState.SelectedKey != null)
                {
                    // int.Parse throws on a non-numeric selected key. No catch is shown in this
                    // method.
                    int HandlerKey = int.Parse(actualState.SelectedKey.ToString());

                    if (HandlerKey > 1 && oFeeType != null)
                    {
                        oFeeType.AddOnConditionFormula.HandlerKey = HandlerKey; 
                    }

                    if (controlId != null)
                    {
                        // The display text comes from the first selected row, so at least one
                        // selected row is expected whenever SelectedKey is set.
                        return base.SetControlValue(controlId, actualState.SelectedRows[0].Cells["dispName"].Value.ToString());
                    }
                }
            }
            return Result.Success;
		}

		/// <summary>
		/// Records the triggering control in the session before opening the popup.
		/// FeeConditionFormulaPopupClosed later uses that id to write the chosen formula's name
		/// back to the control.
		/// </summary>
		public Result OnFeeConditionFormulaPopup()
		{

			Result	oResult	= Result.Success;

			VContext.Session[SessionPopupSource] = VContext.SourceID;
			oResult	= CallChildApplet(
				"Welririx.CDR.BusinessLicense.LicenseFeeSetupCalcIDPopupApplet",
				new EventDelegate ( this.FeeConditionFormulaPopupClosed ),
				true, "Welririx.CDR.BusinessLicense.LicenseApplication", "AddOnCondition", -1, "Formula Popup", 4954, 4956, 4955
				);
			return oResult;

		}

		/// <summary>
		/// The quantity popup shares its closing callback with the value popup. The callback tells
		/// them apart only by the suffix of the control id stored here.
		/// </summary>
		public Result OnFeeQtyCalcIDPopup()
		{
			Result	oResult	= Result.Success;

			VContext.Session[SessionPopupSource] = VContext.SourceID;
			oResult	= CallChildApplet(
				"Welririx.CDR.BusinessLicense.LicenseFeeSetupCalcIDPopupApplet",
				new EventDelegate ( this.FeeSetupCalcIDPopupClosed ),
				"Welririx.CDR.BusinessLicense.LicenseApplication", "CalcQuantity", "Formula Popup", 4961, 4963, 4962
				);

			return oResult;
		}

		/// <summary>
		/// Closing callback for the quantity and value formula popups. For a selected key above 1,
		/// the stored control id's suffix decides which formula gets the handler key. For example,
		/// an id ending "QtyCalcID" sets QuantityFormula and one ending "BalanceCalcID" sets
		/// MinimumBalanceFormula. Any other id, including an empty one, sets ValueFormula.
		/// </summary>
		public Result FeeSetupCalcIDPopupClosed(params object[] val)
		{
			string controlId = "";
			IFeeType oFeeType = ((IFeeType)CompList.GetByID(m_FeeType));
			if (VContext.Session[SessionPopupSource] != null)
			{
				controlId = (string)VContext.Session[SessionPopupSource];
				VContext.Session.Remove(SessionPopupSource);
			}

			if (val != null && val.Length > 0 && val[0] is GridState)
			{
				GridState actualState = val[0] as GridState;
				if (actualState != null && actualState.SelectedKey != null)
				{
					int HandlerKey = int.Parse(actualState.SelectedKey.ToString());
					if (HandlerKey > 1 && oFeeType != null)
					{
						if (controlId.EndsWith("QtyCalcID"))
						{
							oFeeType.QuantityFormula.HandlerKey = HandlerKey;
						}
						else if (controlId.EndsWith("BalanceCalcID"))
						{
							oFeeType.MinimumBalanceFormula.HandlerKey = HandlerKey;
						}
						else
						{
							oFeeType.ValueFormula.HandlerKey = HandlerKey;
						}
					}

					if (controlId != null)
					{
						return base.SetControlValue(controlId, actualState.SelectedRows[0].Cells["dispName"].Value.ToString());
					}
				}
			}
			return Result.Success;
		}

		public Result OnFeeValueCalcIDPopup()
		{
			Result	oResult	= Result.Success;

			VContext.Session[SessionPopupSource] = VContext.SourceID;
			oResult	= CallChildApplet(
				"Welririx.CDR.BusinessLicense.LicenseFeeSetupCalcIDPopupApplet",
				new EventDelegate ( this.FeeSetupCalcIDPopupClosed ),
				"Welririx.CDR.BusinessLicense.LicenseApplication", "CalcValue", "Formula Popup", 1890, 1891, 1892
				);

			return oResult;
		}

		/// <summary>
		/// Scans the posted control values for the first key ending "ddbFeeQty". "QtyDecimalValue"
		/// swaps in the decimal quantity editor and "QtyCalculationID" swaps in the calculation-id
		/// editor. Any other value, or no such control, leaves the view unchanged.
		/// </summary>
		public void OnFeeQtySelect()
		{
			string controlID	= null;
			string value		= null;
			IDictionaryEnumerator e = base.VContext.ControlValues.GetEnumerator();

			if(e != null)
			{
				while(e.MoveNext())
				{
					controlID= e.Key.ToString();
					if(controlID.EndsWith("ddbFeeQty"))
					{
						value 	= e.Value.ToString();

						if(value.CompareTo("QtyDecimalValue")==0)
						{
							SwapView("uccQtySwap", base.PagePath+"/LicenseFeeSetupQty.ascx");
							return;
						}
						else if(value.CompareTo("QtyCalculationID")==0)
						{
							SwapView("uccQtySwap", base.PagePath+"/LicenseFeeSetupQtyCalcID.ascx");
							return;
						}
						break;
					}
				}
			}			
		}

		/// <summary>
		/// Works like OnFeeQtySelect for the "ddbFeeValue" dropdown: "ValDecimalValue" and
		/// "ValCalculationID" swap the "uccValueSwap" view, and other values change nothing.
		/// </summary>
		public void OnFeeValueSelect()
		{
			string controlID	= null;
			string value		= null;
			IDictionaryEnumerator e = base.VContext.ControlValues.GetEnumerator();

			if(e != null)
			{
				while(e.MoveNext())
				{
					controlID= e.Key.ToString();
					if(controlID.EndsWith("ddbFeeValue"))
					{
						value 	= e.Value.ToString();

						if(value.CompareTo("ValDecimalValue")==0)
						{
							SwapView("uccValueSwap", base.PagePath+"/LicenseFeeSetupValue.ascx");
							return;
						}
						else if(value.CompareTo("ValCalculationID")==0)
						{
							SwapView("uccValueSwap", base.PagePath+"/LicenseFeeSetupValueCalcID.ascx");
							return;
						}
						break;
					}
				}
			}
			
		}

		#endregion EVENTS

		#region METHODS
		/// <summary>
		/// Resets the tree node, then adds one tree group per fee group, labelled "Code -
		/// Description" or just the code when the description is empty. For example, code "A1" with
		/// description "Annual" gives "A1 - Annual". The Load result is returned, but the loop runs
		/// over whatever the collection holds either way.
		/// </summary>
		private Result LoadFeeSchedules(string NodeId)
		{
			Result resObj	= Result.Success;
			Page.AddCommand(new CmdResetNode(m_PROCESSMANAGER_TREE_ID, NodeId));
			IFeeGroupCollection oFeeGroups = (IFeeGroupCollection)this.NewComponent("Welririx.CDR.BusinessLicense.FeeGroupCollection");
			resObj = oFeeGroups.Load();
			foreach (IFeeGroup oFeeGroup in oFeeGroups)
			{
				AddFeeGroupTreeCommands(oFeeGroup.Description.Length > 0 ? oFeeGroup.Code + " - " + oFeeGroup.Description : oFeeGroup.Code, oFeeGroup.Code);
			}
			return resObj;
		}

		private bool CheckFeeNodes(string sGroupCode)
		{
			bool ret = false;
			Result resObj	= Result.Success;
			try
			{
				IFeeTypeCollection oFeeTypeCollection	= (IFeeTypeCollection)(this.NewComponent("Welririx.CDR.BusinessLicense.FeeTypeCollection", this.CurrentUser));
				if(oFeeTypeCollection == null)
				{
					this.OpenMessageBox("Failed to create FeeTypeCollection component.");
					return ret;
				}

				oFeeTypeCollection.FeeGroupCode = sGroupCode.EndsWith("@FS") ? sGroupCode.Substring(0, sGroupCode.LastIndexOf("@FS")) : sGroupCode;
				resObj = oFeeTypeCollection.Load();
				// The test compares references, so only the shared Result.NoDataFound instance
				// counts as empty; any other successful result returns true.
				if( resObj.IsSuccess && !object.ReferenceEquals(resObj, Result.NoDataFound) )
				{
					ret = true;
				}
				
			}
			catch(Exception exe)
			{
				this.OpenErrorBox(exe);
			}
			return ret;
		}

		#endregion METHODS
	}
}
