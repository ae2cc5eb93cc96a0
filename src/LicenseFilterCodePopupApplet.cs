/*
 * Drives a modal popup that lists one kind of filter code (license categories, inspection results
 * or review results) and lets the user search, pick, add, change and delete codes in a grid.
 * InitView records the kind and the starting selection in applet state and registers the matching
 * code collection. When a parent license, inspection or review type is given, it also copies that
 * type's filter groups into a shared collection before opening the window. LoadFilterCode reads
 * both collections: with groups present it loads codes through the kind's group link table,
 * otherwise it queries the code table directly. The add and change handlers rebuild a code
 * component from the grid's first pending row, save it and redraw the grid, while
 * CleanUpStateSettings removes the stored values so the next opening starts from the getters'
 * fallbacks.
 */
using Welririx.CDR;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;
using System;
using System.Collections;
using System.Web.UI.WebControls;

namespace Welririx.CDR.BusinessLicense
{
    /// <summary>
    /// Popup applet whose settings live in applet state values and whose components live in
    /// CompList under the two ids below. The code collection is registered per kind by InitView,
    /// while the filter group collection is registered once in SetDefaultValues. LoadFilterCode
    /// does nothing beyond clearing unless both are found.
    /// </summary>
    public class LicenseFilterCodePopupApplet : Welririx.UI.Web.ChildVisualApplet
    {
        // components
        private const string m_FilterCodeCollection = "FilterCodeCollection";
        /// <summary>
        /// Id of the filter group collection; the line above names the id of the code collection,
        /// whose class depends on the kind chosen in InitView. When the group collection is empty,
        /// LoadFilterCode searches every code of the kind; when it holds groups, only codes linked
        /// to those groups are listed.
        /// </summary>
        private const string m_FilterGroupCollection = "FilterGroupCollection";

        // local variable
        private string popupTitle = "Filter Code";

        //=========================================================
        // Public Constructors
        //=========================================================
        public LicenseFilterCodePopupApplet() : base() { }

        //=========================================================
        // Protected Properties
        //=========================================================
        protected override string PageUrl
        {
            // Builds the popup page address by appending a page name, chosen from the stored kind,
            // to PagePath. OccupancyType has a page here, though InitView and LoadFilterCode have
            // no branch for it; any kind not listed returns PagePath with nothing appended.
            // Because the kind is read from state, InitView stores it before OpenModalWindow reads
            // this property.
            get
            {
                string sUrl = PagePath;

                if (this.FilterCodeGroupType == CDRFilterCodeGroupType.LicenseCategory)
                {
                    sUrl += "/LicenseFilterLicenseCategoryPopup.aspx";
                }
                else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.OccupancyType)
                {
                    sUrl += "/LicenseFilterOccupancyTypePopup.aspx";
                }
                else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.InspectionResult)
                {
                    sUrl += "/LicenseFilterInspectionResultPopup.aspx";
                }
                else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.ReviewResult)
                {
                    sUrl += "/LicenseFilterReviewResultPopup.aspx";
                }

                return sUrl;
            }
        }
        /// <summary>
        /// Kind of filter code the popup shows, kept in applet state under "FilterCodeGroupType" so
        /// it survives between requests. With no stored value the getter returns the enum's default
        /// value, which is also what it returns after CleanUpStateSettings has removed the entry.
        /// </summary>
        protected CDRFilterCodeGroupType FilterCodeGroupType
        {
            get
            {
                // The state lookup runs twice, once for the null test and once for the cast, so an
                // absent entry never reaches the cast.
                if (this.GetStateValue("FilterCodeGroupType") == null)
                {
                    return default(CDRFilterCodeGroupType);
                }
                else
                {
                    return (CDRFilterCodeGroupType)this.GetStateValue("FilterCodeGroupType");
                }
            }
            set
            {
                this.SaveStateValue("FilterCodeGroupType", value);
            }
        }
        /// <summary>
        /// Code to preselect and search for on first load. An absent state value reads as an empty
        /// string, so callers can Trim it without a null check; InitialLoad skips the prefill when
        /// it is empty or whitespace.
        /// </summary>
        protected string InitialCode
        {
            get
            {
                if (GetStateValue("InitialCode") == null)
                {
                    return "";
                }
                else
                {
                    return (string)GetStateValue("InitialCode");
                }
            }
            set
            {
                this.SaveStateValue("InitialCode", value);
            }
        }
        /// <summary>
        /// Parent license type code, used only for license categories. InitView sets it only when
        /// its argument is a string, so a value stored earlier stays until CleanUpStateSettings
        /// runs; an empty value means no license type and therefore no group load.
        /// </summary>
        protected string InitialType
        {
            get
            {
                if (GetStateValue("InitialType") == null)
                {
                    return "";
                }
                else
                {
                    return (string)GetStateValue("InitialType");
                }
            }
            set
            {
                this.SaveStateValue("InitialType", value);
            }
        }
        /// <summary>
        /// Parent inspection or review type key, used for the other two kinds. An absent value
        /// reads as 1, and InitView loads filter groups only for keys above 1, so 1, 0 and negative
        /// keys all mean no parent type. For example, passing the int 7 stores 7 and triggers
        /// LoadByKey on key 7; passing a string leaves this value unchanged.
        /// </summary>
        protected int InitialTypeKey
        {
            get
            {
                if (this.GetStateValue("InitialTypeKey") == null)
                {
                    return 1;
                }
                else
                {
                    return (int)this.GetStateValue("InitialTypeKey");
                }
            }
            set
            {
                this.SaveStateValue("InitialTypeKey", value);
            }
        }

        //=========================================================
        // Protected Methods
        //=========================================================
        /// <summary>Sets default values.</summary>
        /// <remarks>This method initializes the component list to initial values. If this class is extended with new 
        /// components, ensure that the base class is called first in the overriding code.
        /// </remarks>
        protected override Result SetDefaultValues()
        {
            // Base defaults run first, as the remarks require. The group collection is added only
            // when its id is missing, so a repeat call keeps a collection InitView has already
            // filled.
            Result lrReturn = base.SetDefaultValues();

            if (CompList.GetByID(LicenseFilterCodePopupApplet.m_FilterGroupCollection) == null)
            {
                CompList.Add("Welririx.CDR.BusinessLicense.FilterGroupCollection",
                             LicenseFilterCodePopupApplet.m_FilterGroupCollection);
            }

            return lrReturn;
        }
        /// <summary>Initial the view by setting the view to display a specified type of filter code.</summary>
        /// <param name="type">Filter code group type.</param>
        /// <param name="initialType">The initial type[code or key] of the filter code should be selected.</param>
        /// <param name="initialCode">The intial filter code should be selected.</param>
        /// <returns>The result of this method.</returns>
        public Result InitView(CDRFilterCodeGroupType type, object initialType, string initialCode)
        {
            // Called before the popup opens. The runtime type of initialType picks where it goes:
            // a string becomes InitialType, an int becomes InitialTypeKey, and anything else, null
            // included, changes neither. So license categories need a string license type code,
            // while inspection and review results need an int type key. The modal opens only if
            // the steps below leave a successful result; an exception is shown through
            // OpenErrorBox and the result held at that point is returned.
            Result lrReturn = Result.Success;
            // One search collection serves whichever branch runs below; only one branch runs per
            // call, so conditions from different kinds never mix.
            DBOperativeCollection dcSearch = new DBOperativeCollection();

            try
            {
                this.FilterCodeGroupType = type;
                if (initialType is string)
                {
                    this.InitialType = Converter.CastToString(initialType);
                }
                else if (initialType is int)
                {
                    this.InitialTypeKey = Converter.CastToInt(initialType);
                }
                this.InitialCode = initialCode;

                // Each branch sets the window title and registers the collection class for its
                // kind under the code collection id. For a kind that matches no branch, the title
                // stays "Filter Code" and no code collection is registered in this call.
                if (type == CDRFilterCodeGroupType.LicenseCategory)   // license category
                {
                    popupTitle = "License Categories";
                    CompList.Add("Welririx.CDR.BusinessLicense.LicenseCategoryCollection",
                                 LicenseFilterCodePopupApplet.m_FilterCodeCollection);

                    if (this.InitialType != null && this.InitialType.Trim() != "")   // if the license type itself has license category settings
                    {
                        // load the license filter group
                        ILicenseType cLicenseType = (ILicenseType)NewComponent("Welririx.CDR.BusinessLicense.LicenseType");
                        // The license type is looked up by its code string, unlike the other two
                        // kinds, which look up their types by integer key.
                        cLicenseType.LicenseType = this.InitialType;
                        lrReturn = cLicenseType.LoadByID();

                        // Groups are read only if the license type loads and a row is found. A
                        // failed load also keeps the window from opening, while a successful load
                        // with no row found still opens it with the group collection untouched.
                        if (lrReturn.IsSuccess && (!lrReturn.IsNoDataFound))
                        {
                            // A separate collection receives the query result, and its groups are
                            // then copied one by one into the shared collection that
                            // LoadFilterCode reads later.
                            IFilterGroupCollection cLicenseTypeFilters =
                                 (IFilterGroupCollection)NewComponent("Welririx.CDR.BusinessLicense.FilterGroupCollection",
                                                                      this.CurrentUser.UserInfo);

                            IFilterGroupCollection cFilters = (IFilterGroupCollection)CompList.GetByID(
                                                                 LicenseFilterCodePopupApplet.m_FilterGroupCollection);

                            if (cFilters != null && cLicenseTypeFilters != null)
                            {
                                // The shared collection is emptied first so groups from a previous
                                // opening or another kind do not linger.
                                cFilters.Clear();

                                // Both conditions go into the same search: the group must be of
                                // the license category kind and be linked to this license type's
                                // key.
                                dcSearch.Add(new Welririx.Core.Data.IDOperativeByCommonID("CDR.BusinessLicense",
                                                                                        "FilterGroup.GroupType",
                                                                                        ComparisonOperator.Equal,
                                                                                        CDRFilterCodeGroupType.LicenseCategory));
                                dcSearch.Add(new Welririx.Core.Data.IDOperativeByCommonID("CDR.BusinessLicense",
                                                                                        "FilterGroup.LicenseTypeLinks.LicenseType",
                                                                                        ComparisonOperator.Equal,
                                                                                        cLicenseType.LicenseTypeKey));
                                // This assignment replaces the LoadByID result, so from here on
                                // the returned result reflects the group load and the copies
                                // below.
                                lrReturn = cLicenseTypeFilters.Load(dcSearch);

                                bool bHasLicenseWideAllowableFilter = false;

                                // Groups are copied in load order until one has ShowAllCode set.
                                // For example, groups A, B and C with only B showing all codes
                                // copy A and B, stop, and then the collection is cleared below,
                                // leaving it empty.
                                foreach (IFilterGroup cFilterGroup in cLicenseTypeFilters)
                                {
                                    lrReturn += cFilters.Add(cFilterGroup);

                                    if (cFilterGroup.ShowAllCode)
                                    {
                                        // add all, no filter then
                                        bHasLicenseWideAllowableFilter = true;
                                        break;
                                    }
                                }

                                // An empty group collection makes LoadFilterCode skip group
                                // filtering and list every code of the kind, which is how a
                                // show-all group widens the popup to all codes.
                                if (bHasLicenseWideAllowableFilter)
                                {
                                    lrReturn += cFilters.Clear();
                                }
                            }
                        }
                    }
                }
                else if (type == CDRFilterCodeGroupType.InspectionResult)   // inspection result
                {
                    // Same steps as the license category branch, but the parent is an inspection
                    // type found by the integer key in InitialTypeKey rather than by a code
                    // string.
                    popupTitle = "Inspection Results";
                    CompList.Add("Welririx.CDR.BusinessLicense.InspectionResultCollection",
                                 LicenseFilterCodePopupApplet.m_FilterCodeCollection);

                    // Keys of 1 or less, including the fallback 1 for an absent state value, skip
                    // the group load, so the group collection is neither cleared nor reloaded in
                    // this call.
                    if (this.InitialTypeKey > 1)   // if the initial type key exists
                    {
                        // load the inspection type filter group
                        IInspectionType cInspectionType = (IInspectionType)NewComponent("Welririx.CDR.BusinessLicense.InspectionType");
                        cInspectionType.InspectionTypeKey = this.InitialTypeKey;
                        // The type is loaded by key to confirm it exists before its key is used in
                        // the link condition below.
                        lrReturn = cInspectionType.LoadByKey();

                        if (lrReturn.IsSuccess && (!lrReturn.IsNoDataFound))
                        {
                            IFilterGroupCollection cInspectionTypeFilters =
                                 (IFilterGroupCollection)NewComponent("Welririx.CDR.BusinessLicense.FilterGroupCollection",
                                                                      this.CurrentUser.UserInfo);

                            IFilterGroupCollection cFilters = (IFilterGroupCollection)CompList.GetByID(
                                                                 LicenseFilterCodePopupApplet.m_FilterGroupCollection);

                            if (cFilters != null && cInspectionTypeFilters != null)
                            {
                                cFilters.Clear();

                                // Only inspection result groups linked to this inspection type
                                // match.
                                dcSearch.Add(new Welririx.Core.Data.IDOperativeByCommonID("CDR.BusinessLicense",
                                                                                        "FilterGroup.GroupType",
                                                                                        ComparisonOperator.Equal,
                                                                                        CDRFilterCodeGroupType.InspectionResult));
                                dcSearch.Add(new Welririx.Core.Data.IDOperativeByCommonID("CDR.BusinessLicense",
                                                                                        "FilterGroup.InspectionTypeLinks.InspectionType",
                                                                                        ComparisonOperator.Equal,
                                                                                        cInspectionType.InspectionTypeKey));
                                // As in the license category branch, this result replaces the type
                                // load's result.
                                lrReturn = cInspectionTypeFilters.Load(dcSearch);

                                bool bHasLicenseWideAllowableFilter = false;

                                // As in the license category branch, the first group with
                                // ShowAllCode stops the copy and the collection is emptied below.
                                foreach (IFilterGroup cFilterGroup in cInspectionTypeFilters)
                                {
                                    lrReturn += cFilters.Add(cFilterGroup);

                                    if (cFilterGroup.ShowAllCode)
                                    {
                                        // add all, no filter then
                                        bHasLicenseWideAllowableFilter = true;
                                        break;
                                    }
                                }

                                if (bHasLicenseWideAllowableFilter)
                                {
                                    lrReturn += cFilters.Clear();
                                }
                            }
                        }
                    }
                }
                else if (type == CDRFilterCodeGroupType.ReviewResult)   // review result
                {
                    // Mirrors the inspection result branch with review types, review result groups
                    // and the review type link.
                    popupTitle = "Review Results";
                    CompList.Add("Welririx.CDR.BusinessLicense.ReviewResultCollection",
                                 LicenseFilterCodePopupApplet.m_FilterCodeCollection);

                    if (this.InitialTypeKey > 1)   // if review type is not none
                    {
                        // load the review type filter group
                        IReviewType cReviewType = (IReviewType)NewComponent("Welririx.CDR.BusinessLicense.ReviewType");
                        cReviewType.ReviewTypeKey = this.InitialTypeKey;
                        // A failed load keeps the window from opening; a successful load with no
                        // row found skips the groups and still opens it.
                        lrReturn = cReviewType.LoadByKey();

                        if (lrReturn.IsSuccess && (!lrReturn.IsNoDataFound))
                        {
                            IFilterGroupCollection cReviewTypeFilters =
                                 (IFilterGroupCollection)NewComponent("Welririx.CDR.BusinessLicense.FilterGroupCollection",
                                                                      this.CurrentUser.UserInfo);

                            IFilterGroupCollection cFilters = (IFilterGroupCollection)CompList.GetByID(
                                                                 LicenseFilterCodePopupApplet.m_FilterGroupCollection);

                            if (cFilters != null && cReviewTypeFilters != null)
                            {
                                cFilters.Clear();

                                // Only review result groups linked to this review type match.
                                dcSearch.Add(new Welririx.Core.Data.IDOperativeByCommonID("CDR.BusinessLicense",
                                                                                        "FilterGroup.GroupType",
                                                                                        ComparisonOperator.Equal,
                                                                                        CDRFilterCodeGroupType.ReviewResult));
                                dcSearch.Add(new Welririx.Core.Data.IDOperativeByCommonID("CDR.BusinessLicense",
                                                                                        "FilterGroup.ReviewTypeLinks.ReviewType",
                                                                                        ComparisonOperator.Equal,
                                                                                        cReviewType.ReviewTypeKey));
                                lrReturn = cReviewTypeFilters.Load(dcSearch);

                                bool bHasLicenseWideAllowableFilter = false;

                                // Same copy-and-stop rule as the other two branches.
                                foreach (IFilterGroup cFilterGroup in cReviewTypeFilters)
                                {
                                    lrReturn += cFilters.Add(cFilterGroup);

                                    if (cFilterGroup.ShowAllCode)
                                    {
                                        // add all, no filter then
                                        bHasLicenseWideAllowableFilter = true;
                                        break;
                                    }
                                }

                                if (bHasLicenseWideAllowableFilter)
                                {
                                    lrReturn += cFilters.Clear();
                                }
                            }
                        }
                    }
                }

                // The window is 675 by 586 with the title chosen above; OpenModalWindow reads
                // PageUrl, which depends on the kind stored at the top of this method.
                if (lrReturn.IsSuccess)
                {
                    lrReturn = OpenModalWindow(PageUrl, 675, 586, popupTitle);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any step are shown to the user instead of propagating; the
                // caller then gets the result held before the throw.
                this.OpenErrorBox(ex);
            }

            return lrReturn;
        }

        protected override Result InitialLoad()
        {
            // Runs on the popup's first load. Base loading comes first, then the code box is
            // prefilled with InitialCode so the user sees the term the first search used. Results
            // are combined with +, so each step still runs after an earlier one fails and the
            // failure shows in the returned result.
            Result loReturn = Result.Success;

            // load the view normally
            loReturn = loReturn + base.InitialLoad();

            // Skipped for an empty or whitespace code; a missing ebCode control is ignored.
            if (this.InitialCode != null && this.InitialCode.Trim() != "")
            {
                EditBox cCode = (EditBox)this.FindControl("ebCode");
                if (cCode != null)
                {
                    cCode.Text = InitialCode;
                }
            }

            // The first search passes true so LoadFilterCode uses InitialCode from state with an
            // empty description, rather than reading the controls.
            loReturn = loReturn + this.LoadFilterCode(true);

            // Adds the CALENDAR script include to the page on each first load of the popup.
            this.Page.ScriptMgr.Includes.Add("CALENDAR");

            return loReturn;
        }
        /// <remarks>
        /// Override this method to define which state values you want to clear
        /// </remarks>
        protected override void CleanUpStateSettings()
        {
            // Base cleanup runs first; then the four values InitView stored are removed, after
            // which the getters return their fallbacks: empty strings, key 1 and the enum default.
            base.CleanUpStateSettings();

            this.ClearStateValue("InitialCode");
            this.ClearStateValue("InitialType");
            this.ClearStateValue("InitialTypeKey");
            this.ClearStateValue("FilterCodeGroupType");
        }

        //=========================================================
        // Public Methods
        //=========================================================

        /// <summary>Event handler for On Demand option of the popup.</summary>
        /// <returns>The result of this method.</returns>
        public Result OnSearch()
        {
            // Search handler. It loads codes from the current code and description boxes and, only
            // if that succeeds, calls RefreshCodeGrid, which loads them again from the same boxes
            // and then redraws the grid.
            Result lrReturn = Result.Success;

            lrReturn = this.LoadFilterCode(false);

            if (lrReturn.IsSuccess)
            {
                lrReturn = RefreshCodeGrid();
            }

            return lrReturn;
        }
        /// <summary>Event handler for On Select option of the applet.</summary>
        /// <returns>The result of this method.</returns>
        public Result OnSelect()
        {
            Result lrReturn = Result.Success;
            // Values handed back to the opener: slot 0 gets the selected grid key, slot 1 stays an
            // empty string and slot 2 stays the int 1, the same fallbacks the InitialType and
            // InitialTypeKey getters use.
            object[] aoReturnValue = new object[3]{"", "", 1};
            GridState oGridState = (GridState)this.GetControlValue("gFilterCodePopup");
            // Without grid state or a selected row the popup stays open and Success is returned,
            // so the user can pick again.
            if (oGridState != null)
            {
                if (oGridState.SelectedKey != null)
                {
                    aoReturnValue[0] = oGridState.SelectedKey;
                    lrReturn = this.CloseModalView(aoReturnValue);
                }
            }

            return lrReturn;
        }

        /// <summary>clear the controls at the view</summary>
        /// <returns>The result of the method.</returns>
        public Result OnClear()
        {
            Result lrReturn = Result.Success;

            // Keys whose current values are strings are gathered first and changed in a second
            // pass, so no value is changed while the enumerator is in use.
            System.Collections.IDictionaryEnumerator cEnumerator = this.VContext.ControlValues.GetEnumerator();
            System.Collections.ArrayList aValueType = new System.Collections.ArrayList();
            while (cEnumerator.MoveNext())
            {
                if (cEnumerator.Value.GetType() == typeof(string))
                {
                    aValueType.Add(cEnumerator.Key.ToString());
                }
            }

            // Only string controls whose keys start with "eb" are blanked, such as the ebCode and
            // ebDesc search boxes; other controls, including the effective-only checkbox, keep
            // their values.
            foreach (string s in aValueType)
            {
                if (s.StartsWith("eb"))
                {
                    lrReturn = this.SetControlValue(s, "");
                }
            }

            // The code collection is emptied without a reload, so the redrawn grid shows no rows
            // until the next search.
            IComponentCollection cCodes = (IComponentCollection)CompList.GetByID(
                                          LicenseFilterCodePopupApplet.m_FilterCodeCollection);
            if (cCodes != null)
            {
                cCodes.Clear();
            }

            GridState oGridState = (GridState)this.GetControlValue("gFilterCodePopup");
            if (oGridState != null)
            {
                // The redraw result is combined with the last control reset result.
                lrReturn = lrReturn + oGridState.Refresh(true);
            }

            return lrReturn;
        }

        //=========================================================
        // Private Methods
        //=========================================================
        /// <summary>Load filter code.</summary>
        /// <param name="bIsInitialSearch">Whether this search is the initial search.</param>
        /// <returns>The result of this method.</returns>
        private Result LoadFilterCode(bool bIsInitialSearch)
        {
            // Fills the code collection for the stored kind. It clears the collection, then builds
            // either a group-filtered search through the kind's link table or a direct search on
            // the code table. Both add optional Like conditions on code and description and an
            // effective-date window. If clearing fails, that result is returned; if either
            // collection is missing, nothing more happens.
            Result lrReturn = Result.Success;

            // These two names build the property paths in the search. For a license category with
            // groups, the code condition path is "LicenseCategoryGroupLink.LicenseCategory.Code";
            // without groups it is "LicenseCategory.Code". A kind matching none of the branches
            // leaves both empty.
            string sGroupLink = "";
            string sFilterCode = "";

            if (this.FilterCodeGroupType == CDRFilterCodeGroupType.LicenseCategory)
            {
                sGroupLink = "LicenseCategoryGroupLink";
                sFilterCode = "LicenseCategory";
            }
            else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.InspectionResult)
            {
                sGroupLink = "InspectionResultGroupLink";
                sFilterCode = "InspectionResult";
            }
            else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.ReviewResult)
            {
                sGroupLink = "ReviewResultGroupLink";
                sFilterCode = "ReviewResult";
            }

            IComponentCollection cCodes = (IComponentCollection)CompList.GetByID(
                                         LicenseFilterCodePopupApplet.m_FilterCodeCollection);
            IFilterGroupCollection cFilters = (IFilterGroupCollection)CompList.GetByID(
                                             LicenseFilterCodePopupApplet.m_FilterGroupCollection);

            DBOperativeCollection dcSearch = new DBOperativeCollection();

            // The collection is cleared before any search so a failed or empty search never shows
            // rows from the previous one.
            if (cCodes != null)
            {
                lrReturn = cCodes.Clear();
            }

            if (lrReturn.IsSuccess && (cCodes != null) && (cFilters != null))
            {
                string sCode;
                string sDesc;

                // The initial search uses the stored code and no description; later searches read
                // the ebCode and ebDesc controls.
                if (bIsInitialSearch)
                {
                    sCode = this.InitialCode;
                    sDesc = "";
                }
                else
                {
                    sCode = (string)GetControlValContaining("ebCode");
                    sDesc = (string)GetControlValContaining("ebDesc");
                }

                if (lrReturn.IsSuccess)
                {
                    if (cFilters.Count > 0)   // if there are filter groups set on the license type
                    {
                        // load all license categories of the filter groups
                        DBOperativeCollection dcTemp = new DBOperativeCollection();
                        // Link collections for all three kinds are created, but only the one
                        // matching the stored kind is loaded below.
                        ILicenseCategoryGroupLinkCollection cCategoryGroupLinks =
                           (ILicenseCategoryGroupLinkCollection)NewComponent("Welririx.CDR.BusinessLicense.LicenseCategoryGroupLinkCollection", this.CurrentUser);
                        IInspectionResultGroupLinkCollection cResultGroupLinks =
                           (IInspectionResultGroupLinkCollection)NewComponent("Welririx.CDR.BusinessLicense.InspectionResultGroupLinkCollection", this.CurrentUser);
                        IReviewResultGroupLinkCollection cReviewResultGroupLinks =
                           (IReviewResultGroupLinkCollection)NewComponent("Welririx.CDR.BusinessLicense.ReviewResultGroupLinkCollection", this.CurrentUser);

                        dcTemp = new DBOperativeCollection();

                        // One name condition per filter group, nested and joined by Or, so a link
                        // row matches if it belongs to any of the groups. With groups G1 and G2
                        // the nest reads: the link's group name equals G1, or it equals G2.
                        foreach (IFilterGroup cFilterGroup in cFilters)
                        {
                            dcTemp.Add(new Welririx.Core.Data.IDOperativeByCommonID("CDR.BusinessLicense",
                                                                                  sGroupLink + ".FilterGroup.Name",
                                                                                  ComparisonOperator.Equal,
                                                                                  cFilterGroup.Name));
                        }

                        dcSearch.Add(new Welririx.Core.Data.IDOpNestCollection(dcTemp,
                                                                             Concatinator.Or,
                                                                             Concatinator.None));

                        // A blank code or description adds no condition, so an empty search lists
                        // every code in the groups; non-blank values go to a Like comparison as
                        // typed.
                        if (sCode.Trim() != "")
                        {
                            dcSearch.Add(new Welririx.Core.Data.IDOperativeByCommonID("CDR.BusinessLicense",
                                                                                    sGroupLink + "." + sFilterCode + ".Code",
                                                                                    ComparisonOperator.Like,
                                                                                    sCode));
                        }
                        if (sDesc.Trim() != "")
                        {
                            dcSearch.Add(new Welririx.Core.Data.IDOperativeByCommonID("CDR.BusinessLicense",
                                                                                    sGroupLink + "." + sFilterCode + ".Description",
                                                                                    ComparisonOperator.Like,
                                                                                    sDesc));
                        }
                        // If the checkbox name cannot be resolved, the effective-only filter is
                        // applied anyway; otherwise the checkbox's boolean value decides.
                        string sEffectiveOnlyId = this.GetDecoratedName("cbEffectiveOnly");
                        if (sEffectiveOnlyId == null ||
                            ((bool)this.GetControlValue(sEffectiveOnlyId)))   // if only show effective filter codes
                        {
                            // A code is listed only if its effective date is set and on or before
                            // today, and its expire date is set and strictly after today. For
                            // example, with today as day 10, a code effective on day 10 and
                            // expiring on day 20 is listed, one expiring on day 10 is not, and one
                            // with no expire date is not listed while this filter is on.
                            DBOperativeCollection dcIsEffectiveDate = new DBOperativeCollection();
                            dcIsEffectiveDate.Add(new Welririx.Core.Data.IDOperativeByCommonID("CDR.BusinessLicense",
                                                                                             sGroupLink + "." + sFilterCode + ".EffectiveDate",
                                                                                             ComparisonOperator.IsNot,
                                                                                             "null"));
                            dcIsEffectiveDate.Add(new Welririx.Core.Data.IDOperativeByCommonID("CDR.BusinessLicense",
                                                                                             sGroupLink + "." + sFilterCode + ".EffectiveDate",
                                                                                             ComparisonOperator.LessEqual,
                                                                                             ServerApplication.GetDateToday()));
                            dcSearch.Add(new Welririx.Core.Data.IDOpNestCollection(dcIsEffectiveDate,
                                                                                 Concatinator.And,
                                                                                 Concatinator.None));

                            DBOperativeCollection dcIsNotExpired = new DBOperativeCollection();
                            dcIsNotExpired.Add(new Welririx.Core.Data.IDOperativeByCommonID("CDR.BusinessLicense",
                                                                                          sGroupLink + "." + sFilterCode + ".ExpireDate",
                                                                                          ComparisonOperator.IsNot,
                                                                                          "null"));
                            dcIsNotExpired.Add(new Welririx.Core.Data.IDOperativeByCommonID("CDR.BusinessLicense",
                                                                                          sGroupLink + "." + sFilterCode + ".ExpireDate",
                                                                                          ComparisonOperator.Greater,
                                                                                          ServerApplication.GetDateToday()));
                            dcSearch.Add(new Welririx.Core.Data.IDOpNestCollection(dcIsNotExpired,
                                                                                 Concatinator.And,
                                                                                 Concatinator.None));
                        }

                        // load the filter codes
                        if (this.FilterCodeGroupType == CDRFilterCodeGroupType.LicenseCategory)
                        {
                            // Each link row supplies only a code; the full category is then loaded
                            // by that key so the grid gets a complete record.
                            lrReturn = cCategoryGroupLinks.Load(dcSearch);

                            foreach (ILicenseCategoryGroupLink cCategoryGroupLink in cCategoryGroupLinks)
                            {
                                ILicenseCategory cCategory = (ILicenseCategory)NewComponent("Welririx.CDR.BusinessLicense.LicenseCategory", this.CurrentUser);
                                cCategory.Code = cCategoryGroupLink.LicenseCategory.Code;
                                // The result accumulates, and the check below reads the
                                // accumulated result, not only this load's.
                                lrReturn += cCategory.LoadByKey();

                                if (lrReturn.IsSuccess && (!lrReturn.IsNoDataFound))
                                {
                                    IComponent cTemp = null;
                                    // A code linked through several matching groups appears once
                                    // per group in the link results; FindByKey keeps only the
                                    // first copy.
                                    cCodes.FindByKey(cCategory.Code, ref cTemp);
                                    if (cTemp == null)
                                    {
                                        cCodes.Add(cCategory);
                                    }
                                }
                            }
                        }
                        else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.InspectionResult)
                        {
                            // Same resolve-and-deduplicate steps as the license category branch,
                            // for inspection results.
                            lrReturn = cResultGroupLinks.Load(dcSearch);

                            foreach (IInspectionResultGroupLink cResultGroupLink in cResultGroupLinks)
                            {
                                IInspectionResult cResult = (IInspectionResult)NewComponent("Welririx.CDR.BusinessLicense.InspectionResult", this.CurrentUser);
                                cResult.Code = cResultGroupLink.InspectionResult.Code;
                                lrReturn += cResult.LoadByKey();

                                if (lrReturn.IsSuccess && (!lrReturn.IsNoDataFound))
                                {
                                    IComponent cTemp = null;
                                    cCodes.FindByKey(cResult.Code, ref cTemp);
                                    if (cTemp == null)
                                    {
                                        cCodes.Add(cResult);
                                    }
                                }
                            }
                        }
                        else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.ReviewResult)
                        {
                            // Same steps for review results.
                            lrReturn = cReviewResultGroupLinks.Load(dcSearch);

                            foreach (IReviewResultGroupLink cReviewResultGroupLink in cReviewResultGroupLinks)
                            {
                                IReviewResult cResult = (IReviewResult)NewComponent("Welririx.CDR.BusinessLicense.ReviewResult", this.CurrentUser);
                                cResult.Code = cReviewResultGroupLink.ReviewResult.Code;
                                lrReturn += cResult.LoadByKey();

                                if (lrReturn.IsSuccess && (!lrReturn.IsNoDataFound))
                                {
                                    IComponent cTemp = null;
                                    cCodes.FindByKey(cResult.Code, ref cTemp);
                                    if (cTemp == null)
                                    {
                                        cCodes.Add(cResult);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without filter groups the code table is searched directly, with the same
                        // optional code, description and effective-date conditions on paths that
                        // carry no link prefix.
                        if (sCode.Trim() != "")
                        {
                            dcSearch.Add(new Welririx.Core.Data.IDOperativeByCommonID("CDR.BusinessLicense",
                                                                                    sFilterCode + ".Code",
                                                                                    ComparisonOperator.Like,
                                                                                    sCode));
                        }
                        if (sDesc.Trim() != "")
                        {
                            dcSearch.Add(new Welririx.Core.Data.IDOperativeByCommonID("CDR.BusinessLicense",
                                                                                    sFilterCode + ".Description",
                                                                                    ComparisonOperator.Like,
                                                                                    sDesc));
                        }
                        string sEffectiveOnlyId = this.GetDecoratedName("cbEffectiveOnly");
                        if (sEffectiveOnlyId == null ||
                            ((bool)this.GetControlValue(sEffectiveOnlyId)))   // if only show effective filter codes
                        {
                            DBOperativeCollection dcIsEffectiveDate = new DBOperativeCollection();
                            dcIsEffectiveDate.Add(new Welririx.Core.Data.IDOperativeByCommonID("CDR.BusinessLicense",
                                                                                             sFilterCode + ".EffectiveDate",
                                                                                             ComparisonOperator.IsNot,
                                                                                             "null"));
                            dcIsEffectiveDate.Add(new Welririx.Core.Data.IDOperativeByCommonID("CDR.BusinessLicense",
                                                                                             sFilterCode + ".EffectiveDate",
                                                                                             ComparisonOperator.LessEqual,
                                                                                             ServerApplication.GetDateToday()));
                            dcSearch.Add(new Welririx.Core.Data.IDOpNestCollection(dcIsEffectiveDate,
                                                                                 Concatinator.And,
                                                                                 Concatinator.None));

                            DBOperativeCollection dcIsNotExpired = new DBOperativeCollection();
                            dcIsNotExpired.Add(new Welririx.Core.Data.IDOperativeByCommonID("CDR.BusinessLicense",
                                                                                          sFilterCode + ".ExpireDate",
                                                                                          ComparisonOperator.IsNot,
                                                                                          "null"));
                            dcIsNotExpired.Add(new Welririx.Core.Data.IDOperativeByCommonID("CDR.BusinessLicense",
                                                                                          sFilterCode + ".ExpireDate",
                                                                                          ComparisonOperator.Greater,
                                                                                          ServerApplication.GetDateToday()));
                            dcSearch.Add(new Welririx.Core.Data.IDOpNestCollection(dcIsNotExpired,
                                                                                 Concatinator.And,
                                                                                 Concatinator.None));
                        }

                        // Here the collection loads straight from the search, with no per-code
                        // reload and no duplicate check.
                        lrReturn = cCodes.Load(dcSearch);
                    }
                }
            }

            return lrReturn;
        }
        /// <summary>Refresh the filter code grid.</summary>
        /// <returns>The result of this method.</returns>
        private Result RefreshCodeGrid()
        {
            // Reloads the code collection from the current search boxes, then redraws the grid
            // with Refresh(true). The redraw runs even if the load failed, and both results are
            // combined.
            Result lrReturn = Result.Success;

            lrReturn = this.LoadFilterCode(false);

            GridState oGridState = (GridState)this.GetControlValue("gFilterCodePopup");
            if (oGridState != null)
            {
                lrReturn = lrReturn + oGridState.Refresh(true);
            }

            return lrReturn;
        }
        /// <summary>Event handler for On Add option of the applet.</summary>
        /// <returns>The result of the method.</returns>
        public Welririx.Core.Result OnRowAdd()
        {
            // Grid add handler. The matching Validate method copies the first added row into a new
            // component, which is added only if validation passes. On success the grid edits are
            // accepted and the grid is redrawn; unlike OnRowChange, this does not reload the code
            // collection, and the redraw's result is not kept.
            Result lrReturn = Result.Success;

            if (this.FilterCodeGroupType == CDRFilterCodeGroupType.LicenseCategory)
            {
                ILicenseCategory cCode = (ILicenseCategory)NewComponent("Welririx.CDR.BusinessLicense.LicenseCategory",
                                                                         this.CurrentUser.UserInfo);
                if (ValidateLicenseCategory(cCode))
                {
                    lrReturn = cCode.Add();
                }
            }
            else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.ReviewResult)
            {
                IReviewResult cCode = (IReviewResult)NewComponent("Welririx.CDR.BusinessLicense.ReviewResult",
                                                                   this.CurrentUser.UserInfo);
                if (ValidateReviewResult(cCode))
                {
                    lrReturn = cCode.Add();
                }
            }
            else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.InspectionResult)
            {
                IInspectionResult cCode = (IInspectionResult)NewComponent("Welririx.CDR.BusinessLicense.InspectionResult",
                                                                          this.CurrentUser.UserInfo);
                if (ValidateInspectionResult(cCode))
                {
                    lrReturn = cCode.Add();
                }
            }

            // The redraw below runs only when AcceptEdits succeeds; a failing accept is what gets
            // returned.
            if (lrReturn.IsSuccess)
            {
                GridState oGridState = (GridState)this.GetControlValue("gFilterCodePopup");
                if (oGridState != null)
                {
                    lrReturn = oGridState.AcceptEdits();
                    if (lrReturn.IsSuccess)
                    {
                        oGridState.Refresh(true);
                    }
                }
            }

            return lrReturn;
        }
        /// <summary>Event handler for On Change option of the applet.</summary>
        /// <returns>The result of the method.</returns>
        public Result OnRowChange()
        {
            // Grid change handler. The Validate method loads the stored record by the row's code
            // and overlays the grid's description and dates; Update runs only if that succeeds.
            // After the edits are accepted, RefreshCodeGrid reloads the codes so the grid shows
            // the saved values.
            Result lrReturn = Result.Success;

            if (this.FilterCodeGroupType == CDRFilterCodeGroupType.LicenseCategory)
            {
                ILicenseCategory cCode = (ILicenseCategory)NewComponent("Welririx.CDR.BusinessLicense.LicenseCategory",
                                                                         this.CurrentUser.UserInfo);
                if (ValidateLicenseCategory(cCode))
                {
                    lrReturn = cCode.Update();
                }
            }
            else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.ReviewResult)
            {
                IReviewResult cCode = (IReviewResult)NewComponent("Welririx.CDR.BusinessLicense.ReviewResult",
                                                                   this.CurrentUser.UserInfo);
                if (ValidateReviewResult(cCode))
                {
                    lrReturn = cCode.Update();
                }
            }
            else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.InspectionResult)
            {
                IInspectionResult cCode = (IInspectionResult)NewComponent("Welririx.CDR.BusinessLicense.InspectionResult",
                                                                          this.CurrentUser.UserInfo);
                if (ValidateInspectionResult(cCode))
                {
                    lrReturn = cCode.Update();
                }
            }

            if (lrReturn.IsSuccess)
            {
                GridState oGridState = (GridState)this.GetControlValue("gFilterCodePopup");
                if (oGridState != null)
                {
                    lrReturn = oGridState.AcceptEdits();
                    if (lrReturn.IsSuccess)
                    {
                        lrReturn = RefreshCodeGrid();
                    }
                }
            }

            return lrReturn;
        }
        /// <summary>Event handler for On Delete option of the applet.</summary>
        /// <returns>The result of the method.</returns>
        public Result OnRowDelete()
        {
            // Grid delete handler. Only the first deleted key is used. The record is loaded by
            // that code and deleted only if the load succeeds and finds a row, so a key with no
            // record is skipped without an error.
            Result lrReturn = Result.Success;

            GridState oGridState = (GridState)this.GetControlValue("gFilterCodePopup");
            if (oGridState != null && oGridState.DeletedKeys.Count > 0)
            {
                if (this.FilterCodeGroupType == CDRFilterCodeGroupType.LicenseCategory)
                {
                    ILicenseCategory cCode = (ILicenseCategory)NewComponent("Welririx.CDR.BusinessLicense.LicenseCategory",
                                                                             this.CurrentUser.UserInfo);
                    // The grid key is the code string, the same key LoadByKey uses to find the
                    // record.
                    cCode.Code = oGridState.DeletedKeys[0].ToString();
                    lrReturn = cCode.LoadByKey();
                    if (lrReturn.IsSuccess && (!lrReturn.IsNoDataFound))
                    {
                        lrReturn = cCode.Delete();
                    }
                }
                else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.ReviewResult)
                {
                    IReviewResult cCode = (IReviewResult)NewComponent("Welririx.CDR.BusinessLicense.ReviewResult",
                                                                         this.CurrentUser.UserInfo);
                    cCode.Code = oGridState.DeletedKeys[0].ToString();
                    lrReturn = cCode.LoadByKey();
                    if (lrReturn.IsSuccess && (!lrReturn.IsNoDataFound))
                    {
                        lrReturn = cCode.Delete();
                    }
                }
                else if (this.FilterCodeGroupType == CDRFilterCodeGroupType.InspectionResult)
                {
                    IInspectionResult cCode = (IInspectionResult)NewComponent("Welririx.CDR.BusinessLicense.InspectionResult",
                                                                              this.CurrentUser.UserInfo);
                    cCode.Code = oGridState.DeletedKeys[0].ToString();
                    lrReturn = cCode.LoadByKey();
                    if (lrReturn.IsSuccess && (!lrReturn.IsNoDataFound))
                    {
                        lrReturn = cCode.Delete();
                    }
                }
            }

            // The reload also runs when there was no grid state or no deleted key, as long as the
            // result is still successful.
            if (lrReturn.IsSuccess)
            {
                lrReturn = RefreshCodeGrid();
            }

            return lrReturn;
        }
        /// <summary>
        /// Validate the grid, create a new license category object with the modified/added data.
        /// </summary>
        /// <param name="oCode">The updated/added license category object.</param>
        /// <returns>True if the grid is updated or added latest, otherwise false.</returns>
        private bool ValidateLicenseCategory(ILicenseCategory oCode)
        {
            // Copies the grid's pending row into oCode and returns whether it may be saved. Added
            // rows take precedence over updated rows, and only row 0 of either is read. The
            // parameter is not ref, so a component created here for a null argument is not seen by
            // the caller, which must pass its own. Without grid state it returns false and sets no
            // message.
            Result lrReturn = Result.Success;
            bool lbReturn = true;
            GridState oGridState = (GridState)this.GetControlValue("gFilterCodePopup");
            if (oGridState != null)
            {
                if (oCode == null)
                {
                    oCode = (ILicenseCategory)NewComponent("Welririx.CDR.BusinessLicense.LicenseCategory",
                                                            this.CurrentUser.UserInfo);
                }

                // An added row needs a non-blank code; description and dates are taken as typed.
                // Blank date cells become DateTime.MinValue; other text goes through
                // DateTime.Parse, which uses the current culture and throws if it cannot read the
                // text.
                if (oGridState.AddedRows.Count > 0)
                {
                    string lsCode = oGridState.AddedRows[0].Cells["gcCode"].Value.ToString();
                    string lsDesc = oGridState.AddedRows[0].Cells["gcDescription"].Value.ToString();
                    string lsEffectiveDate = oGridState.AddedRows[0].Cells["gcEffectiveDate"].Value.ToString();
                    string lsExpireDate = oGridState.AddedRows[0].Cells["gcExpireDate"].Value.ToString();

                    // A whitespace-only code counts as blank: the message is set, false is
                    // returned and oCode is left unfilled.
                    if (lsCode.Trim() == "")
                    {
                        lbReturn = false;
                        SetValidationMessage("grid!gcCode", "Enter a code.");
                    }
                    else
                    {
                        oCode.Code = lsCode;
                        oCode.Description = lsDesc;
                        oCode.EffectiveDate = lsEffectiveDate.Trim() == "" ? DateTime.MinValue : DateTime.Parse(lsEffectiveDate);
                        oCode.ExpireDate = lsExpireDate.Trim() == "" ? DateTime.MinValue : DateTime.Parse(lsExpireDate);
                    }
                }
                else if (oGridState.UpdatedRows.Count > 0)
                {
                    // For an updated row the code cell is the lookup key. The stored record is
                    // loaded first so fields the grid does not hold keep their stored values, and
                    // then the description and dates are overwritten.
                    string lsCode = oGridState.UpdatedRows[0].Cells["gcCode"].Value.ToString();
                    oCode.Code = lsCode;
                    lrReturn = oCode.LoadByKey();
                    if (lrReturn.IsSuccess && !lrReturn.IsNoDataFound)
                    {
                        string lsDesc = oGridState.UpdatedRows[0].Cells["gcDescription"].Value.ToString();
                        string lsEffectiveDate = oGridState.UpdatedRows[0].Cells["gcEffectiveDate"].Value.ToString();
                        string lsExpireDate = oGridState.UpdatedRows[0].Cells["gcExpireDate"].Value.ToString();

                        oCode.Code = lsCode;
                        oCode.Description = lsDesc;
                        oCode.EffectiveDate = lsEffectiveDate.Trim() == "" ? DateTime.MinValue : DateTime.Parse(lsEffectiveDate);
                        oCode.ExpireDate = lsExpireDate.Trim() == "" ? DateTime.MinValue : DateTime.Parse(lsExpireDate);
                    }
                    else
                    {
                        // A code that finds no record, or a failed load, gives this message and
                        // false, so the caller skips Update.
                        lbReturn = false;
                        SetValidationMessage("grid!gcCode", "Cannot find updating code.");
                    }
                }
            }
            else
            {
                lbReturn = false;
            }

            return lbReturn;
        }

        /// <summary>
        /// Validate the grid, create a new review result object with the modified/added data.
        /// </summary>
        /// <param name="oCode">The updated/added review result object.</param>
        /// <returns>True if the grid is updated or added latest, otherwise false.</returns>
        private bool ValidateReviewResult(IReviewResult oCode)
        {
            // Same rules as ValidateLicenseCategory, applied to review results: the first added
            // row before the first updated row, a blank code rejected on add, a stored record
            // required on update, and blank dates stored as DateTime.MinValue.
            Result lrReturn = Result.Success;
            bool lbReturn = true;
            GridState oGridState = (GridState)this.GetControlValue("gFilterCodePopup");
            if (oGridState != null)
            {
                if (oCode == null)
                {
                    oCode = (IReviewResult)NewComponent("Welririx.CDR.BusinessLicense.ReviewResult",
                                                         this.CurrentUser.UserInfo);
                }

                if (oGridState.AddedRows.Count > 0)
                {
                    string lsCode = oGridState.AddedRows[0].Cells["gcCode"].Value.ToString();
                    string lsDesc = oGridState.AddedRows[0].Cells["gcDescription"].Value.ToString();
                    string lsEffectiveDate = oGridState.AddedRows[0].Cells["gcEffectiveDate"].Value.ToString();
                    string lsExpireDate = oGridState.AddedRows[0].Cells["gcExpireDate"].Value.ToString();

                    // Whitespace-only codes are rejected here as well, before any field of oCode
                    // is set.
                    if (lsCode.Trim() == "")
                    {
                        lbReturn = false;
                        SetValidationMessage("grid!gcCode", "Enter a code.");
                    }
                    else
                    {
                        oCode.Code = lsCode;
                        oCode.Description = lsDesc;
                        oCode.EffectiveDate = lsEffectiveDate.Trim() == "" ? DateTime.MinValue : DateTime.Parse(lsEffectiveDate);
                        oCode.ExpireDate = lsExpireDate.Trim() == "" ? DateTime.MinValue : DateTime.Parse(lsExpireDate);
                    }
                }
                else if (oGridState.UpdatedRows.Count > 0)
                {
                    // The update path reloads by code before overlaying, so an edited code cell
                    // looks up a different record rather than renaming the one shown.
                    string lsCode = oGridState.UpdatedRows[0].Cells["gcCode"].Value.ToString();
                    oCode.Code = lsCode;
                    lrReturn = oCode.LoadByKey();
                    if (lrReturn.IsSuccess && !lrReturn.IsNoDataFound)
                    {
                        string lsDesc = oGridState.UpdatedRows[0].Cells["gcDescription"].Value.ToString();
                        string lsEffectiveDate = oGridState.UpdatedRows[0].Cells["gcEffectiveDate"].Value.ToString();
                        string lsExpireDate = oGridState.UpdatedRows[0].Cells["gcExpireDate"].Value.ToString();

                        oCode.Code = lsCode;
                        oCode.Description = lsDesc;
                        oCode.EffectiveDate = lsEffectiveDate.Trim() == "" ? DateTime.MinValue : DateTime.Parse(lsEffectiveDate);
                        oCode.ExpireDate = lsExpireDate.Trim() == "" ? DateTime.MinValue : DateTime.Parse(lsExpireDate);
                    }
                    else
                    {
                        lbReturn = false;
                        SetValidationMessage("grid!gcCode", "Cannot find updating code.");
                    }
                }
            }
            else
            {
                lbReturn = false;
            }

            return lbReturn;
        }

        /// <summary>
        /// Validate the grid, create a new inspection result object with the modified/added data.
        /// </summary>
        /// <param name="oCode">The updated/added inspection result object.</param>
        /// <returns>True if the grid is updated or added latest, otherwise false.</returns>
        private bool ValidateInspectionResult(IInspectionResult oCode)
        {
            // Same rules again for inspection results; OnRowAdd and OnRowChange call it before Add
            // and Update respectively.
            Result lrReturn = Result.Success;
            bool lbReturn = true;
            GridState oGridState = (GridState)this.GetControlValue("gFilterCodePopup");
            if (oGridState != null)
            {
                if (oCode == null)
                {
                    oCode = (IInspectionResult)NewComponent("Welririx.CDR.BusinessLicense.InspectionResult",
                                                            this.CurrentUser.UserInfo);
                }

                if (oGridState.AddedRows.Count > 0)
                {
                    string lsCode = oGridState.AddedRows[0].Cells["gcCode"].Value.ToString();
                    string lsDesc = oGridState.AddedRows[0].Cells["gcDescription"].Value.ToString();
                    string lsEffectiveDate = oGridState.AddedRows[0].Cells["gcEffectiveDate"].Value.ToString();
                    string lsExpireDate = oGridState.AddedRows[0].Cells["gcExpireDate"].Value.ToString();

                    // The add path does not look up the code, so whether a duplicate code is
                    // accepted is left to Add.
                    if (lsCode.Trim() == "")
                    {
                        lbReturn = false;
                        SetValidationMessage("grid!gcCode", "Enter a code.");
                    }
                    else
                    {
                        oCode.Code = lsCode;
                        oCode.Description = lsDesc;
                        oCode.EffectiveDate = lsEffectiveDate.Trim() == "" ? DateTime.MinValue : DateTime.Parse(lsEffectiveDate);
                        oCode.ExpireDate = lsExpireDate.Trim() == "" ? DateTime.MinValue : DateTime.Parse(lsExpireDate);
                    }
                }
                else if (oGridState.UpdatedRows.Count > 0)
                {
                    // As in the other two methods, the record is loaded by the row's code before
                    // the grid values overwrite it.
                    string lsCode = oGridState.UpdatedRows[0].Cells["gcCode"].Value.ToString();
                    oCode.Code = lsCode;
                    lrReturn = oCode.LoadByKey();
                    if (lrReturn.IsSuccess && !lrReturn.IsNoDataFound)
                    {
                        string lsDesc = oGridState.UpdatedRows[0].Cells["gcDescription"].Value.ToString();
                        string lsEffectiveDate = oGridState.UpdatedRows[0].Cells["gcEffectiveDate"].Value.ToString();
                        string lsExpireDate = oGridState.UpdatedRows[0].Cells["gcExpireDate"].Value.ToString();

                        oCode.Code = lsCode;
                        oCode.Description = lsDesc;
                        // Both date cells follow the same rule: blank gives DateTime.MinValue,
                        // anything else is parsed with the current culture.
                        oCode.EffectiveDate = lsEffectiveDate.Trim() == "" ? DateTime.MinValue : DateTime.Parse(lsEffectiveDate);
                        oCode.ExpireDate = lsExpireDate.Trim() == "" ? DateTime.MinValue : DateTime.Parse(lsExpireDate);
                    }
                    else
                    {
                        lbReturn = false;
                        SetValidationMessage("grid!gcCode", "Cannot find updating code.");
                    }
                }
            }
            else
            {
                lbReturn = false;
            }

            return lbReturn;
        }
    }
}
