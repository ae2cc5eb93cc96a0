/*
 * Builds the milestone (process state) branch of the process-manager tree and handles the popups,
 * views and modal windows reached from it. The tree is never changed directly: each method queues
 * page commands such as CmdAddTreeNode, CmdNoMoreTreeNodes, CmdResetNode and CmdTreeDeleteNode
 * against m_PROCESSMANAGER_TREE_ID. Node IDs carry keys inside prefixed text such as "PS@12",
 * "PSAPTYPE_PS@12" and "PSSTACHK_12", and later handlers parse those keys back out of the ID. One
 * process-state component is shared through CompList under m_LicenseProcessState; the load, create
 * and edit handlers clear it or create it before use, then set a key and load it. Search handlers
 * record the calling control in session under SessionPopupSource so that a close callback can
 * write the chosen key back into that control.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Common;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.SearchControl;

namespace Welririx.CDR.BusinessLicense
{
    public partial class LicenseProcessManagerApplet :
        CDRCommonApplet.CDRProcessManagerAppletBase
    {
        /// <summary>
        /// Raised when the user presses the search button on the StatusCode control.
        /// </summary>
        /// <returns></returns>
        [EventHandler("StatusCode", "onsearch", typeof(Welririx.UI.Web.SearchControl.SearchControlEventArgs))]
        public Result OnStatusCodePopup()
        {
            // Starts as success, so when a new component is created nothing can block the popup
            // apart from a null component.
            Result result = Result.Success;

            // Records which control raised the search, so the value picked in the popup can be
            // sent back to that control.
            VContext.Session[SessionPopupSource] = VContext.SourceID;

            // Reuses the StatusCode component cached in CompList, so repeated searches share one
            // instance.
            IStatusCode oCode = (IStatusCode) CompList.GetByID("StatusCode"); 
            // When nothing is cached, a new component is created and registered under
            // "StatusCode". When one is cached, it is cleared so values from an earlier search do
            // not carry over.
            if (oCode == null)
            {
                oCode = (IStatusCode) NewComponent("Welririx.CDR.BusinessLicense.StatusCode");
                CompList.Add(oCode, "StatusCode");
            }
            else
            {
                result = oCode.Clear();
            }
            // oCode is still null if NewComponent returned null, and the result then stays
            // success. The popup opens only when a component exists and any clear it needed has
            // succeeded.
            if (oCode != null && result.IsSuccess)
            {
                // Opens the system search bound to the StatusCode.Code field, with
                // StatusCodePopupClosed registered as the callback for when it closes.
                result = SystemPopupSearch("Welririx.CDR.BusinessLicense.StatusCode",
                                           "StatusCode.Code", new EventDelegate(StatusCodePopupClosed));
            }
            return result;
        }
		/// <summary>
		/// Raised when the user presses the search button on the Rule_ProcessState control.
		/// </summary>
		/// <returns></returns>
		[EventHandler("Rule_ProcessState", "onsearch", typeof(Welririx.UI.Web.SearchControl.SearchControlEventArgs))]
		public Result OnRuleStatusSearch()
		{
			       // Returns success and opens nothing when the shared process-state component is
			       // not in CompList.
			       Result result = Result.Success;
			        ILicenseProcessState oPS = (ILicenseProcessState) CompList.GetByID(m_LicenseProcessState); 
			if(oPS != null)
			{
				//force load
				if (oPS.IsLoaded == false)
				    oPS.LoadByKey();
				// The source control is stored just before the child applet opens.
				// OnRuleStatusSearchClose reads this entry and then removes it.
				VContext.Session[SessionPopupSource] = VContext.SourceID;
				// The license type key of the process state is passed as the child applet's
				// argument. This is why the component is loaded first whenever IsLoaded is false.
				result = CallChildApplet(
					"Welririx.CDR.BusinessLicense.LicenseStatusCodePopupApplet",
					new EventDelegate(OnRuleStatusSearchClose), true, oPS.LicenseType.LicenseTypeKey);
			}
			return result;
		}
		/// <summary>
		/// Method used to return a child applet's result to the parent.
		/// </summary>
		/// <param name="info"></param>
		/// <returns></returns>
		public Result OnRuleStatusSearchClose(params object [] info)
		{
			// Acts only when the first callback argument is a GridState and a source control was
			// recorded. Null or empty info, any other payload, or a missing session entry all
			// return success and change nothing.
			if (info != null && info.Length > 0 && info[0] is GridState && VContext.Session[SessionPopupSource] != null)
			{
				// The session value is cast straight to string, so the entry must hold the source
				// ID stored by the handler that opened the popup.
				string sourceControl = (string)VContext.Session[SessionPopupSource];
				// The session entry is removed before the value is set, so a later close cannot
				// reuse a stale source control.
				VContext.Session.Remove(SessionPopupSource);
				// State is non-null here because of the type check above.
				GridState state = info[0] as GridState;
				// A null SelectedKey leaves the control unchanged and returns success. Otherwise
				// the key is converted with Converter.CastToString and the result of setting the
				// control is returned.
				if (state.SelectedKey != null)
					return SetControlValue(sourceControl, Converter.CastToString(state.SelectedKey));
			}
			// Returned for every path that did not set a control value.
			return Result.Success;
		}

        #region Tree building methods
        /// <summary>
        /// Adds the Process State node with its sub nodes
        /// </summary>
        /// <param name="oPS"></param>
        /// <param name="sNodeId"></param>
        private string AddProcessStateCommands(ILicenseProcessState oPS, string sNodeId)
        {
            Result result = Result.Success;

            // The node ID is "PS@" followed by the key, so key 12 gives "PS@12".
            // PopulateProcessStateNode, OnEditProcessState and OnDeleteProcessState all read the
            // key back from the text after the '@'.
            string nodeID = "PS@" + oPS.ProcessStateKey.ToString();
            TreeNodeWeb oNode = new TreeNodeWeb(nodeID, oPS.Code);

            // One MenuCommand variable is reused. Each Add call receives the new instance created
            // just before it, so the edit and delete entries stay separate objects.
            MenuCommand menuCommand = null;
            menuCommand = new MenuCommand(EditProcessStateDisplayText, EditProcessStateHandler);
            // Each menu entry gets its own access ID next to its display text and handler.
            menuCommand.ViewAccessId = EditProcessStateAccessID;
            oNode.ContextMenu.Add(menuCommand);

            // The delete entry is added after the edit entry, which fixes their order in the
            // context menu.
            menuCommand = new MenuCommand(DeleteProcessStateDisplayText, DeleteProcessStateHandler);
            menuCommand.ViewAccessId = DeleteProcessStateAccessID;
            oNode.ContextMenu.Add(menuCommand);

            if (oPS.IsUsedForEndorsement)
            {
                oNode.IconUrl = "page";
            }
            else
            {
                oNode.IconUrl = "page";
            }
            // The node is attached under sNodeId through a queued page command. The method returns
            // the new node ID rather than a Result, so callers can refer to the node.
            result += this.Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, sNodeId, oNode));
            return nodeID;
        }
        /// <summary>
        /// Populates Process State node from a NodeID
        /// </summary>
        /// <param name="strNodeId"></param>
        /// <returns></returns>
        private Result PopulateProcessStateNode(string strNodeId)
        {
            // An empty strNodeId skips everything and returns success with no child nodes added.
            Result result = Result.Success;

            if (strNodeId.Length > 0)
            {
                // Strips the "PS@" prefix, so "PS@12" gives 12. int.Parse throws when the rest is
                // not numeric, and this method has no try block to catch it.
                int iPSKey = int.Parse(strNodeId.Substring("PS@".Length, (strNodeId.Length - "PS@".Length)));
                // Uses a fresh component rather than the shared m_LicenseProcessState one, so
                // expanding a node does not disturb the state the edit handlers rely on.
                ILicenseProcessState oPS = (ILicenseProcessState) NewComponent(ProcessStateMoniker);
                if (oPS != null)
                {
                    oPS.ProcessStateKey = iPSKey;
                    result = oPS.LoadByKey();
                    if (result.IsSuccess)
                    {
                        // Child nodes are queued in this fixed order under the process-state node.
                        // Every call gets the license type key from the loaded state.
                        AddInspectionCategoryNode(oPS.LicenseType.LicenseTypeKey, oPS.ProcessStateKey, strNodeId);
                        AddInspectionScheduleNode(oPS.LicenseType.LicenseTypeKey, oPS.ProcessStateKey, strNodeId);
                        AddPlanReviewCategoryNode(oPS.LicenseType.LicenseTypeKey, oPS.ProcessStateKey , strNodeId);
                        AddEndorsementCategoryNode(oPS.LicenseType.LicenseTypeKey, oPS.ProcessStateKey, strNodeId);
                        AddConditionCategoryNode(oPS.LicenseType.LicenseTypeKey, oPS.ProcessStateKey, strNodeId);
                        AddFeesNode(oPS.LicenseType.LicenseTypeKey, strNodeId, DetailsParentNodeType.ProcessStateNode);
                        // Process states used for endorsement get no Constraints node. The same
                        // flag goes to AddDetailsGroupNode, which then leaves out Application
                        // Details for them.
                        if (!oPS.IsUsedForEndorsement)
                        {
                            AddConstraintsNode(oPS.LicenseType.LicenseTypeKey, oPS.ProcessStateKey, strNodeId); 
                        }
                        // Details nodes built here use the process-state key with the
                        // process-state suffix, so they do not clash with Details nodes under
                        // application types that share the same key.
                        AddDetailsGroupNode(oPS.ProcessStateKey, DetailsParentNodeType.ProcessStateNode, strNodeId, oPS.IsUsedForEndorsement);
                        AddStatusChecksNode(oPS.ProcessStateKey, strNodeId);
                        // The Application Types node ID is built from strNodeId, for example
                        // "PSAPTYPE_PS@12". LoadApplicationTypesForProcessState parses that form.
                        AddApplicationTypesNode(strNodeId);
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Populates the Process States for the selected License Type
        /// </summary>
        /// <param name="strNodeId"></param>
        /// <returns></returns>
        private Result PopulateProcessStates(string strNodeId)
        {
            Result result = Result.Success;

            try
            {
                // The reset command is queued before any child node, so it comes ahead of them in
                // the page's command list.
                this.Page.AddCommand(new CmdResetNode(m_PROCESSMANAGER_TREE_ID, strNodeId));
                ILicenseProcessStateCollection PSCol = (ILicenseProcessStateCollection) NewComponent("Welririx.CDR.BusinessLicense.LicenseProcessStateCollection", CurrentUser);
                // If the collection cannot be created, a message is shown and success is returned.
                if (PSCol == null)
                {
                    OpenMessageBox("Failed to create LicenseProcessStateCollection component.");
                    return result;
                }

                // Skips the first four characters and reads the digits up to the first '@' as the
                // license type key. For example, four prefix characters followed by "37@..." give
                // 37.
                PSCol.LicenseType = int.Parse(strNodeId.Substring(4, (strNodeId.IndexOf("@") - 4)));
                // Sorting by DisplayOrder ascending makes the nodes get queued in display order.
                PSCol.SetOrderBy("DisplayOrder", OrderByDirection.Ascend);
                result = PSCol.Load();
                // A failed load or NoDataFound returns at once, leaving the node reset with no
                // children.
                if ((!result.IsSuccess) || (result == Result.NoDataFound))
                {
                    return result;
                }
                foreach (ILicenseProcessState LicPSItem in PSCol)
                {
                    // Each item is loaded on its own, and an item that fails to load is skipped
                    // while the rest are still added. The result returned reflects the last item's
                    // load.
                    result = LicPSItem.Load();
                    if (result.IsSuccess)
                    {
                        AddProcessStateCommands(LicPSItem, strNodeId);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a parse failure on the node ID, is shown in an error
                // box, and the last result is returned.
                OpenErrorBox(ex);
            }
            return result;
        }
        /// <summary>
        /// Adds the "Application Type" node
        /// </summary>
        /// <param name="sNodeId"></param>
        /// <returns></returns>
        private Result AddApplicationTypesNode(string sNodeId)
        {
            // Exceptions are reported and the method still returns success.
            Result result = Result.Success;

            try
            {
                // The ID is "PSAPTYPE_" plus the parent ID, and the display text is "License
                // Types".
                TreeNodeWeb oNode = new TreeNodeWeb("PSAPTYPE_" + sNodeId, "License Types");
                oNode.IconUrl = "page";
                this.Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, sNodeId, oNode));
                // A no-more-nodes command is queued for the same ID right after the add.
                this.Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, "PSAPTYPE_" + sNodeId));
                return result;
            }
            catch (Exception theException)
            {
                OpenErrorBox(theException);
                return result;
            }
        }
        /// <summary>
        /// Loads the types for the selected Process State
        /// </summary>
        /// <param name="sProcessState"></param>
        /// <param name="bHandled"></param>
        /// <returns></returns>
        private Result LoadApplicationTypesForProcessState(string sProcessState, out bool bHandled)
        {
            // Every path is reported as handled, including IDs that yield no key.
            Result result = Result.Success;
            bHandled = true;

            // Clears the shared component, or creates and registers it, so the swapped-in view and
            // later handlers share the process state loaded here.
            ILicenseProcessState oPS = (ILicenseProcessState) CompList.GetByID(m_LicenseProcessState);
            if (oPS != null)
            {
                oPS.Clear();
            }
            else
            {
                oPS = (ILicenseProcessState) ServerApplication.NewComponent(ProcessStateMoniker, null, this.CurrentUser);
                CompList.Add(oPS, m_LicenseProcessState);
            }

            if (oPS != null)
            {
                // Starts at 1, and only a parsed key other than 1 leads to a load and a view swap.
                // An ID without the "PSAPTYPE_" prefix leaves the key at 1 and returns success.
                int iPSkey = 1;

                if (sProcessState.StartsWith("PSAPTYPE_"))
                {
                    // Skips the whole "PSAPTYPE_PS@" prefix, so "PSAPTYPE_PS@12" gives 12. A
                    // non-numeric remainder throws, and there is no try block here.
                    iPSkey = int.Parse(sProcessState.Substring("PSAPTYPE_PS@".Length));
                }

                if (iPSkey != 1)
                {
                    oPS.ProcessStateKey = iPSkey;
                    // The view is swapped only after the shared component has loaded successfully
                    // under the parsed key.
                    result = oPS.LoadByKey();
                    if (result.IsSuccess)
                    {
                        String strPageName = "LicenseProcessManagerAppTypeGrid.ascx";

                        CmdSwapView oView;
                        // Loads the application-type grid control, found under PagePath, into the
                        // "uccTypes" region.
                        SwapView("uccTypes", PagePath + "/" + strPageName, out oView);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Adds the Status checks node
        /// </summary>
        /// <param name="ProcStateKey"></param>
        /// <param name="sNodeId"></param>
        /// <returns></returns>
        private Result AddStatusChecksNode(int ProcStateKey, string sNodeId)
        {
            Result result = Result.Success;

            try
            {
                // Only display the node if the user have the right access level.

                if (CurrentUser.HasAccess(ApplicationAccess.ViewProcessManager))
                {
                    // The node ID is "PSSTACHK_" plus the process-state key, for example
                    // "PSSTACHK_12". LoadStatusChecksForProcessState parses that form.
                    TreeNodeWeb oNode = new TreeNodeWeb("PSSTACHK_" + ProcStateKey.ToString(), "Status Checks");
                    oNode.IconUrl = "none";
                    this.Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, sNodeId, oNode));
                    // Without ViewProcessManager access, no node is queued and success is
                    // returned.
                    this.Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, "PSSTACHK_" + ProcStateKey.ToString()));
                }

                return result;
            }
            catch (Exception theException)
            {
                OpenErrorBox(theException);
                return result;
            }
        }
        /// <summary>
        /// Adds the Details node and its child nodes
        /// </summary>
        /// <param name="ParentNodeKey"></param>
        /// <param name="ParentNodeType"></param>
        /// <param name="ParentNodeID"></param>
        /// <returns></returns>
        private Result AddDetailsGroupNode(int parentNodeKey, DetailsParentNodeType parentNodeType, string parentNodeID, bool bUsedForEndorsement)
        {
            Result result = Result.Success;
            try
            {
                // Stays null when parentNodeType is neither a process-state node nor an
                // application-type node.
                string myNodeID = null;
                //Check the user perm
                if (CurrentUser.HasAccess(ApplicationAccess.ViewLicenseDetails) ||
                    CurrentUser.HasAccess(ApplicationAccess.ViewLicenseReviewDetails) ||
                    CurrentUser.HasAccess(ApplicationAccess.ViewLicenseInspectionDetails))
                {
                    // The ID is prefix, key and suffix joined. The suffix keeps process-state
                    // parents and application-type parents with the same key apart.
                    if (parentNodeType == DetailsParentNodeType.ProcessStateNode)
                    {
                        myNodeID = m_DetailsGroupNodePrefix + parentNodeKey.ToString() + m_ProcessStateNodeSuffix;
                    }
                    else if (parentNodeType == DetailsParentNodeType.ApplicationTypeNode)
                    {
                        myNodeID = m_DetailsGroupNodePrefix + parentNodeKey.ToString() + m_ApplicationTypeNodeSuffix;
                    }

                    // create tree node and add it to the treeview
                    TreeNodeWeb oNode = new TreeNodeWeb(myNodeID, m_DetailsGroupNodeDisplayText);
                    // The group node appears if the user holds any one of the three view rights.
                    // Each child then checks its own right, so the group may show only some of its
                    // children.
                    oNode.IconUrl = "none";
                    // The group node is queued before its children, because they name myNodeID as
                    // their parent.
                    this.Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, parentNodeID, oNode));

                    // add child nodes
                    result += AddApplicationDetailsNode(parentNodeKey, parentNodeType, myNodeID, bUsedForEndorsement);
                    // Inspection details are added before review details, so their commands are
                    // queued in that order.
                    result += AddInspectionDetailsNode(parentNodeKey, parentNodeType, myNodeID);
                    result += AddReviewDetailsNode(parentNodeKey, parentNodeType, myNodeID);
                }
            }
            catch (Exception theException)
            {
                // An exception shows an error box, and the result gathered so far is still
                // returned.
                OpenErrorBox(theException);
            }
            return result;
        }
        /// <summary>
        /// Adds the Application Details node
        /// </summary>
        /// <param name="parentNodeKey"></param>
        /// <param name="parentNodeType"></param>
        /// <param name="parentNodeID"></param>
        /// <returns></returns>
        private Result AddApplicationDetailsNode(int parentNodeKey, DetailsParentNodeType parentNodeType, string parentNodeID, bool bUsedForEndorsement)
        {
            Result result = Result.Success;
            try
            {
                // Needs ViewLicenseDetails, which is one of the three rights that let the group
                // node appear.
                if (CurrentUser.HasAccess(ApplicationAccess.ViewLicenseDetails))
                {
                    string myNodeID = null;
                    if (parentNodeType == DetailsParentNodeType.ProcessStateNode)
                    {
                        myNodeID = m_ApplicationDetailsNodePrefix + parentNodeKey.ToString() + m_ProcessStateNodeSuffix;
                    }
                    else if (parentNodeType == DetailsParentNodeType.ApplicationTypeNode)
                    {
                        myNodeID = m_ApplicationDetailsNodePrefix + parentNodeKey.ToString() + m_ApplicationTypeNodeSuffix;
                    }
                    // Reduces to: skip only when the parent is a process-state node used for
                    // endorsement. Application-type parents always get the node, as long as the
                    // user has the right.
                    if ((parentNodeType != DetailsParentNodeType.ProcessStateNode) || ((parentNodeType == DetailsParentNodeType.ProcessStateNode) && (!bUsedForEndorsement)))
                    {
                        // create tree node and add it to the treeview
                        TreeNodeWeb oNode = new TreeNodeWeb(myNodeID, m_ApplicationDetailsNodeDisplayText);
                        oNode.IconUrl = "none";
                        this.Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, parentNodeID, oNode, false));
                        // A no-more-nodes command follows for the same ID. No children are ever
                        // added beneath this node.
                        this.Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, myNodeID));
                    }
                }
            }
            catch (Exception theException)
            {
                OpenErrorBox(theException);
            }
            return result;
        }
        /// <summary>
        /// Adds the Review Details node
        /// </summary>
        /// <param name="parentNodeKey"></param>
        /// <param name="parentNodeType"></param>
        /// <param name="parentNodeID"></param>
        /// <returns></returns>
        private Result AddReviewDetailsNode(int parentNodeKey, DetailsParentNodeType parentNodeType, string parentNodeID)
        {
            Result result = Result.Success;
            try
            {
                // Follows the same shape as the Application Details node, but gated by
                // ViewLicenseReviewDetails and without the endorsement check.
                if (CurrentUser.HasAccess(ApplicationAccess.ViewLicenseReviewDetails))
                {
                    string myNodeID = null;
                    if (parentNodeType == DetailsParentNodeType.ProcessStateNode)
                    {
                        // Joins the prefix, key and suffix in the same way as the group node, but
                        // with the review-details prefix.
                        myNodeID = m_ReviewDetailsNodePrefix + parentNodeKey.ToString() + m_ProcessStateNodeSuffix;
                    }
                    else if (parentNodeType == DetailsParentNodeType.ApplicationTypeNode)
                    {
                        myNodeID = m_ReviewDetailsNodePrefix + parentNodeKey.ToString() + m_ApplicationTypeNodeSuffix;
                    }
                    // create tree node and add it to the treeview
                    TreeNodeWeb oNode = new TreeNodeWeb(myNodeID, m_ReviewDetailsNodeDisplayText);
                    oNode.IconUrl = "none";
                    this.Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, parentNodeID, oNode, false));
                    this.Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, myNodeID));
                }
            }
            catch (Exception theException)
            {
                OpenErrorBox(theException);
            }
            return result;
        }
        /// <summary>
        /// Adds the Inspection Details node
        /// </summary>
        /// <param name="parentNodeKey"></param>
        /// <param name="parentNodeType"></param>
        /// <param name="parentNodeID"></param>
        /// <returns></returns>
        private Result AddInspectionDetailsNode(int parentNodeKey, DetailsParentNodeType parentNodeType, string parentNodeID)
        {
            Result result = Result.Success;
            try
            {
                // Follows the same shape as the Review Details node, but gated by
                // ViewLicenseInspectionDetails.
                if (CurrentUser.HasAccess(ApplicationAccess.ViewLicenseInspectionDetails))
                {
                    string myNodeID = null;
                    if (parentNodeType == DetailsParentNodeType.ProcessStateNode)
                    {
                        // Uses the inspection-details prefix with the same key-and-suffix pattern.
                        myNodeID = m_InspectionDetailsNodePrefix + parentNodeKey.ToString() + m_ProcessStateNodeSuffix;
                    }
                    else if (parentNodeType == DetailsParentNodeType.ApplicationTypeNode)
                    {
                        myNodeID = m_InspectionDetailsNodePrefix + parentNodeKey.ToString() + m_ApplicationTypeNodeSuffix;
                    }
                    // create tree node and add it to the treeview
                    TreeNodeWeb oNode = new TreeNodeWeb(myNodeID, m_InspectionDetailsNodeDisplayText);
                    oNode.IconUrl = "none";
                    this.Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, parentNodeID, oNode, false));
                    this.Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, myNodeID));
                }
            }
            catch (Exception theException)
            {
                OpenErrorBox(theException);
            }
            return result;
        }
        /// <summary>
        /// Addds the Constraints node
        /// </summary>
        /// <param name="dApTypeKey"></param>
        /// <param name="dProcStateKey"></param>
        /// <param name="nodeID"></param>
        /// <returns></returns>
        private Result AddConstraintsNode(int dApTypeKey, int dProcStateKey, string nodeID)
        {
            Result result = Result.Success;
            try
            {
                // Only display the node if the user have the right access level.
                if (CurrentUser.HasAccess(ApplicationAccess.ManageConstraints))
                {
                    // Process-state key 1 gives an ID of "CSCAT_" plus nodeID from its fifth
                    // character on. Any other key gives "PSCS_<licenseType>@<processState>", so 5
                    // and 9 produce "PSCS_5@9".
                    if (dProcStateKey == 1)
                    {
                        // The display text is taken from m_ConstriantsCollCompId in both branches.
                        TreeNodeWeb oNode = new TreeNodeWeb("CSCAT_" + nodeID.Substring(4), m_ConstriantsCollCompId);
                        oNode.IconUrl = "none";
                        this.Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, oNode, true));
                        this.Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, "CSCAT_" + nodeID.Substring(4)));
                    }
                    else
                    {
                        string strNodeId = "PSCS_" + dApTypeKey.ToString() + "@" + dProcStateKey.ToString();
                        TreeNodeWeb oNode = new TreeNodeWeb(strNodeId, m_ConstriantsCollCompId);
                        oNode.IconUrl = "none";
                        this.Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, oNode, true));

                        // In both branches, the no-more-nodes command names the same ID as the
                        // node just added.
                        this.Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, strNodeId));
                    }
                }
                return result;
            }
            catch (Exception theException)
            {
                // Exceptions are reported and success is returned.
                OpenErrorBox(theException);
                return result;
            }

        }
        /// <summary>
        /// Adds the "Status Code" node
        /// </summary>
        /// <param name="dLicenseTypeKey"></param>
        /// <param name="sNodeId"></param>
        /// <returns></returns>
        private Result AddStatusCodeNode(int dLicenseTypeKey, string nodeID)
        {
            Result result = Result.Success;
            try
            {
                // Only display the node if the user have the right access level.
                if (CurrentUser.HasAccess(ApplicationAccess.ViewSettings))
                {
                    // Needs ViewSettings. The ID is "CSAT_" plus nodeID from its fifth character
                    // on. A nodeID shorter than four characters throws, and the error is shown in
                    // an error box.
                    TreeNodeWeb oNode = new TreeNodeWeb("CSAT_" + nodeID.Substring(4), "Status Codes");
                    oNode.IconUrl = "none";
                    this.Page.AddCommand(new CmdAddTreeNode(m_PROCESSMANAGER_TREE_ID, nodeID, oNode, true));
                    this.Page.AddCommand(new CmdNoMoreTreeNodes(m_PROCESSMANAGER_TREE_ID, "CSAT_" + nodeID.Substring(4)));
                }
                return result;
            }
            catch (Exception theException)
            {
                OpenErrorBox(theException);
                return result;
            }
        }
        #endregion
        #region Status checks
        /// <summary>
        /// Load the status checks for the selected process state
        /// </summary>
        /// <param name="sProcessState"></param>
        /// <param name="bHandled"></param>
        /// <returns></returns>
        private Result LoadStatusChecksForProcessState(string sProcessState, out bool bHandled)
        {
            Result result = Result.Success;
            // Mirrors LoadApplicationTypesForProcessState: every path reports handled, and the
            // shared component is reset or created first.
            bHandled = true;
            ILicenseProcessState oPS = (ILicenseProcessState) CompList.GetByID(m_LicenseProcessState);
            if (oPS != null)
            {
                oPS.Clear();
            }
            else
            {
                oPS = (ILicenseProcessState) ServerApplication.NewComponent(ProcessStateMoniker, null, this.CurrentUser);
                CompList.Add(oPS, m_LicenseProcessState);
            }
            if (oPS != null)
            {
                // Only a parsed key other than 1 loads the state and swaps the view. IDs without
                // the prefix return success and change nothing.
                int iPSkey = 1;

                if (sProcessState.StartsWith("PSSTACHK_"))
                {
                    // "PSSTACHK_12" gives 12. A non-numeric remainder throws uncaught.
                    iPSkey = int.Parse(sProcessState.Substring("PSSTACHK_".Length));
                }
                if (iPSkey != 1)
                {
                    oPS.ProcessStateKey = iPSkey;
                    result = oPS.LoadByKey();
                    if (result.IsSuccess)
                    {
                        String strPageName = "LicenseProcessManagerTabStatusCheck.ascx";

                        CmdSwapView oView;
                        // Loads the status-check tab control into the same "uccTypes" region that
                        // the application-type grid uses.
                        SwapView("uccTypes", PagePath + "/" + strPageName, out oView);

                    }
                }
            }
            return result;
        }
        #endregion

        #region Tree button handlers
        public Result OnCreateProcessState()
        {
            Result result = Result.Success;
            // Reads the tree control's value as a TreeSelectionState, whose ActionNodeId is the
            // node the command was run on. No selection means a silent success.
            TreeSelectionState state = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
            if (state == null)
            {
                return result;
            }
            string sActionId = state.ActionNodeId;

            try
            {
                // Resets or creates the shared component, which then holds the new milestone's
                // license type for the modal page.
                ILicenseProcessState oPS = (ILicenseProcessState) CompList.GetByID(m_LicenseProcessState);
                if (oPS != null)
                {
                    oPS.Clear();
                }
                else
                {
                    oPS = (ILicenseProcessState) ServerApplication.NewComponent(ProcessStateMoniker, null, this.CurrentUser);
                    CompList.Add(oPS, m_LicenseProcessState);
                }

                // Parses the license type key the same way PopulateProcessStates does: skip four
                // characters, then read up to the first '@'.
                int licenseTypeKey = int.Parse(sActionId.Substring(4, (sActionId.IndexOf("@") - 4)));
                // Only the license type key is set on the cleared component, and nothing is
                // loaded.
                oPS.LicenseType.LicenseTypeKey = licenseTypeKey;
                // Three state values are saved before the window opens. Create uses mode "Add",
                // while edit uses "Update".
                this.SaveStateValue("CurrentPage", "LicenseProcessManagerProcessState.aspx");
                this.SaveStateValue("CurrentMode", "Add");
                this.SaveStateValue("PROCESSSTATE", "CreateMilestone");
                
                // Opens the process-state page as an 800 by 616 modal window titled "Milestone".
                result = OpenModalWindow(PagePath + "/LicenseProcessManagerProcessState.aspx", 800, 616, "Milestone");
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return result;
        }

        public Result OnEditProcessState()
        {
            Result result = Result.Success;
            
            try
            {
                // Lives inside the try block, unlike in OnCreateProcessState, so a failure reading
                // the control is shown in an error box.
                TreeSelectionState state = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (state == null)
                {
                    return result;
                }
                string sActionId = state.ActionNodeId;
                // Edit needs the shared component to be in CompList already. If it is not, nothing
                // opens and success is returned.
                ILicenseProcessState oProcessState = (ILicenseProcessState) CompList.GetByID(m_LicenseProcessState);
                if (oProcessState != null)
                {
                    // Splitting "PS@12" on '@' gives "PS" and "12", so the key is 12. An ID with
                    // no '@' throws, and the catch shows the error.
                    string[] strSplit = sActionId.Split(new char[] {'@'});

                    oProcessState.Clear();
                    oProcessState.ProcessStateKey = int.Parse(strSplit[1]);
                    result = oProcessState.LoadByKey();

                    // NoDataFound is treated as a failure even when it counts as success. The user
                    // sees a message and that result is returned.
                    if( !((result.IsSuccess) && (result != Result.NoDataFound)) )
                    {
                        OpenMessageBox("Failed to load the selected process state");
                        return result;
                    }

                    if (result.IsSuccess)
                    {
                        // Set before the window opens, with mode "Update" to match the loaded
                        // state.
                        this.SaveStateValue("CurrentPage", "LicenseProcessManagerProcessState.aspx");
                        this.SaveStateValue("CurrentMode", "Update");
                        result = OpenModalWindow(PagePath + "/LicenseProcessManagerProcessState.aspx", 800, 616, "Milestone");
                    }
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return result;
        }

        public Result OnDeleteProcessState()
        {
            Result result = Result.Success;
            ILicenseProcessState oProcessState = null;

            try
            {
                TreeSelectionState state = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (state == null)
                {
                    return result;
                }
                string sActionId = state.ActionNodeId;

                // Uses a new component rather than the shared one, so a delete leaves the cached
                // edit state alone.
                oProcessState = (ILicenseProcessState) ServerApplication.NewComponent(ProcessStateMoniker, null, this.CurrentUser);
                if (oProcessState != null)
                {
                    string[] strSplit = sActionId.Split(new char[] {'@'});
                    oProcessState.ProcessStateKey = int.Parse(strSplit[1]);
                    // Same key parse and load as edit. A missing state shows "milestone not
                    // found." and returns that result.
                    result = oProcessState.LoadByKey();

                    if(!((result.IsSuccess) && (result != Result.NoDataFound)))
                    {
                        OpenMessageBox("milestone not found.");
                        return result;
                    }

                    // The transaction starts after a successful load. Endorsement unlinking and
                    // the delete both happen before the commit or rollback below.
                    oProcessState.BeginTransaction();
                    //Check whether the process state is used by endorsements
                    if (oProcessState.IsUsedForEndorsement == true)
                    {
                        IEndorsementProcessStateCollection endorsementProcessStateCol =
                            (IEndorsementProcessStateCollection) ServerApplication.NewComponent(
                                "Welririx.CDR.BusinessLicense.EndorsementProcessStateCollection",
                                null, this.CurrentUser);
                        if (endorsementProcessStateCol != null)
                        {
                            // Loads the whole endorsement process-state collection and scans it.
                            // Only the first entry whose process-state key matches is deleted,
                            // then the loop stops.
                            endorsementProcessStateCol.Load();
                            foreach(IEndorsementProcessState endorsementProcessState in endorsementProcessStateCol)
                            {
                                if (endorsementProcessState.ProcessState.ProcessStateKey ==
                                    oProcessState.ProcessStateKey)
                                {
                                    result = endorsementProcessState.DeleteEndorsementProcessState();
                                    break;
                                }
                            }
                        }
                    }
                    
                    // The process state is deleted only if the endorsement step succeeded or was
                    // not needed.
                    if (result.IsSuccess)
                    {
                        result = oProcessState.Delete();
                    }
                    
                    if (result.IsSuccess)
                    {
                        oProcessState.CommitTransaction();
                        // The tree node is removed only after the commit, so a failed delete
                        // leaves the tree unchanged.
                        this.Page.AddCommand(new CmdTreeDeleteNode(m_PROCESSMANAGER_TREE_ID, sActionId));
                    }
                    else
                    {
                        oProcessState.RollBackTransaction();
                        // After rollback, code 6012 is shown as a default-milestone message and
                        // the result is reset to success. The caller therefore sees success even
                        // though nothing was deleted.
                        if(result.Code == 6012)
                        {
                            OpenMessageBox("Milestone is being used as a default milestone.");
                            result = Result.Success;
                        }
                        else
                        {
                            // Any other failure code keeps its failing result after the message.
                            OpenMessageBox("Failed to delete the selected milestone.");
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // oProcessState is declared before the try block, so this catch can roll back
                // whatever component was created.
                if (oProcessState != null)
                {
                    oProcessState.RollBackTransaction();
                }
                if(ex is ResultException)
                {
                    ResultException resultException = (ResultException) ex;
                    // A ResultException with code 6007 whose message contains the
                    // reference-constraint text gets a plain in-use message. Every other exception
                    // goes to an error box, and result keeps its earlier value.
                    if(resultException.Result.Code == 6007 && resultException.Message.IndexOf("DELETE statement conflicted with COLUMN REFERENCE constraint") != -1)
                    {
                        OpenMessageBox("Unable to delete the milestone becuase the process state is in use by other records.");
                    }
                    else
                    {
                        OpenErrorBox(ex);
                    }
                }
                else
                {
                    OpenErrorBox(ex);
                }

            }
            return result;
        }
		public Result OnProcessStateCancel()
		{
			// Clears every component in CompList, including the shared process-state one, before
			// closing. The next handler that needs it will create a new one.
			CompList.Clear();
			return CloseView();
		}
        #endregion
    }
}
