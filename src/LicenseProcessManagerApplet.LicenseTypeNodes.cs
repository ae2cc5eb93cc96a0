/*
 * Builds the license-type branch of the process manager tree, and prepares the cloning rules used
 * to copy a license type together with its child collections. Tree nodes are made by loading
 * collection components and queuing CmdAddTreeNode and CmdNoMoreTreeNodes commands on the page
 * against m_PROCESSMANAGER_TREE_ID, in the order the commands are added.
 * PopulateApplicationCategory queues sub-category nodes before license type nodes under the same
 * parent. A category node gets no expand handle when neither kind of child exists. Child node IDs
 * are cut from the parent's ID at fixed offsets, so the ID formats built here and the offsets that
 * read them must change together.
 */
#region Imports
using Welririx.Access;
using Welririx.AddressHistory;
using Welririx.Applet.Common;
using Welririx.Billing;
using Welririx.CDR.Workflow;
using Welririx.CDR.Workflow.Cmd;
using Welririx.Common;
using Welririx.Common.Business;
using Welririx.Common.Cmd;
using Welririx.Communication;
using Welririx.Collections;
using Welririx.Conditions;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.CDR.CDRCommonApplet;
using Welririx.DesignInspections;
using Welririx.Fees;
using Welririx.Filters;
using Welririx.GIS;
using Welririx.Inspections;
using Welririx.Permitting;
using Welririx.Persistence;
using Welririx.ProcessStates;
using Welririx.Search;
using Welririx.Threading;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Urls.Common;
using Welririx.UsageHistory;
using Welririx.Users;
using Welririx.Utilities;
using System;
using System.Web;
using System.Web.SessionState;
#endregion

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// License Process Manager applet containing applet view.
	/// </summary>
	public partial class LicenseProcessManagerApplet : CDRProcessManagerAppletBase
	{
		#region Private Methods

		/// <summary>
		/// Sets the cloning rule for the License Child Components to be copied.
		/// </summary>
		/// <param name="objCloneLicenseType">
		/// LicenseType server component.
		/// </param>
		/// <param name="cRule">
		/// LicenseType CloningRule.
		/// </param>
		/// <returns>Success</returns>
		private Result CreateChildrenCloningRules(ILicenseType objCloneLicenseType, ref CloningRule cRule)
		{
			// Starts as success. Only the catch block below can add an error to it.
			Result objResult = Result.Success;
			try
			{
				// Each block below adds a child rule only when the source license type has entries
				// in that collection, so an empty collection contributes no rule. The
				// process-state block builds the deepest tree: states, then their constraints and
				// status checks, then six kinds of status-check detail under the status checks.
				if (objCloneLicenseType.LicenseProcessStates.Count > 0)
				{
                    //Cloning filters
                    CloningRule objProcessStateCollCloningRule = new CloningRule("LicenseProcessStates");
                    // The filter returns true only for components whose IsEffective is true.
                    // Status checks get the same test just below.
                    objProcessStateCollCloningRule.Filter = delegate(IComponent c)
                    {
                        return c.IsEffective;
                    };
                    CloningRule objProcessStateStatusCheckCloningRule = new CloningRule(
                                                            "ProcessStateStatusChecks");
                    objProcessStateStatusCheckCloningRule.Filter = delegate(IComponent c)
                    {
                        return c.IsEffective;
                    };
                    

                    // Each status-check detail rule lists two reference-repair items: the ID field
                    // of the collection it points into, and m_LicenseProcessStateStatusCheck. The
                    // inspection variant uses the inspection type ID here.
                    CloningRule objProcessStateInspectionStatusCheckCloningRule = new CloningRule(
                                                            "ProcessStateInspectionStatusChecks");

					objProcessStateInspectionStatusCheckCloningRule.m_oReferenceRepairItems.Add(
															m_InspTypeCollCompId);
					objProcessStateInspectionStatusCheckCloningRule.m_oReferenceRepairItems.Add(
															m_LicenseProcessStateStatusCheck);


                    CloningRule objProcessStateReviewStatusCheckCloningRule = new CloningRule(
                                                            "ProcessStateReviewStatusChecks");

					objProcessStateReviewStatusCheckCloningRule.m_oReferenceRepairItems.Add(
															m_ReviewTypeCollCompId);
					objProcessStateReviewStatusCheckCloningRule.m_oReferenceRepairItems.Add(
															m_LicenseProcessStateStatusCheck);


                    CloningRule objProcessStateConditionStatusCheckCloningRule = new CloningRule(
                                                            "ProcessStateConditionStatusChecks");

					objProcessStateConditionStatusCheckCloningRule.m_oReferenceRepairItems.Add(
															m_ConditionTypeCollCompId);
					objProcessStateConditionStatusCheckCloningRule.m_oReferenceRepairItems.Add(
															m_LicenseProcessStateStatusCheck);


                    CloningRule objProcessStateCaseStatusCheckCloningRule = new CloningRule(
                                                            "ProcessStateCaseStatusChecks");
					// The case variant differs from its siblings. It lists only the literal
					// ProcessStateStatusCheckKey and no type-collection ID.
					objProcessStateCaseStatusCheckCloningRule.m_oReferenceRepairItems.Add(
													"ProcessStateStatusCheckKey");


                    CloningRule objProcessStateFeeStatusCheckCloningRule = new CloningRule(
                                                            "ProcessStateFeeStatusChecks");

					objProcessStateFeeStatusCheckCloningRule.m_oReferenceRepairItems.Add(
														m_FeeType);
					objProcessStateFeeStatusCheckCloningRule.m_oReferenceRepairItems.Add(
														m_LicenseProcessStateStatusCheck);


                    CloningRule objProcessStateEndorTypeStatusCheckCloningRule = new CloningRule(
                                        "ProcessStateEndorsementStatusChecks");

					objProcessStateEndorTypeStatusCheckCloningRule.m_oReferenceRepairItems.Add(
															m_EndorTypeCompId);
					objProcessStateEndorTypeStatusCheckCloningRule.m_oReferenceRepairItems.Add(
															m_LicenseProcessStateStatusCheck);


					// Constraints are configured twice: here as a child of the process-state rule
					// with only Milestone listed, and again directly under cRule further down,
					// where LicenseTypeKey is also listed.
					CloningRule objConstraintsCloningRule = new CloningRule(
											m_ConstriantsCollCompId);
					objConstraintsCloningRule.m_oReferenceRepairItems.Add(
											   "Milestone");


					// Process states list the license type component ID and DefaultNextState.
					// Status checks list ProcessState just below.
					objProcessStateCollCloningRule.m_oReferenceRepairItems.Add(m_AppTypeCompId);					
					objProcessStateCollCloningRule.m_oReferenceRepairItems.Add("DefaultNextState");


					objProcessStateStatusCheckCloningRule.m_oReferenceRepairItems.Add("ProcessState");


					// Rules are wired only after all of them are configured. The resulting shape
					// is cRule, then process states, then constraints and status checks under the
					// states, then the six detail rules under the status checks.
					cRule.AddChildCloningRule(objProcessStateCollCloningRule);
					objProcessStateCollCloningRule.AddChildCloningRule(objConstraintsCloningRule);
					objProcessStateCollCloningRule.AddChildCloningRule(objProcessStateStatusCheckCloningRule);

					objProcessStateStatusCheckCloningRule.AddChildCloningRule(
										objProcessStateInspectionStatusCheckCloningRule);
					objProcessStateStatusCheckCloningRule.AddChildCloningRule(
										objProcessStateReviewStatusCheckCloningRule);
					objProcessStateStatusCheckCloningRule.AddChildCloningRule(
										objProcessStateConditionStatusCheckCloningRule);
					objProcessStateStatusCheckCloningRule.AddChildCloningRule(
										objProcessStateCaseStatusCheckCloningRule);
					objProcessStateStatusCheckCloningRule.AddChildCloningRule(
										objProcessStateFeeStatusCheckCloningRule);
					objProcessStateStatusCheckCloningRule.AddChildCloningRule(
										objProcessStateEndorTypeStatusCheckCloningRule);
				}

				// Inspection types get their own detail-type and FilterGroupLinks child rules,
				// both listing the inspection type ID. The type rule itself lists the license type
				// ID and three field names.
				if(objCloneLicenseType.LicenseInspectionTypes.Count > 0)
				{
					//Cloning Filters
					CloningRule objInspTypeCollCloningRule = new CloningRule("LicenseInspectionTypes");
					CloningRule objInspDetailCollCloningRule = new CloningRule(m_INSPECTIONDETAILTYPECOLLECTION_ID);
					CloningRule objFilterGroupLinks = new CloningRule("FilterGroupLinks");


					objInspTypeCollCloningRule.m_oReferenceRepairItems.Add(m_AppTypeCompId);
					objInspTypeCollCloningRule.m_oReferenceRepairItems.Add("AddOnProcessState");
					objInspTypeCollCloningRule.m_oReferenceRepairItems.Add("MaximumInspectionFee");
					objInspTypeCollCloningRule.m_oReferenceRepairItems.Add("ReInspectionFee");

					objInspDetailCollCloningRule.m_oReferenceRepairItems.Add(
											 m_InspTypeCollCompId);
					objFilterGroupLinks.m_oReferenceRepairItems.Add(
										 m_InspTypeCollCompId);

					cRule.AddChildCloningRule(objInspTypeCollCloningRule);
					objInspTypeCollCloningRule.AddChildCloningRule(objInspDetailCollCloningRule);
					objInspTypeCollCloningRule.AddChildCloningRule(objFilterGroupLinks);
				}

				// Review types mirror the inspection block, but the type rule lists only the
				// license type ID and AddOnProcessState.
				if (objCloneLicenseType.ReviewTypes.Count > 0)
				{
					//Cloning Filters
					CloningRule objReviewTypeCollCloningRule = new CloningRule("ReviewTypes");
					CloningRule objReviewDetailCollCloningRule = new CloningRule(
																m_REVIEWDETAILTYPECOLLECTION_ID);
					// A FilterGroupLinks rule is created separately in three places. Each instance
					// lists a different ID, chosen by the level it hangs from: inspection type,
					// review type, or license type at the top.
					CloningRule objFilterGroupLinks = new CloningRule("FilterGroupLinks");


					objReviewTypeCollCloningRule.m_oReferenceRepairItems.Add(
											   m_AppTypeCompId);
					objReviewTypeCollCloningRule.m_oReferenceRepairItems.Add(
											   "AddOnProcessState");
					objReviewDetailCollCloningRule.m_oReferenceRepairItems.Add(
											 m_ReviewTypeCollCompId);
					objFilterGroupLinks.m_oReferenceRepairItems.Add(m_ReviewTypeCollCompId);

					cRule.AddChildCloningRule(objReviewTypeCollCloningRule);
					objReviewTypeCollCloningRule.AddChildCloningRule(objReviewDetailCollCloningRule);
					objReviewTypeCollCloningRule.AddChildCloningRule(objFilterGroupLinks);
				}

				// Endorsement types attach directly to cRule with no child rules. They list the
				// license type ID and three process-state field names.
				if(objCloneLicenseType.EndorsementTypes.Count > 0)
				{
					CloningRule objEndorTypeCollCloningRule = new CloningRule("EndorsementTypes");

					objEndorTypeCollCloningRule.m_oReferenceRepairItems.Add(m_AppTypeCompId);
					objEndorTypeCollCloningRule.m_oReferenceRepairItems.Add("AddOnProcessState");
					objEndorTypeCollCloningRule.m_oReferenceRepairItems.Add("FinalProcessState");
					objEndorTypeCollCloningRule.m_oReferenceRepairItems.Add("InitialProcessState");

					cRule.AddChildCloningRule(objEndorTypeCollCloningRule);
				}

				// Condition types attach directly to cRule and list the license type ID and
				// AddOnProcessState.
				if(objCloneLicenseType.LicenseConditionTypes.Count > 0)
				{
					CloningRule objConditionTypeCollCloningRule = new CloningRule("LicenseConditionTypes");

					objConditionTypeCollCloningRule.m_oReferenceRepairItems.Add(m_AppTypeCompId);
					objConditionTypeCollCloningRule.m_oReferenceRepairItems.Add("AddOnProcessState");
					
					cRule.AddChildCloningRule(objConditionTypeCollCloningRule);
				}

				// Fee types list the license type ID plus three field names, two of them milestone
				// fields.
				if(objCloneLicenseType.FeeTypes.Count > 0)
				{
					CloningRule objFeesTypeCollCloningRule = new CloningRule("FeeTypes");

					//Excluding Custom Linking Fields
					objFeesTypeCollCloningRule.m_oReferenceRepairItems.Add(m_AppTypeCompId);
					objFeesTypeCollCloningRule.m_oReferenceRepairItems.Add("AddOnProcessState");
					objFeesTypeCollCloningRule.m_oReferenceRepairItems.Add("AdditionalDepositMilestone");
					objFeesTypeCollCloningRule.m_oReferenceRepairItems.Add("PayFeeMilestone");

					cRule.AddChildCloningRule(objFeesTypeCollCloningRule);
				}

				// Periodic inspection schedule setups list both the license type ID and the
				// inspection type ID.
				if(objCloneLicenseType.PeriodicInspectionScheduleSetups.Count > 0)
				{
					CloningRule objPeriodicInspectionScheduleSetups = new CloningRule(
															"PeriodicInspectionScheduleSetups");

					objPeriodicInspectionScheduleSetups.m_oReferenceRepairItems.Add(m_AppTypeCompId);
					objPeriodicInspectionScheduleSetups.m_oReferenceRepairItems.Add(
														m_InspTypeCollCompId);
					objPeriodicInspectionScheduleSetups.m_oReferenceRepairItems.Add(
														"AddOnProcessState");

					cRule.AddChildCloningRule(objPeriodicInspectionScheduleSetups);
				}

				// Detail types use the collection ID constant rather than a literal name, and list
				// the license type ID and AddOnProcessState.
				if(objCloneLicenseType.LicenseDetailTypes.Count > 0)
				{
					//Cloning Filters
					CloningRule objApplicationDetailTypeCollCloningRule = new CloningRule(
																 m_APPLICATIONDETAILTYPECOLLECTION_ID);

					objApplicationDetailTypeCollCloningRule.m_oReferenceRepairItems.Add(
														m_AppTypeCompId);
					objApplicationDetailTypeCollCloningRule.m_oReferenceRepairItems.Add(
														"AddOnProcessState");

					cRule.AddChildCloningRule(objApplicationDetailTypeCollCloningRule);
				}

				// This top-level constraints rule lists LicenseTypeKey and Milestone, unlike the
				// nested one under process states.
				if(objCloneLicenseType.Constraints.Count > 0)
				{
					CloningRule objConstriantsCollCloningRule = new CloningRule(m_ConstriantsCollCompId);

					//Excluding Custom Linking Fields
					objConstriantsCollCloningRule.m_oReferenceRepairItems.Add(
															"LicenseTypeKey");
					objConstriantsCollCloningRule.m_oReferenceRepairItems.Add("Milestone");

					cRule.AddChildCloningRule(objConstriantsCollCloningRule);
				}

				// Top-level filter group links list only the license type component ID.
				if (objCloneLicenseType.FilterGroupLinks.Count > 0)
				{
					CloningRule objFilterGroupLinks = new CloningRule("FilterGroupLinks");
					objFilterGroupLinks.m_oReferenceRepairItems.Add(m_AppTypeCompId);

					cRule.AddChildCloningRule(objFilterGroupLinks);
				}
			}
			catch (Exception ex)
			{
				// Any exception while building is merged into the result as
				// FAILEDLicenseTypeCloning. Rules already attached to cRule before the exception
				// stay attached, so a caller should check the result before using cRule.
				objResult += new Result(AppletResultCodes.FAILEDLicenseTypeCloning,
												ResultSeverity.Error,
												"Failed to Clone LicenseType in CreateChildrenCloningRules()",
												ex);
			}

			return objResult;
		}

		/// <summary>
		/// Raised when the Create Application Type Menu Command is fired.
		/// </summary>
		/// <returns>Result object</returns>
		public Result OnCreateApplicationType()
		{
			// The result is whatever OpenModalWindow returns. It stays Success when an exception
			// is caught and shown in an error box.
			Result objResult = Result.Success;
			try
			{
				//Reset the composite parents and create a new application type
				ILicenseType objAppType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
				
				// An existing license type component in CompList is cleared and reused. A new one
				// is created only when nothing is registered under m_AppTypeCompId.
				if (objAppType!=null)
				{
					objAppType.Clear();
				}
				else
				{
					objAppType = (ILicenseType)ServerApplication.NewComponent(ApplicationTypeMoniker, null, CurrentUser);
				}

				if (objAppType!=null)
				{
					// Adds the component under m_AppTypeCompId, so later CompList lookups by that
					// ID, such as those in this class, return it.
					CompList.Add(objAppType, m_AppTypeCompId);
				}

				//Reset the composite parents of Bill Modules.
				if (CurrentUser.HasPurchasedServerLicense("CDR Billing"))
				{
					// The bill type component is cleared only when the user has the CDR Billing
					// server license. Otherwise it keeps its earlier contents.
					IBillType objBillType = 
						(IBillType)CompList.GetByID(m_BillTypeCompId);

					if (objBillType!=null)
					{
						objBillType.Clear();
					}
				}

				// A new type starts with its DynamicPORTALDisplayLevel set to Register.
				objAppType.DynamicPORTALDisplayLevel = DPLevel.Register;

				// Page and mode are saved to state before the modal window opens, recording that a
				// license type is being added.
				SaveStateValue("CurrentPage", LicenseCurrentPage.LicenseType);
				SaveStateValue("CurrentMode",LicensePageMode.Add);

				objResult = OpenModalWindow(PagePath + "/LicenseTypeData.aspx?Mode=Add", 635, 736, "License Type");
			}
			catch (Exception ex)
			{
				// Exceptions are shown to the user rather than returned, so objResult stays
				// Success in that case.
				OpenErrorBox(ex);
			}
			return objResult;
		}

		/// <summary>
		/// Checks whether the category has child nodes.
		/// If it has no child nodes, No tree node setting is called
		/// </summary>
		/// <param name="nodeKey">The category's node key</param>
		/// <returns>True if the node has child nodes</returns>
		private bool CategoryHasChildNodes(int nodeKey)
		{
			// Sub-categories are checked first. License types are loaded only when no sub-category
			// is found, so each call runs at most two loads.
			bool bHasChildNodes =false;

			//Declare new category collection
			ILicenseTypeCategoryCollection objAppCategCollection = (ILicenseTypeCategoryCollection)
				NewComponent("Welririx.CDR.BusinessLicense.LicenseTypeCategoryCollection", CurrentUser);

			// Unlike the node builders, which show a message box, this method throws when the
			// component cannot be created. AddAppCategoryNodes catches the exception and shows an
			// error box.
			if (objAppCategCollection == null)
			{
				throw new Exception("Failed to create LicenseTypeCategoryCollection component.");
			}
			objAppCategCollection.ParentCategory = nodeKey;
			
			Result res = objAppCategCollection.Load();

			// A NoDataFound result is excluded even if IsSuccess is true for it. A failing load
			// also counts as having no children and falls through to the type check.
			if (res.IsSuccess && res != Result.NoDataFound)
			{
				bHasChildNodes = true;
			}
			else
			{
				//Declare LicenseTypeCollection
				ILicenseTypeCollection objAppTypeCollection = (ILicenseTypeCollection)
					NewComponent("Welririx.CDR.BusinessLicense.LicenseTypeCollection", CurrentUser);

				if (objAppTypeCollection == null)
				{
					throw new Exception("Failed to create ApplicationTypeCollection component.");
				}
				// The same key is used here as the license type category filter, so types filed
				// directly in this category count as children.
				objAppTypeCollection.LicenseTypeCategory = nodeKey;

				res = objAppTypeCollection.Load();
		
				if (res.IsSuccess && res != Result.NoDataFound)
				{
					bHasChildNodes = true;
				}
			}

			return bHasChildNodes;
		}


		/// <summary>
		/// This method adds LicenseTypes to the specified LicenseType 
		/// Category node identified by nodeID.
		/// </summary>
		/// <param name="key">LicenseTypeCategory Key</param>
		/// <param name="nodeID">Node ID of the specified AppTypeCategory's node</param>
		/// <returns>Success</returns>
		private Result AddAppTypeNodes(int key,string nodeID)
		{
			// Returns the collection load result, combined with the add-node command results of
			// the last type processed.
			Result objResult = Result.Success;
			try
			{
				//Declare LicenseTypeCollection
				ILicenseTypeCollection objAppTypeCollection = (ILicenseTypeCollection)
					NewComponent("Welririx.CDR.BusinessLicense.LicenseTypeCollection", CurrentUser);

				// A creation failure is reported by message box and returns Success, so
				// PopulateApplicationCategory carries on as if the category had no types.
				if (objAppTypeCollection == null)
				{
					OpenMessageBox("Failed to create LicenseTypeCollection component.");
					return objResult;
				}
				objAppTypeCollection.LicenseTypeCategory = key;

				// An empty or failed collection load returns that result without building any
				// node.
				objResult = objAppTypeCollection.Load();

				if (objResult.IsSuccess && objResult != Result.NoDataFound)
				{
					//Create Tree Nodes for each type of application
					foreach(ILicenseType objAppType in objAppTypeCollection)
					{
						// Each type is loaded on its own. A type whose load fails gets no node,
						// and the loop moves to the next one. Because objResult is overwritten
						// here, the returned result reflects only the last type's load and its
						// AddCommand result.
						objResult = objAppType.Load();

						if (objResult.IsSuccess)
						{
							string appType = objAppType.LicenseType;
							int appTypeKey = objAppType.LicenseTypeKey;

							// Type node IDs take the form TYPE_<key>@AT. For key 12 this is
							// TYPE_12@AT. AddProcessStatesNode later reads the key back from
							// between position 5 and the @.
							string strAppTypeNodeID = "TYPE_" + appTypeKey + "@AT";
							TreeNodeWeb appNode = new TreeNodeWeb(strAppTypeNodeID,	appType + " - " + objAppType.Description);

							//Edit App Type
							MenuCommand oMenuCmd = null;
							// Editing is shown only to users with EditApplicationTypeAccessID.
							oMenuCmd =
								new MenuCommand(EditApplicationTypeDisplayText,
								EditApplicationTypeHandler);
							oMenuCmd.ViewAccessId = EditApplicationTypeAccessID;
							appNode.ContextMenu.Add(oMenuCmd);
						
							//Clone Application Type
							oMenuCmd =
								new MenuCommand(CloneLicenseTypeDisplayText+objAppType.LicenseType,
								CloneLicenseTypeHandler);
							// Cloning is gated by the create access ID, not the edit one. Its menu
							// text ends with the type name, so each type's clone entry reads
							// differently.
							oMenuCmd.ViewAccessId = CreateApplicationTypeAccessID;
							appNode.ContextMenu.Add(oMenuCmd);

                            //Change Application Type Cateogry
							oMenuCmd =
								new MenuCommand(ChangeCategoryDisplayText,
								ChangeLicenseTypeCategoryHandler);
							// Changing category shares the edit access ID with the edit command.
							oMenuCmd.ViewAccessId = EditApplicationTypeAccessID;
							appNode.ContextMenu.Add(oMenuCmd);


							//Delete App Type
							oMenuCmd =
								new MenuCommand(DeleteApplicationTypeDisplayText,
								DeleteApplicationTypeHandler);
							// Deletion has its own access ID. Only the commands whose access ID
							// the user holds are meant to be visible.
							oMenuCmd.ViewAccessId = DeleteApplicationTypeAccessID;
							appNode.ContextMenu.Add(oMenuCmd);

							appNode.IconUrl = "page";

							// The add-node command's result is merged into objResult with +=
							// rather than replacing it.
							objResult += Page.AddCommand(new CmdAddTreeNode
										(m_PROCESSMANAGER_TREE_ID, nodeID,appNode));
						}
					}
				}
				return objResult;
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
				return objResult;
			}
		}


		/// <summary>
		/// This method adds LicenseType Categories to the specified tree node
		/// identified by nodeID.
		/// </summary>
		/// <param name="key">LicenseTypeCategoryKey</param>
		/// <param name="nodeID">Node ID of the specified LicenseTypeCategory's node</param>
		/// <returns>Success</returns>
		private Result AddAppCategoryNodes(int key, string nodeID)
		{
			Result objResult = Result.Success;
			try
			{
				//Declare LicenseTypeCategoryCollection
				ILicenseTypeCategoryCollection objAppCategCollection = (ILicenseTypeCategoryCollection)
					NewComponent("Welririx.CDR.BusinessLicense.LicenseTypeCategoryCollection", CurrentUser);

				// As with types, a creation failure is reported by message box and returns
				// Success.
				if (objAppCategCollection == null)
				{
					OpenMessageBox("Failed to create LicenseTypeCategoryCollection component.");
					return objResult;
				}
				objAppCategCollection.ParentCategory = key;

				objResult = objAppCategCollection.Load();

				// An empty or failed load adds no category nodes and returns that result.
				if (objResult.IsSuccess && objResult != Result.NoDataFound)
				{
					int intAppCatKey;
					string strAppCatName;
					string strCategNodeID;

					//Create Tree Nodes for each CATEGORY
					foreach(ILicenseTypeCategory objAppCateg in objAppCategCollection)
					{
						// Unlike type nodes, a category whose load fails stops the loop and
						// returns that failure. Later categories are not added, and
						// PopulateApplicationCategory then skips the type nodes.
						objResult = objAppCateg.Load();

						if (objResult.IsSuccess)
						{
							intAppCatKey = objAppCateg.LicenseTypeCategoryKey;
							strAppCatName = objAppCateg.CategoryName;
							// Category node IDs carry no prefix. Key 7 gives 7@AT, while the type
							// with key 7 gets TYPE_7@AT, so the two kinds of ID stay distinct.
							strCategNodeID = intAppCatKey
											.ToString() +"@AT";
							TreeNodeWeb appCategNode = new TreeNodeWeb(strCategNodeID, strAppCatName);

							//Add Menu Commands

							//Create New App Type
							MenuCommand oMenuCmd = null;
							// Creating a type and creating a sub-category share
							// CreateApplicationTypeAccessID. Deleting a category reuses
							// DeleteApplicationTypeAccessID.
							oMenuCmd =
								new MenuCommand(CreateApplicationTypeDisplayText,
								CreateApplicationTypeHandler);
							oMenuCmd.ViewAccessId = CreateApplicationTypeAccessID;
							appCategNode.ContextMenu.Add(oMenuCmd);

							//Create New AppType Category
							oMenuCmd =
								new MenuCommand(CreateCategoryDisplayText,
								CreateCategoryHandler);
							oMenuCmd.ViewAccessId = CreateApplicationTypeAccessID;
							appCategNode.ContextMenu.Add(oMenuCmd);


							//Edit AppTypeCategory
							oMenuCmd =
								new MenuCommand(UpdateCategoryDisplayText,
								UpdateCategoryHandler);
							oMenuCmd.ViewAccessId = UpdateCategoryAccessID;
							appCategNode.ContextMenu.Add(oMenuCmd);

							//Delete App Type Category
							oMenuCmd =
								new MenuCommand(DeleteCategoryDisplayText,
								DeleteCategoryHandler);
							oMenuCmd.ViewAccessId = DeleteApplicationTypeAccessID;
							appCategNode.ContextMenu.Add(oMenuCmd);

							// Categories use the folder icon, while license types use the page
							// icon.
							appCategNode.IconUrl = "folder";
							appCategNode.IsSortedByText = true;
							objResult += Page.AddCommand(new CmdAddTreeNode
								(m_PROCESSMANAGER_TREE_ID, nodeID,appCategNode));

							// This costs up to two extra collection loads per category, and an
							// exception from it ends in this method's catch. The command it
							// triggers is not merged into objResult.
							if(!CategoryHasChildNodes(intAppCatKey))
							{
								//Disables the expand handle( [+] )if it cant find any child nodes
								Page.AddCommand(new CmdNoMoreTreeNodes
									(m_PROCESSMANAGER_TREE_ID,strCategNodeID));
							}
						}
						else
						{
							return objResult;
						}
					}
				}
				return objResult;
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
				return objResult;
			}
		}

		/// <summary>
		/// Fills one category node. Sub-category nodes are queued first and license type nodes
		/// second, both under the same nodeID, and types are added only when the category step
		/// succeeds. With key 7 and node 7@AT, the children of category 7 go under that node.
		/// </summary>
		private Result PopulateApplicationCategory(int key, string nodeID)
		{
			Result objResult = Result.Success;
			try
			{

				objResult = AddAppCategoryNodes(key, nodeID);

				if (objResult.IsSuccess)
				{
					return AddAppTypeNodes(key, nodeID);
				}
				return objResult;
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
				return objResult;
			}
		}


		/// <summary>
		/// This method adds a condition type(s) for predefined conditions
		/// that are associated with certain process states.
		/// The respective AppTypeConditionProcstateKey is appended
		/// to the Tree node's Condition Type @AC.
		/// </summary>
		/// <param name="dApTypeKey">LicenseType Key</param>
		/// <param name="dProcStateKey">ProcessState Key</param>
		/// <param name="nodeID">NodeID of its parent node</param>
		/// <returns>Success</returns>
		private Result AddConditionCategoryNode(int dApTypeKey, int dProcStateKey, string nodeID)
		{
			Result objResult = Result.Success;
			try
			{
				// Without access code 4915 nothing is added and Success is returned.
				if (CurrentUser.HasAccess(4915))
				{
					// A process-state key of 1 selects the license-type-level node, which is how
					// AddActivitiesFeesNode calls it. Any other key gives a node for that single
					// milestone.
					if(dProcStateKey == 1)
					{
						// The ID reuses the parent's ID after its first four characters. For
						// parent CAF_12@AT this gives CCAT_12@AT.
						TreeNodeWeb TempNode = new TreeNodeWeb("CCAT_"+ nodeID.Substring(4),"Conditions");
						TempNode.IconUrl = "none";
						Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, 
							nodeID, TempNode, true));
						// The Conditions node never shows an expand handle, because
						// CmdNoMoreTreeNodes is queued right after it is added.
						Page.AddCommand(new CmdNoMoreTreeNodes
							(m_PROCESSMANAGER_TREE_ID,"CCAT_"+ nodeID.Substring(4)));
					}
					else
					{
						// For type 12 and state 5 the ID is PSC_12@PS5.
						string nodeKey = "PSC_"+ dApTypeKey.ToString() +
							"@PS"+ dProcStateKey.ToString();

						TreeNodeWeb TempNode = new TreeNodeWeb(nodeKey,"Conditions");
						TempNode.IconUrl = "none";
						Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, 
							nodeID, TempNode, true));
						Page.AddCommand(new CmdNoMoreTreeNodes
							(m_PROCESSMANAGER_TREE_ID,nodeKey));
					}
				}
				return objResult;
			}

			catch (Exception ex)
			{
				OpenErrorBox(ex);
				return objResult;
			}
		
		}


		/// <summary>
		/// This method adds a plan revies type(s) for predefined plan reviews
		/// that are associated with certain process states.
		/// The respective PlanReviewProcStateKey is appended
		/// to the planreview type's Tree node's @PS
		/// <param name="dApTypeKey">LicenseType Key</param>
		/// <param name="dProcStateKey">ProcessState Key</param>
		/// <param name="nodeID">Node ID of the specified LicenseType's node</param>
		/// <returns></returns>
		/// </summary>
		private Result AddPlanReviewCategoryNode(int dApTypeKey, int dProcStateKey, string nodeID)
		{
			Result objResult = Result.Success;
			try
			{
				// Without access code 5041 nothing is added and Success is returned.
				if (CurrentUser.HasAccess(5041))
				{
					if(dProcStateKey == 1)
					{
						// For parent CAF_12@AT the level node ID is PCAT_12@AT.
						TreeNodeWeb TempNode = new TreeNodeWeb("PCAT_"+ nodeID.Substring(4),"Reviews");
						TempNode.IconUrl = "none";
						Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, 
							nodeID, TempNode, true));
						Page.AddCommand(new CmdNoMoreTreeNodes
							(m_PROCESSMANAGER_TREE_ID,"PCAT_"+ nodeID.Substring(4)));
					}
					else
					{
						// This ID has no PS after the @. Type 12 and state 5 give PSR_12@5, while
						// the condition and inspection builders produce PSC_12@PS5 and PSI_12@PS5.
						string nodeKey = "PSR_"+ dApTypeKey.ToString() +"@"+ dProcStateKey.ToString();

						TreeNodeWeb TempNode = new TreeNodeWeb(nodeKey,"Reviews");
						TempNode.IconUrl = "none";
						Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, 
							nodeID, TempNode, true));
						Page.AddCommand(new CmdNoMoreTreeNodes
							(m_PROCESSMANAGER_TREE_ID,nodeKey));
					}
				}
				return objResult;
			}

			catch (Exception ex)
			{
				OpenErrorBox(ex);
				return objResult;
			}
		
		}


		/// <summary>
		/// This method adds an endorsement to an application per
		/// process state.
		/// @PS signifies prescribed nodes are for process states
		/// in which the endorsement will be applied.
		/// </summary>
		/// <param name="dApTypeKey">LicenseType Key</param>
		/// <param name="dProcStateKey">Process State Key</param>
		/// <param name="nodeID">Node ID of the specified LicenseType's node</param>
		/// <returns></returns>
		private Result AddEndorsementCategoryNode(int dApTypeKey, int dProcStateKey, string nodeID)
		{
			// There is no try block here, so exceptions from the loads below reach the caller. In
			// AddActivitiesFeesNode they end in that method's error box.
			Result objResult = Result.Success;
			// Without access code 7223 nothing is loaded or added.
			if (CurrentUser.HasAccess(7223))
			{
				//Load the license type
				ILicenseType objLicType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
				if (objLicType != null)
				{
					// Writes the key into the license type component held in CompList and reloads
					// it. After this call that component holds type dApTypeKey even when no node
					// is added.
					objLicType.LicenseTypeKey = dApTypeKey;
					objLicType.LoadByKey();
				}

				// Key 1 adds nothing here. The type-level Endorsement node is created directly by
				// AddActivitiesFeesNode instead.
				if(dProcStateKey > 1)
				{
					ILicenseProcessState objProcessState = (ILicenseProcessState)
					CompList.GetByID(m_LicenseProcessState);

					// The process state component in CompList is likewise repointed at
					// dProcStateKey and reloaded.
					objProcessState.ProcessStateKey = dProcStateKey;
					objProcessState.LoadByKey();
					
					// A node is added only for states whose IsUsedForEndorsement is false. For
					// type 12 and state 5 its ID is ESI_12@ES5.
					if (!objProcessState.IsUsedForEndorsement)
					{
						string nodeKey = "ESI_"+ dApTypeKey.ToString() +"@ES"+ dProcStateKey.ToString();
						TreeNodeWeb TempNode = new TreeNodeWeb(nodeKey,"Endorsements");
						TempNode.IconUrl = "none";
						Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, 
							nodeID, TempNode, true));
						Page.AddCommand(new CmdNoMoreTreeNodes
							(m_PROCESSMANAGER_TREE_ID,nodeKey));
					}
				}
			}

			return objResult;
		}



		/// <summary>
		/// This method adds an inspection type(s) for predefined inspections
		/// that are associated with certain process states.
		/// The respective InspectionProcStateKey is appended
		/// to the inspection type's Tree node's @PS
		/// </summary>
		/// <param name="dApTypeKey">LicenseType Key</param>
		/// <param name="dProcStateKey">Process State Key</param>
		/// <param name="nodeID">Node ID of the specified LicenseType's node</param>
		/// <returns></returns>
		private Result AddInspectionCategoryNode(int dApTypeKey, int dProcStateKey, string nodeID)
		{
			Result objResult = Result.Success;
			try
			{
				// Without access code 4971 nothing is added and Success is returned.
				if (CurrentUser.HasAccess(4971))
				{
					if(dProcStateKey == 1)
					{
						// For parent CAF_12@AT the level node ID is ICAT_12@AT.
						TreeNodeWeb TempNode = new TreeNodeWeb("ICAT_"+ nodeID.Substring(4),"Inspections");
						TempNode.IconUrl = "none";
						Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, 
							nodeID, TempNode, true));
						Page.AddCommand(new CmdNoMoreTreeNodes
							(m_PROCESSMANAGER_TREE_ID,"ICAT_"+ nodeID.Substring(4)));
					}
					else
					{
						// For type 12 and state 5 the ID is PSI_12@PS5.
						string nodeKey = "PSI_"+ dApTypeKey.ToString() +
							"@PS"+ dProcStateKey.ToString();

						TreeNodeWeb TempNode = new TreeNodeWeb(nodeKey,"Inspections");
						TempNode.IconUrl = "none";
						Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, 
							nodeID, TempNode, true));
						Page.AddCommand(new CmdNoMoreTreeNodes
							(m_PROCESSMANAGER_TREE_ID,nodeKey));
					}
				}
				return objResult;
			}

			catch (Exception ex)
			{
				OpenErrorBox(ex);
				return objResult;
			}
		}

		/// <summary>
		/// This method adds Plan Reviews, Inspections, Endorsements, Conditions,
		/// Fees, Constraints and Status Code child node to the prescribed
		/// Activities And Fees node.
		/// </summary>

		/// <param name="key">LicenseType Key</param>
		/// <param name="nodeID">Activities and Fees parent Node ID</param>
		/// <returns>Success</returns>
		private Result AddActivitiesFeesNode(int key, string nodeID)
		{
			Result objResult = Result.Success;
			try
			{
				//Create Endorsement Node
				TreeNodeWeb endorNode = new TreeNodeWeb("ECAT"+nodeID.Substring(4),"Endorsement");
				// The Endorsement node is a direct child of nodeID, not of Activities and Fees.
				// Its ID drops only four characters and adds no underscore: a parent such as
				// TYPE_12@AT gives ECAT_12@AT.
				endorNode.IconUrl = "none";
				Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, endorNode, true));
				Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, "ECAT"+nodeID.Substring(4)));

				//Create Activities & Fees node
				string actFeesNodeID = "CAF_" + nodeID.Substring(5);
				// This ID drops five characters instead: TYPE_12@AT gives CAF_12@AT. The category
				// builders below then cut that at four characters, giving ICAT_12@AT and the like.
				TreeNodeWeb actFees = new TreeNodeWeb(actFeesNodeID, "Activities and Fees");
				actFees.IconUrl = "none";

				Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, actFees, true));

				// Each builder runs only while objResult is still successful, so the first failure
				// skips all later ones. The key 1 passed to several of them selects their
				// license-type-level branch.
				if (objResult.IsSuccess)
				{
					objResult = AddInspectionCategoryNode(key, 1, actFeesNodeID);
				}

				if (objResult.IsSuccess)
				{
					objResult = AddInspectionScheduleNode(key, 1, actFeesNodeID);
				}
				
				if (objResult.IsSuccess)
				{
					objResult = AddPlanReviewCategoryNode(key, 1, actFeesNodeID);
				}

				if (objResult.IsSuccess)
				{
					objResult = AddEndorsementCategoryNode(key, 1, actFeesNodeID);
				}

				if (objResult.IsSuccess)
				{
					objResult = AddConditionCategoryNode(key, 1, actFeesNodeID);
				}

				if (objResult.IsSuccess)
				{
					// Fees and details take the ApplicationTypeNode parent kind instead of a
					// process-state key.
					objResult = AddFeesNode(key, actFeesNodeID,
						DetailsParentNodeType.ApplicationTypeNode);
				}

				if (objResult.IsSuccess)
				{
					objResult = AddConstraintsNode(key, 1, actFeesNodeID);
				}

				if (objResult.IsSuccess)
				{
					objResult = AddStatusCodeNode(key, actFeesNodeID);
				}

				if (objResult.IsSuccess)
				{
					objResult = AddDetailsGroupNode(key,				
						DetailsParentNodeType.ApplicationTypeNode,
						actFeesNodeID,false);
				}

				if (objResult.IsSuccess)
				{
					objResult = AddCodeViolationNode(key, 1, actFeesNodeID);
				}

				// Returns the last builder's result, or the first failure.
				return objResult;
			}
			catch (Exception ex)
			{
				// An exception, including one raised in AddEndorsementCategoryNode, is shown here
				// and the last stored result is returned.
				OpenErrorBox(ex);
				return objResult;
			}

		}

		/// <summary>
		/// This method adds milestone node to the LicenseType node.
		/// </summary>
		/// <param name="key">LicenseType Key</param>
		/// <param name="nodeID">LicenseType Node ID</param>
		/// <returns>Success</returns>
		private Result AddProcessStatesNode(int key,string nodeID)
		{
			Result objResult = Result.Success;
			try
			{
				// Without EditProcessStateAccessID neither the Milestones node nor its menu is
				// added, and Success is returned.
				if (CurrentUser.HasAccess(EditProcessStateAccessID))
				{
                    // The key is cut from between position 5 and the first @. TYPE_12@AT has its @
                    // at index 7, so two characters, 12, are taken and the node becomes IPS_12@PS.
                    // An ID with no @, or with an @ before index 5, makes Substring throw, which
                    // ends in the error box.
                    TreeNodeWeb processStateNode = new TreeNodeWeb("IPS_" + nodeID.Substring(5, nodeID.IndexOf("@") - 5) + "@PS", "Milestones");
                    processStateNode.IconUrl = "none";
					Page.AddCommand(new CmdAddTreeNode
						(m_PROCESSMANAGER_TREE_ID, nodeID, processStateNode, true));

					String strProcessStateNodeID = "IPS_" + nodeID.Substring(5, nodeID.IndexOf("@") - 5) + "@PS";

					// The collection is loaded only to learn whether the type has any milestones.
					// Its items are not turned into nodes here.
					ILicenseProcessStateCollection objProcessStates = (ILicenseProcessStateCollection)NewComponent("Welririx.CDR.BusinessLicense.LicenseProcessStateCollection");
					objProcessStates.LicenseType = key;
					objResult = objProcessStates.Load();

					// With no milestones the node gets no expand handle. Other failed loads add
					// neither that command nor an error message, and the load result is what the
					// method returns.
					if (objResult.IsNoDataFound)
					{
						Page.AddCommand(new CmdNoMoreTreeNodes
							(m_PROCESSMANAGER_TREE_ID,strProcessStateNodeID));

					}

					//Add the 'Create a Milestone' command
					MenuCommandCollection processStateCommands = new MenuCommandCollection();
					// The handler is given as the string OnCreateProcessState, not as a delegate
					// like the other menus in this file.
					processStateCommands.Add(new MenuCommand("Create a Milestone", "OnCreateProcessState"));
					// The menu is attached to the Milestones node by its ID, whether or not
					// milestones exist.
					CmdAddTreeContextMenuCommands cmdAddCommand = new CmdAddTreeContextMenuCommands(
						m_PROCESSMANAGER_TREE_ID, strProcessStateNodeID, true, processStateCommands);
 
					Page.AddCommand(cmdAddCommand);
				}
				return objResult;
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
				return objResult;
			}
		}
		#endregion

	}
}
