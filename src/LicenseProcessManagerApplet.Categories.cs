/*
 * Handles tree-menu commands for business license types and their categories: cloning a type,
 * moving it to another category, adding, updating and deleting categories, creating and deleting
 * types, and keeping fee-type access groups in step. Handlers such as clone, delete and update
 * read the selected tree node, parse a numeric key out of its ActionNodeId, and load the matching
 * business object kept in CompList under m_AppTypeCompId or m_CatTypeCompId. They then open a
 * modal page or a Yes/No box. Work is split across requests: the On... handlers prepare the shared
 * CompList object and session state (Key, CurrentPage, CurrentMode, Action), and later save,
 * update or confirm callbacks read that state back. Database changes run inside a transaction that
 * is committed only after its steps succeed, and the parent tree node is repopulated afterwards.
 */
using Welririx.CDR;
using CDR = Welririx.CDR;
using Welririx.CDR.BusinessLicense;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Security;
using BusinessLicense = Welririx.CDR.BusinessLicense;
using Welririx.Core.AccessControl;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.CDR.CDRCommonApplet;
using System;
using System.Collections.Generic;
using System.Web;

namespace Welririx.CDR.BusinessLicense
{
	public partial class LicenseProcessManagerApplet : CDRProcessManagerAppletBase
	{
        /// <summary>
        /// Prepares a copy of the selected license type and opens the type editor in Update mode
        /// with Action set to Clone. The new row is not written here.
        /// </summary>
        public Result OnCloneLicenseType()
        {
            Result result = Result.Success;
            try
            {
                // The as-cast yields null when the tree holds no TreeSelectionState. That case is
                // reported as a NOTFOUNDTreeState error rather than thrown.
                TreeSelectionState selection = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (selection != null)
                {
                    string actionNode = selection.ActionNodeId;
                    // License type node ids carry five characters before the key, so the key is
                    // the text between index 5 and the last "@AT". For example, "xxxxx42@AT" gives
                    // LastIndexOf 7, a length of 2 and key 42. Without "@AT" the length goes
                    // negative, Substring throws, and the catch shows the error box.
                    int key = Int32.Parse(actionNode.Substring(5, actionNode.LastIndexOf("@AT") - 5));
                    // The license type comes from CompList under m_AppTypeCompId and is never
                    // created here. A missing entry therefore ends in the NULLComplist error
                    // below.
                    ILicenseType licenseType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
                    if (licenseType != null)
                    {
                        // Clear runs first so that no values from an earlier edit stay on the
                        // shared object before the stored row is loaded.
                        result += licenseType.Clear();
                        if (result.IsSuccess)
                        {
                            licenseType.LicenseTypeKey = key;
                            result += licenseType.LoadByKey();
                            // A row counts as found only when the load succeeds and is not
                            // NoDataFound. The extra comparison rejects NoDataFound even when it
                            // reports success.
                            if (result.IsSuccess && result != Result.NoDataFound)
                            {
                                // Blanking the name and description keeps the loaded settings for
                                // the copy but makes the user enter a new identity for it.
                                licenseType.LicenseType = NullDefault.StringDefault;
                                licenseType.Description = NullDefault.StringDefault;
                                licenseType.LicenseTypeKey = key; // Make sure key is filled
                                // These state values tell the next request which page is open,
                                // that it runs in Update mode and that the action is Clone.
                                // CategoryKey records the category of the source type.
                                SaveStateValue("CategoryKey", licenseType.LicenseTypeCategory.LicenseTypeCategoryKey);
                                SaveStateValue("CurrentPage", @"LicenseTypeData.aspx");
                                SaveStateValue("CurrentMode", LicensePageMode.Update);
                                SaveStateValue("Action", "Clone");
                                // Plain assignment replaces the combined result with the outcome
                                // of opening the modal window sized 635 and 726.
                                result = OpenModalWindow(base.PagePath + "/LicenseTypeData.aspx?Mode=Update", 635, 726, "License Type");
                            }
                            else
                            {
                                // Both a failed load and a missing row end here with a message
                                // box. The failing load result is still returned.
                                OpenMessageBox("Failed to open the selected License type.");
                            }
                        }
                    }
                    else
                    {
                        result += new Result(AppletResultCodes.NULLComplist, ResultSeverity.Error,
                            "Failed to retrieve LicenseType object from Complist in " + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
                    }
                }
                else
                {
                    result += new Result(AppletResultCodes.NOTFOUNDTreeState, ResultSeverity.Error,
                        "Failed to get Tree State in " + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including a parse failure on the node id, are shown to the user. The
                // method then returns whatever result had built up, which is Success if nothing
                // was combined before the throw.
                OpenErrorBox(ex);
            }
            return result;
        }

        /// <summary>
        /// Loads the selected license type into the shared CompList object and opens the page for
        /// moving it to another category. OnSaveChangeLicenseTypeCategory closes that modal.
        /// </summary>
        public Result OnChangeLicenseTypeCategory()
        {

            Result result = Result.Success;
            try
            {
                TreeSelectionState selection = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (selection != null)
                {
                    string actionNode = selection.ActionNodeId;
                    // This is the same parse as for cloning: the key lies between the
                    // five-character prefix and the last "@AT".
                    int key = Int32.Parse(actionNode.Substring(5, actionNode.LastIndexOf("@AT") - 5));

                    ILicenseType licenseType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
                    if (licenseType != null)
                    {
                        licenseType.LicenseTypeKey = key;
                        result += licenseType.LoadByKey();
                        if (result.IsSuccess && result != Result.NoDataFound)
                        {
                            SaveStateValue("CurrentPage", @"LicenseChangeLicenseTypeCategory.aspx");
                            // Unlike the clone path, the window result is added to the accumulated
                            // result with +=. Only CurrentPage is set, not CurrentMode or Action.
                            result += OpenModalWindow(base.PagePath + "/LicenseChangeLicenseTypeCategory.aspx?Mode=Update", 400, 236, "License Type Category");
                        }
                        else
                        {
                            OpenMessageBox("Failed to open the selected License type.");
                        }
                    }
                    else
                    {
                        result += new Result(AppletResultCodes.NULLComplist, ResultSeverity.Error,
                            "Failed to retrieve LicenseType object from Complist in " + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
                    }
                }
                else
                {
                    result += new Result(AppletResultCodes.NOTFOUNDTreeState, ResultSeverity.Error,
                        "Failed to get Tree State in " + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
                }
            }

            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return result;          
        }
         
        /// <summary>
        /// Save and close the modal frame.  
        /// Set the dirty indicator.
        /// </summary>
        /// 
        public Result OnSaveChangeLicenseTypeCategory()
        {
            // The modal is closed under the name UpdateApplicationType with the flag set to true.
            // This method makes no database call of its own.
            return CloseModalView("UpdateApplicationType", true);
        }

        /// <summary>
        /// Checks whether there are any license applications for the given license type.
        /// </summary>
        /// <param name="appKey">License type.</param>
        /// <returns>Returns true if license applications exist for the license type; false otherswise.</returns>
        private bool AppTypeHasApplicationNodes(int appKey)
        {
            // The collection is created fresh through ServerApplication rather than taken from
            // CompList, so the check leaves the shared objects untouched. A null component is
            // raised as an exception, and the catch in OnDeleteApplicationType turns it into an
            // error box.
            ILicenseApplicationCollection licCollection = (ILicenseApplicationCollection)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.LicenseApplicationCollection", null, CurrentUser);
            if (licCollection == null)
            {
                throw new Exception("Failed to create BusinessLicense License collection component for validation.");
            }
            // Setting LicenseType limits the load to applications of this type. Any row found
            // means the type is in use.
            licCollection.LicenseType = appKey;
            Result result = licCollection.Load();
            if (result.IsSuccess && result != Result.NoDataFound)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks whether there are any child nodes for the given node key.
        /// </summary>
        /// <param name="nodeKey">Node key to check for child nodes.</param>
        /// <returns>Returns true if child nodes exist for the node; false otherswise.</returns>
        private bool AppTypeHasChildNodes(int nodeKey)
        {
            // Three child kinds are checked in order: inspection, review, then condition types.
            // The search stops at the first kind that has rows, so later collections are neither
            // created nor loaded once a match is found.
            bool hasChildNodes = false;

            //check inspection types
            IInspectionTypeCollection inspectionCollection = (IInspectionTypeCollection)NewComponent("Welririx.CDR.BusinessLicense.InspectionTypeCollection", CurrentUser);
            if (inspectionCollection == null)
            {
                throw new Exception("Failed to create InspectionTypeCollection component.");
            }
            inspectionCollection.LicenseType = nodeKey;
            Result result = inspectionCollection.Load();
            // As elsewhere, a NoDataFound result counts as no children even if it reports success,
            // and the next kind is then checked.
            if (result.IsSuccess && result != Result.NoDataFound)
            {
                hasChildNodes = true;
            }
            else
            {
                //check review types
                IReviewTypeCollection reviewCollection = (IReviewTypeCollection)NewComponent("Welririx.CDR.BusinessLicense.ReviewTypeCollection", CurrentUser);
                if (reviewCollection == null)
                {
                    throw new Exception("Failed to create ReviewTypeCollection component.");
                }
                reviewCollection.LicenseType = nodeKey;
                result = reviewCollection.Load();
                if (result.IsSuccess && result != Result.NoDataFound)
                {
                    hasChildNodes = true;
                }
                else
                {
                    //check condition types
                    IConditionTypeCollection conditionCollection = (IConditionTypeCollection)NewComponent("Welririx.CDR.BusinessLicense.ConditionTypeCollection", CurrentUser);
                    if (conditionCollection == null)
                    {
                        throw new Exception("Failed to create ConditionTypeCollection component.");
                    }
                    conditionCollection.LicenseType = nodeKey;
                    result = conditionCollection.Load();
                    if (result.IsSuccess && result != Result.NoDataFound)
                    {
                        hasChildNodes = true;
                    }
                }
            }
            return hasChildNodes;
        }

        /// <summary>
        /// Checks that the selected license type can be deleted and, if so, asks for confirmation.
        /// The delete itself happens later, when the user answers and
        /// OnConfirmDeleteApplicationType runs.
        /// </summary>
        public Result OnDeleteApplicationType()
        {
            Result result = Result.Success;
            try
            {
                TreeSelectionState selection = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                // With no tree selection the handler returns Success and shows no message.
                if(selection == null)
                {
                    return result;
                }
                string actionNode = selection.ActionNodeId;
                int key = Int32.Parse(actionNode.Substring(5, actionNode.LastIndexOf("@AT") - 5));
                // The key is stored in state because the confirmation arrives in a later request
                // through the callback, and DeleteApplicationType reads it back from there. It is
                // saved even when the checks below stop the delete.
                SaveStateValue("Key", key);
                // Child inspection, review or condition types block the delete first. Existing
                // applications of the type are checked only when there are no children.
                if (AppTypeHasChildNodes(key))
                {
                    OpenMessageBox("Remove child nodes before deleting this application type.");
                    return result;
                }
                else if (AppTypeHasApplicationNodes(key))
                {
                    OpenMessageBox("Unable to delete the record.  BusinessLicense Applications are currently using this type.");
                    return result;
                }

                string message = NullDefault.StringDefault;
                // The confirmation text comes from the localized string DeleteLicenseType. If it
                // fails to load, no box is shown and the failing result is returned.
                result += LoadLocalString(ref message, "DeleteLicenseType");
                if (result.IsSuccess)
                {
                    // The Yes/No box has No as its default button and passes the pressed button to
                    // OnConfirmDeleteApplicationType.
                    result += OpenMessageBox(message, CmdShowMessageBox.MessageBoxType.YesNo, OnConfirmDeleteApplicationType, CmdShowMessageBox.MessageBoxButton.No);
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return result;
        }

        /// <summary>
        /// Deletes the license type whose key was saved in state, removes its access group, and
        /// refreshes the parent category node. The type row and its access group are removed in one
        /// transaction tied to DeleteApplicationTypeHandler, which is committed only when both
        /// steps succeed.
        /// </summary>
        private Result DeleteApplicationType()
        {
            Result result = Result.Success;
            try
            {
                ILicenseType licenseType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
                if (licenseType != null)
                {
                    // Clear comes before the load so that the shared object holds only the row
                    // about to be deleted.
                    licenseType.Clear();
                    if (GetStateValue("Key").Equals(null))
                    {                        
                        return result;
                    }
                    licenseType.LicenseTypeKey = Converter.CastToInt(GetStateValue("Key"));
                    result = licenseType.LoadByKey();
                    if (result.IsSuccess && result != Result.NoDataFound)
                    {
                        // The parent category key is read before the delete because Clear after
                        // the commit wipes the object. The key is still needed to choose which
                        // tree node to repopulate.
                        int key = licenseType.LicenseTypeCategory.LicenseTypeCategoryKey;
                        if (result.IsSuccess)
                        {
                            // The type name is captured before Delete and used to build the access
                            // group path afterwards.
                            string licenseTypeName = licenseType.LicenseType;

                            licenseType.BeginTransaction(DeleteApplicationTypeHandler);
                            result = licenseType.Delete();
                            if (result.IsSuccess)
                            {
                                // Each license type's access group sits under this path and is
                                // named after the type; for example, a type named B1 maps to
                                // CDR/Business License/Application Types/B1.
                                string accessGroup = "CDR/Business License/Application Types/" + licenseTypeName;
                                // GetGroupId reports failure through the ref result. On failure
                                // the group delete is skipped, and the check below falls through
                                // to the rollback.
                                int accessId = CurrentUser.GetGroupId(accessGroup, ref result);
                                if (result.IsSuccess)
                                {
                                    result = ((IAccessGroup)NewComponent("Welririx.Core.AccessControl.AccessGroup")).DeleteAccessGrp(accessId);
                                }
                                if (result.IsSuccess)
                                {
                                  licenseType.CommitTransaction(DeleteApplicationTypeHandler);
                                  licenseType.Clear();
                                  // A type directly under the root category is refreshed through
                                  // the application-types root node. Otherwise the parent
                                  // category's node id, its key followed by "@AT", is repopulated;
                                  // for example, key 12 gives 12@AT.
                                  if (key == m_RootKey)
                                  {
                                      result = PopulateApplicationTypesChildNodes(m_APPLICATIONTYPES_ID);
                                  }
                                  else
                                  {
                                      result = PopulateApplicationTypesChildNodes(key.ToString() + "@AT");
                                  }
                                }
                                else
                                {
                                    // The rollback also covers the license type Delete that
                                    // already succeeded, because that Delete ran after
                                    // BeginTransaction.
                                    licenseType.RollBackTransaction(DeleteApplicationTypeHandler);
                                    OpenMessageBox("Failed to delete the selected application type.");
                                }
                            }
                            else
                            {
                                licenseType.RollBackTransaction(DeleteApplicationTypeHandler);
                                OpenMessageBox("Failed to delete the selected license type.");
                            }
                        }
                    }
                    else
                    {
                        OpenMessageBox("Couldn't find the selected license type in the system.");                        
                    }
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return result;
        }

        /// <summary>
        /// Callback for the confirmation box, where obj[0] carries the pressed button. Only an
        /// exact "Yes" leads to deletion; an empty argument list or any other answer returns
        /// Success with nothing changed.
        /// </summary>
        public Result OnConfirmDeleteApplicationType(params object[] obj)
        {
            Result result = Result.Success;
            if (obj.Length > 0 && Converter.CastToString(obj[0]).Equals("Yes"))
            {
                result += DeleteApplicationType();
            }
            return result;
        }

        /// <summary>
        /// Follows the same two-step flow as deleting a type, but for a category node. A category
        /// that has children is refused before any confirmation is asked.
        /// </summary>
        public Result OnDeleteCategory()
        {
            Result result = Result.Success;
            try
            {
                TreeSelectionState selection = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (selection == null)
                {
                    return result;
                }
                string actionNode = selection.ActionNodeId;
                // Category node ids have no prefix, so the key is everything before the last
                // "@AT"; for example, "12@AT" gives LastIndexOf 2 and key 12.
                int key = Int32.Parse(actionNode.Substring(0, actionNode.LastIndexOf("@AT")));
                // Saved for DeleteCatogary, which runs on the later confirmation request.
                SaveStateValue("Key", key);
                if (CategoryHasChildNodes(key))
                {
                    OpenMessageBox("Remove child nodes before deleting this category.");
                    return result;
                }

                string message = NullDefault.StringDefault;
                result += LoadLocalString(ref message, "DeleteCategory");
                if (result.IsSuccess)
                {
                    result += OpenMessageBox(message, CmdShowMessageBox.MessageBoxType.YesNo, OnConfirmDeleteCategory, CmdShowMessageBox.MessageBoxButton.No);
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return result;
        }

        /// <summary>
        /// Deletes the category whose key was saved in state and repopulates its parent node. It
        /// runs only when the shared category object exists and a key was stored; otherwise it
        /// returns Success without a message.
        /// </summary>
        private Result DeleteCatogary()
        {
            Result result = Result.Success;
            try
            {
                ILicenseTypeCategory objAppTypeCategory = (ILicenseTypeCategory)CompList.GetByID(m_CatTypeCompId);
                if (objAppTypeCategory != null && !GetStateValue("Key").Equals(null))
                {
                    objAppTypeCategory.LicenseTypeCategoryKey = Converter.CastToInt(GetStateValue("Key"));

                    result = objAppTypeCategory.Load();
                    if (result.IsSuccess && result != Result.NoDataFound)
                    {
                        // The parent key is captured before Delete and Clear because it decides
                        // which node to refresh. That is the root node when the parent is
                        // m_RootKey, and otherwise the parent's "@AT" id.
                        int key = objAppTypeCategory.ParentCategory.LicenseTypeCategoryKey;
                        // Unlike the license type delete, this transaction covers only the
                        // category row; no access group is touched.
                        objAppTypeCategory.BeginTransaction();
                        result = objAppTypeCategory.Delete();
                        if (result.IsSuccess)
                        {
                            objAppTypeCategory.CommitTransaction();
                            objAppTypeCategory.Clear();
                            if (key == m_RootKey)
                            {
                                result = PopulateApplicationTypesChildNodes(m_APPLICATIONTYPES_ID);
                            }
                            else
                            {
                                result = PopulateApplicationTypesChildNodes(key.ToString() + "@AT");
                            }
                        }
                        else
                        {
                            objAppTypeCategory.RollBackTransaction();
                            OpenMessageBox("Failed to delete the selected license type.");
                        }
                    }
                    else
                    {
                        OpenMessageBox("Couldn't find the selected license type category in the system.");
                    }
                }             
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return result;
        }

        /// <summary>
        /// Confirmation callback for category deletion, with the same rule as
        /// OnConfirmDeleteApplicationType: only an exact "Yes" in the first argument deletes.
        /// </summary>
        public Result OnConfirmDeleteCategory(params object[] obj)
        {
            Result result = Result.Success;
            if (obj.Length > 0 && Converter.CastToString(obj[0]).Equals("Yes"))
            {
                result += DeleteCatogary();
            }
            return result;
        }

        /// <summary>
        /// Writes the values held on the shared category object, which OnUpdateCategory loads under
        /// m_CatTypeCompId, and then refreshes the parent node in the tree.
        /// </summary>
        public Result UpdateCategory()
        {
            Result result = Result.Success;
            try
            {
                ILicenseTypeCategory objAppTypeCategory = (ILicenseTypeCategory)CompList.GetByID(m_CatTypeCompId);
                if (objAppTypeCategory != null)
                {
                    objAppTypeCategory.BeginTransaction();
                    // The inner try makes an exception thrown inside the transaction roll it back
                    // before the error box is shown.
                    try
                    {
                        result = objAppTypeCategory.Update();
                        if (result.IsSuccess)
                        {
                            objAppTypeCategory.CommitTransaction();
                            // The parent key is read after the commit. The object is not cleared
                            // here, so it still holds the updated row.
                            int key = objAppTypeCategory.ParentCategory.LicenseTypeCategoryKey;
                            string actionNodeId = key.ToString() + "@AT";
                            if (key == m_RootKey)
                            {
                                result = PopulateApplicationTypesChildNodes(m_APPLICATIONTYPES_ID);
                            }
                            else
                            {
                                result = PopulateApplicationTypesChildNodes(actionNodeId);
                            }
                        }
                        else
                        {
                            objAppTypeCategory.RollBackTransaction();
                            OpenMessageBox("Failed to update the license type category.");
                        }
                    }
                    catch (Exception ex)
                    {
                        objAppTypeCategory.RollBackTransaction();
                        OpenErrorBox(ex);
                    }
                }
                // CurrentPage is reset whether or not the update worked, and even when the
                // category object is missing from CompList.
                SaveStateValue("CurrentPage", @"ApplicationTypeCat.aspx");
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return result;
        }

        /// <summary>
        /// Loads the selected category for editing and opens the category page in Update mode.
        /// </summary>
        public Result OnUpdateCategory()
        {
            Result result = Result.Success;
            try
            {
                TreeSelectionState selection = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (selection == null)
                {
                    return result;
                }
                ILicenseTypeCategory objAppTypeCategory =(ILicenseTypeCategory)CompList.GetByID(m_CatTypeCompId);
                // An existing shared object is cleared and reused. Otherwise a new one is created
                // and registered under m_CatTypeCompId, so that UpdateCategory later finds the
                // same instance.
                if (objAppTypeCategory != null)
                {
                    objAppTypeCategory.Clear();
                }
                else
                {
                    objAppTypeCategory = (ILicenseTypeCategory)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.LicenseTypeCategory", null, CurrentUser);
                    CompList.Add(objAppTypeCategory, m_CatTypeCompId);
                }

                string actionNode = selection.ActionNodeId;
                int key = Int32.Parse(actionNode.Substring(0, actionNode.LastIndexOf("@AT")));
                // This second check covers the case where NewComponent returned null above.
                if (objAppTypeCategory != null)
                {
                    objAppTypeCategory.LicenseTypeCategoryKey = key;
                    result = objAppTypeCategory.LoadByKey();
                    if (result.IsSuccess && result != Result.NoDataFound)
                    {
                        // Update mode in state is what makes OnSaveCategory close the modal toward
                        // UpdateCategory rather than SaveCategory.
                        SaveStateValue("CurrentPage", LicenseCurrentPage.Category);
                        SaveStateValue("CurrentMode", LicensePageMode.Update);
                        result = OpenModalWindow(base.PagePath + "/LicenseApplicationTypeCat.aspx", 450, 236, "License Type Category");
                    }
                    else
                    {
                        OpenMessageBox("Failed to open the selected license type category.");
                    }
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return result;
        }

        /// <summary>
        /// Adds the category held on the shared object as a child of the selected node and
        /// refreshes that node. Selecting the application-types root gives parent m_RootKey; any
        /// other node is parsed as a category id, so "7@AT" gives 7.
        /// </summary>
        public Result SaveCategory()
        {
            Result result = Result.Success;
            try
            {
                TreeSelectionState selection = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (selection == null)
                {
                    return result;
                }
                string actionNode = selection.ActionNodeId;
                int parentKey;
                if (actionNode == m_APPLICATIONTYPES_ID)
                {
                    parentKey = m_RootKey;
                }
                else
                {
                    parentKey = int.Parse(actionNode.Substring(0, actionNode.LastIndexOf("@AT")));
                }

                ILicenseTypeCategory objAppTypeCategory = (ILicenseTypeCategory)CompList.GetByID(m_CatTypeCompId);
                if (objAppTypeCategory != null)
                {
                    // The parent is set on the shared object only now. The page in Add mode
                    // supplies the rest of the category, but not where it belongs.
                    objAppTypeCategory.ParentCategory.LicenseTypeCategoryKey = parentKey;
                    
                    objAppTypeCategory.BeginTransaction();
                    result = objAppTypeCategory.Add();
                    if (result.IsSuccess)
                    {
                        objAppTypeCategory.CommitTransaction();
                        // The refresh targets the selected node itself through PopulateChildNodes,
                        // because that node is the new category's parent.
                        result = PopulateChildNodes(actionNode);
                    }
                    else
                    {
                        objAppTypeCategory.RollBackTransaction();
                        OpenMessageBox("Failed to add a new license type category.");
                    }
                }
                // CurrentPage is reset even when the add failed or the shared object was missing.
                SaveStateValue("CurrentPage", @"ApplicationTypeCat.aspx");
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return result;
        }

        /// <summary>
        /// Close the modal frame.
        /// </summary>
        public Result OnSaveCategory()
        {
            // Before closing, this rejects a duplicate name. When a category with the same name is
            // found, a message is shown and the modal stays open. Otherwise CurrentMode picks the
            // close target: UpdateCategory for Update mode and SaveCategory for any other mode,
            // matching the names of the two methods above.
            Result result = Result.Success;
            try
            {
                // A separate component is used for the name check so that the shared category
                // being edited keeps its values.
                ILicenseTypeCategory objLicenseCategory = (ILicenseTypeCategory)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.LicenseTypeCategory", null, CurrentUser);
                // The name is read from the ebCatName control and trimmed before the lookup, so "
                // Books " and "Books" count as the same name.
                string catName = (string)GetControlValue("ebCatName");

                //Remove white spaces
                catName = catName.Trim();
                if (objLicenseCategory != null)
                {
                    objLicenseCategory.CategoryName = catName;
                    result = objLicenseCategory.Load();
                    if (result.IsSuccess && result != Result.NoDataFound)
                    {
                        OpenMessageBox("Category " + catName + " already exists.");
                        return result;
                    }
                }

                // The unboxing cast expects a LicensePageMode in state, which OnAddCategory or
                // OnUpdateCategory set before the page opens. A missing value makes the cast
                // throw, and the catch shows that as an error.
                LicensePageMode mode = (LicensePageMode)GetStateValue("CurrentMode");
                if (mode == LicensePageMode.Update)
                {
                    return CloseModalView("UpdateCategory");
                }
                result = CloseModalView("SaveCategory");
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return result;
        }

        /// <summary>
        /// Prepares an empty shared category object, creating and registering it under
        /// m_CatTypeCompId if needed, and opens the category page in Add mode. The parent is taken
        /// from the tree only later, in SaveCategory.
        /// </summary>
        public Result OnAddCategory()
        {
            Result result = Result.Success;
            try
            {
                ILicenseTypeCategory objAppTypeCategory = (ILicenseTypeCategory)CompList.GetByID(m_CatTypeCompId);
                if (objAppTypeCategory != null)
                {
                    objAppTypeCategory.Clear();
                }
                else
                {
                    objAppTypeCategory = (ILicenseTypeCategory)ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.LicenseTypeCategory", null, CurrentUser);
                    if (objAppTypeCategory != null)
                        CompList.Add(objAppTypeCategory, m_CatTypeCompId);
                }
                SaveStateValue("CurrentPage", LicenseCurrentPage.Category);
                SaveStateValue("CurrentMode", LicensePageMode.Add);
                result = OpenModalWindow(base.PagePath + "/LicenseApplicationTypeCat.aspx", 450, 236, "License Type Category");
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return result;
        }

        /// <summary>
        /// Creates the license type held on the shared object under the selected node, together
        /// with its status codes, constraints and access group. All of this runs inside one
        /// transaction named SaveApplicationType.
        /// </summary>
        public Result SaveApplicationType()
        {
            Result result = Result.Success;
            try
            {
                TreeSelectionState selection = GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (selection == null)
                {
                    return result;
                }
                string actionNode = selection.ActionNodeId;
                int parentKey;
                // The application-types root maps to m_RootKey. Any other node is parsed as a
                // category id, where the key is everything before the last "@AT".
                if (actionNode == m_APPLICATIONTYPES_ID)
                {
                    parentKey = m_RootKey;
                }
                else
                {
                    parentKey = Int32.Parse(actionNode.Substring(0, actionNode.LastIndexOf(@"@AT")));
                }

                ILicenseType objAppType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
                if (objAppType != null)
                {
                    objAppType.LicenseTypeCategory.LicenseTypeCategoryKey = parentKey;

                    // new DateTime(1, 1, 1) equals the default DateTime value, so an effective
                    // date left at that exact value is replaced by today's date. Any other date,
                    // even one in the past, is kept.
                    DateTime testDateTime = new DateTime(1, 1, 1);
                    if (objAppType.EffectiveDate.CompareTo(testDateTime) == 0)
                    {
                        objAppType.EffectiveDate = DateTime.Today;
                    }

                    objAppType.BeginTransaction("SaveApplicationType");
                    objAppType.ProcessCollectionsRecursively = true;

                    if (objAppType.FeeTypes.Count > 0)
                    {
                        objAppType.FeeTypes.Clear();
                    }

                    // Status codes, constraints and the type row are added in that order, each
                    // only if the step before succeeded. The first failure skips the rest and
                    // leads to the rollback below.
                    result = objAppType.AddStatusCodes();
                    if (result.IsSuccess)
                    {
                        result = objAppType.AddConstraints();
                    }

                    if (result.IsSuccess)
                    {
                        result = objAppType.Add();
                    }
                    if (result.IsSuccess)
                    {
                        // The access group is created from the parent and source group keys and
                        // named after the type, matching the path that DeleteApplicationType later
                        // looks up. A failure here also rolls back the rows added above.
                        result += AddTypeAccessGroup(m_ApplTypeParentAccessGroupKey, m_ApplTypeSourceAccessGroupKey, objAppType.LicenseType);
                        if (result.IsSuccess)
                        {
                            objAppType.CommitTransaction("SaveApplicationType");
                            result = PopulateChildNodes(actionNode);
                        }
                        else
                        {
                            objAppType.RollBackTransaction("SaveApplicationType");
                            OpenMessageBox("Failed to create the specified application type.");
                        }
                    }
                    else
                    {
                        objAppType.RollBackTransaction("SaveApplicationType");
                        OpenMessageBox("Failed to create the specified application type.");
                    }
                }
                else
                {
                    OpenMessageBox("Failed to find Application Type Component in List");
                }
                // CurrentPage is set to the license type page whether the add succeeded or failed,
                // and also when the component was missing.
                SaveStateValue("CurrentPage", LicenseCurrentPage.LicenseType);
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return result;
        }

        /// <summary>
        /// Create access group and then add parent/source access groups for the given fee type.
        /// </summary>
        /// <returns>Returns the result.</returns>
        private Result CreateFeeTypeAccessGroup(ref IFeeType FeeType)
        {
            Result result = Result.Success;
            try
            {
                if (FeeType != null)
                {
                    Result tmpRes = Result.Success;
                    int uiTypeAccess = 0;

                    // The fee's license type is loaded by key so its name is available for the
                    // access paths below.
                    FeeType.LicenseType.LoadByKey();

                    // The fee's subgroup name joins the code and description; for example, code
                    // 001 and description Permit give "001 - Permit".
                    string feeSub = String.Format("{0} - {1}", FeeType.FeeLibraryType.FeeCode, FeeType.FeeLibraryType.FeeDescription);
                    // The fee group path repeats the subgroup name twice, as in CDR/Business
                    // License/Application Types/B1/Fee/001 - Permit/001 - Permit. An access id of
                    // 0 is taken to mean that the group does not exist yet.
                    uiTypeAccess = CurrentUser.GetAccessId(@"CDR/Business License/Application Types/"
                                                            + FeeType.LicenseType.LicenseType + @"/Fee/" + feeSub + @"/" + feeSub, ref tmpRes);
                    if (uiTypeAccess == 0)
                    {

                        // The new group is placed in the group that owns the type's Fee/Fee access
                        // item. Nothing is created when that item's id is not positive or the
                        // lookup fails.
                        int feeAccessId = CurrentUser.GetAccessId(@"CDR/Business License/Application Types/" + FeeType.LicenseType.LicenseType + "/Fee/Fee", ref tmpRes);

                        if(tmpRes.IsSuccess && feeAccessId > 0)
                        {
                            IAccessItem aci = (IAccessItem)NewComponent("Welririx.Core.AccessControl.AccessItem");
                            if (aci != null)
                            {
                                aci.AccessId = feeAccessId;
                                // The access item is loaded to find its owning group, and that
                                // group is loaded to get its key, which becomes the parent of the
                                // new fee group.
                                aci.LoadByKey();
                                aci.AccessGroup.LoadByKey();
                                result = AddTypeAccessGroup(aci.AccessGroup.AccessGroupKey, m_FeeTypeSourceAccessGroupKey, feeSub);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are shown, and the method returns the last assigned result, which is
                // Success unless AddTypeAccessGroup had already run.
                OpenErrorBox(ex);
            }
            return result;
        }

        /// <summary>
        /// Keeps a fee's access group in step after the fee type is edited. The stored fee is
        /// loaded by key into a temporary component to get the old code and description. The old
        /// and new subgroup names are then each looked up under their license types.
        /// </summary>
        private Result UpdateFeeTypeAccessGroup(ref IFeeType FeeType)
        {
            Result result = Result.Success;
            Result tmpRes = Result.Success;
            try
            {
                if (FeeType != null)
                {
                    int uiTypeAccess = 0;
                    int uiFeeTypeAccess = 0;
                    IFeeType tmpFee = (IFeeType)NewComponent("Welririx.CDR.BusinessLicense.FeeType");

                    if (tmpFee != null)
                    {
                        tmpFee.FeeTypeKey =  FeeType.FeeTypeKey;
                        tmpFee.LoadByKey();
                        string oldFeeSub = String.Format("{0} - {1}", tmpFee.FeeLibraryType.FeeCode, tmpFee.FeeLibraryType.FeeDescription);
                        string newFeeSub = String.Format("{0} - {1}", FeeType.FeeLibraryType.FeeCode, FeeType.FeeLibraryType.FeeDescription);

                        // The array overload takes the same path in parts. The old path uses the
                        // stored fee's license type and the new path uses the edited fee's, so a
                        // change of license type also yields two different paths.
                        uiTypeAccess = CurrentUser.GetAccessId(new string[] { 
                                                                "CDR", 
                                                                "Business License",
                                                                "Application Types",
                                                                tmpFee.LicenseType.LicenseType,
                                                                "Fee",
                                                                oldFeeSub,
                                                                oldFeeSub }
                                                                , ref tmpRes);

                        // tmpRes is passed to both lookups, and the code check below reads it
                        // after this second call.
                        uiFeeTypeAccess = CurrentUser.GetAccessId(new string[] { 
                                                                "CDR", 
                                                                "Business License",
                                                                "Application Types",
                                                                FeeType.LicenseType.LicenseType,
                                                                "Fee",
                                                                newFeeSub,
                                                                newFeeSub }
                                                                , ref tmpRes);                        

                        // if change in fee type,  ei from B1/Fee - 001 to B1/Fee - 002
                        if (oldFeeSub.CompareTo(newFeeSub) != 0 )
                        {
                            // When a group for the new name already exists, the old group is
                            // deleted rather than renamed, so that two groups for one fee do not
                            // remain.
                            if (uiFeeTypeAccess > 0)
                            {
                                result += DeleteTypeAccessGroup(uiTypeAccess);
                            }
                            else if (tmpRes.Code == 2934002 && uiTypeAccess > 0)   // then update AG
                            {
                                // This branch is reached when the result left in tmpRes carries
                                // code 2934002 and the old group exists. The old group is then
                                // renamed to the new subgroup name.
                                result += UpdateTypeAccessGroup(uiTypeAccess, newFeeSub);
                            }
                        }
                        else //  if  no change to fee type.   B1/Fee/001    
                        {
                            // With an unchanged name, a group is created only when the fee's group
                            // is missing, using the same Fee/Fee parent lookup as
                            // CreateFeeTypeAccessGroup. An existing group is left as it is.
                            if (uiTypeAccess == 0)
                            {
                                int feeAccessId = CurrentUser.GetAccessId(@"CDR/Business License/Application Types/" + FeeType.LicenseType.LicenseType + "/Fee/Fee", ref tmpRes);


                                IAccessItem feesItem = (IAccessItem)NewComponent("Welririx.Core.AccessControl.AccessItem");
                                if (feesItem != null && feeAccessId > 0)
                                {
                                    feesItem.AccessId = feeAccessId;
                                    feesItem.LoadByKey();
                                    feesItem.AccessGroup.LoadByKey();
                                    // The += keeps any earlier result. In this branch result is
                                    // still Success before the add, so the add's outcome decides
                                    // what is returned.
                                    result += AddTypeAccessGroup(feesItem.AccessGroup.AccessGroupKey, m_FeeTypeSourceAccessGroupKey, newFeeSub);

                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return result;
        }
    }
}
