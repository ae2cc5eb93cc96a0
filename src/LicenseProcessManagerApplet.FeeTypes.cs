/*
 * Builds and maintains the fee schedule branch of a process manager tree and runs the add, edit,
 * save and delete steps for fee groups and fee types. Tree methods queue node commands through
 * Page.AddCommand, and each node carries context-menu entries gated by view access ids.
 * OnUpdateFeeType stores a fee type in CompList under m_FeeType, saves its key and the
 * "CurrentMode"/"CurrentPage" state, then opens a modal detail page. OnSaveFeeType reads that
 * instance back from CompList to validate it and close the modal, and UpdateFeeType reads it again
 * to write it in a named transaction and reload the cached license type's fee types.
 * OnDeleteFeeType checks where a fee type is used before deleting it and removing its access
 * group.
 */
using Welririx.Configuration.Business;
using Welririx.CDR;
using Welririx.Common.DataElements;
using Welririx.ConfigurationWizard.Business;
using Welririx.CDR.Common;
using Welririx.Core;
using Welririx.Core.UI.WebServices;
using Welririx.CDR.CDRCommonApplet;
using Welririx.Core.AccessControl;
using Welririx.Core.AdvancedSearch;
using Welririx.Core.AdvancedSearching.QueryObject;
using Welririx.Core.Business;
using Welririx.Core.Business.Pagination;
using Welririx.Core.DataProvider;
using Welririx.Core.Localisation;
using Welririx.Core.Utility;
using Welririx.Core.Utility.DataTypes;
using Welririx.Core.UI.Web.Helpers;
using System.Collections.Generic;
using System.Data;
using System;
using Welririx.UI.Web;
using Welririx.Core.AccessControl;
using Welririx.Configuration.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Controls.WebServices;
using Welririx.Core.Localisation;
using Welririx.Core.Business;
using Welririx.Core.UI.WebServices;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// Process manager for business license fee schedules.
	/// </summary>
	public partial class LicenseProcessManagerApplet : CDRCommonApplet.CDRProcessManagerAppletBase
	{
		/// <summary>
		/// Creates a branch for the Fee Group.
		/// </summary>
		/// <param name="strGroup">The group name.</param>
		/// <param name="sNodeId">The node ID.</param>
		private void AddFeeGroupTreeCommands(string strGroup, string sNodeId)
		{
			Result rResult = Result.Success;

			// The answer decides two things below: whether Rename is offered, and whether the new
			// group node is marked as having no more children.
			bool bHasFeeTypes = CheckFeeNodes(sNodeId);

			// The group node id is the incoming id with "@FS" appended, so "12" becomes "12@FS";
			// later calls use this id to address the group node.
			string strGroupNodeId = sNodeId +"@FS";
			TreeNodeWeb twNodeProcess = new TreeNodeWeb(strGroupNodeId, strGroup);
			MenuCommand mcProcess = null;

			mcProcess = new MenuCommand(CreateFeeGroupDisplayText, CreateFeeGroupHandler);
			mcProcess.ViewAccessId = CreateFeeGroupAccessID;
			twNodeProcess.ContextMenu.Add(mcProcess);

			mcProcess = new MenuCommand(OpenFeeGroupDisplayText, OpenFeeGroupHandler);
			mcProcess.ViewAccessId = OpenFeeGroupAccessID;
			twNodeProcess.ContextMenu.Add(mcProcess);

			mcProcess = new MenuCommand(DeleteFeeGroupDisplayText, DeleteFeeGroupHandler);
			mcProcess.ViewAccessId = DeleteFeeGroupAccessID;
			twNodeProcess.ContextMenu.Add(mcProcess);

			// A group with no fee types gets Rename and Create Fee Type. A group that has fee
			// types gets only Create Fee Type after the shared Create, Open and Delete entries, so
			// it cannot be renamed from this menu.
			if (!bHasFeeTypes)
			{
				mcProcess = new MenuCommand(RenameFeeGroupDisplayText, RenameFeeGroupHandler);
				mcProcess.ViewAccessId = RenameFeeGroupAccessID;
				twNodeProcess.ContextMenu.Add(mcProcess);

				mcProcess = new MenuCommand(CreateFeeTypeDisplayText, CreateFeeTypeHandler);
				mcProcess.ViewAccessId = CreateFeeTypeAccessID;
				twNodeProcess.ContextMenu.Add(mcProcess);
			}
			else
			{
				mcProcess = new MenuCommand(CreateFeeTypeDisplayText, CreateFeeTypeHandler);
				mcProcess.ViewAccessId = CreateFeeTypeAccessID;
				twNodeProcess.ContextMenu.Add(mcProcess);
	
			}

			twNodeProcess.IconUrl = "none";

			// The group node is attached under the fee schedules root node, not under sNodeId.
			rResult += Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, m_FEESCHEDULES_ID, twNodeProcess));

			// Only an empty group is flagged as having no more nodes; a group with fee types is
			// left expandable.
			if (!bHasFeeTypes)
			{
				Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, strGroupNodeId));
			}
		}
		/// <summary>
		/// Fee type nodes use the fee type key as their id and hang under the group node id given
		/// in strGroup. They offer only Edit and Delete and are always flagged as having no
		/// children.
		/// </summary>
		private void AddFeeTypeTreeCommands(string strGroup, string strFeeTypeDesc, int nFeeTypeKey )
		{
			string strNodeId = nFeeTypeKey.ToString();
			TreeNodeWeb twNodeProcess = new TreeNodeWeb(strNodeId, strFeeTypeDesc);
			MenuCommand mcProcess = null;

			mcProcess = new MenuCommand(EditFeeTypeDisplayText, EditFeeTypeHandler);
			mcProcess.ViewAccessId = EditFeeTypeAccessID;
			twNodeProcess.ContextMenu.Add(mcProcess);

			mcProcess = new MenuCommand(DeleteFeeTypeDisplayText, DeleteFeeTypeHandler);
			mcProcess.ViewAccessId = DeleteFeeTypeAccessID;
			twNodeProcess.ContextMenu.Add(mcProcess);

			twNodeProcess.IconUrl = "none";
			Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, strGroup, twNodeProcess));
			Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, strNodeId));

		}
		private Result GetFeeScheduleChildNodes(string strNodeId)
		{
			// Returns Success when component creation fails: that case only shows a message box,
			// and a thrown exception only opens an error box.
			Result rResult = Result.Success;

			try
			{

				// The node is reset first so its children can be sent to the tree again.
				Page.AddCommand(new CmdResetNode(m_PROCESSMANAGER_TREE_ID, strNodeId));
 
				IFeeTypeCollection ftc = (IFeeTypeCollection) NewComponent("Welririx.CDR.BusinessLicense.FeeTypeCollection", CurrentUser);
				if (ftc == null)
				{
					OpenMessageBox("Failed to create FeeTypeCollection component.");
				}
				else
				{
					System.Data.DataSet dsFeeTypes = null;

					// The application type id is the text between the first three characters and
					// the last "@"; for example, "ABC17@FS" gives "17". An id with no "@", or an
					// "@" before position 3, makes Substring throw, and the catch below reports
					// it.
					string strAppTypeId = strNodeId.Substring(3, strNodeId.LastIndexOf("@") - 3);
					IFeeGroup FeeGroupComponent = (IFeeGroup)NewComponent("Welririx.CDR.BusinessLicense.FeeGroup");

					if (FeeGroupComponent != null)
					{
 
						rResult = FeeGroupComponent.GetFeeGroupsByApplicationType(ref dsFeeTypes, strAppTypeId);

						// The explicit NoDataFound comparison keeps an empty lookup out of the row
						// loop even when IsSuccess holds.
						if (rResult.IsSuccess && rResult != Result.NoDataFound && dsFeeTypes != null)
						{
							// Column 0 holds the description and column 1 the group; DBNull cells
							// are skipped before the string casts.
							foreach (DataRow drRow in dsFeeTypes.Tables[0].Rows)
							{								
								if ((drRow[0] != DBNull.Value))
								{
									string strDescription = (string)drRow[0];
								}
								if ((drRow[1] != DBNull.Value))
								{
									string strGroup = (string)drRow[1];
								}

							}
						}
					}
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return rResult;
		}
		/// <summary>
		/// Looks for references to the fee type in three places in a fixed order: fees, fee status
		/// checks, then inspection types. It stops at the first place that has one. The returned
		/// Result reflects only the loads. An empty message means no reference was found, so
		/// callers must check the Result before trusting an empty message.
		/// </summary>
		private Result IsFeeTypeInUse(int TypeKey, int ProductFamily, out string message)
		{
			Result result = Result.Success;
			bool bIsInUse = false;
			string tableName = "";
			message = "";

			IFeeCollection FeeTypeFee = (Welririx.CDR.IFeeCollection)NewComponent("Welririx.CDR.FeeCollection");
			// ProductFamily narrows only this fee lookup; the two later checks filter by TypeKey
			// alone.
			result = FeeTypeFee.LoadByFeeType(TypeKey, ProductFamily);
            // The count is read whatever the load returned; a failed load with no rows moves on to
            // the result test below.
            if (FeeTypeFee.Count > 0)
			{
				tableName = LoadLocalString("Fees");
				bIsInUse = true;
			}
            // Each later check runs only while every load so far has succeeded and no reference
            // has been found.
            if (result.IsSuccess && !bIsInUse)
            {
                //***** check use of fee type as a member of the collection of check
                //***** entries on process state status checks tables
                IProcessStateFeeStatusCheckCollection cStatusChecks = NewComponent<IProcessStateFeeStatusCheckCollection>();
                cStatusChecks.FeeType = TypeKey;
                result = cStatusChecks.Load();
                if (cStatusChecks.Count > 0)
                {
                    tableName = LoadLocalString("FeeStatusChecks");
                    bIsInUse = true;
                }
            }

            if (result.IsSuccess && !bIsInUse)
            {
                //***** check use of fee type as a max insp. fee on any inspection type
                IInspectionTypeCollection inspections = NewComponent<IInspectionTypeCollection>();
                // The inspection types are filtered by the fee type key used as their maximum
                // inspection fee.
                inspections.MaximumInspectionFee = TypeKey;
                result = inspections.Load();
                if (inspections.Count > 0)
                {
                    tableName = LoadLocalString("InspectionTypes");
                    bIsInUse = true;
                }
            }

			// The message is built only after successful loads. tableName holds the localized name
			// of the place that blocked the delete.
			if (result.IsSuccess)
			{
				if (bIsInUse)
					message = LoadLocalString("CannotDeleteFeeTypeMessage", tableName);
			}

			return result;
		}

		/// <summary>
		/// Deletes an existing Fee Type.
		/// </summary>
		public Result OnDeleteFeeType()
		{
			// Handles only the first key in the grid's DeletedKeys; other keys are ignored.
			Result result = Result.Success;

			try
			{
				Welririx.UI.Web.Controls.GridState gsFeeTypes = (Welririx.UI.Web.Controls.GridState)GetControlValueContaining("gridFeeTypes");

				if ((gsFeeTypes != null) && (gsFeeTypes.DeletedKeys.Count > 0))
				{
					IFeeType ft = (IFeeType)NewComponent("Welririx.CDR.BusinessLicense.FeeType");
					if (ft != null)
					{
						ft.FeeTypeKey = (int)gsFeeTypes.DeletedKeys[0];

						result = ft.LoadByKey();
						if (result.IsSuccess && result != Result.NoDataFound)
						{
							string message = "";
							result = IsFeeTypeInUse(ft.FeeTypeKey, 6, out message);

							if (result.IsSuccess)
							{
								// An empty message means nothing references the fee type.
								// Otherwise the message is shown and the grid is refreshed from
								// its source.
								if (message.Length == 0)
								{
									// The license type code and the "code - description" text, for
									// example "F01 - Permit", are read before Delete. The code
									// after the delete needs them to build the access group path
									// and to look for duplicates.
									string sAppType = ft.LicenseType.LicenseType;
									string strFeeTypeDesc = string.Format("{0} - {1}", ft.FeeLibraryType.FeeCode, ft.FeeLibraryType.FeeDescription);
									//Three cases to be catered for:
									//  One fee type has been deleted for 
									//   a) license type not used anywhere else
									//   b) license type used in other fee types  
									//  Two fee types with same FeeLibraryType added for same license type
									
									ft.BeginTransaction();

									// The key is kept separately so the cached collections can be
									// matched after the delete.
									int FeeTypeIdToRemove = ft.FeeTypeKey;

									result = ft.Delete();

									// A failed Delete rolls back and refreshes the grid, and the
									// access group is left alone.
									if (result.IsSuccess)
									{
										ft.CommitTransaction();

										// The cached license type under m_AppTypeCompId drops the
										// deleted fee type. The loop breaks right after Remove so
										// enumeration does not go on over a changed collection.
										ILicenseType ltLicenseType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
										if (ltLicenseType != null)
										{
											foreach (IFeeType LicenseTypeFeeType in ltLicenseType.FeeTypes)
											{
												if (LicenseTypeFeeType.FeeTypeKey.CompareTo(FeeTypeIdToRemove) == 0)
												{
													ltLicenseType.FeeTypes.Remove(LicenseTypeFeeType);
													break;
												}
											}
										}

										// The access group path is keyed by the "code -
										// description" text, which several fee types on one
										// license type can share. The group is removed only when
										// no other fee type with a different key has the same
										// text. For example, of two "F01 - Permit" fee types,
										// deleting one keeps the group.
										bool bNoFeeType = true;
										foreach (IFeeType ftForSameApplictionType in ft.LicenseType.FeeTypes)
										{
											string sDescForSameLicenesType = string.Format("{0} - {1}", ftForSameApplictionType.FeeLibraryType.FeeCode, ftForSameApplictionType.FeeLibraryType.FeeDescription);
											if (sDescForSameLicenesType.CompareTo(strFeeTypeDesc) == 0 && ftForSameApplictionType.FeeTypeKey != FeeTypeIdToRemove)
											{
												bNoFeeType = false;
											}
										}
										if (bNoFeeType)
										{
											// With license type "Food" and text "F01 - Permit",
											// this gives "CDR/Business License/Application
											// Types/Food/Fee/F01 - Permit".
											string strAccessGroup = String.Format("CDR/Business License/Application Types/{0}/Fee/{1}", sAppType, strFeeTypeDesc);
											int id = CurrentUser.GetGroupId(strAccessGroup, ref result);
											// An id above 1 counts as a found group. Otherwise the
											// delete still stands and the user is told that no
											// access group was found. The result of the lookup or
											// of the group delete becomes the method's result.
											if (id > 1)
											{
												IAccessGroup ltLicenseTypeAccessGroup = (IAccessGroup)NewComponent("Welririx.Core.AccessControl.AccessGroup");
												result = ltLicenseTypeAccessGroup.DeleteAccessGrp(id);
											}
											else
											{
												string message1 = LoadLocalString("FeeTypeDeletedNoAccessGroupFound", ft.FeeCode, ft.FeeDescription);
												OpenMessageBox(message1);
											}
										}
									}
									else
									{
										ft.RollBackTransaction();
										gsFeeTypes.Refresh(true);
									}
								}
								else
								{
									OpenMessageBox(message);
									gsFeeTypes.Refresh(true);
								}
							}
						}
						else
						{
							string message = LoadLocalString("UnableToLoadFeeType");
							OpenMessageBox(message);
						}
					}
				}
			}
			catch (Exception exc)
			{
				OpenErrorBox(exc);
			}

			return result;
		}

		/// <summary>
		/// Updates an existing fee type. Opens the detail view applet.
		/// </summary>
		public Result OnUpdateFeeType(int FeeTypeKey)
		{
			Result result = Result.Success;
			int appTypeIdx = 0;
			// The key is saved so UpdateFeeType can restore it if the fee type instance lost it.
			this.SaveStateValue(m_FeeTypeKey, FeeTypeKey);
			Welririx.UI.Web.Controls.TreeSelectionState tssProcessTree = GetControlValue(m_PROCESSMANAGER_TREE_ID) as Welririx.UI.Web.Controls.TreeSelectionState;
			

			if (tssProcessTree != null)
			{
				string strNodeId = "";

				Welririx.UI.Web.Controls.GridState gsFeeTypes = (Welririx.UI.Web.Controls.GridState)GetControlValueContaining("gridFeeTypes");
				if (gsFeeTypes != null)
				{				
                    string sPrefix = ""; 
                    // The prefix comes from the grid's Bind text, tested in this order; IndexOf >
                    // 0 needs the word after position 0. A bind containing both "DepositFee" and
                    // "AdditionalDeposit" gets the initial deposit prefix.
                    if (gsFeeTypes.Bind.IndexOf("DepositFee") > 0)
				    {
					    sPrefix = m_INITIALDEPOSITPREFIX;
				    }
                    else if (gsFeeTypes.Bind.IndexOf("AtCost") > 0)
					{
						sPrefix = m_ATCOSTPREFIX;
					}
                    else if (gsFeeTypes.Bind.IndexOf("AdditionalDeposit") > 0)
                    {
                        sPrefix = m_ADDITIONALDEPOSITPREFIX;
                    }
                    else
				    {
					    sPrefix = m_REGULARPREFIX;
				    }

					bool bFeeNodeSelected = false;
					
                    // NodeTypeMatch reports whether the selected tree node is a fee node of this
                    // prefix. If it is not, the node id saved in the "FeeTypeNode" state value is
                    // used.
                    result = NodeTypeMatch(tssProcessTree, "gridFeeTypes", "gcProcess1", sPrefix, out bFeeNodeSelected);
				
                    if (result.IsSuccess)
					{
						if (bFeeNodeSelected)
						{
							strNodeId = tssProcessTree.ActionNodeId;
						}
						else if (GetStateValue("FeeTypeNode") != null)
						{
							strNodeId = GetStateValue("FeeTypeNode").ToString();
						}
						if (strNodeId.Length == 0)
						{
							// No usable node id means a failed result with code 21, and no window
							// opens.
							result += new Result(21L, ResultSeverity.Fail, "Invalid Node Selection");
						}
						else
						{
							// A new instance replaces any earlier one under m_FeeType, so
							// OnSaveFeeType and UpdateFeeType work on this fee type.
							IFeeType ft = (IFeeType)Welririx.Core.ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.FeeType", null, CurrentUser);
							CompList.RemoveByID(m_FeeType);
							CompList.Add(ft, m_FeeType);

							try
							{
								if (ft != null)
								{
									ft.FeeTypeKey = FeeTypeKey;
									result = ft.LoadByKey();

									// The license type is created and cached the first time, so
									// later steps can rely on the m_AppTypeCompId entry.
									ILicenseType ltLicenseType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
									if (ltLicenseType == null)
									{
	                                    ltLicenseType = (ILicenseType)NewComponent(ApplicationTypeMoniker);
										CompList.Add(ltLicenseType, m_AppTypeCompId);
									}

	                                this.SaveStateValue("PROCESSSTATE", "Fees");

	                                // Process state nodes, which end in "PROCESSSTATE", carry the
	                                // license type key after "*"; other nodes carry it after the
	                                // first "_". In both cases the key ends at the first "@". For
	                                // example, "R_42@X" gives start 2 and length 2, which is "42".
	                                if (strNodeId.EndsWith("PROCESSSTATE"))
	                                {
	                                    appTypeIdx = strNodeId.IndexOf("*") + 1;
	                                }
	                                else
	                                {
	                                    appTypeIdx = strNodeId.IndexOf("_") + 1;
	                                }

	                                // A non-numeric segment throws FormatException, which the
	                                // catch below reports after rolling back.
	                                ltLicenseType.LicenseTypeKey = Int32.Parse(strNodeId.Substring(appTypeIdx, strNodeId.IndexOf("@") - appTypeIdx));
									
									if (result.IsSuccess && result != Result.NoDataFound)
									{

	                                    // IsMileStone tells UpdateFeeType whether to filter the
	                                    // reloaded fee types by process state.
	                                    if (strNodeId.EndsWith("PROCESSSTATE"))
	                                    {
	                                        IsMileStone = true; 

	                                    }
	                                    else
	                                    {
	                                        IsMileStone = false; 
	                                    }


										// The prefix picks the detail page and its window size.
										// "CurrentMode" is set to "Update" so OnSaveFeeType takes
										// the update path.
										if (strNodeId.StartsWith(m_ATCOSTPREFIX))
										{
											this.SaveStateValue("CurrentPage", "LicenseFeeAtCost.aspx");
											this.SaveStateValue("CurrentMode", "Update");
											result = OpenModalWindow(PagePath + "/LicenseFeeAtCost.aspx", 560, 496, "At Cost Fee Type");
										}

										if (strNodeId.StartsWith(m_ADDITIONALDEPOSITPREFIX))
										{
											this.SaveStateValue("CurrentPage", "LicenseFeeAdditionalDeposit.aspx");
											this.SaveStateValue("CurrentMode", "Update");
											result = OpenModalWindow(PagePath + "/LicenseFeeAdditionalDeposit.aspx", 590, 406, "Additional Deposit Fee Type");
										}

										if (strNodeId.StartsWith(m_INITIALDEPOSITPREFIX))
										{
											this.SaveStateValue("CurrentPage", "LicenseFeeInitialDeposit.aspx");
											this.SaveStateValue("CurrentMode", "Update");
											result = OpenModalWindow(PagePath + "/LicenseFeeInitialDeposit.aspx", 590, 436, "Initial Deposit Fee Type");
										}

										if (strNodeId.StartsWith(m_REGULARPREFIX))
										{
	                                        if (strNodeId.EndsWith("PROCESSSTATE"))
	                                        {
	                                            this.SaveStateValue("CurrentPage", "LicenseFeeStandard.aspx");
	                                            this.SaveStateValue("CurrentMode", "Update");
	                                            result = OpenModalWindow(PagePath + "/LicenseFeeStandard.aspx", 590, 386, "Fee Type");
	                                            
	                                        }
	                                        else
	                                        {
	                                            this.SaveStateValue("CurrentPage", "LicenseFeeStandard.aspx");
	                                            this.SaveStateValue("CurrentMode", "Update");
	                                            result = OpenModalWindow(PagePath + "/LicenseFeeStandard.aspx", 590, 386, "Fee Type");
	    
	                                        }
											
										}
										
									}
									else
	                                {
	                                    OpenMessageBox("Failed to load the selected fee type");
	                                }
								}
							}
							catch (Exception exc)
							{
								result += ft.RollBackTransaction();
								OpenErrorBox(exc);
							}
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Validates the fee type from the detail view and closes it to save or update.
		/// </summary>
		public Result OnSaveFeeType()
		{
			Result result = Result.Success;
			bool founExist = false;
			int appId = 1;

			try
			{
				IFeeType ft = (IFeeType)CompList.GetByID(m_FeeType);

				if (ft != null)
				{
					// Only a present but blank formula box clears the condition; a null value
					// leaves it unchanged.
					string strCondtionType = (string)GetControlValueContaining("ebConditionFormula");
					if (strCondtionType != null && strCondtionType.Trim().Length == 0)
					{
						//need to clear the condition.
						ft.AddOnConditionFormula.Clear();
					}
					appId = ft.LicenseType.LicenseTypeKey;
					Result rResult = Result.Success;
					// The product family is set before LoadByID so the library type is looked up
					// in business licensing.
					ft.FeeLibraryType.CDRProductFamily = CDRProductFamily.CDRBusinessLicensing;
					rResult = ft.FeeLibraryType.LoadByID();
					if (rResult.IsSuccess && (!rResult.IsNoDataFound))
					{
						// The fee type is accepted only when its library type loads and its fee
						// class equals the class GetFeeTypeClass returns. Otherwise a validation
						// message is attached to the fee code box and the modal stays open.
						CDR.ApplicationFeeType feeTypeClass = GetFeeTypeClass();
						if (feeTypeClass == ft.FeeLibraryType.FeeClass)
						{
							founExist = true;
						}

					}
					if (!founExist)
					{
						string errorMessage = LoadLocalString("InvalidFeeLibraryTypeMsg", typeof(LicenseProcessManagerApplet));
						SetValidationMessage(GetDecoratedName("ebFeeCode"), errorMessage);
					}

					// Each milestone or process state reference with a non-blank code is tied to
					// the fee type's license type and then loaded by that code.
					if (ft.AddOnProcessState.Code.Trim() != "")
					{
						ft.AddOnProcessState.LicenseType.LicenseTypeKey = appId;
						ft.AddOnProcessState.LoadByID();
					}
					if (ft.AdditionalDepositMilestone.Code.Trim() != "")
					{
						ft.AdditionalDepositMilestone.LicenseType.LicenseTypeKey = appId;
						ft.AdditionalDepositMilestone.LoadByID();
					}
					if (ft.PayFeeMilestone.Code.Trim() != "")
					{
						ft.PayFeeMilestone.LicenseType.LicenseTypeKey = appId;
						ft.PayFeeMilestone.LoadByID();
					}
					if (ft.InitialDepositFeeLibraryType.FeeDescription.Trim() != "")
					{
						ft.InitialDepositFeeLibraryType.LoadByID();
					}


				}

				// ValidatePageControls runs only when the library type check passed. A null fee
				// type leaves founExist false, so nothing closes and Success is returned.
				if (founExist && ValidatePageControls()) // Validate Fee type.
				{
					string currentMode = (string)GetStateValue("CurrentMode");
					if (currentMode == "Update")
					{
						return CloseModalView("UpdateFeeType");
					}
					else
					{
						string feeDescription = (string)GetControlValue("ebFeeDescription");
						feeDescription = feeDescription.Trim();

						string strProcessState = (string)GetControlValue("ebProcessState");
						strProcessState = strProcessState.Trim();

						// In add mode, a fee type that already exists with the same license type,
						// process state code and library fee type key blocks the save and keeps
						// the modal open.
						IFeeType FeeTypeExist = (IFeeType)Welririx.Core.ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.FeeType", null, CurrentUser);
						if (FeeTypeExist != null)
						{
                                FeeTypeExist.LicenseType.LicenseTypeKey = appId;
                                FeeTypeExist.AddOnProcessState.Code = strProcessState;
                                FeeTypeExist.AddOnProcessState.LicenseType.LicenseTypeKey = appId;
                                FeeTypeExist.FeeLibraryType.FeeTypeKey = ft.FeeLibraryType.FeeTypeKey;
                                result = FeeTypeExist.LoadByID();
                                if (result.IsSuccess && (result != Result.NoDataFound))
                                {
                                    OpenMessageBox("Fee Type " + feeDescription + " already exists.");
                                    return result;
                                }

                        }
                    }

                    result = CloseModalView("SaveFeeType");
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return result;
		}

		/// <summary>
		/// Saves changes.
		/// </summary>
		public Result OnSaveFeeGroup()
		{
			// Update mode closes straight away. Add mode first rejects a group code that already
			// loads, after trimming it.
			Result result = Result.Success;

			try
			{

                string currentMode = (string)GetStateValue("CurrentMode");
                if (currentMode == "Update")
                {
                    return CloseModalView("UpdateFeeGroup");
                }
                else
                {
                    string feeGroup = (string)GetControlValue("ebFeeGroup");
                    feeGroup = feeGroup.Trim();

                    IFeeGroup FeeGroupExist = (IFeeGroup)Welririx.Core.ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.FeeGroup", null, CurrentUser);
                    if (FeeGroupExist != null)
                    {
                        FeeGroupExist.Code = feeGroup;
                        result = FeeGroupExist.LoadByID();
                        if (result.IsSuccess && (result != Result.NoDataFound))
                        {
                            OpenMessageBox("Fee Group " + feeGroup + " already exists.");
                            return result;
                        }

                    }
                    
                    result = CloseModalView("SaveFeeGroup");
                }
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}

			return result;
		}

		/// <summary>
		/// Updates an existing fee type. Called from FeeType Applet.
		/// </summary>
		public Result UpdateFeeType()
		{
			Result result = Result.Success;

			try
			{
				IFeeType ft = (IFeeType)CompList.GetByID(m_FeeType);

				if (ft != null)
				{
					// A key of 1 or less is replaced by the key OnUpdateFeeType saved. If that
					// state value is missing, ToString throws and the error box opens.
					if (ft.FeeTypeKey <= 1 )
					{
                        ft.FeeTypeKey = int.Parse(this.GetStateValue(m_FeeTypeKey).ToString());
                    }
					// Condition formula needs to be cleared when empty.
					if (ft.AddOnConditionFormula.HandlerDisplayName.Length == 0 || ft.AddOnConditionFormula.HandlerDisplayName.CompareTo(" ") == 0)
					{
						// We did not need to load the condition when nothing is selected, as we clear it.
						ft.AddOnConditionFormula.Clear();
					}
					// A blank process state is cleared. Otherwise its license type is loaded first
					// so the process state loads within that license type.
					if (ft.AddOnProcessState.Code.Length == 0 || ft.AddOnProcessState.Code.CompareTo(" ") == 0)
					{
						ft.AddOnProcessState.Clear();
					}
					else if (ft.AddOnProcessState.Code.Length > 0)
					{
						ft.AddOnProcessState.LicenseType.LicenseTypeKey = ft.LicenseType.LicenseTypeKey;
						ft.AddOnProcessState.LicenseType.LoadByKey();
						ft.AddOnProcessState.Load();
					}

					ft.ProcessCollectionsRecursively = true;

					// The transaction name "UpdateFeeType" is reused for commit and rollback, so
					// the three calls must keep the same text.
					ft.BeginTransaction("UpdateFeeType");
					// The access group is renamed inside the same transaction before Update. A
					// failure there rolls back without writing the fee type.
					result += UpdateFeeTypeAccessGroup(ref ft); // Update Access group name with fee type description if changed at the same time

					if (result.IsSuccess)
					{
						result += ft.Update();
				
						if (result.IsSuccess)
						{
							result += ft.CommitTransaction("UpdateFeeType");

							if (result.IsSuccess)
							{
								// The cached license type must exist, or the exception reaches the
								// error box after the commit. Its fee types are reloaded by
								// license type key, and for milestone nodes also by process state
								// key, before the grid refreshes.
								ILicenseType ltLicenseType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
								ltLicenseType.FeeTypes.Clear();
								ltLicenseType.FeeTypes.LicenseType = ft.LicenseType.LicenseTypeKey;
								if (IsMileStone)
								{
									ltLicenseType.FeeTypes.AddOnProcessState = ft.AddOnProcessState.ProcessStateKey;
								}
								result += ltLicenseType.FeeTypes.Load();

								Welririx.UI.Web.Controls.GridState gsFeeTypes = (Welririx.UI.Web.Controls.GridState)GetControlValueContaining("gridFeeTypes");

								if (gsFeeTypes != null)
								{
									gsFeeTypes.Refresh(true);
								}
							}
						}
						else
						{
							ft.RollBackTransaction("UpdateFeeType");
							OpenMessageBox("Failed to update the fee type");
						}
					}
					else
					{
						ft.RollBackTransaction("UpdateFeeType");
						OpenMessageBox("Failed to update the fee type");
					}
				}

				// Set back to the tree page on success or failure; only an exception skips this.
				this.SaveStateValue("CurrentPage", "LicenseFeeScheduleTree.aspx");

			}
			catch (Exception exc)
			{
				OpenErrorBox(exc);
			}

			return result;
		}
       
        /// <summary>
        /// Swaps the node sNodeId for a new node with the same id, the new text and Edit/Delete
        /// entries. The no-more-nodes command targets the id built from nFeeTypeKey, the same form
        /// AddFeeTypeTreeCommands gives fee type nodes.
        /// </summary>
        private void ReplaceNodeFeeTypeTreeCommands(string sNodeId, string strGroup, string strFeeTypeDesc, int nFeeTypeKey)
        {

            string strFeeTypeNodeId = nFeeTypeKey.ToString();
            TreeNodeWeb twNodeProcess = new TreeNodeWeb(sNodeId, strFeeTypeDesc);
            twNodeProcess.IconUrl = "none";
            MenuCommand mcProcess = null;

            mcProcess = new MenuCommand(EditFeeTypeDisplayText, EditFeeTypeHandler);
            mcProcess.ViewAccessId = EditFeeTypeAccessID;
            twNodeProcess.ContextMenu.Add(mcProcess);

            mcProcess = new MenuCommand(DeleteFeeTypeDisplayText, DeleteFeeTypeHandler);
            mcProcess.ViewAccessId = DeleteFeeTypeAccessID;
            twNodeProcess.ContextMenu.Add(mcProcess);

            Page.AddCommand(new CmdTreeReplaceNode(m_PROCESSMANAGER_TREE_ID, sNodeId, twNodeProcess));
            Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, strFeeTypeNodeId));

        }

    }
}
