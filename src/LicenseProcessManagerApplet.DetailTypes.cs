/*
 * Handles the detail-type part of the process manager applet, driven by whichever node is selected
 * in the tree. DisplayNodeGrid reads the selected node's ID and matches it against prefixes and
 * suffixes to pick a loader. The review and inspection loaders parse a numeric key out of the ID,
 * load the license type or process state for that key, and flatten its detail types into a
 * collection registered in CompList. They then swap the "uccTypes" view to the matching grid page.
 * The create and edit handlers fetch that collection from CompList by ID and open a child applet
 * with an ArrayList of collection, item and mode string, and the child calls back into a grid
 * refresh. State values such as "DtlTypeNode", "FeeTypeNode" and "CurrentMode" carry the selection
 * and mode between requests.
 */
using System;
using System.Web.UI;
using System.Collections;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.License;
using Welririx.UI.Web.Applet.BusinessLicense;
using Welririx.Core.AccessControl;
using Welririx.Controls.ServerControls;
using Welririx.UI.Web.Security.Authorization;
using Welririx.UI.Web.Events;
using Welririx.Core.Applet;
using Welririx.UI.Web.UscsdkAppletSupport;
using Search;
using Welririx.CDR.Common;

namespace Welririx.CDR.BusinessLicense {
    public partial class LicenseProcessManagerApplet: CDRCommonApplet.CDRProcessManagerAppletBase {
        #region  Private methods
        /// <summary>
        /// Fills the review detail type collection for an application-type node or a process-state
        /// node and shows the matching grid page. bHandled is set to true before any work, so the
        /// caller never falls back to its default grid after this call, even when an exception is
        /// caught or the ID ends with neither suffix.
        /// </summary>
        private void LoadReviewDetailsGrid(string nodeID, out bool bHandled) {
            bHandled = true;
            #region try
            try {
                IReviewDetailTypeCollection comp = null;
                if (nodeID.EndsWith(m_ApplicationTypeNodeSuffix)) {
                    if (comp == null) {
                        // The collection comes from NewComponent and is registered under
                        // m_REVIEWDETAILTYPECOLLECTION_ID, which is where OnCreateReviewDetailType
                        // and OnEditReviewDetailType later read it back with CompList.GetByID.
                        comp = (IReviewDetailTypeCollection)NewComponent(ReviewDetailTypeCollectionMoniker);
                        if (comp != null) {
                            this.CompList.Add(comp, m_REVIEWDETAILTYPECOLLECTION_ID);
                        }
                    }
                    comp.Clear();
                    // The key is the text between the prefix and the suffix. For example, with a
                    // 3-character prefix and a 3-character suffix, an 8-character ID gives
                    // Substring(3, 8 - 3 - 3 = 2), the two middle characters. Non-numeric text
                    // makes Int32.Parse throw, and an ID shorter than prefix plus suffix makes
                    // Substring throw; both end in the catch below.
                    int nApplicationTypeKey = Int32.Parse(nodeID.Substring(m_ReviewDetailsNodePrefix.Length, nodeID.Length - m_ReviewDetailsNodePrefix.Length - m_ApplicationTypeNodeSuffix.Length));
                    ILicenseType licenseType = (ILicenseType)NewComponent(ApplicationTypeMoniker);
                    licenseType.PrimaryKey = nApplicationTypeKey;
                    licenseType.LoadByKey();
                    // Every review detail type of every review type on the license type goes into
                    // one flat list, in review type order, so the grid shows them without
                    // grouping.
                    foreach (IReviewType reviewType in licenseType.ReviewTypes) {
                        foreach (IReviewDetailType reviewDetailType in reviewType.ReviewDetailTypes) {
                            comp.Add(reviewDetailType);
                        }
                    }
                    Welririx.UI.Web.Controls.CmdSwapView swapCommand;
                    // Puts the application-type review details page into the "uccTypes"
                    // placeholder; the returned swap command is not used.
                    SwapView("uccTypes", PagePath + ReviewDetailsATPage, out swapCommand);
                } else if (nodeID.EndsWith(m_ProcessStateNodeSuffix)) {
                    // Only the process-state branch records "PROCESSSTATE", saving the details
                    // group node's display text.
                    SaveStateValue("PROCESSSTATE", m_DetailsGroupNodeDisplayText);
                    if (comp == null) {
                        comp = (IReviewDetailTypeCollection)NewComponent(ReviewDetailTypeCollectionMoniker);
                        if (comp != null) {
                            this.CompList.Add(comp, m_REVIEWDETAILTYPECOLLECTION_ID);
                        }
                    }
                    comp.Clear();
                    // Same extraction as the application-type branch, but it subtracts the
                    // process-state suffix length instead.
                    int processStateKey = Int32.Parse(nodeID.Substring(m_ReviewDetailsNodePrefix.Length, nodeID.Length - m_ReviewDetailsNodePrefix.Length - m_ProcessStateNodeSuffix.Length));
                    ILicenseProcessState processState = (ILicenseProcessState)NewComponent(ProcessStateMoniker);
                    processState.PrimaryKey = processStateKey;
                    processState.LoadByKey();
                    foreach (IReviewType reviewType in processState.ReviewTypes) {
                        foreach (IReviewDetailType reviewDetailType in reviewType.ReviewDetailTypes) {
                            comp.Add(reviewDetailType);
                        }
                    }
                    Welririx.UI.Web.Controls.CmdSwapView swapCommand;
                    // A process-state node gets its own page, ReviewDetailsPSPage, and not the
                    // application-type page.
                    SwapView("uccTypes", PagePath + ReviewDetailsPSPage, out swapCommand);
                }
            }
                #endregion
            #region catch
            catch (Exception ex) {
                // Parse, load and swap failures are shown in an error box and not rethrown;
                // bHandled is still true here.
                OpenErrorBox(ex);
            }
            #endregion
        }
        /// <summary>
        /// Same flow as LoadReviewDetailsGrid, applied to inspection detail types. It uses
        /// m_InspectionDetailsNodePrefix for parsing, walks LicenseInspectionTypes, and registers
        /// the collection under m_INSPECTIONDETAILTYPECOLLECTION_ID for the inspection create and
        /// edit handlers.
        /// </summary>
        private void LoadInspectionDetailsGrid(string nodeID, out bool bHandled) {
            bHandled = true;
            #region try
            try {
                IInspectionDetailTypeCollection comp = null;
                if (nodeID.EndsWith(m_ApplicationTypeNodeSuffix)) {
                    if (comp == null) {
                        comp = (IInspectionDetailTypeCollection)NewComponent(InspectionDetailTypeCollectionMoniker);
                        if (comp != null) {
                            this.CompList.Add(comp, m_INSPECTIONDETAILTYPECOLLECTION_ID);
                        }
                    }
                    comp.Clear();
                    // For example, an 8-character ID with a 3-character prefix and a 3-character
                    // suffix yields the 2 characters starting at index 3 as the license type key.
                    int nApplicationTypeKey = Int32.Parse(nodeID.Substring(m_InspectionDetailsNodePrefix.Length, nodeID.Length - m_InspectionDetailsNodePrefix.Length - m_ApplicationTypeNodeSuffix.Length));
                    ILicenseType licenseType = (ILicenseType)NewComponent(ApplicationTypeMoniker);
                    licenseType.PrimaryKey = nApplicationTypeKey;
                    licenseType.LoadByKey();
                    // Flattens the inspection detail types of every inspection type on the license
                    // type into the single grid collection.
                    foreach (IInspectionType inspectionType in licenseType.LicenseInspectionTypes) {
                        foreach (IInspectionDetailType inspectionDetailType in inspectionType.InspectionDetailTypes) {
                            comp.Add(inspectionDetailType);
                        }
                    }
                    Welririx.UI.Web.Controls.CmdSwapView swapCommand;
                    // Shows the application-type inspection details page in "uccTypes".
                    SwapView("uccTypes", PagePath + InspectionDetailsATPage, out swapCommand);
                } else if (nodeID.EndsWith(m_ProcessStateNodeSuffix)) {
                    // As in the review loader, only process-state nodes save the details group
                    // display text under "PROCESSSTATE".
                    SaveStateValue("PROCESSSTATE", m_DetailsGroupNodeDisplayText);
                    if (comp == null) {
                        comp = (IInspectionDetailTypeCollection)NewComponent(InspectionDetailTypeCollectionMoniker);
                        if (comp != null) {
                            this.CompList.Add(comp, m_INSPECTIONDETAILTYPECOLLECTION_ID);
                        }
                    }
                    comp.Clear();
                    // The process-state key is taken from between the inspection details prefix
                    // and the process-state suffix.
                    int processStateKey = Int32.Parse(nodeID.Substring(m_InspectionDetailsNodePrefix.Length, nodeID.Length - m_InspectionDetailsNodePrefix.Length - m_ProcessStateNodeSuffix.Length));
                    ILicenseProcessState processState = (ILicenseProcessState)NewComponent(ProcessStateMoniker);
                    processState.PrimaryKey = processStateKey;
                    processState.LoadByKey();
                    foreach (IInspectionType inspectionType in processState.LicenseInspectionTypes) {
                        foreach (IInspectionDetailType inspectionDetailType in inspectionType.InspectionDetailTypes) {
                            comp.Add(inspectionDetailType);
                        }
                    }
                    Welririx.UI.Web.Controls.CmdSwapView swapCommand;
                    // Process-state nodes use InspectionDetailsPSPage.
                    SwapView("uccTypes", PagePath + InspectionDetailsPSPage, out swapCommand);
                }
            }
                #endregion
            #region catch
            catch (Exception ex) {
                OpenErrorBox(ex);
            }
            #endregion
        }

        /// <summary>
        /// Adds the inspection code-violation category node first and the review one only if that
        /// succeeded. The result is therefore either the first failure or the outcome of the review
        /// step; the initial Success is always overwritten.
        /// </summary>
        private Welririx.Core.Result PopulateCodeViolationGroup(String nodeID) {
            Welririx.Core.Result result = Welririx.Core.Result.Success;
            result = AddInspCodeViolationCategoryNode(nodeID);
            if (result.IsSuccess) {
                result = AddReviewCodeViolationCategoryNode(nodeID);
            }
            return result;
        }
        #endregion

        #region  Public methods
        // called from action code on HYPERLINK
        public Welririx.Core.Result NodeTypeMatch(TreeSelectionState tss, String sGridName, String sColID, String sPrefix, out bool bMatch) {
            // Sets bMatch when the tree's action node starts with sPrefix and the visibility of
            // column sColID in grid sGridName agrees with the node kind. A visible column matches
            // a non-process-state node, and a hidden column matches a process-state node. An error
            // result comes back only when tss or the grid name is null, or when the prefix matches
            // but the grid state cannot be found; any other mismatch just leaves bMatch false with
            // Success.
            Result returnValue = Welririx.Core.Result.Success;
            bMatch = false;
            if (tss != null && sGridName != null) {
                String sActionNodeID = tss.ActionNodeId;
                if (sActionNodeID.StartsWith(sPrefix)) {
                    GridState gridState = (GridState)GetControlValueContaining(sGridName);
                    if (gridState != null) {
                        for (int i = 0; i < gridState.Columns.Count; i++) {
                            Welririx.UI.Web.Controls.Column column = (Welririx.UI.Web.Controls.Column)gridState.Columns[i]; 
                            if (column.ID == sColID) {
                                // This is visibility XOR process-state suffix. For example, a
                                // visible column with a node ending in the process-state suffix
                                // gives true XOR true = false, so no match, and the same node with
                                // a hidden column gives a match.
                                if ((column.Visible && !sActionNodeID.EndsWith(m_ProcessStateNodeSuffix)) || (!column.Visible && sActionNodeID.EndsWith(m_ProcessStateNodeSuffix))) {
                                    bMatch = true;
                                }
                                // The loop stops at the first column whose ID equals sColID,
                                // whether or not it matched. If no column has that ID, bMatch
                                // stays false.
                                break;
                            }
                        }
                    } else {
                        // A missing grid state is only reported when the prefix has already
                        // matched. Nodes with another prefix return Success with bMatch false and
                        // never look for the grid.
                        returnValue = new Welririx.Core.Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "Node selection failed");
                    }
                }
            } else {
                returnValue = new Welririx.Core.Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "Node selection failed");
            }

            return returnValue;
        }
        /// <summary>
        /// Routes the tree's action node to the loader for its kind. If no branch reports the node
        /// as handled, the application types grid is shown. Exceptions are caught and shown in an
        /// error box, and nothing is returned.
        /// </summary>
        public void DisplayNodeGrid() {
            #region try
            try {
                TreeSelectionState tss = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (tss == null) {
                    return;
                }
                String sActionNodeID = tss.ActionNodeId;
                bool bHandled = false;
                //swap the select grid to appropriate grids
                if (sActionNodeID != null) {
                    // This test is a separate if and not part of the else-if chain below. An ID
                    // ending in "@AT" runs LoadApplicationTypes and is then still matched against
                    // the chain, where a later loader can overwrite bHandled.
                    if (sActionNodeID.EndsWith("@AT")) {
                        //Loads application types
                        bHandled = LoadApplicationTypes(sActionNodeID);
                    }
                    // The order of checks matters. "PSAPTYPE_" and "PSSTACHK_" are tested before
                    // the "@PS" suffix and the exact m_ProcessState_ID comparison. IDs starting
                    // with "PSL_" skip every loader in the inner chain.
                    if (sActionNodeID.StartsWith("PSAPTYPE_")) {
                        //Loads application types for process state
                        LoadApplicationTypesForProcessState(sActionNodeID, out bHandled);
                    } else if (sActionNodeID.StartsWith("PSSTACHK_")) {
                        //Loads status checks for process state
                        LoadStatusChecksForProcessState(sActionNodeID, out bHandled);
                    } else if (sActionNodeID.EndsWith("@PS")) {
                        // Loads proocess state at top level
                        SwapView("uccTypes", PagePath + "/LicenseProcessManagerCheckTypeGridEmpty.ascx");
                    } else if (sActionNodeID.CompareTo(m_ProcessState_ID) == 0) {
                        //Loads process state
                        SwapView("uccTypes", PagePath + "/LicenseProcessManagerCheckTypeGridEmpty.ascx");
                    } else if (!sActionNodeID.StartsWith("PSL_")) {
                        // In this inner chain the first matching prefix wins, so a prefix that
                        // starts with another tested prefix must be checked before it. Each detail
                        // branch also records the node in "DtlTypeNode", the fallback that the
                        // create handlers use when the tree match fails.
                        if (sActionNodeID.StartsWith("PSI_")) {
                            //Loads inspections
                            LoadInspectionsGrid(sActionNodeID, out bHandled);
                        } else if (sActionNodeID.StartsWith("SSL_")) {
                            //Loads inspection schedules
                            LoadInspectionSchedulesGrid(sActionNodeID, out bHandled);
                        } else if (sActionNodeID.StartsWith("PSR_")) {
                            //Loads reviews
                            LoadReviewsGrid(sActionNodeID, out bHandled);
                        } else if (sActionNodeID.StartsWith(m_REGULARPREFIX)) {
                            //Loads regular fee
                            SaveStateValue("FeeTypeNode", sActionNodeID);
                            // The fee branches save the node under "FeeTypeNode" before loading,
                            // so it is stored even if the loader fails.
                            LoadRegularFeeGrid(sActionNodeID, out bHandled);
                        } else if (sActionNodeID.StartsWith(m_ATCOSTPREFIX)) {
                            //Loads at cost fee
                            SaveStateValue("FeeTypeNode", sActionNodeID);
                            LoadAtCostFeeGrid(sActionNodeID, out bHandled);
                        } else if (sActionNodeID.StartsWith(m_ADDITIONALDEPOSITPREFIX)) {
                            //Loads additional deposit fee
                            SaveStateValue("FeeTypeNode", sActionNodeID);
                            LoadAdditionalDepositFeeGrid(sActionNodeID, out bHandled);
                        } else if (sActionNodeID.StartsWith(m_INITIALDEPOSITPREFIX)) {
                            //Loads initial fee
                            SaveStateValue("FeeTypeNode", sActionNodeID);
                            LoadInitialDepositFeeGrid(sActionNodeID, out bHandled);
                        } else if (sActionNodeID.StartsWith("ESI_")) {
                            //Loads endorsement
                            LoadEndorsementGrid(sActionNodeID, out bHandled);
                        } else if (sActionNodeID.StartsWith("PSC_")) {
                            //Loads conditions
                            LoadConditionsGrid(sActionNodeID, out bHandled);
                        } else if (sActionNodeID.StartsWith(m_ApplicationDetailsNodePrefix)) {
                            //Loads application details
                            SaveStateValue("DtlTypeNode", sActionNodeID);
                            // "DtlTypeNode" is written before the loader runs, so it holds the
                            // node even if loading then throws.
                            LoadApplicationDetailsGrid(sActionNodeID, out bHandled);
                        } else if (sActionNodeID.StartsWith(m_ReviewDetailsNodePrefix)) {
                            //Loads review details
                            SaveStateValue("DtlTypeNode", sActionNodeID);
                            LoadReviewDetailsGrid(sActionNodeID, out bHandled);
                        } else if (sActionNodeID.StartsWith(m_InspectionDetailsNodePrefix)) {
                            //Loads inspection details
                            SaveStateValue("DtlTypeNode", sActionNodeID);
                            LoadInspectionDetailsGrid(sActionNodeID, out bHandled);
                        } else if (sActionNodeID.StartsWith("PSCS_")) {
                            //Loads constraints
                            LoadConstraintsGrid(sActionNodeID, true, out bHandled);
                        }
                    }
                    // When no loader claimed the node, including the "PSL_" case and IDs matching
                    // nothing, the application types grid is shown as the default.
                    if (!bHandled) {
                        SwapView("uccTypes", PagePath + "/LicenseApplicationTypesGrid.ascx");
                    }
                }

            }
                #endregion
            #region catch
            catch (Exception ex) {
                // Any exception from routing or loading is shown to the user; the view may then
                // hold whatever the last successful swap put there.
                OpenErrorBox(ex);
            }
            #endregion
        }
        /// <summary>
        /// Returns Success without doing anything when the tree has no selection state; otherwise
        /// it returns the result of PopulateChildNodes for the action node.
        /// </summary>
        public Welririx.Core.Result LoadChildNodes() {
            Welririx.Core.Result returnvalue = Welririx.Core.Result.Success;

            #region try
            try {
                TreeSelectionState tss = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (tss == null) {
                    return returnvalue;
                }
                String sActionNodeID = tss.ActionNodeId;
                returnvalue = this.PopulateChildNodes(sActionNodeID);
            }
                #endregion
            #region catch
            catch (Exception ex) {
                // On an exception the error box is shown and the method still returns returnvalue.
                // That is Success if PopulateChildNodes threw before its result was assigned.
                OpenErrorBox(ex);
            }
            #endregion
            return returnvalue;
        }

        //Called on OK button click
        public Welririx.Core.Result OnValidate() {
            // Drops every registered component, including the detail type collections, before the
            // view closes.
            CompList.Clear();
            return CloseView();
        }

        /// <summary>
        /// Starts adding an application detail type for the selected license type or process state
        /// by opening the application detail child applet. "CurrentMode" is set to "Add" before any
        /// check, so it stays set even when the method returns early.
        /// </summary>
        public Welririx.Core.Result OnCreateApplicationDetailType() {
            Welririx.Core.Result returnval = Welririx.Core.Result.Success;
            
            SaveStateValue("CurrentMode", "Add");

            TreeSelectionState tss = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
            if (tss == null) {
                return returnval;
            }
            
            String nodeid = "";
            bool bMatch = false;
            // Decides where the node ID comes from: the tree when its node matches the details
            // grid's column visibility, otherwise the "DtlTypeNode" value saved by
            // DisplayNodeGrid.
            returnval = NodeTypeMatch(tss, "gridApplicationDetails", "gridColumn5", m_ApplicationDetailsNodePrefix,  out bMatch);
            if (returnval.IsSuccess) {
                if (bMatch) {
                    //If user selects the node from the tree, node id will be available in TreeSelectionState
                    nodeid = tss.ActionNodeId;
                } else {
                    //If user selects the node from the grid which is loaded for the selection from tree, 
                    //node id will be available in applet state. In this case the TreeSelectionState will be null or empty.
                    if (GetStateValue("DtlTypeNode") != null) {
                        nodeid = GetStateValue("DtlTypeNode").ToString();
                    }
                }

                // With no usable node ID, an error is merged into the result and no component is
                // created.
                if (nodeid.Length == 0) {
                    returnval += new Welririx.Core.Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "Invalid Node Selection");
                    return returnval;
                } else {
                    // Reads the collection last registered under this ID by a details grid load;
                    // it is passed to the child applet as is.
                    ILicenseDetailTypeCollection appdetailtypecol = (ILicenseDetailTypeCollection)(CompList.GetByID(m_APPLICATIONDETAILTYPECOLLECTION_ID));
                    // Removes any earlier detail type component so only the new one is registered
                    // under m_APPLICATIONDETAILTYPE_ID.
                    if (CompList.GetByID(m_APPLICATIONDETAILTYPE_ID) != null) {
                        CompList.RemoveByID(m_APPLICATIONDETAILTYPE_ID);
                    }
                    ILicenseDetailType appDetail = (ILicenseDetailType)NewComponent(ApplDetailTypeMoniker);
                    if (appDetail != null) {
                        this.CompList.Add(appDetail, m_APPLICATIONDETAILTYPE_ID);
                    }
                    // The child applet receives this ArrayList with the collection at index 0, the
                    // new detail at index 1 and the mode string "Add" at index 2.
                    ArrayList arrComps = new ArrayList();
                    arrComps.Add(appdetailtypecol);
                    arrComps.Add(appDetail);
                    arrComps.Add("Add");
                    if (nodeid.EndsWith(m_ProcessStateNodeSuffix)) {
                        // This branch takes the key from between the first "_" and the first "@".
                        // For example, "X_15@PS" gives IndexOf("_") = 1 and IndexOf("@") = 4, so
                        // Substring(2, 4 - 1 - 1 = 2) = "15". This method has no try/catch, so a
                        // malformed ID throws to the caller.
                        appDetail.AddOnProcessState.ProcessStateKey = Int32.Parse(nodeid.Substring(nodeid.IndexOf("_") + 1, nodeid.IndexOf("@") - nodeid.IndexOf("_") - 1));
                        appDetail.AddOnProcessState.LoadByKey();
                        // Copies the license type key from the loaded process state, so the new
                        // detail is tied to both the process state and its license type.
                        appDetail.LicenseType.LicenseTypeKey = appDetail.AddOnProcessState.LicenseType.LicenseTypeKey;
                        // The second argument, true, tells the child applet this is an add-on for
                        // a process state; the application-type branch passes false.
                        CallChildApplet(ApplicationDetailAppletMoniker, new EventDelegate(UpdateApplicationDetailsGrid), new object[] { arrComps, true });
                    } else {
                        appDetail.LicenseType.LicenseTypeKey = Int32.Parse(nodeid.Substring(nodeid.IndexOf("_") + 1, nodeid.IndexOf("@") - nodeid.IndexOf("_") - 1));
                        CallChildApplet(ApplicationDetailAppletMoniker, new EventDelegate(UpdateApplicationDetailsGrid), new object[] { arrComps, false });
                    }
                } 
            }
            return returnval;
        }
        /// <summary>
        /// Same add flow as OnCreateApplicationDetailType, but for review detail types. Here the
        /// key is parsed using the prefix and suffix lengths, the result of each LoadByKey is
        /// merged into the returned result, and the child applet gets no add-on flag.
        /// </summary>
        public Welririx.Core.Result OnCreateReviewDetailType() {
            Welririx.Core.Result returnval = Welririx.Core.Result.Success;
            
            SaveStateValue("CurrentMode", "Add");

            TreeSelectionState tss = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
            if (tss == null) {
                return returnval;
            }
            String nodeid = "";
            bool bMatch = false;
            returnval = NodeTypeMatch(tss, "gridReviewDetails", "gridColumn5", m_ReviewDetailsNodePrefix, out bMatch);
            if (returnval.IsSuccess) {
                if (bMatch) {
                    //If user selects the node from the tree, node id will be available in TreeSelectionState
                    nodeid = tss.ActionNodeId;
                } else {
                    //If user selects the node from the grid which is loaded for the selection from tree, 
                    //node id will be available in applet state. In this case the TreeSelectionState will be null or empty.
                    if (GetStateValue("DtlTypeNode") != null) {
                        nodeid = GetStateValue("DtlTypeNode").ToString();
                    }
                }

                // An empty node ID adds an error to the result and stops before any component is
                // created.
                if (nodeid.Length == 0) {
                    returnval = returnval + new Welririx.Core.Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "Invalid Node Selection");
                    return returnval;
                } else {
                    // Reads the collection registered by LoadReviewDetailsGrid under
                    // m_REVIEWDETAILTYPECOLLECTION_ID.
                    IReviewDetailTypeCollection reviewdetailtypecol = (IReviewDetailTypeCollection)(CompList.GetByID(m_REVIEWDETAILTYPECOLLECTION_ID));
                    // Removes any earlier review detail component so the new one is the only one
                    // registered under m_REVIEWDETAILTYPE_ID.
                    if (CompList.GetByID(m_REVIEWDETAILTYPE_ID) != null) {
                        CompList.RemoveByID(m_REVIEWDETAILTYPE_ID);
                    }
                    IReviewDetailType reviewDetail = (IReviewDetailType)NewComponent( ReviewDetailTypeMoniker );
                    if (reviewDetail != null) {
                        this.CompList.Add(reviewDetail, m_REVIEWDETAILTYPE_ID);
                    }
                    ArrayList arrComps = new ArrayList();
                    arrComps.Add(reviewdetailtypecol);
                    arrComps.Add(reviewDetail);
                    arrComps.Add("Add");
                    if (nodeid.EndsWith(m_ProcessStateNodeSuffix)) {
                        // For example, with a 3-character prefix and a 3-character suffix, an
                        // 8-character node ID yields its two middle characters as the
                        // process-state key.
                        int processstateid = Int32.Parse(nodeid.Substring(m_ReviewDetailsNodePrefix.Length, nodeid.Length - m_ReviewDetailsNodePrefix.Length - m_ProcessStateNodeSuffix.Length));
                        reviewDetail.ReviewType.AddOnProcessState.ProcessStateKey = processstateid;
                        // The process state is attached through the review type's add-on state,
                        // and a load failure is merged into the result while the child applet
                        // still opens.
                        returnval += reviewDetail.ReviewType.AddOnProcessState.LoadByKey();
                        CallChildApplet(ReviewDetailAppletMoniker, new EventDelegate(UpdateReviewDetailsGrid), new object[] { arrComps });
                    } else {
                        // An application-type node sets the key on the review type's license type
                        // and loads it before opening the child applet.
                        int licensetypeid = Int32.Parse(nodeid.Substring(m_ReviewDetailsNodePrefix.Length, nodeid.Length - m_ReviewDetailsNodePrefix.Length - m_ApplicationTypeNodeSuffix.Length));
                        reviewDetail.ReviewType.LicenseType.LicenseTypeKey = licensetypeid;
                        returnval += reviewDetail.ReviewType.LicenseType.LoadByKey();
                        CallChildApplet(ReviewDetailAppletMoniker, new EventDelegate(UpdateReviewDetailsGrid), new object[] { arrComps });
                    }
                } 
            }
            return returnval;
        }
        /// <summary>
        /// Add flow for inspection detail types, parallel to the review version. It uses the
        /// inspection grid, prefix and collection ID, and attaches the key to the inspection type's
        /// process state or license type.
        /// </summary>
        public Welririx.Core.Result OnCreateInspectionDetailType() {
            Welririx.Core.Result returnval = Welririx.Core.Result.Success;
            
            SaveStateValue("CurrentMode", "Add");

            TreeSelectionState tss = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
            if (tss == null) {
                return returnval;
            }
            String nodeid = "";
            bool bMatch = false;
            returnval = NodeTypeMatch(tss, "gridInspectionDetails", "gridColumn5", m_InspectionDetailsNodePrefix, out bMatch);
            if (returnval.IsSuccess) {
                if (bMatch) {
                    //If user selects the node from the tree, node id will be available in TreeSelectionState
                    nodeid = tss.ActionNodeId;
                } else {
                    //If user selects the node from the grid which is loaded for the selection from tree, 
                    //node id will be available in applet state. In this case the TreeSelectionState will be null or empty.
                    if (GetStateValue("DtlTypeNode") != null) {
                        nodeid = GetStateValue("DtlTypeNode").ToString();
                    }
                }

                // An empty node ID adds an error to the result and creates no component.
                if (nodeid.Length == 0) {
                    returnval = returnval + new Welririx.Core.Result(ErrorCode.UnknownProblem, ResultSeverity.Error, "Invalid Node Selection");
                    return returnval;
                } else {
                    // Reads the collection registered by LoadInspectionDetailsGrid.
                    IInspectionDetailTypeCollection inspectiondetailtypecol = (IInspectionDetailTypeCollection)(CompList.GetByID(m_INSPECTIONDETAILTYPECOLLECTION_ID));
                    // Removes any earlier inspection detail component so the new one is the only
                    // one registered under m_INSPECTIONDETAILTYPE_ID.
                    if (CompList.GetByID(m_INSPECTIONDETAILTYPE_ID) != null) {
                        CompList.RemoveByID(m_INSPECTIONDETAILTYPE_ID);
                    }
                    IInspectionDetailType inspectionDetail = (IInspectionDetailType)NewComponent(InspectionDetailTypeMoniker);
                    if (inspectionDetail != null) {
                        this.CompList.Add(inspectionDetail, m_INSPECTIONDETAILTYPE_ID);
                    }
                    ArrayList arrComps = new ArrayList();
                    arrComps.Add(inspectiondetailtypecol);
                    arrComps.Add(inspectionDetail);
                    arrComps.Add("Add");
                    if (nodeid.EndsWith(m_ProcessStateNodeSuffix)) {
                        // The process-state key is the text between the inspection details prefix
                        // and the process-state suffix.
                        int processstateid = Int32.Parse(nodeid.Substring(m_InspectionDetailsNodePrefix.Length, nodeid.Length - m_InspectionDetailsNodePrefix.Length - m_ProcessStateNodeSuffix.Length));
                        inspectionDetail.InspectionType.AddOnProcessState.ProcessStateKey = processstateid;
                        // A failed load of the process state is merged into the result, and the
                        // child applet is still opened.
                        returnval += inspectionDetail.InspectionType.AddOnProcessState.LoadByKey();
                        CallChildApplet(InspectionDetailAppletMoniker, new EventDelegate(UpdateInspectionDetailsGrid), new object[] { arrComps });
                    } else {
                        // For an application-type node the key is parsed with the application-type
                        // suffix length and set on the inspection type's license type.
                        int licensetypeid = Int32.Parse(nodeid.Substring(m_InspectionDetailsNodePrefix.Length, nodeid.Length - m_InspectionDetailsNodePrefix.Length - m_ApplicationTypeNodeSuffix.Length));
                        inspectionDetail.InspectionType.LicenseType.LicenseTypeKey = licensetypeid;
                        returnval += inspectionDetail.InspectionType.LicenseType.LoadByKey();
                        CallChildApplet(InspectionDetailAppletMoniker, new EventDelegate(UpdateInspectionDetailsGrid), new object[] { arrComps });
                    }
                } 
            }
            return returnval;
        }
        /// <summary>
        /// Opens the child applet in "Update" mode for the application detail type with the given
        /// key. The key is searched in the collection that is currently registered. If no match is
        /// found, or the tree has no selection state, Success is returned and nothing opens.
        /// </summary>
        public Welririx.Core.Result OnEditApplicationDetailType(Int32 applicationDetailTypeKey) {
            Welririx.Core.Result returnval = Welririx.Core.Result.Success;
            
            SaveStateValue("CurrentMode", "Update");
            
            ILicenseDetailTypeCollection appdetailtypecol = (ILicenseDetailTypeCollection)(CompList.GetByID(m_APPLICATIONDETAILTYPECOLLECTION_ID));

            ILicenseDetailType appdetail = null;
            
            bool bMatchFound = false;
            // A details grid load must already have registered the collection; foreach over a null
            // reference throws, and this method does not catch.
            foreach (ILicenseDetailType appDetail in appdetailtypecol) {
                if (appDetail.LicenseDetailTypeKey == applicationDetailTypeKey) {
                    appdetail = appDetail;
                    bMatchFound = true;
                    break;
                }
            }
            if (bMatchFound) {
                ArrayList arrComps = new ArrayList();
                bool bIsAddOn = false;
                arrComps.Add(appdetailtypecol);
                arrComps.Add(appdetail);
                arrComps.Add("Update");

                //We need to check from where was edit clicked
                TreeSelectionState tss = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (tss == null) {
                    return returnval;
                }
                String nodeID = tss.ActionNodeId;
                // The add-on flag is taken again from the current tree node's suffix, so it
                // follows the tree selection and not "DtlTypeNode".
                bIsAddOn = nodeID.EndsWith(m_ProcessStateNodeSuffix) ? true : false;

                CallChildApplet(ApplicationDetailAppletMoniker, new EventDelegate(UpdateApplicationDetailsGrid), new object[] { arrComps, bIsAddOn });
            } 

            return returnval;
        }
        /// <summary>
        /// Same search by key as the application edit, but with no tree lookup and no add-on flag.
        /// The child applet receives only the ArrayList of collection, item and "Update".
        /// </summary>
        public Welririx.Core.Result OnEditInspectionDetailType(Int32 inspectionDetailTypeKey) {
            Welririx.Core.Result returnval = Welririx.Core.Result.Success;
            
            SaveStateValue("CurrentMode", "Update");
            
            IInspectionDetailTypeCollection inspectiondetailtypecol = (IInspectionDetailTypeCollection)(CompList.GetByID(m_INSPECTIONDETAILTYPECOLLECTION_ID));

            IInspectionDetailType inspectiondetail = null;
            
            bool bMatchFound = false;
            // A linear search that stops at the first item whose key matches; if the key is
            // absent, nothing is opened and Success is returned.
            foreach (IInspectionDetailType inspectionDetail in inspectiondetailtypecol) {
                if (inspectionDetail.InspectionDetailTypeKey == inspectionDetailTypeKey) {
                    inspectiondetail = inspectionDetail;
                    bMatchFound = true;
                    break;
                }
            }
            if (bMatchFound) {
                ArrayList arrComps = new ArrayList();
                arrComps.Add(inspectiondetailtypecol);
                arrComps.Add(inspectiondetail);
                arrComps.Add("Update");
                CallChildApplet(InspectionDetailAppletMoniker, new EventDelegate(UpdateInspectionDetailsGrid), new object[] { arrComps });
            } 

            return returnval;
        }
        /// <summary>
        /// Opens the review detail child applet in "Update" mode for the first collection item with
        /// the given key, and returns Success whether or not it was found.
        /// </summary>
        public Welririx.Core.Result OnEditReviewDetailType(Int32 reviewDetailTypeKey) {
            Welririx.Core.Result returnval = Welririx.Core.Result.Success;
            
            SaveStateValue("CurrentMode", "Update");

            IReviewDetailTypeCollection reviewdetailtypecol = (IReviewDetailTypeCollection)(CompList.GetByID(m_REVIEWDETAILTYPECOLLECTION_ID));

            IReviewDetailType reviewdetail = null;
            
            bool bMatchFound = false;
            // Relies on LoadReviewDetailsGrid having registered the collection under
            // m_REVIEWDETAILTYPECOLLECTION_ID.
            foreach (IReviewDetailType reviewDetail in reviewdetailtypecol) {
                if (reviewDetail.ReviewDetailTypeKey == reviewDetailTypeKey) {
                    reviewdetail = reviewDetail;
                    bMatchFound = true;
                    break;
                }
            }
            if (bMatchFound) {
                ArrayList arrComps = new ArrayList();
                arrComps.Add(reviewdetailtypecol);
                arrComps.Add(reviewdetail);
                arrComps.Add("Update");
                CallChildApplet(ReviewDetailAppletMoniker, new EventDelegate(UpdateReviewDetailsGrid), new object[] { arrComps });
            } 
            return returnval;
        }
        /// <summary>
        /// Callback passed to the application detail child applet. It ignores its arguments and
        /// refreshes the grid if present, and always returns Success.
        /// </summary>
        public Welririx.Core.Result UpdateApplicationDetailsGrid(params Object[] val) {
            Welririx.Core.Result returnvalue = Welririx.Core.Result.Success;
            GridState gridTypes = FindGridState("gridApplicationDetails");
            if (gridTypes != null) {
                gridTypes.Refresh(true);
            }
            return returnvalue;
        }
        /// <summary>
        /// Callback for the inspection detail child applet. It refreshes the inspection details
        /// grid when that grid exists, and always returns Success.
        /// </summary>
        public Welririx.Core.Result UpdateInspectionDetailsGrid(params Object[] val) {
            Welririx.Core.Result returnvalue = Welririx.Core.Result.Success;
            GridState gridTypes = FindGridState("gridInspectionDetails");
            if (gridTypes != null) {
                gridTypes.Refresh(true);
            }
            return returnvalue;
        }

        /// <summary>
        /// Handle deletion of an inspection detail type, and remove its matched AccessGroup.
        /// </summary>
        public Welririx.Core.Result OnDeleteInspectionDetailType(params object[] obj) {
            // The access group key is read from the detail before DeleteGridRows runs, and the
            // access group is deleted only if the row deletion succeeded. Only DeletedKeys[0] is
            // looked up, so each call removes at most one access group.
            Result result = Result.Success;

            GridState gridTypes = (GridState)GetControlValueContaining("gridInspectionDetails");
            if (null != gridTypes) {
                IInspectionDetailType curDetail = (IInspectionDetailType)NewComponent(InspectionDetailTypeMoniker);
                // The access group service is created by its full type name string.
                IAccessGroup curAccessGroupService = (IAccessGroup)NewComponent("Welririx.Core.AccessControl.AccessGroup");
                // If either component cannot be created, nothing is deleted and Success is
                // returned.
                if ((null != curDetail) && (null != curAccessGroupService)) {
                    // Connect to and load the detail type that was selected for deletion (entry zero in the DeletedKeys list).
                    curDetail.PrimaryKey = gridTypes.DeletedKeys[0];
                    curDetail.LoadByKey();
                    int accessGroupKey = curDetail.AccessItem.AccessGroup.AccessGroupKey;
                    // Call the public delete method with the detail type selected for deletion.
                    result = DeleteGridRows(gridTypes, m_INSPECTIONDETAILTYPECOLLECTION_ID);
                    if (result.IsSuccess) {
                        // The final result is the access group deletion's result, which replaces
                        // the row deletion's success.
                        result = curAccessGroupService.DeleteAccessGrp(accessGroupKey);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Handle deletion of a review detail type, and remove its matched AccessGroup.
        /// </summary>
        public Welririx.Core.Result OnDeleteReviewDetailType(params object[] obj) {
            // Mirrors the inspection delete for review detail types. It reads the access group key
            // of the first deleted key, deletes the grid rows from the review collection, and then
            // deletes that access group only if the row deletion succeeded.
            Result result = Result.Success;

            GridState gridTypes = (GridState)GetControlValueContaining("gridReviewDetails");
            if (null != gridTypes) {
                IReviewDetailType curDetail = (IReviewDetailType)NewComponent(ReviewDetailTypeMoniker);
                IAccessGroup curAccessGroupService = (IAccessGroup)NewComponent("Welririx.Core.AccessControl.AccessGroup");
                // When the detail or access group component cannot be created, neither the rows
                // nor the access group are deleted.
                if ((null != curDetail) && (null != curAccessGroupService)) {
                    // Connect to and load the detail type that was selected for deletion (entry zero in the DeletedKeys list).
                    curDetail.PrimaryKey = gridTypes.DeletedKeys[0];
                    curDetail.LoadByKey();
                    int accessGroupKey = curDetail.AccessItem.AccessGroup.AccessGroupKey;
                    // Call the public delete method with the detail type selected for deletion.
                    result = DeleteGridRows(gridTypes, m_REVIEWDETAILTYPECOLLECTION_ID);
                    if (result.IsSuccess) {
                        // The returned result comes from the access group deletion once the row
                        // deletion has succeeded.
                        result = curAccessGroupService.DeleteAccessGrp(accessGroupKey);
                    }
                }
            }
            return result;
        }
        
        #endregion
        
    }
}
