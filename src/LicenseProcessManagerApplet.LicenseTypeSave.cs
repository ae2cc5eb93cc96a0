/*
 * Saves and clones license types for a process manager applet and keeps their access-control
 * groups in step with them. OnSaveApplicationType checks the bill type (only when the billing
 * server license is present) and then checks that the type name is unique for the page mode kept
 * in state, before closing the modal view with a named action. CloneLicenseType removes expired
 * child items from the type held in CompList under m_AppTypeCompId, builds cloning rules, and
 * clones inside a transaction. It then creates access groups for the new type and its children
 * before committing and refreshing the tree. The remaining helpers wrap access-group create,
 * rename and delete calls, and combine outcomes into a Result with +=.
 */
using System;
using System.Collections;
using System.Data;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Business;
using Welririx.Core.AccessControl;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.UI.Common;
using Welririx.UI.Common.Data;
using Welririx.Core.Configuration;
using Welririx.Common.Data.Access.DAO;
using Welririx.CDR;
using Welririx.CDR.Payment;
using Welririx.CDR.WOTasks;
using Welririx.Billing;

namespace Welririx.CDR.BusinessLicense
{
    public partial class LicenseProcessManagerApplet : Welririx.CDR.CDRCommonApplet.CDRProcessManagerAppletBase
    {
        /// <summary>
        /// Creates a new access group named sGroupName under the group nParentGroupKey, then copies
        /// the contents of nSourceGroupKey into it. Nothing is created when the parent fails to
        /// load or loads no data. If either component cannot be created, Success is returned
        /// unchanged. Exceptions are shown in an error box and are not added to the returned
        /// result.
        /// </summary>
        private Result AddTypeAccessGroup(int nParentGroupKey, int nSourceGroupKey, string sGroupName)
        {
            Result result = Result.Success;
            try
            {
                IAccessGroup accGroup = (IAccessGroup)NewComponent("Welririx.Core.AccessControl.AccessGroup");
                if (accGroup != null)
                {
                    int nAccessGrpId = 0;
                    accGroup.AccessGroupParent.AccessGroupKey = nParentGroupKey;
                    result += accGroup.AccessGroupParent.LoadByKey();
                    // The parent must both load without error and actually exist; a NoDataFound
                    // outcome stops the method before the new group is added.
                    if (result.IsSuccess && !result.IsNoDataFound)
                    {
                        accGroup.AccessGroupName = sGroupName;
                        accGroup.SourceGroupKey = nSourceGroupKey;
                        accGroup.Display = true;
                        // addAccessGrp fills in the new group's key; the copy step below reads it
                        // back through accGroup.AccessGroupKey.
                        result += accGroup.addAccessGrp(ref nAccessGrpId);
                        if (result.IsSuccess)
                        {
                            IAccessGroupCollection accGrpCol = (IAccessGroupCollection)NewComponent("Welririx.Core.AccessControl.AccessGroupCollection");
                            if (accGrpCol != null)
                            {
                                int nResult = 0;
                                // Copies the source group's contents into the group that was just
                                // added, so the new group starts with the same access settings as
                                // the source.
                                result += accGrpCol.CopyGroups(nSourceGroupKey, accGroup.AccessGroupKey, ref nResult);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.OpenErrorBox(e);
            }
            return result;
        }

        /// <summary>
        /// Renames an access item and its owning access group to the same new name, using one
        /// transaction named "UpdateTypeAccessItem". The transaction commits only when both updates
        /// succeed and rolls back otherwise.
        /// </summary>
        private Result UpdateTypeAccessGroup(int nAccessId, string sNewName)
        {
            Result result = Result.Success;
            try
            {
                IAccessItem accItem = (IAccessItem)NewComponent("Welririx.Core.AccessControl.AccessItem");
                if (accItem != null)
                {
                    accItem.AccessId = nAccessId;
                    // The outcomes of these two loads are not added to result, so only the two
                    // Update calls below decide between commit and rollback.
                    accItem.LoadByKey();
                    accItem.AccessGroup.LoadByKey();
                    accItem.BeginTransaction("UpdateTypeAccessItem");
                    accItem.AccessName = sNewName;
                    result += accItem.Update();
                    if (result.IsSuccess)
                    {
                        accItem.AccessGroup.AccessGroupName = sNewName;
                        result += accItem.AccessGroup.UpdateAccessGroup();
                    }
                    if (result.IsSuccess)
                    {
                        accItem.CommitTransaction("UpdateTypeAccessItem");
                    }
                    else
                    {
                        accItem.RollBackTransaction("UpdateTypeAccessItem");
                    }
                }
            }
            catch (Exception e)
            {
                this.OpenErrorBox(e);
            }
            return result;
        }

        /// <summary>
        /// Renames the access group of an existing license type, or creates the group if it is
        /// missing. The stored record is reloaded by key so the lookup uses the name as it was
        /// before the edit. When the lookup fails with any other code, nothing is changed and
        /// Success is returned.
        /// </summary>
        private Result UpdateApplicationTypeAccessGroup(ref ILicenseType LicenseType)
        {
            Result result = Result.Success;
            try
            {
                if (LicenseType != null)
                {
                    Result rs = Result.Success;
                    int tAccessId = 0;
                    //Need to check what the previous type was so that we only update the access group under the correct group
                    ILicenseType origType = (ILicenseType)this.NewComponent(ApplicationTypeMoniker);
                    if (origType != null)
                    {
                        origType.LicenseTypeKey = LicenseType.LicenseTypeKey;
                        origType.LoadByKey();

                        // The access path repeats the old type name twice. For example, an old
                        // name of Food gives "CDR/Business License/Application Types/Food/Food".
                        // If origType could not be created, tAccessId stays 0 and rs stays
                        // Success, so neither branch below runs.
                        tAccessId = this.CurrentUser.GetAccessId("CDR/Business License/Application Types/" +
                                                                 origType.LicenseType + "/" + origType.LicenseType, ref rs);
                    }
                    if (rs.IsSuccess && tAccessId > 0)
                    {
                        result += UpdateTypeAccessGroup(tAccessId, LicenseType.LicenseType);
                    }
                    else if (rs.Code == 2934001) // If the security group does not exist, create it
                    {
                        // The new group is placed under the configured application-type parent
                        // group and seeded from the configured source group, using the new type
                        // name.
                        result += AddTypeAccessGroup(m_ApplTypeParentAccessGroupKey, m_ApplTypeSourceAccessGroupKey,
                                                     LicenseType.LicenseType);
                    }
                }
            }
            catch (Exception e)
            {
                this.OpenErrorBox(e);
            }
            return result;
        }

        /// <summary>
        /// Deletes the access group that owns the given access item. Ids of 1 or below are ignored
        /// and return Success.
        /// </summary>
        private Result DeleteTypeAccessGroup(int accessId)
        {

            Result result = Result.Success;
            try
            {
                if (accessId > 1)
                {
                    IAccessItem accItem = (IAccessItem)NewComponent("Welririx.Core.AccessControl.AccessItem");
                    if (accItem != null)
                    {
                        accItem.AccessId = accessId;
                        accItem.LoadByKey();
                        accItem.AccessGroup.LoadByKey();
                        result += accItem.AccessGroup.Delete();
                    }
                }
            }
            catch (Exception e)
            {
                this.OpenErrorBox(e);
            }
            return result;
        }

        /// <summary>
        /// Looks up the entered bill type and reconciles it with the license type being edited. It
        /// returns false, and sets a validation message on ebBillType, when the lookup fails or
        /// finds nothing. If the BillType component cannot be created, it returns true without any
        /// check. As a side effect it can write the found key into the edited type's BillTypeKey.
        /// </summary>
        private bool ValidateBillType(string sBillType)
        {
            Result result = Result.Success;
            bool bRes = true;
            IBillType billType = (IBillType)ServerApplication.NewComponent("Welririx.Billing.BillType", null,
                                                                               this.CurrentUser);
            if (billType != null)
            {
                DBOperativeCollection loadConds = new DBOperativeCollection();
                DBOperativeCollection nestNamedField = new DBOperativeCollection();
                // The query matches the bill type name exactly and excludes billing family 1.
                loadConds.Add(
                    new IDOperativeByCommonID("Billing", "BillType.BillType", ComparisonOperator.Equal, sBillType));
                loadConds.Add(
                    new IDOperativeByCommonID("Billing", "BillType.BillingFamily", ComparisonOperator.NotEqual, 1));
                // These two expiry tests are grouped with OR and attached to the other conditions
                // with AND. A bill type therefore matches when it expires after now or has no
                // expire date at all.
                nestNamedField.Add(new IDOperativeByCommonID("Billing", "BillType.ExpireDate", ComparisonOperator.Later,
                                                             ServerApplication.GetDateNow()));
                nestNamedField.Add(new IDOperativeByCommonID("Billing", "BillType.ExpireDate", ComparisonOperator.Is,
                                                             DBNull.Value));
                loadConds.Add(new IDOpNestCollection(nestNamedField, Concatinator.OR, Concatinator.AND));
                result = billType.Load(loadConds);
                if (result.IsSuccess)
                {
                    if (!result.IsNoDataFound)
                    {
                        // This is the license type component being edited, held in CompList. Its
                        // BillTypeKey is changed in memory only; persisting it is left to the
                        // caller's save flow.
                        ILicenseType appType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
                        if (appType != null)
                        {
                            // A BillTypeKey of 1 or less counts as no bill type assigned yet, so
                            // the found key is simply assigned in the else branch.
                            if (appType.BillTypeKey > 1)
                            {
                                if (appType.BillTypeKey != billType.BillTypeKey)
                                {
                                    // For example, with a current key of 5, an entered type whose
                                    // key is 7 and three fee types, the change is refused and the
                                    // key stays 5. The same change while cloning is allowed.
                                    if (appType.FeeTypes.Count > 0 && !IsCloningApplication)
                                    {
                                        this.OpenMessageBox("Cannot change bill type. Fee types are associated with this license type.");
                                        bRes = false;
                                    }
                                    else
                                    {
                                        appType.BillTypeKey = billType.BillTypeKey;
                                    }
                                }
                            }
                            else
                            {
                                appType.BillTypeKey = billType.BillTypeKey;
                            }
                        }
                    }
                    else
                    {
                        bRes = false;
                        result += SetValidationMessage("ebBillType", "Invalid bill type");
                    }
                }
                else
                {
                    bRes = false;
                    result += SetValidationMessage("ebBillType", "Invalid bill type");
                }
            }
            return bRes;
        }

        /// <summary>
        /// Handles the save of the application type form. When the billing check fails it returns
        /// without closing the view, and still returns Success. In Update mode with an "Action"
        /// state set, any existing type with the entered name blocks the save. Otherwise the
        /// "Action" state is cleared, and a Clone action closes with "CloneLicenseType". In Update
        /// mode without an action, only a different record with the same name blocks. Add mode
        /// blocks on any match. Exceptions are reported through an error box.
        /// </summary>
        public Result OnSaveApplicationType()
        {
            var result = Result.Success;
            try
            {
                // An empty formula string means the user cleared the expiry formula, so the stored
                // formula is cleared on the edited type.
                if (this.GetFormulaString("ebExpireDateFormula") == "")
                {
                    ILicenseType licenseType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
                    if (licenseType != null)
                    {
                        licenseType.ExpirationDateFormula.Clear();
                    }
                }

                if (CurrentUser.HasPurchasedServerLicense("CDR Billing"))
                {
                    String sBillType = (String)this.GetControlValue("ebBillType");
                    // A null control value would throw on Trim; the catch below reports it through
                    // the error box.
                    sBillType = sBillType.Trim();
                    if (!ValidateBillType(sBillType))
                    { return result; }
                }

                string strAppTypeID = (string)this.GetControlValue("ebApplicationType");
                strAppTypeID = strAppTypeID.Trim();
                // This fresh component is used only to look up whether the entered name already
                // exists.
                ILicenseType l_CDRAppType = (ILicenseType)ServerApplication.NewComponent(ApplicationTypeMoniker, null, this.CurrentUser);
                if (l_CDRAppType != null)
                {
                    var mode = (LicensePageMode)GetStateValue("CurrentMode");
                    if (mode == LicensePageMode.Update)
                    {
                        ILicenseType updateCDRAppType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
                        if (updateCDRAppType != null)
                        {
                            l_CDRAppType.LicenseType = strAppTypeID;
                            // The lookup is by name. A NoDataFound outcome means the name is free.
                            result = l_CDRAppType.Load();
                            if (result.IsSuccess)
                            {
                                if (GetStateValue("Action") != null)
                                {
                                    if (result != Result.NoDataFound)
                                    {
                                        this.OpenMessageBox("License Type " + strAppTypeID + " already exists.");
                                        return result;
                                    }
                                    else
                                    {
                                        String btnAction = Converter.CastToString(GetStateValue("Action"));
                                        // The action is cleared before closing, so a later save on
                                        // this page is not treated as the same action again. Any
                                        // action other than Clone falls through to the final
                                        // return without closing the view.
                                        this.SaveStateValue("Action", null);
                                        if (btnAction.Equals("Clone"))
                                        {
                                            return CloseModalView("CloneLicenseType");
                                        }
                                    }
                                }
                                else
                                {
                                    // Renaming a type to its own current name is allowed. For
                                    // example, editing key 12 and finding key 12 passes, while
                                    // finding key 15 shows the duplicate message.
                                    if (result != Result.NoDataFound && (l_CDRAppType.LicenseTypeKey != updateCDRAppType.LicenseTypeKey))
                                    {
                                        this.OpenMessageBox("License Type " + strAppTypeID + " already exists.");
                                        return result;
                                    }

                                    // The responsible account holder is read from the drop-down
                                    // and parsed into the CDRRespAccountHolder enumeration.
                                    l_CDRAppType.RespAccountHolder = EnumerationUtil.GetValue<CDRRespAccountHolder>((string)GetControlValue(RespAccountHolderDDBCtrlId));

                                    return CloseModalView("UpdateApplicationType");
                                }
                            }
                        }
                    }
                    else
                    {
                        l_CDRAppType.LicenseType = strAppTypeID;
                        result = l_CDRAppType.Load();
                        // In add mode, any existing type with the entered name blocks the save.
                        if (result.IsSuccess && result != Result.NoDataFound)
                        {
                            this.OpenMessageBox("License type " + strAppTypeID + " already exists.");
                            return result;
                        }

                        l_CDRAppType.RespAccountHolder = EnumerationUtil.GetValue<CDRRespAccountHolder>((string)GetControlValue(RespAccountHolderDDBCtrlId));

                        result = CloseModalView("SaveApplicationType");
                    }
                }
            }
            catch (Exception e)
            {
                this.OpenErrorBox(e);
            }
            return result;
        }

        /// <summary>
        /// Clones the selected license type. Expired child items are first removed from the
        /// in-memory source type, so the clone excludes them. The cloning then runs in a "Clone"
        /// transaction on the source component, and access groups are created for the new type and
        /// its children before the commit. Without a tree selection state, a NOTFOUNDTreeState
        /// error is returned. Exceptions become a FAILEDLicenseTypeCloning error result instead of
        /// opening an error box.
        /// </summary>
        public Result CloneLicenseType()
        {
            Result result = Result.Success;

            try
            {
                TreeSelectionState treeState = this.GetControlValue(m_PROCESSMANAGER_TREE_ID) as TreeSelectionState;
                if (treeState != null)
                {
                    ILicenseType clonedLicType = null;
                    // This empty component is passed by ref to CloneLicenseType and receives the
                    // clone.
                    IComponent objTempType_CDR = ServerApplication.NewComponent(ApplicationTypeMoniker, null, this.CurrentUser);
                    if (objTempType_CDR != null)
                    {
                        CloningRule cloneRules = new CloningRule("this"); //clone the itself
                        var actionName = "Clone";

                        ILicenseType objCloneLicType = (ILicenseType)CompList.GetByID(m_AppTypeCompId);
                        if (objCloneLicType != null)
                        {
                            //FEE TYPES
                            IFeeTypeCollection objTempFeeTypes = ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.FeeTypeCollection", null, CurrentUser) as IFeeTypeCollection;
                            if (objTempFeeTypes != null)
                            {
                                // Each child collection is first copied into a temporary
                                // collection. The loop walks that copy, so removing items from the
                                // source collection does not disturb the enumeration.
                                result += objTempFeeTypes.CopyFrom(objCloneLicType.FeeTypes);
                                if (result.IsSuccess)
                                {
                                    foreach (IFeeType eType in objTempFeeTypes)
                                    {
                                        // An item counts as expired only when its expire date is
                                        // before today and its year is above 1. An unset date,
                                        // which has year 1, is earlier than today but is kept.
                                        if (eType.ExpireDate < ServerApplication.GetDateToday())
                                        {
                                            if (eType.ExpireDate.Year > 1)
                                            {
                                                objCloneLicType.FeeTypes.RemoveByKey(eType.FeeTypeKey);
                                            }
                                        }
                                    }
                                }
                            }
                            //INSPECTION TYPES

                            IInspectionTypeCollection objTempInspTypes = ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.InspectionTypeCollection", null, CurrentUser) as IInspectionTypeCollection;
                            if (objTempInspTypes != null)
                            {
                                result += objTempInspTypes.CopyFrom(objCloneLicType.LicenseInspectionTypes);
                                if (result.IsSuccess)
                                {
                                    foreach (IInspectionType iType in objTempInspTypes)
                                    {
                                        if (iType.ExpireDate < ServerApplication.GetDateToday())
                                        {
                                            if (iType.ExpireDate.Year > 1)
                                            {
                                                objCloneLicType.LicenseInspectionTypes.RemoveByKey(iType.InspectionTypeKey);
                                            }
                                        }
                                    }
                                }
                            }

                            //REVIEW TYPES
                            IReviewTypeCollection objTempReviewTypes = ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ReviewTypeCollection", null, CurrentUser) as IReviewTypeCollection;
                            if (objTempReviewTypes != null)
                            {
                                result += objTempReviewTypes.CopyFrom(objCloneLicType.ReviewTypes);
                                if (result.IsSuccess)
                                {
                                    foreach (IReviewType rType in objTempReviewTypes)
                                    {
                                        if (rType.ExpireDate < ServerApplication.GetDateToday())
                                        {
                                            if (rType.ExpireDate.Year > 1)
                                            {
                                                objCloneLicType.ReviewTypes.RemoveByKey(rType.ReviewTypeKey);
                                            }
                                        }
                                    }
                                }
                            }

                            //CONDITION TYPES
                            IConditionTypeCollection objTempCondTypes = ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.ConditionTypeCollection", null, CurrentUser) as IConditionTypeCollection;
                            if (objTempCondTypes != null)
                            {
                                result += objTempCondTypes.CopyFrom(objCloneLicType.LicenseConditionTypes);
                                if (result.IsSuccess)
                                {
                                    foreach (IConditionType cType in objTempCondTypes)
                                    {
                                        if (cType.ExpireDate < ServerApplication.GetDateToday())
                                        {
                                            if (cType.ExpireDate.Year > 1)
                                            {
                                                objCloneLicType.LicenseConditionTypes.RemoveByKey(cType.ConditionTypeKey);
                                            }
                                        }
                                    }
                                }
                            }

                            //LICENSE DETAIL TYPES
                            ILicenseDetailTypeCollection objTempAppDetTypes = ServerApplication.NewComponent(ApplDetailTypeCollectionMoniker, null, CurrentUser) as ILicenseDetailTypeCollection;
                            if (objTempAppDetTypes != null)
                            {
                                result += objTempAppDetTypes.CopyFrom(objCloneLicType.LicenseDetailTypes);
                                if (result.IsSuccess)
                                {
                                    foreach (ILicenseDetailType ADType in objTempAppDetTypes)
                                    {
                                        if (ADType.ExpireDate < ServerApplication.GetDateToday())
                                        {
                                            if (ADType.ExpireDate.Year > 1)
                                            {
                                                objCloneLicType.LicenseDetailTypes.RemoveByKey(ADType.LicenseDetailTypeKey);
                                            }
                                        }
                                    }
                                }
                            }

                            //APPLICATION PROCESS STATE
                            ILicenseProcessStateCollection objTempAppProcessStates = ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.LicenseProcessStateCollection", null, CurrentUser) as ILicenseProcessStateCollection;
                            ILicenseProcessStateCollection objTempLicFormulaStates = ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.LicenseProcessStateCollection", null, CurrentUser) as ILicenseProcessStateCollection;
                            if (objTempAppProcessStates != null && objTempLicFormulaStates != null)
                            {
                                result += objTempAppProcessStates.CopyFrom(objCloneLicType.LicenseProcessStates);
                                if (result.IsSuccess)
                                {
                                    foreach (ILicenseProcessState eState in objTempAppProcessStates)
                                    {
                                        //expired!!
                                        if (eState.ExpireDate < ServerApplication.GetDateToday())
                                        {
                                            if (eState.ExpireDate.Year > 1)
                                            {
                                                // Expired states are collected before removal so
                                                // that transitions pointing at them can be rewired
                                                // below.
                                                objTempLicFormulaStates.Add(eState);
                                                objCloneLicType.LicenseProcessStates.RemoveByKey(eState.ProcessStateKey);
                                            }
                                        }
                                    }

                                    foreach (ILicenseProcessState eStateLic in objTempLicFormulaStates)
                                    {
                                        foreach (ILicenseProcessState eState in objCloneLicType.LicenseProcessStates)
                                        {
                                            // Each remaining state whose default next state was
                                            // removed takes over the removed state's own default
                                            // next state. For example, A→B with B expired and B→C
                                            // becomes A→C. Removed states are handled once each,
                                            // in the order they were collected.
                                            if (eState.DefaultNextState.ProcessStateKey == eStateLic.ProcessStateKey)
                                            {
                                                eState.DefaultNextState = eStateLic.DefaultNextState;
                                            }
                                        }
                                    }
                                }
                            }
                            // cloneRules is passed by ref so rules for the pruned child
                            // collections are added to the base rule before cloning.
                            result += CreateChildrenCloningRules(objCloneLicType, ref cloneRules);


                            //      APPLICATION CLONING     //
                            if (result.IsSuccess)
                            {
                                // The transaction is opened on the source component. Every later
                                // failure rolls it back under the same action name.
                                result += objCloneLicType.BeginTransaction(actionName);

                                if (result.IsSuccess)
                                {
                                    // On success, objTempType_CDR is expected to hold the new
                                    // license type, which is then cast for the access-group steps.
                                    result += objCloneLicType.CloneLicenseType(cloneRules, ref objTempType_CDR);

                                    if (result.IsSuccess && objTempType_CDR != null)
                                    {
                                        clonedLicType = (ILicenseType)objTempType_CDR;

                                        //we didn't clone the access group --- so we add one for the new type
                                        result +=
                                            AddTypeAccessGroup(m_ApplTypeParentAccessGroupKey,
                                                              m_ApplTypeSourceAccessGroupKey,
                                                              objCloneLicType.LicenseType);


                                        // The child access-group steps run in a fixed order and
                                        // only on non-empty collections. Each step is skipped once
                                        // an earlier one has failed.
                                        if (result.IsSuccess && clonedLicType.LicenseDetailTypes.Count > 0)
                                        {
                                            result += ManageLicenseDetailTypeAccessGroup(clonedLicType);
                                        }

                                        if (result.IsSuccess && clonedLicType.ReviewTypes.Count > 0)
                                        {
                                            result += ManageReviewAccessGroup(clonedLicType);
                                        }

                                        if (result.IsSuccess && clonedLicType.LicenseInspectionTypes.Count > 0)
                                        {
                                            result += ManageInspectionAccessGroup(clonedLicType);
                                        }

                                        if (result.IsSuccess && clonedLicType.FeeTypes.Count > 0)
                                        {
                                            result += ManageFeeAccessGroup(clonedLicType);
                                        }

                                        if (result.IsSuccess)
                                        {
                                            // The commit happens only after every access-group
                                            // step has succeeded.
                                            result += objCloneLicType.CommitTransaction(actionName);

                                            int parentAppTypeCatId = clonedLicType.LicenseTypeCategory.LicenseTypeCategoryKey;
                                            if (GetStateValue("CategoryKey") != null)
                                            {
                                                int categoryId = (int)GetStateValue("CategoryKey");
                                                // With no CategoryKey in state, no refresh happens.
                                                // If the clone sits at the root or in another
                                                // category than the one selected, the whole
                                                // application-types node is rebuilt, and this
                                                // assignment replaces the accumulated result.
                                                // Otherwise only the category node is rebuilt, with
                                                // an id such as "4@AT" for category 4.
                                                if (parentAppTypeCatId == m_RootKey ||
                                                    parentAppTypeCatId != categoryId)
                                                {
                                                    //Refresh all nodes if cloned type is selected in the other tree category
                                                    result = PopulateApplicationTypesChildNodes(m_APPLICATIONTYPES_ID);
                                                }
                                                else
                                                {
                                                    result += PopulateApplicationTypesChildNodes(parentAppTypeCatId.ToString() +
                                                                                                 "@AT");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            result += objCloneLicType.RollBackTransaction(actionName);
                                        }
                                    }
                                    else
                                    {
                                        result += objCloneLicType.RollBackTransaction(actionName);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    result += new Result(AppletResultCodes.NOTFOUNDTreeState, ResultSeverity.Error,
                                        "Failed to get Tree State in CloneLicenseType()");
                }
            }
            catch (Exception e)
            {
                result += new Result(AppletResultCodes.FAILEDLicenseTypeCloning, ResultSeverity.Error,
                                    "Failed to Clone License Type in CloneLicenseType()", e);
            }
            return result;
        }

        /// <summary>
        /// Creates an access group for each fee type of the cloned type. The check at the top of
        /// the loop stops after the first failure.
        /// </summary>
        private Result ManageFeeAccessGroup(ILicenseType objCloneLicenseType)
        {
            Result result = Result.Success;

            IFeeType objCloneFeeType = null;
            foreach (IFeeType newCloneFeeType in objCloneLicenseType.FeeTypes)
            {
                if (!result.IsSuccess)
                    break;

                // The foreach variable is read-only and cannot be passed by ref, so it is copied
                // into a local first.
                objCloneFeeType = newCloneFeeType;

                result += CreateFeeTypeAccessGroup(ref objCloneFeeType);
            }
            return result;
        }

        /// <summary>
        /// Creates an access group for each license detail type by sending the event
        /// "CreateApplicationDetailTypeAccessGroup" to the detail applet, then saves each detail
        /// type with Update. The loop stops after the first failure.
        /// </summary>
        private Result ManageLicenseDetailTypeAccessGroup(ILicenseType objCloneLicenseType)
        {
            Result result = Result.Success;

            ILicenseDetailType objCloneApplicationDetailType = null;
            VisualContext appDetailVctx = null;

            Hashtable args = new Hashtable();

            if (appDetailVctx == null)
            {
                // The context reuses the current source, page and data but targets the detail
                // applet moniker with empty arguments. The same context is used for every detail
                // type.
                appDetailVctx = new VisualContext(VContext.SourceID, VContext.Page, args, null, ApplicationDetailAppletMoniker, VContext.Data, null);
            }
            foreach (ILicenseDetailType newCloneAppDetailType in objCloneLicenseType.LicenseDetailTypes)
            {
                if (!result.IsSuccess)
                    break;

                objCloneApplicationDetailType = newCloneAppDetailType;

                result += VisualApplet.CallEventProc(appDetailVctx, "CreateApplicationDetailTypeAccessGroup", null, new object[] { objCloneApplicationDetailType });
                if (result.IsSuccess)
                {
                    result += objCloneApplicationDetailType.Update();
                }
            }
            return result;
        }

        /// <summary>
        /// Creates an access group for each review type, then one for each of its review detail
        /// types. The detail groups are created by sending an event to the review detail applet and
        /// saving each detail with Update. Both loops stop after the first failure.
        /// </summary>
        private Result ManageReviewAccessGroup(ILicenseType objCloneLicenseType)
        {
            Result result = Result.Success;

            IReviewType objCloneReviewType = null;
            IReviewDetailType objCloneReviewDetailType = null;
            VisualContext reviewDetailVctx = null;
            Hashtable args = new Hashtable();

            foreach (IReviewType newCloneReviewType in objCloneLicenseType.ReviewTypes)
            {
                if (!result.IsSuccess)
                    break;

                objCloneReviewType = newCloneReviewType;

                result += CreateReviewTypeAccessGroup(ref objCloneReviewType);
                if (result.IsSuccess && objCloneReviewType.ReviewDetailTypes.Count > 0)
                {
                    // The detail applet context is built once, on the first review type that has
                    // details, and is reused for all later ones.
                    if (reviewDetailVctx == null)
                    {
                        reviewDetailVctx = new VisualContext(VContext.SourceID, VContext.Page, args, null, ReviewDetailAppletMoniker, VContext.Data, null);
                    }
                    foreach (IReviewDetailType newCloneRevDetailType in objCloneReviewType.ReviewDetailTypes)
                    {
                        if (!result.IsSuccess)
                            break;

                        objCloneReviewDetailType = newCloneRevDetailType;
                        result += VisualApplet.CallEventProc(reviewDetailVctx, "CreateReviewDetailTypeAccessGroup", null, new object[] { objCloneReviewDetailType });
                        if (result.IsSuccess)
                        {
                            result += objCloneReviewDetailType.Update();
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Follows the same pattern as the review method for inspection types and their detail
        /// types, stopping after the first failure.
        /// </summary>
        private Result ManageInspectionAccessGroup(ILicenseType objCloneLicenseType)
        {
            Result result = Result.Success;

            IInspectionType objCloneInspType = null;
            IInspectionDetailType objCloneInspDetailType = null;
            VisualContext inspDetailVctx = null;
            Hashtable args = new Hashtable();

            foreach (IInspectionType newCloneInspType in objCloneLicenseType.LicenseInspectionTypes)
            {
                if (!result.IsSuccess)
                    break;

                objCloneInspType = newCloneInspType;

                result += CreateInspectionTypeAccessGroup(ref objCloneInspType);
                if (result.IsSuccess && objCloneInspType.InspectionDetailTypes.Count > 0)
                {
                    // The inspection detail context is built lazily once and shared across all
                    // inspection types.
                    if (inspDetailVctx == null)
                    {
                        inspDetailVctx = new VisualContext(VContext.SourceID, VContext.Page, args, null, InspectionDetailAppletMoniker, VContext.Data, null);
                    }
                    foreach (IInspectionDetailType newCloneInspDetailType in objCloneInspType.InspectionDetailTypes)
                    {
                        if (!result.IsSuccess)
                            break;

                        objCloneInspDetailType = newCloneInspDetailType;
                        result += VisualApplet.CallEventProc(inspDetailVctx, "CreateInspectionDetailTypeAccessGroup", null, new object[] { objCloneInspDetailType });
                        if (result.IsSuccess)
                        {
                            result += objCloneInspDetailType.Update();
                        }
                    }
                }
            }
            return result;
        }
    }
}
