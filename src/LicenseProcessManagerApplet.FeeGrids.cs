/*
 * Handles the fee and endorsement parts of the license process manager. It covers tree handlers
 * that add or edit endorsement types, callbacks that refresh grids after child applets close,
 * builders that add the four fee-category nodes to the tree, and loaders that turn a selected fee
 * node back into a license type and swap in the matching grid view. The methods share state
 * through the component list, saved state values and the session. The component list holds the
 * license type, the endorsement type and the endorsement collection under fixed IDs. Tree node IDs
 * carry the keys: the Add...Node methods encode process state and license type into a child ID,
 * and the Load...FeeGrid methods later parse that ID back, so the two formats must stay in step.
 */
using System;
using System.Collections;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Collections;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.CDR.CDRCommonApplet;

namespace Welririx.CDR.BusinessLicense
{
	public partial class LicenseProcessManagerApplet : CDRCommonApplet.CDRProcessManagerAppletBase
	{
		/// <summary>
		/// This event will remove the access group from the Access Group Collection
		/// when deleting an Application Details Type from the Grid. 
		/// </summary>
		public Result OnDeleteApplicationDetailType(params object[] obj)
		{
			Result rlt = Result.Success;
			GridState state = (GridState) GetControlValueContaining("gridApplicationDetails");
			if (state != null) 
			{
				// Both components are created fresh each time; if either cannot be created,
				// nothing is deleted and Success is returned.
				ILicenseDetailType applicationDetailType = (ILicenseDetailType) NewComponent(ApplDetailTypeMoniker);
				IAccessGroup accessGrp = (IAccessGroup) NewComponent("Welririx.Core.AccessControl.AccessGroup");
				if (applicationDetailType != null && accessGrp != null) 
				{
					// Only the first deleted key is used, so the access group of the first deleted
					// row alone is removed. The record is loaded here so its access group key can
					// be read before the grid rows are deleted.
					applicationDetailType.PrimaryKey = state.DeletedKeys[0];
					applicationDetailType.LoadByKey();

					int accessGroupKey = applicationDetailType.AccessItem.AccessGroup.AccessGroupKey;
							
					// The access group is deleted only when the grid row deletion succeeds. The
					// method returns the failing result from whichever step fails.
					rlt = DeleteGridRows(state, m_APPLICATIONDETAILTYPECOLLECTION_ID);
					if (rlt.IsSuccess) 
					{
						rlt = accessGrp.DeleteAccessGrp(accessGroupKey);
					}
				}
			}
			return rlt;
		}

		
		//event after a detail type is saved to update the review grid with new data.
		public Result UpdateReviewDetailsGrid(params object[] val) 
		{
			Result rlt = Result.Success;
			// If the review grid is not on the page, nothing is refreshed and Success is still
			// returned.
			GridState reviewDetailsState = this.FindGridState("gridReviewDetails");
			if (reviewDetailsState != null) 
			{
				reviewDetailsState.Refresh(true);
			}
			return rlt;
		}
        
		/// <summary>
		/// Reads the selected tree node and branches on its ID. An ID starting with ECAT_ opens the
		/// endorsement child applet in Add mode. Any other ID is read as a process-state node and
		/// opens the endorsement page in a modal window instead. Exceptions, including parse
		/// failures from a malformed ID, are shown in an error box, and the method returns whatever
		/// result it had reached.
		/// </summary>
		public Result OnAddEndorsementType()
		{
			Result rlt = Result.Success;
			try
			{
				// With no tree selection the handler returns Success without acting; only the
				// first selected node ID is examined below.
				TreeSelectionState state = this.GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
            
				if (state == null) 
				{
					return rlt;
				}
                
				// The license type is shared through the component list under m_AppTypeCompId. It
				// is created and registered on first use so that later handlers find the same
				// instance.
				ILicenseType appType = (ILicenseType)this.CompList.GetByID(LicenseProcessManagerApplet.m_AppTypeCompId);
				if (appType == null) 
				{
					appType = (ILicenseType)this.NewComponent(ApplicationTypeMoniker);
					this.CompList.Add(appType, m_AppTypeCompId);
				}

				if (state.SelectedNodeIds[0].StartsWith("ECAT_")) 
				{
                    // The license type key is the text between the five-character ECAT_ prefix and
                    // the first '@'; for example, ECAT_42@... gives 42. With no '@', the length
                    // passed to Substring is negative, it throws, and the catch shows the error.
                    appType.LicenseTypeKey = int.Parse(state.SelectedNodeIds[0].Substring(5, state.SelectedNodeIds[0].IndexOf("@")-5));

					//Create the endorsement and store it in the component list.
					IEndorsementType endorType = (IEndorsementType)this.NewComponent("Welririx.CDR.BusinessLicense.EndorsementType");
					// Any earlier endorsement under the same ID is removed first, so the list
					// holds only this new, empty one.
					this.CompList.RemoveByID(LicenseProcessManagerApplet.m_EndorTypeCompId);
					this.CompList.Add(endorType,LicenseProcessManagerApplet.m_EndorTypeCompId);
					endorType.LicenseType.LicenseTypeKey =  int.Parse(state.SelectedNodeIds[0].Substring(5, state.SelectedNodeIds[0].IndexOf("@")-5));
					this.SaveStateValue("PROCESSSTATE", "Endorsement");
					this.SaveStateValue("CurrentPage","LicenseEndorsementType.ascx");
					this.SaveStateValue("CurrentMode","Add");
				
					//Call the EndorsementTypeApplet to show the UI to enter endorsement information.
					ArrayList arrList = new ArrayList();
					arrList.Add(appType);
					arrList.Add(endorType);
					arrList.Add("Add");
					arrList.Add(1);
					arrList.Add(false);
					rlt = this.CallChildApplet(EndorsementAppletMoniker, new EventDelegate(this.UpdateEndorsementGrid),arrList);
				}
				else
				{
					// Other IDs are parsed as three prefix characters, then the process state up
					// to '*', then the license type up to '@'. For example, a three-character
					// prefix followed by 12*34@... gives process state 12 and license type 34.
					int processState = int.Parse(state.SelectedNodeIds[0].Substring(3, state.SelectedNodeIds[0].IndexOf("*")-3 ));
					int pos = state.SelectedNodeIds[0].IndexOf("*");
					pos++;
					int licenseTypeKey = int.Parse(state.SelectedNodeIds[0].Substring(pos, state.SelectedNodeIds[0].IndexOf("@")-pos));
					appType.LicenseTypeKey = licenseTypeKey;
					// The endorsement collection is filtered by both license type and add-on
					// process state before it is loaded.
					appType.EndorsementTypes.LicenseType = licenseTypeKey;				
					appType.EndorsementTypes.AddOnProcessState = processState;
					rlt = appType.EndorsementTypes.Load();

					// The endorsement in the component list is reused if present; otherwise a new
					// one is created without being registered. Clear then wipes any values left
					// from an earlier selection.
					IEndorsementType endorType = (IEndorsementType)this.CompList.GetByID(LicenseProcessManagerApplet.m_EndorTypeCompId);
					if (endorType == null) 
					{
						endorType = (IEndorsementType)this.NewComponent("Welririx.CDR.BusinessLicense.EndorsementType");
					}
					endorType.Clear();
					endorType.AddOnProcessState.ProcessStateKey = processState;
					endorType.LicenseType.LicenseTypeKey = licenseTypeKey;
					// The modal window opens only if the process state loads; otherwise that
					// failed result is returned.
					rlt = endorType.AddOnProcessState.LoadByKey();
					if (rlt.IsSuccess) 
					{
						this.SaveStateValue("PROCESSSTATE", "Endorsement");
						this.SaveStateValue("CurrentPage","LicenseEndorsementType.ascx");
						this.SaveStateValue("CurrentMode","Add");
						rlt = this.OpenModalWindow(this.PagePath + "/" + "LicenseEndorsementType.ascx",800,681,"Fee Type");
					}
				}
			}
			catch(Exception ex)
			{
				OpenErrorBox(ex);
			}

			return rlt;
		}


		/// <summary>
		/// Finds the endorsement with the given key in the collection held under
		/// m_EndorTypeCollCompId and opens the endorsement child applet in Update mode. It passes
		/// that endorsement's own process state key and the add-on flag false. CurrentMode is saved
		/// as Update before the lookup, even when no match is found; in that case nothing opens and
		/// Success is returned.
		/// </summary>
		public Result OnEditEndorsementType(int key)
		{
			Result rlt = Result.Success;
			bool blnSuccess = false;

			this.SaveStateValue("CurrentMode","Update");
			//Get the current application type.
			ILicenseType appType = (ILicenseType)this.CompList.GetByID(LicenseProcessManagerApplet.m_AppTypeCompId);
			if (appType != null) 
			{
				// The license type is reloaded before it is handed to the child applet; if it is
				// not in the component list, null is passed in its place.
				appType.Load();
			}
			//Find the appropriate Endorsement Type object.
			IEndorsementTypeCollection endorSetups = (IEndorsementTypeCollection)this.CompList.GetByID(LicenseProcessManagerApplet.m_EndorTypeCollCompId);
			IEndorsementType selEndorSetup = null;
			// The endorsement collection must already be registered under m_EndorTypeCollCompId.
			// The loop stops at the first endorsement whose key matches.
			foreach (IEndorsementType endorSetup in endorSetups) 
			{
				if (endorSetup.EndorsementTypeKey == key) 
				{
					selEndorSetup = endorSetup;
					blnSuccess = true;
					break;
				}
			}
			
			if (blnSuccess) 
			{
				ArrayList arrList = new ArrayList();
				arrList.Add(appType);
				arrList.Add(selEndorSetup);
				arrList.Add("Update");
				arrList.Add(selEndorSetup.AddOnProcessState.ProcessStateKey);
				arrList.Add(false);
				rlt = this.CallChildApplet(EndorsementAppletMoniker, new EventDelegate(this.UpdateEndorsementGrid),arrList);
			}
			return rlt;
		}

		/// <summary>
		/// Add-on counterpart of OnAddEndorsementType. It accepts only ESI_ nodes, takes the
		/// license type and process state from the node ID, registers a fresh endorsement and opens
		/// the child applet with the add-on flag true. Any other node ID shows a message box
		/// instead, and exceptions are shown in an error box.
		/// </summary>
		public Result OnAddEndorsementTypeAddOn()
		{
			Result rlt = Result.Success;
			try
			{
				TreeSelectionState state = this.GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
            
				if (state == null) 
				{
					return rlt;
				}
                
				ILicenseType appType = (ILicenseType)this.CompList.GetByID(LicenseProcessManagerApplet.m_AppTypeCompId);
				if (appType == null) 
				{
					appType = (ILicenseType)this.NewComponent(ApplicationTypeMoniker);
					this.CompList.Add(appType, m_AppTypeCompId);
				}

				if (state.SelectedNodeIds[0].StartsWith("ESI_")) 
				{
                    // Both keys default to 1 when the ID has no '@'. Otherwise the license type
                    // key lies between the four-character ESI_ prefix and '@', and the process
                    // state is everything from three characters past '@'. For example, ESI_5@xy9
                    // gives 5 and 9, skipping the two characters right after '@'.
                    int pos = state.SelectedNodeIds[0].IndexOf("@");
                    int appTypeKey = 1;
                    int processState = 1;
                    if (pos > -1)
                    {
                        appTypeKey = int.Parse(state.SelectedNodeIds[0].Substring(4, pos - 4));
                        processState = int.Parse(state.SelectedNodeIds[0].Substring(pos + 3));
                    }
					appType.LicenseTypeKey = appTypeKey;

					//Create the endorsement and store it in the component list.
					IEndorsementType endorType = (IEndorsementType)this.NewComponent("Welririx.CDR.BusinessLicense.EndorsementType");
					this.CompList.RemoveByID(LicenseProcessManagerApplet.m_EndorTypeCompId);
					this.CompList.Add(endorType,LicenseProcessManagerApplet.m_EndorTypeCompId);
					endorType.LicenseType.LicenseTypeKey =  appTypeKey;
					this.SaveStateValue("PROCESSSTATE", "Endorsement");
					// This path records the add-on page in CurrentPage rather than
					// LicenseEndorsementType.ascx.
					this.SaveStateValue("CurrentPage","LicenseEndorsementTypeAddOn.ascx");
					this.SaveStateValue("CurrentMode","Add");
				
					//Call the EndorsementTypeApplet to show the UI to enter endorsement information.
					ArrayList arrList = new ArrayList();
					arrList.Add(appType);
					arrList.Add(endorType);
					arrList.Add("Add");
					arrList.Add(processState);
					arrList.Add(true);
					rlt = this.CallChildApplet(EndorsementAppletMoniker, new EventDelegate(this.UpdateEndorsementGrid),arrList);
				}
				else
				{
					OpenMessageBox("Unable to open add dialog for Endorsements.");
				}
			}
			catch(Exception ex)
			{
				OpenErrorBox(ex);
			}
			return rlt;
		}

		/// <summary>
		/// Same as OnEditEndorsementType, except that the add-on flag passed to the child applet is
		/// true.
		/// </summary>
		public Result OnEditEndorsementTypeAddOn(int key)
		{
			Result rlt = Result.Success;
			bool blnSuccess = false;

			this.SaveStateValue("CurrentMode","Update");
			//Get the current application type.
			ILicenseType appType = (ILicenseType)this.CompList.GetByID(LicenseProcessManagerApplet.m_AppTypeCompId);
			if (appType != null) 
			{
				appType.Load();
			}
			//Find the appropriate Endorsement Type object.
			IEndorsementTypeCollection endorSetups = (IEndorsementTypeCollection)this.CompList.GetByID(LicenseProcessManagerApplet.m_EndorTypeCollCompId);
			IEndorsementType selEndorSetup = null;
			foreach (IEndorsementType endorSetup in endorSetups) 
			{
				if (endorSetup.EndorsementTypeKey == key) 
				{
					selEndorSetup = endorSetup;
					blnSuccess = true;
					break;
				}
			}
			
			if (blnSuccess) 
			{
				ArrayList arrList = new ArrayList();
				arrList.Add(appType);
				arrList.Add(selEndorSetup);
				arrList.Add("Update");
				arrList.Add(selEndorSetup.AddOnProcessState.ProcessStateKey);
				arrList.Add(true);
				rlt = this.CallChildApplet(EndorsementAppletMoniker, new EventDelegate(this.UpdateEndorsementGrid),arrList);
			}
			return rlt;
		}

		/// <summary>
		/// Serves as the callback for every endorsement child applet call in this class. It reloads
		/// the shared endorsement collection, then refreshes the grid so it shows the saved
		/// changes. Nothing happens when either the grid or the collection is missing.
		/// </summary>
		public Result UpdateEndorsementGrid(params object[] val) 
		{
			Result rlt = Result.Success;
			GridState state = FindGridState("gridEndorsementTypes");
			if (state != null) 
			{
				IEndorsementTypeCollection endorSetups = (IEndorsementTypeCollection)this.CompList.GetByID(LicenseProcessManagerApplet.m_EndorTypeCollCompId);
				if (endorSetups != null) 
				{
					// Load must come before Refresh so the grid redraws from the reloaded
					// collection rather than stale data.
					endorSetups.Load();
					state.Refresh(true);
				}
			}
			return rlt;
		}

		/// <summary>
		/// Writes the key selected in a popup grid into the control whose ID OnCaseStatusCodePopup
		/// stored in the session under SessionPopupSource. It acts only when that session entry
		/// exists and the first argument is a GridState with a selected key; otherwise it does
		/// nothing.
		/// </summary>
		public Result OnCaseStatusCodePopupClosed(params object[] val)
		{
			Result rs = Result.Success;
			if (val != null && this.VContext.Session[SessionPopupSource] != null 
				&& val.Length > 0 && val[0] is GridState)
			{
				GridState state = val[0] as GridState;
				if (state.SelectedKey != null)
				{
					this.SetControlValue((string)this.VContext.Session[SessionPopupSource], state.SelectedKey.ToString());
				}
			}
			return rs;
		}

		/// <summary>
		/// Stores the ID of the triggering control in the session before opening the case status
		/// code popup applet, so a close handler can write the selection back to that control. The
		/// close callback passed here is OnFeeInspectionReviewPopupClose.
		/// </summary>
		public Result OnCaseStatusCodePopup()
		{
			Result rs = Result.Success;
			this.VContext.Session[SessionPopupSource] = this.VContext.SourceID;

			rs = CallChildApplet("Welririx.CDR.CodeEnforcement.CaseStatusCodePopupApplet", new EventDelegate(this.OnFeeInspectionReviewPopupClose),
				new object[]{true, -1});
			return rs;
		}

        /// <summary>
        /// Swaps the value and quantity sub-views to match their two drop-downs, each picking
        /// independently between a calculation-ID view and a decimal-value view. Any other
        /// selection leaves that sub-view unchanged. If either control value is missing, neither
        /// view is swapped.
        /// </summary>
        public Result OnAdditionalDepositQtyValueSwap()
        {
            Result rslt = Result.Success;
            string value = (string)GetControlValueContaining("ddbFeeValue");
            string qty = (string)GetControlValueContaining("ddbFeeQty");
            if (value != null && qty != null)
            {
                if (value == "ValCalculationID")
                {
                    this.SwapView("uccValueSwap", this.PagePath + "/" + "LicenseFeeSetupValueCalcID.ascx");
                }
                if (value == "ValDecimalValue")
                {
                    this.SwapView("uccValueSwap", this.PagePath + "/" + "LicenseFeeSetupValue.ascx");
                }
                if (qty == "QtyCalculationID")
                {
                    this.SwapView("uccQtySwap", this.PagePath + "/" + "LicenseFeeSetupQtyCalcID.ascx");
                }
                if (qty == "QtyDecimalValue")
                {
                    this.SwapView("uccQtySwap", this.PagePath + "/" + "LicenseFeeSetupQty.ascx");
                }
            }
            return rslt;
        }

        
        /// <summary>
        /// Adds an initial-deposit child under the given tree node, but only for users with
        /// EditFeeTypeAccessID. The child ID reuses the parent's keys with this category's prefix
        /// so that LoadInitialDepositFeeGrid can parse them back. Exceptions show an error box, and
        /// the returned result is Success in every case.
        /// </summary>
        private Result AddInitialDepositNode(int parentNodeKey, DetailsParentNodeType parentNodeType, string parentNodeID)
        {
            Result rslt = Result.Success;
            try
            {
                if (CurrentUser.HasAccess(EditFeeTypeAccessID))
                {
                    string nodeid = null;

                    if (parentNodeType == DetailsParentNodeType.ProcessStateNode)
                    {
                        // A process-state parent ID is three prefix characters, the process state
                        // up to '*', then the license type up to '@'. For example, a parent ID
                        // containing 12*34@ yields a child ID made of this prefix, 12*34 and the
                        // process state suffix.
                        int processstate = int.Parse( parentNodeID.Substring(3, parentNodeID.IndexOf("*")-3 ));
                        int pos = parentNodeID.IndexOf("*");
                        pos++;
                        int licensetype = int.Parse(parentNodeID.Substring(pos, parentNodeID.IndexOf("@")-pos));
                        nodeid = m_INITIALDEPOSITPREFIX + processstate.ToString() + "*" + licensetype.ToString() + m_ProcessStateNodeSuffix;
                    }
                    else if (parentNodeType == LicenseProcessManagerApplet.DetailsParentNodeType.ApplicationTypeNode)
                    {
                        // For an application-type parent the child ID is prefix, key and suffix,
                        // and the parent ID itself is not parsed.
                        nodeid = LicenseProcessManagerApplet.m_INITIALDEPOSITPREFIX + parentNodeKey.ToString() + LicenseProcessManagerApplet.m_ApplicationTypeNodeSuffix;
                    }

                    // If the parent type matches neither branch, nodeid is still null when the
                    // node is built and added.
                    TreeNodeWeb treeNode = new TreeNodeWeb(nodeid, m_InitialDeposit);
                    treeNode.IconUrl = "none";

                    Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, parentNodeID, treeNode, false));
                    // CmdNoMoreTreeNodes is sent for the new node's ID right after it is added, so
                    // it is added as a leaf.
                    Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, nodeid));
                }
            }
            catch(Exception ex)
            {
                OpenErrorBox(ex);
            }
            return rslt;
        }
       
        /// <summary>
        /// Same pattern as AddInitialDepositNode, with the additional-deposit prefix and label;
        /// LoadAdditionalDepositFeeGrid parses the IDs it builds.
        /// </summary>
        private Result AddAdditionalDepositNode(int parentNodeKey, DetailsParentNodeType parentNodeType, string parentNodeID)
        {
            Result rslt = Result.Success;
            try
            {
                if (CurrentUser.HasAccess(EditFeeTypeAccessID))
                {
                    string nodeid = null;

                    if (parentNodeType == DetailsParentNodeType.ProcessStateNode)
                    {
                        int processstate = int.Parse(parentNodeID.Substring(3, parentNodeID.IndexOf("*") - 3));
                        int pos = parentNodeID.IndexOf("*");
                        pos++;
                        int licensetype = int.Parse(parentNodeID.Substring(pos, parentNodeID.IndexOf("@") - pos));
                        nodeid = m_ADDITIONALDEPOSITPREFIX + processstate.ToString() + "*" + licensetype.ToString() + m_ProcessStateNodeSuffix;
                    }
                    else if (parentNodeType == LicenseProcessManagerApplet.DetailsParentNodeType.ApplicationTypeNode)
                    {
                        nodeid = LicenseProcessManagerApplet.m_ADDITIONALDEPOSITPREFIX + parentNodeKey.ToString() + LicenseProcessManagerApplet.m_ApplicationTypeNodeSuffix;
                    }

                    TreeNodeWeb treeNode = new TreeNodeWeb(nodeid, m_AdditionalDeposit);
                    treeNode.IconUrl = "none";

                    Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, parentNodeID, treeNode, false));
                    Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, nodeid));
                }
            }
            catch(Exception ex)
            {
                OpenErrorBox(ex);
            }
            return rslt;
        }

        
        /// <summary>
        /// Same pattern for at-cost fee nodes; LoadAtCostFeeGrid parses the IDs built here.
        /// </summary>
        private Result AddAtCostNode(int parentNodeKey, DetailsParentNodeType parentNodeType, string parentNodeID)
        {
            Result rslt = Result.Success;
            try
            {
                if (CurrentUser.HasAccess(EditFeeTypeAccessID))
                {
                    string nodeid = null;

                    if (parentNodeType == DetailsParentNodeType.ProcessStateNode)
                    {
                        int processstate = int.Parse(parentNodeID.Substring(3, parentNodeID.IndexOf("*") - 3));
                        int pos = parentNodeID.IndexOf("*");
                        pos++;
                        int licensetype = int.Parse(parentNodeID.Substring(pos, parentNodeID.IndexOf("@") - pos));
                        nodeid = m_ATCOSTPREFIX + processstate.ToString() + "*" + licensetype.ToString() + m_ProcessStateNodeSuffix;
                    }
                    else if (parentNodeType == DetailsParentNodeType.ApplicationTypeNode)
                    {
                        nodeid =  m_ATCOSTPREFIX + parentNodeKey.ToString() + m_ApplicationTypeNodeSuffix;
                    }

                    TreeNodeWeb treeNode = new TreeNodeWeb(nodeid, m_AtCost);
                    treeNode.IconUrl = "none";

                    Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, parentNodeID, treeNode, false));
                    Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, nodeid));
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return rslt;
        }
        
        /// <summary>
        /// Same pattern for regular fee nodes; LoadRegularFeeGrid parses the IDs built here.
        /// </summary>
        private Result AddRegularNode(int parentNodeKey, DetailsParentNodeType parentNodeType, string parentNodeID)
        {
            Result rslt = Result.Success;
            try
            {
                if (CurrentUser.HasAccess(EditFeeTypeAccessID))
                {
                    string nodeid = null;
                    
                    if (parentNodeType == LicenseProcessManagerApplet.DetailsParentNodeType.ProcessStateNode)
                    {
                        int processstate = int.Parse(parentNodeID.Substring(3, parentNodeID.IndexOf("*") - 3));
                        int pos = parentNodeID.IndexOf("*");
                        pos++;
                        int licensetype = int.Parse(parentNodeID.Substring(pos, parentNodeID.IndexOf("@") - pos));
                        nodeid = LicenseProcessManagerApplet.m_REGULARPREFIX + processstate.ToString() + "*" + licensetype.ToString() + m_ProcessStateNodeSuffix;
                    }
                    else if (parentNodeType == DetailsParentNodeType.ApplicationTypeNode)
                    {
                        nodeid = LicenseProcessManagerApplet.m_REGULARPREFIX + parentNodeKey.ToString() + LicenseProcessManagerApplet.m_ApplicationTypeNodeSuffix;
                    }

                    TreeNodeWeb treeNode = new TreeNodeWeb(nodeid, m_Regular);
                    treeNode.IconUrl = "none";

                    Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, parentNodeID, treeNode, false));
                    Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, nodeid));
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return rslt;
        }

     
        /// <summary>
        /// Turns a selected initial-deposit node back into keys, loads the shared license type and
        /// its fee types, and swaps the uccTypes view to the matching grid. bHandled ends true on
        /// every path, including when the license type is not in the component list, when the
        /// suffix matches neither form and when an exception is shown.
        /// </summary>
        private void LoadInitialDepositFeeGrid(string nodeID, out bool bHandled)
        {
            try
            {
                ILicenseType oLicenseType = null;
                oLicenseType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
                if (oLicenseType != null)
                {
                    // Clear runs before the keys are set so that values from a previously selected
                    // node do not carry over.
                    oLicenseType.Clear();
                    if (nodeID.EndsWith(m_ApplicationTypeNodeSuffix))
                    {
                        // The key lies between the prefix and the suffix. For example, with a
                        // three-character prefix and a two-character suffix, an eight-character ID
                        // gives the three characters starting at index 3.
                        int treeTypeKey = int.Parse(nodeID.Substring(m_INITIALDEPOSITPREFIX.Length, nodeID.Length - m_INITIALDEPOSITPREFIX.Length - m_ApplicationTypeNodeSuffix.Length));
                        oLicenseType.LicenseTypeKey = treeTypeKey;
                        oLicenseType.LoadByKey();
                        oLicenseType.FeeTypes.Load();
                        CmdSwapView cmdView;
                        SwapView("uccTypes", this.PagePath + "/" + "LicenseInitialDepositTypesGrid.ascx", out cmdView);
                        bHandled = true;
                    }
                    else if (nodeID.EndsWith(m_ProcessStateNodeSuffix))
                    {
                        // Here the process state runs from the end of the prefix to '*', and the
                        // license type from after '*' to '@', matching the ID that
                        // AddInitialDepositNode builds.
                        int processstate = int.Parse(nodeID.Substring(m_INITIALDEPOSITPREFIX.Length, nodeID.IndexOf("*") - m_INITIALDEPOSITPREFIX.Length));
                        int pos = nodeID.IndexOf("*");
                        pos++;
                        int licensetype = int.Parse(nodeID.Substring(pos, nodeID.IndexOf("@") - pos));
                        oLicenseType.LicenseTypeKey = licensetype;
                        oLicenseType.Load();
                        // Only this branch sets AddOnProcessState before loading fee types, so the
                        // milestone grid lists the fee types for that process state.
                        oLicenseType.FeeTypes.AddOnProcessState = processstate;
                        oLicenseType.FeeTypes.Load();
                        CmdSwapView cmdView;
                        SwapView("uccTypes", this.PagePath + "/" + "LicenseInitialDepositTypesGridMileStone.ascx", out cmdView);
                        bHandled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            bHandled = true;
        }

        
        /// <summary>
        /// Same as LoadInitialDepositFeeGrid, using the additional-deposit prefix and grid views;
        /// bHandled likewise always ends true.
        /// </summary>
        private void LoadAdditionalDepositFeeGrid(string nodeID, out bool bHandled)
        {
            try
            {
                ILicenseType oLicenseType = null;
                oLicenseType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
                if (oLicenseType != null)
                {
                    oLicenseType.Clear();
                    if (nodeID.EndsWith(m_ApplicationTypeNodeSuffix))
                    {
                        int treeTypeKey = int.Parse(nodeID.Substring(m_ADDITIONALDEPOSITPREFIX.Length, nodeID.Length - m_ADDITIONALDEPOSITPREFIX.Length - m_ApplicationTypeNodeSuffix.Length));
                        oLicenseType.LicenseTypeKey = treeTypeKey;
                        oLicenseType.LoadByKey();
                        oLicenseType.FeeTypes.Load();
                        CmdSwapView cmdView;
                        SwapView("uccTypes", this.PagePath + "/" + "LicenseAdditionalDepositFeeTypeGrid.ascx", out cmdView);
                        bHandled = true;
                    }
                    else if (nodeID.EndsWith(m_ProcessStateNodeSuffix))
                    {
                        int processstate = int.Parse(nodeID.Substring(m_ADDITIONALDEPOSITPREFIX.Length, nodeID.IndexOf("*") - m_ADDITIONALDEPOSITPREFIX.Length));
                        int pos = nodeID.IndexOf("*");
                        pos++;
                        int licensetype = int.Parse(nodeID.Substring(pos, nodeID.IndexOf("@") - pos));
                        oLicenseType.LicenseTypeKey = licensetype;
                        oLicenseType.Load();
                        oLicenseType.FeeTypes.AddOnProcessState = processstate;
                        oLicenseType.FeeTypes.Load();
                        CmdSwapView cmdView;
                        SwapView("uccTypes", this.PagePath + "/" + "LicenseAdditionalDepositFeeTypeGridMileStone.ascx", out cmdView);
                        bHandled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            bHandled = true;
        }

        
        /// <summary>
        /// Same as LoadInitialDepositFeeGrid, using the at-cost prefix and grid views; bHandled
        /// likewise always ends true.
        /// </summary>
        private void LoadAtCostFeeGrid(string nodeID, out bool bHandled)
        {
            try
            {
                ILicenseType oLicenseType = null;
                oLicenseType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
                if (oLicenseType != null)
                {
                    oLicenseType.Clear();
                    if (nodeID.EndsWith(m_ApplicationTypeNodeSuffix))
                    {
                        int treeTypeKey = int.Parse(nodeID.Substring(m_ATCOSTPREFIX.Length, nodeID.Length - m_ATCOSTPREFIX.Length - m_ApplicationTypeNodeSuffix.Length));
                        oLicenseType.LicenseTypeKey = treeTypeKey;
                        oLicenseType.LoadByKey();
                        oLicenseType.FeeTypes.Load();
                        CmdSwapView cmdView;
                        SwapView("uccTypes", this.PagePath + "/" + "LicenseAtCostFeeTypeGrid.ascx", out cmdView);
                        bHandled = true;
                    }
                    else if (nodeID.EndsWith(m_ProcessStateNodeSuffix))
                    {
                        int processstate = int.Parse(nodeID.Substring(m_ATCOSTPREFIX.Length, nodeID.IndexOf("*") - m_ATCOSTPREFIX.Length));
                        int pos = nodeID.IndexOf("*");
                        pos++;
                        int licensetype = int.Parse(nodeID.Substring(pos, nodeID.IndexOf("@") - pos));
                        oLicenseType.LicenseTypeKey = licensetype;
                        oLicenseType.Load();
                        oLicenseType.FeeTypes.AddOnProcessState = processstate;
                        oLicenseType.FeeTypes.Load();
                        CmdSwapView cmdView;
                        SwapView("uccTypes", this.PagePath + "/" + "LicenseAtCostFeeTypeGridMileStone.ascx", out cmdView);
                        bHandled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            bHandled = true;
        }

        
        /// <summary>
        /// Same as LoadInitialDepositFeeGrid, using the regular prefix and grid views; bHandled
        /// likewise always ends true.
        /// </summary>
        private void LoadRegularFeeGrid(string nodeID, out bool bHandled)
        {
            try
            {
                ILicenseType oLicenseType = null;
                oLicenseType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
                if (oLicenseType != null)
                {
                    oLicenseType.Clear();
                    if (nodeID.EndsWith(m_ApplicationTypeNodeSuffix))
                    {
                        int treeTypeKey = int.Parse(nodeID.Substring(m_REGULARPREFIX.Length, nodeID.Length - m_REGULARPREFIX.Length - m_ApplicationTypeNodeSuffix.Length));
                        oLicenseType.LicenseTypeKey = treeTypeKey;
                        oLicenseType.LoadByKey();
                        oLicenseType.FeeTypes.Load();
                        CmdSwapView cmdView;
                        SwapView("uccTypes", this.PagePath + "/" + "LicenseRegularFeeTypeGrid.ascx", out cmdView);
                        bHandled = true;
                    }
                    else if (nodeID.EndsWith(m_ProcessStateNodeSuffix))
                    {
                        int processstate = int.Parse(nodeID.Substring(m_REGULARPREFIX.Length, nodeID.IndexOf("*") - m_REGULARPREFIX.Length));
                        int pos = nodeID.IndexOf("*");
                        pos++;
                        int licensetype = int.Parse(nodeID.Substring(pos, nodeID.IndexOf("@") - pos));
                        oLicenseType.LicenseTypeKey = licensetype;
                        oLicenseType.Load();
                        oLicenseType.FeeTypes.AddOnProcessState = processstate;
                        oLicenseType.FeeTypes.Load();
                        CmdSwapView cmdView;
                        SwapView("uccTypes", this.PagePath + "/" + "LicenseRegularFeeTypeGridMileStone.ascx", out cmdView);
                        bHandled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            bHandled = true;
        }
        
        /// <summary>
        /// Scans the posted control values for the first key ending in ddMinBalance and swaps the
        /// uccMinBal view to the quantity or formula control by its value. The loop stops at that
        /// first match whatever its value, so any other value leaves the view unchanged.
        /// </summary>
        public void OnFeeMinBalanceSelect()
        {
            // required to swap formula/value ddbs for ddbMinBal
            string strKey = null;
            string strValue = null;
            IDictionaryEnumerator dic = this.VContext.ControlValues.GetEnumerator();
            if (dic != null)
            {
                while (dic.MoveNext() == true)
                {
                    strKey = dic.Key.ToString();

                    if (strKey.EndsWith("ddMinBalance") == true)
                    {
                        strValue = dic.Value.ToString();
                        if (strValue.CompareTo("QtyDecimalValue") == 0)
                        {
                            this.SwapView("uccMinBal", PagePath + "/LicenseFeeInitialValueMinBalanceQty.ascx");
                            break;
                        }
                        else if (strValue.CompareTo("QtyCalculationID") == 0)
                        {

                            this.SwapView("uccMinBal", PagePath + "/LicenseFeeInitialValueMinBalanceFormula.ascx");
                            break;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs DisableAddOn and adds its result into the one returned. The delinquency exempt
        /// checkbox is shown only when the CDR Billing server license has been purchased. The
        /// checkbox is looked up on the page cast to LicenseFeeInitialDeposit, and if it is not
        /// found it keeps the visibility the page gave it.
        /// </summary>
        private Result InitialLoadInitialDepositFeeSetup(bool bAddOn)
        {
            Result rslt = Result.Success;

            rslt += DisableAddOn();

            if (this.CurrentUser.HasPurchasedServerLicense("CDR Billing"))
            {
                LicenseFeeInitialDeposit page = this.Page as LicenseFeeInitialDeposit;
                CheckBox cb = (CheckBox)page.FindControl("cbDelinquencyExempt");
                if (cb != null)
                {
                    cb.Visible = true;
                }
            }
            return rslt;
        }

        /// <summary>
        /// Same as InitialLoadInitialDepositFeeSetup, but the checkbox is looked up on the
        /// LicenseFeeAdditionalDeposit page.
        /// </summary>
        private Result InitialLoadAdditionalFeeSetup(bool bAddOn)
        {
            Result rslt = Result.Success;

            rslt += DisableAddOn();
            
            if (this.CurrentUser.HasPurchasedServerLicense("CDR Billing"))
            {
                LicenseFeeAdditionalDeposit page = this.Page as LicenseFeeAdditionalDeposit;
                CheckBox cb = (CheckBox)page.FindControl("cbDelinquencyExempt");
                if (cb != null)
                {
                    cb.Visible = true;
                }
            }
            return rslt;
        }
       }
}
