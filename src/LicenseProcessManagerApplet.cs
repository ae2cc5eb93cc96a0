/*
 * Runs the license administration tree page. It keeps the business objects the page works on in
 * CompList under fixed string IDs, persists extra state between requests, and picks a
 * page-specific load from the CurrentPage state value. SetDefaultValues creates each CompList
 * object only when its ID is absent, so repeated calls keep existing work. CleanUpStateSettings
 * clears the state keys the handlers write. RetrieveStateSettings and SaveStateSettings carry the
 * all-checks table across requests, and InitView resets CurrentPage to the tree page.
 */
using System;
using System.Collections;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.CDR.BusinessLicense;

namespace Welririx.CDR.BusinessLicense
{
	/// <summary>
	/// <remarks>
	/// Purpose: Licensing Administration Tree and Grid applet
	///
	/// Details: Operations in the Licensing Administration Tree Page are managed by this class.
	///          The Licensing Administration workflow has two pages: The Tree Page and the Grid Page.
	///          The Tree Page contains and manages the treeview that lists all the available actions
	/// 		 that can be performed in either the Tree Page or the Grid Page.
	/// 		 Operations in the Grid Page are handled by the LicenseProcessManagerApplet applet.
	///
	/// </remarks>
	/// </summary>
	public partial class LicenseProcessManagerApplet : CDRCommonApplet.CDRProcessManagerAppletBase
	{

		#region Constructor

		public LicenseProcessManagerApplet() : base()
		{
		}

		#endregion

		#region Core Methods

		/// <summary>
		/// A session key scoped to this applet instance, made of the instance ID followed by
		/// _SOURCE, so two open instances do not overwrite each other's popup source.
		/// CleanUpStateSettings removes it.
		/// </summary>
		protected string SessionPopupSource
		{
			get
			{
				return VContext.InstanceId.ToString() + "_SOURCE";
			}
		}
		/// <summary>
		/// Stored in state, and a missing value reads as false. OnAddInitialFeeType sets it, and
		/// InitialLoad uses it to hide ebProcessState on the fee setup pages.
		/// </summary>
		protected bool IsMileStone
		{
			get
			{
				//use this state to avoid losing the default value of "false" in session
				return ((GetStateValue("IsMileStone") != null) && (bool)GetStateValue("IsMileStone"));
			}
			set
			{
				this.SaveStateValue("IsMileStone", value);
			}
		}

		/// <summary>
		/// Reading this property advances it. The first read stores and returns 1, and each later
		/// read stores and returns the previous value plus 1, giving 1, 2, 3. Setting it to 10
		/// makes the next read return 11. Clearing NextProcessStateStatusCheckKey in
		/// CleanUpStateSettings restarts the sequence at 1.
		/// </summary>
		private int NextProcessStateStatusCheckKey
		{
			get
			{
				int newNext;
				if (GetStateValue<int?>("NextProcessStateStatusCheckKey") != null)
				{
					newNext = GetStateValue<int>("NextProcessStateStatusCheckKey") + 1;
					SaveStateValue("NextProcessStateStatusCheckKey", newNext);
					return newNext;
				}
				else
				{
					SaveStateValue("NextProcessStateStatusCheckKey", 1);
					return 1;
				}
			}
			set { SaveStateValue("NextProcessStateStatusCheckKey", value); }
		}

		/// <summary>
		/// The tree page under the base PagePath; InitView shows it.
		/// </summary>
		protected override string PageUrl
		{
			get
			{
				return base.PagePath + "/LicenseProcessManagerTree.aspx";
			}
		}
		/// <summary>
		/// Prepares the applet before first use. The page validation mode is set to
		/// DontCareAboutValidation, the all-checks table is replaced with an empty one, and the
		/// StatusCheckKey and FeeTypeKey state values are set to 1 before the base defaults run. If
		/// the base succeeds, each business object is created and added to CompList only when its
		/// ID is not already there. Exceptions go to OpenErrorBox, and the result reached so far is
		/// returned.
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;
			this.PageValidationMode = PageValidationMode.DontCareAboutValidation;

			try
			{
				m_AllChecksHashTable = new Hashtable();
				SaveStateValue(m_CheckKey, 1);
				SaveStateValue(m_FeeTypeKey, 1);
				result = base.SetDefaultValues();
				if (result.IsSuccess == true)
				{
					// Each block below follows the same pattern: skip if the ID is present, create
					// the object by moniker, and add it only when creation returned an object. A
					// failed creation therefore leaves the ID absent.
					if (CompList.GetByID(m_LicenseProcessState) == null)
					{
						ILicenseProcessState currentLicenseProcessState =
							(ILicenseProcessState) ServerApplication.NewComponent(
								ProcessStateMoniker, null, this.CurrentUser);
						if (currentLicenseProcessState != null)
						{
							CompList.Add(currentLicenseProcessState, m_LicenseProcessState);
						}
					}

					// process state status checks
					if (CompList.GetByID(m_LicenseProcessStateStatusCheck) == null)
					{
						IProcessStateStatusCheck currentLicenseProcessStateStatusCheck =
							(IProcessStateStatusCheck) ServerApplication.NewComponent(
								"Welririx.CDR.BusinessLicense.ProcessStateStatusCheck", null, this.CurrentUser);
						if (currentLicenseProcessStateStatusCheck != null)
						{
							CompList.Add(currentLicenseProcessStateStatusCheck, m_LicenseProcessStateStatusCheck);
						}
					}

					if (CompList.GetByID(m_ApProcessState) == null)
					{
						ILicenseProcessState apProcessState =
							(ILicenseProcessState) ServerApplication.NewComponent(ProcessStateMoniker,
							                                                         null, this.CurrentUser);
						if (apProcessState != null)
						{
							CompList.Add(apProcessState, m_ApProcessState);
						}
					}

					if (CompList.GetByID(m_AppTypeCompId) == null)
					{
						ILicenseType appTypeBusObj =
							ServerApplication.NewComponent(ApplicationTypeMoniker, null, this.CurrentUser) as
							ILicenseType;
						if (appTypeBusObj != null)
						{
							CompList.Add(appTypeBusObj, m_AppTypeCompId);
						}
					}

					// The bill type object is created only when the CDR Billing server license is
					// purchased; otherwise m_BillTypeCompId stays absent from CompList.
					if (CurrentUser.HasPurchasedServerLicense("CDR Billing"))
					{
						if (CompList.GetByID(m_BillTypeCompId) == null)
						{
							Welririx.Billing.IBillType billTypeBusOjb = ServerApplication.NewComponent("Welririx.Billing.BillType", null, this.CurrentUser) as Welririx.Billing.IBillType;
							if (billTypeBusOjb != null)
							{
								CompList.Add(billTypeBusOjb, m_BillTypeCompId);
							}
						}

					}

					if (CompList.GetByID(m_CatTypeCompId) == null)
					{
						ILicenseTypeCategory categoryBusObj =
							(ILicenseTypeCategory) ServerApplication.NewComponent(
								"Welririx.CDR.BusinessLicense.LicenseTypeCategory", null, this.CurrentUser);
						if (categoryBusObj != null)
						{
							CompList.Add(categoryBusObj, m_CatTypeCompId);
						}
					}

					if (CompList.GetByID(m_EndorTypeProcessColl) == null)
					{
						IEndorsementProcessStateCollection endorsementStates =
							(IEndorsementProcessStateCollection) ServerApplication.NewComponent(
								"Welririx.CDR.BusinessLicense.EndorsementProcessStateCollection", null, this.CurrentUser);
						if (endorsementStates != null)
						{
							CompList.Add(endorsementStates, m_EndorTypeProcessColl);
						}
					}

					if (CompList.GetByID(m_EndorTypeProcess) == null)
					{
						IEndorsementProcessState endorsementProcess =
							(IEndorsementProcessState) ServerApplication.NewComponent(
								"Welririx.CDR.BusinessLicense.EndorsementProcessState", null, this.CurrentUser);
						if (endorsementProcess != null)
						{
							CompList.Add(endorsementProcess, m_EndorTypeProcess);
						}
					}

					if (CompList.GetByID(m_EndorTypeCollCompId) == null)
					{
						IEndorsementTypeCollection endorseTypeColl =
							(IEndorsementTypeCollection) ServerApplication.NewComponent(
								"Welririx.CDR.BusinessLicense.EndorsementTypeCollection", null, this.CurrentUser);
						if (endorseTypeColl != null)
						{
							this.CompList.Add(endorseTypeColl, m_EndorTypeCollCompId);
						}
					}

					if (CompList.GetByID(m_EndorTypeCompId) == null)
					{
						IEndorsementType endorseType =
							(IEndorsementType) ServerApplication.NewComponent(
								"Welririx.CDR.BusinessLicense.EndorsementType", null, this.CurrentUser);
						if (endorseType != null)
						{
							this.CompList.Add(endorseType, m_EndorTypeCompId);
						}
					}

					if (CompList.GetByID(m_InspTypeCollCompId) == null)
					{
						IInspectionTypeCollection inspectionTypeColl =
							(IInspectionTypeCollection) ServerApplication.NewComponent(
								"Welririx.CDR.BusinessLicense.InspectionTypeCollection", null, this.CurrentUser);
						if (inspectionTypeColl != null)
						{
							CompList.Add(inspectionTypeColl, m_InspTypeCollCompId);
						}
					}

					if (CompList.GetByID(m_ConditionTypeCollCompId) == null)
					{
						IConditionTypeCollection conditionTypeColl =
							(IConditionTypeCollection) ServerApplication.NewComponent(
								"Welririx.CDR.BusinessLicense.ConditionTypeCollection", null, this.CurrentUser);
						if (conditionTypeColl != null)
						{
							CompList.Add(conditionTypeColl, m_ConditionTypeCollCompId);
						}
					}

					if (CompList.GetByID(m_ReviewTypeCollCompId) == null)
					{
						IReviewTypeCollection reviewTypeColl =
							(IReviewTypeCollection) ServerApplication.NewComponent(
								"Welririx.CDR.BusinessLicense.ReviewTypeCollection", null, this.CurrentUser);
						if (reviewTypeColl != null)
						{
							CompList.Add(reviewTypeColl, m_ReviewTypeCollCompId);
						}
					}

					if (CompList.GetByID(m_InspTypeCVGroupCollId) == null)
					{
						IInspectionTypeCodeViolationGroupCollection inspTypeCVGroupColl =
							(IInspectionTypeCodeViolationGroupCollection) ServerApplication.NewComponent(
								"Welririx.CDR.BusinessLicense.InspectionTypeCodeViolationGroupCollection", null,
								this.CurrentUser);
						if (inspTypeCVGroupColl != null)
						{
							CompList.Add(inspTypeCVGroupColl, m_InspTypeCVGroupCollId);
						}
					}

					if (CompList.GetByID(m_ReviewTypeCVGroupCollId) == null)
					{
						IReviewTypeCodeViolationGroupCollection reviewTypeCVGroupColl =
							(IReviewTypeCodeViolationGroupCollection) ServerApplication.NewComponent(
								"Welririx.CDR.BusinessLicense.ReviewTypeCodeViolationGroupCollection", null,
								this.CurrentUser);
						if (reviewTypeCVGroupColl != null)
						{
							CompList.Add(reviewTypeCVGroupColl, m_ReviewTypeCVGroupCollId);
						}
					}

					if (CompList.GetByID(m_FeeType) == null)
					{
						IFeeType feeType =
							(IFeeType) ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.FeeType", null, CurrentUser);
						if (feeType != null)
						{
							// The business license fee type is tagged with the business licensing
							// product family as it is created.
							feeType.FeeLibraryType.CDRProductFamily = CDR.CDRProductFamily.CDRBusinessLicensing;
							CompList.Add(feeType, m_FeeType);
						}
					}

					if (CompList.GetByID(m_FeeTypeLib) == null)
					{
						CDR.IFeeType feeTypeLib =
							(CDR.IFeeType) ServerApplication.NewComponent("Welririx.CDR.FeeType", null, CurrentUser);
						if (feeTypeLib != null)
						{
							// The library fee type gets AutoLoad false and the same product family
							// before it is stored.
							feeTypeLib.AutoLoad = false;
							feeTypeLib.CDRProductFamily = CDR.CDRProductFamily.CDRBusinessLicensing;
							CompList.Add(feeTypeLib, m_FeeTypeLib);
						}
					}

					if (CompList.GetByID(m_FeeGroup) == null)
					{
						IFeeGroup feeGroup =
							(IFeeGroup) ServerApplication.NewComponent("Welririx.CDR.BusinessLicense.FeeGroup", null,
							                                              CurrentUser);
						if (feeGroup != null)
						{
							CompList.Add(feeGroup, m_FeeGroup);
						}
					}

					CompList.GetByID(m_LicGroup);
				}
			}
			catch (Exception ex)
			{
				this.OpenErrorBox(ex);
			}


			return result;
		}
		/// <summary>
		/// Clears every state key the applet's handlers write, plus the popup source entry kept in
		/// session rather than applet state. Afterwards IsMileStone reads false and
		/// NextProcessStateStatusCheckKey restarts at 1.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			this.ClearStateValue("CurrentPage");
			this.ClearStateValue("CurrentMode");
			this.ClearStateValue("CurrentStatusCheckMode");
			this.ClearStateValue("CheckTypeID");
			this.ClearStateValue(m_AllChecks);
			this.ClearStateValue(m_CheckKey);
			this.ClearStateValue(m_FeeGroup);
			this.ClearStateValue("PROCESSSTATE");
			this.ClearStateValue("AppTypeKey");
			this.ClearStateValue(m_FeeType);
			this.ClearStateValue("IsMileStone");
			this.ClearStateValue("Key");
			this.ClearStateValue("Action");
			this.ClearStateValue("CategoryKey");

			this.ClearStateValue("DtlTypeNode");
			this.ClearStateValue("FeeTypeNode");
			this.ClearStateValue("InitialEndorsementType");
			this.ClearStateValue("InitLoadEndorsement");
			this.ClearStateValue("InitialEndorsementLoad");
			this.ClearStateValue("EndorsementMilestoneStates");
			this.ClearStateValue("EndorsementTypes");
			this.ClearStateValue("InitialLicenseMilestone");
			this.ClearStateValue("FinalLicenseMilestone");

			this.ClearStateValue(m_FeeTypeKey);
			this.ClearStateValue("NextProcessStateStatusCheckKey");
			VContext.Session.Remove(SessionPopupSource);
		}
		/// <summary>
		/// Restores the all-checks table saved by SaveStateSettings; if none was saved, the field
		/// becomes null.
		/// </summary>
		protected override Result RetrieveStateSettings()
		{
			Result result = base.RetrieveStateSettings();

			m_AllChecksHashTable = (Hashtable) GetStateValue(m_AllChecks);
			return result;
		}
		/// <summary>
		/// Saves the all-checks table under m_AllChecks after the base state, so
		/// RetrieveStateSettings can restore it on the next request.
		/// </summary>
		protected override void SaveStateSettings(bool final)
		{
			base.SaveStateSettings(final);
			this.SaveStateValue(m_AllChecks, m_AllChecksHashTable);
		}

		#endregion

		#region Init View

		/// <summary>
		/// Marks the tree page as current and shows it. InitialLoad has no branch for
		/// LicenseProcessManagerTree.aspx, so no page-specific load follows.
		/// </summary>
		public override Result InitView()
		{
			this.SaveStateValue("CurrentPage", "LicenseProcessManagerTree.aspx");
			return SetViewPage(this.PageUrl);
		}

		#endregion

		#region Init Load

		/// <summary>
		/// After a successful base load, chooses the page loader from the CurrentPage state value
		/// that handlers set before opening a page. A string selects by file name, and a
		/// LicenseCurrentPage value of LicenseType loads license type data. Unknown names, other
		/// value types or no value leave the base result. Exceptions go to OpenErrorBox.
		/// </summary>
		protected override Result InitialLoad()
		{
			Result result = Result.Success;

			try
			{
				result = base.InitialLoad();
				if (result.IsSuccess == true)
				{
					// The type is tested with is, so a missing value matches neither branch and no
					// loader runs.
					object currentPage = GetStateValue("CurrentPage");
					if (currentPage is string)
					{
						string page = (string) GetStateValue("CurrentPage");
						if (page == "LicenseProcessManagerProcessState.aspx")
						{
							result = InitialLoadProcessState();
						}
						else if (page == "LicenseFeeAtCostSetup.aspx")
						{
							// In milestone mode the process state box is hidden and its Bind and
							// Moniker are emptied, so it is neither shown nor tied to data.
							if (IsMileStone == true)
							{
								EditBox ebProcessState = (EditBox) FindControl("ebProcessState");
								if (ebProcessState != null)
								{
									ebProcessState.Visible = false;
									ebProcessState.Bind = "";
									ebProcessState.Moniker = "";
								}
							}
							// The Setup pages pass false and the plain fee pages pass true to the
							// same loaders; for example, LicenseFeeAtCost.aspx calls
							// InitialLoadAtCostFeeSetup(true).
							result = InitialLoadAtCostFeeSetup(false);
						}
						else if (page == "LicenseFeeAdditionalSetup.aspx" || page == "LicenseFeeAdditionalSetupBilling.aspx")
						{
							if (IsMileStone == true)
							{
								EditBox ebProcessState = (EditBox) FindControl("ebProcessState");
								if (ebProcessState != null)
								{
									ebProcessState.Visible = false;
									ebProcessState.Bind = "";
									ebProcessState.Moniker = "";
								}
							}
							result = InitialLoadAdditionalFeeSetup(false);
						}
						else if (page == "LicenseFeeInitialDepositSetup.aspx" || page == "LicenseFeeInitialDepositSetupBilling.aspx")
						{
							if (IsMileStone == true)
							{
								EditBox ebProcessState = (EditBox) FindControl("ebProcessState");
								if (ebProcessState != null)
								{
									ebProcessState.Visible = false;
									ebProcessState.Bind = "";
									ebProcessState.Moniker = "";
								}
							}
							result = InitialLoadInitialDepositFeeSetup(false);
						}
						else if (page == "LicenseFeeSetup.aspx")
						{
							// The fee description box gets focus when the page renders.
							// LicenseFeeSetup.aspx passes false, while the AddOn and Standard
							// pages pass true.
							LicenseFeeSetup licensesetup = this.VContext.Page as LicenseFeeSetup;
							licensesetup.AddCommand(
								new CmdSetFocus(licensesetup.FeeDescription.ClientID));
							result = InitialLoadFeeSetup(false);
						}
						else if (page == "LicenseFeeSetupAddOn.aspx")
						{
							LicenseFeeSetupAddOn licensesetupAddOn = this.VContext.Page as LicenseFeeSetupAddOn;
							licensesetupAddOn.AddCommand(
								new CmdSetFocus(licensesetupAddOn.FeeDescription.ClientID));
							result = InitialLoadFeeSetup(true);
						}
						else if (page.CompareTo("LicenseFeeStandard.aspx") == 0)
						{
							LicenseFeeStandard inspSetup = this.VContext.Page as LicenseFeeStandard;
							inspSetup.AddCommand(
								new CmdSetFocus(inspSetup.FeeDescription.ClientID));
							result = InitialLoadFeeSetup(true);
						}
						else if (page.CompareTo("LicenseFeeInitialDeposit.aspx") == 0)
						{
							result = InitialLoadInitialDepositFeeSetup(true);
						}
						else if (page.CompareTo("LicenseFeeAdditionalDeposit.aspx") == 0)
						{
							result = InitialLoadAdditionalFeeSetup(true);
						}
						else if (page.CompareTo("LicenseFeeAtCost.aspx") == 0)
						{
							result = InitialLoadAtCostFeeSetup(true);
						}
						else if (page == "LicenseProcessManagerStatusCheck.aspx")
						{
							result = InitialLoadProcessStateStatusCheck();

						}
						else if (page == "LicenseFeeGroup.aspx")
						{
							result = InitialLoadFeeGroup();
						}
						else if (page == "LicenseTypeData.aspx")
						{
							result = InitialLoadApplicationTypeData();
						}
					}
					else if (currentPage is LicenseCurrentPage)
					{
						LicenseCurrentPage page = (LicenseCurrentPage) currentPage;
						if (page == LicenseCurrentPage.LicenseType)
						{
							result = InitialLoadApplicationTypeData();
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.OpenErrorBox(ex);
			}

			return result;
		}

		#endregion

		#region Properties

		/// <summary>
		/// The table of all checks kept in state under m_AllChecks. SetDefaultValues resets it,
		/// RetrieveStateSettings reloads it and SaveStateSettings saves it.
		/// </summary>
		private Hashtable m_AllChecksHashTable;

		/// <summary>
		/// Static, so one list is shared by every instance of the applet in the process.
		/// </summary>
		protected static ArrayList alEndorsementTypes;

		#endregion

		#region Constants

		//
		// The hosting web page (.aspx file) must also have the following RenderControl.
		//       <CARS:DynamicDropDownBox runat="server" id="ddbRespAccountHolder" height="330" width="475"></CARS:DynamicDropDownBox>
		const string RespAccountHolderDDBCtrlId = "ddbRespAccountHolder";

		const string INVALIDSTATUSCODE = "Invalid Status Code";
		const string STATUSCODEEXISTS = "The Status Code has already been defined for this License Type";

		/*
		 * Nodes constants in the Licensing Admin Tree Page
		 */
		const string m_PERMITSSYSTEM_ID = "treeNodePermitsSystem";
		const string m_ROOT_DB_STR = "";
		const string m_InitialDeposit = "Initial Deposit";
		const string m_AdditionalDeposit = "Additional Deposit";
		const string m_AtCost = "At Cost";
		const string m_Regular = "Standard";
		/// <summary>
		/// Prefixes at the start of fee tree node IDs. The initial deposit prefix is 15 characters
		/// long, which is where OnAddInitialFeeType starts reading keys.
		/// </summary>
		const string m_INITIALDEPOSITPREFIX = "INITIALDEPOSIT_";
		const string m_ADDITIONALDEPOSITPREFIX = "ADDITIONALDEPOSIT_";
		const string m_ATCOSTPREFIX = "ATCOST_";
		const string m_REGULARPREFIX = "REGULAR_";

		const string m_FEESCHEDULES_ID = "treeNodeFeeSchedules";
		const string m_FeeGroup = "FeeGroup";
		/// <summary>
		/// Used both as a CompList ID for the fee type object and as a state key holding text such
		/// as Initial.
		/// </summary>
		const string m_FeeType = "FeeType";
		const string m_FeeTypeLib = "FeeTypeLib";
		const string m_PenaltyAssessmentCode_POPUPApplet = "Welririx.Billing.ManagePenaltyCodePopupApplet";
		const string m_CODEControl = "ebPenaltyAssessmentCode";
		const string m_FeeTypeKey = "FeeTypeKey";
		const string m_AppCatImageFile = "CDR/ApplicationTypeCategories.gif";
		const string m_AppTypeImageFile = "CDR/ApplicationTypes.gif";
		const string m_ConstriantsCollCompId = "Constraints";
		/// <summary>
		/// The CompList slot for the license type that SetDefaultValues creates and the popup
		/// handlers edit.
		/// </summary>
		const string m_AppTypeCompId = "LicenseType";
		const string m_BillTypeCompId = "BillType";
		const string m_EndorTypeCollCompId = "EndorsementTypeCollection";
		const string m_EndorTypeCompId = "EndorsementType";
		const string m_EndorTypeProcessColl = "EndorsementTypeProcessStateCollection";
		const string m_EndorTypeProcess = "EndorsementTypeProcessState";
		const string m_CatTypeCompId = "LicenseTypeCategory";
		const string m_InspTypeCollCompId = "InspectionType";
		const string m_ConditionTypeCollCompId = "ConditionType";
		const string m_ReviewTypeCollCompId = "ReviewType";
		const string m_InspTypeCVGroupCollId = "InspectionTypeCodeViolationGroup";
		const string m_InspTypeCVGroupId = "InspectionTypeCodeViolationGroupId";
		const string m_ReviewTypeCVGroupCollId = "ReviewTypeCodeViolationGroup";
		const string m_ReviewTypeCVGroupId = "ReviewTypeCodeViolationGroupId";

		/// <summary>
		/// The category key set when the Root category is picked in OnCategoryPopupClose.
		/// </summary>
		private const int m_RootKey = 1;

		private const int m_ApplTypeSourceAccessGroupKey = 2254;
		private const int m_ApplTypeParentAccessGroupKey = 2252;
		private const int m_InspTypeSourceAccessGroupKey = 2256;
		private const int m_ReviewTypeSourceAccessGroupKey = 2258;
		private const int m_FeeTypeSourceAccessGroupKey = 12351;
		private const int m_EndorsementTypeSourceAccessGroupKey = 3411;
		private const int m_InspDetailTypeSourceAccessGroupKey = 2255;
		private const int m_ReviewDetailTypeSourceAccessGroupKey = 2257;
		private const int m_LicenseDetailTypeSourceAccessGroupKey = 2253;

		private const String CloneLicenseTypeDisplayText = "Create License Type based on ";
		private const String ChangeCategoryDisplayText = "Change License Type Category";
		private const String CloneLicenseTypeHandler = "OnCloneLicenseType";
		private const String ChangeLicenseTypeCategoryHandler = "OnChangeLicenseTypeCategory";

		/// <summary>
		/// Fixed tree node IDs. PopulateChildNodes compares incoming node IDs with
		/// m_APPLICATIONTYPES_ID, m_ProcessState_ID and m_FEESCHEDULES_ID.
		/// </summary>
		const string m_APPLICATIONTYPES_ID = "treeNodeApplicationTypes";
		const string m_LicenseProcessState = "LicenseProcessState";
		/// <summary>
		/// The control ID of the tree whose TreeSelectionState OnAddInitialFeeType reads.
		/// </summary>
		const string m_PROCESSMANAGER_TREE_ID = "trProcessManagerTree";
		const string m_ROOT_ID = "Root";
		const string m_ProcessState_ID = "treeNodeProcessStates";
		const string m_LicenseProcessStateStatusCheck = "ProcessStateStatusCheck";
		const string m_ApProcessStateColl = "LicenseTypeProcessStates";
		const string m_ApProcessState = "ApplicationTypeProcessState";
		/// <summary>
		/// The state key under which SaveStateSettings and RetrieveStateSettings keep the
		/// all-checks table.
		/// </summary>
		const string m_AllChecks = "AllChecks";
		/// <summary>
		/// The state key for the status check key; SetDefaultValues sets it to 1 and
		/// CleanUpStateSettings clears it.
		/// </summary>
		const string m_CheckKey = "StatusCheckKey";

		const string m_CONTRACTORLIC_ID = "treeNodeContractorLicenses";
		const string m_LicGroup = "LicenseGroup";
		const string m_LicGroupColl = "LicenseGroups";

		const string m_strInspectionScheduleImageFile = "CDR/PeriodicInspectionSchedule.gif";
		const string m_InspectionScheduleSetupCollCompId = "InspectionSchedules";
		const string m_InspectionScheduleSetupCompId = "InspectionSchedule";
		private const int nAccIDPeriodicSchedView = 8674;
		private const int nAccIDPeriodicSchedAdd = 8671;
		private const int nAccIDPeriodicSchedUpd = 8672;
		private const int nAccIDPeriodicSchedDel = 8673;
		private const int nAccIDReInspFeeFormulaAdd = 8667;
		private const int nAccIDReInspFeeFormulaUpd = 8668;
		private const int nAccIDReInspFeeFormulaDel = 8669;

		const string m_APPLICATIONDETAILTYPECOLLECTION_ID = "LicenseDetailTypes";
		const string m_APPLICATIONDETAILTYPE_ID = "LicenseDetailType";
		const string m_REVIEWDETAILTYPECOLLECTION_ID = "ReviewDetailTypes";
		const string m_REVIEWDETAILTYPE_ID = "ReviewDetailType";
		const string m_INSPECTIONDETAILTYPE_ID = "InspectionDetailType";
		const string m_INSPECTIONDETAILTYPECOLLECTION_ID = "InspectionDetailTypes";
		const string ApplDetailTypeCollectionMoniker = "Welririx.CDR.BusinessLicense.LicenseDetailTypeCollection";
		const string ApplDetailTypeMoniker = "Welririx.CDR.BusinessLicense.LicenseDetailType";
		const string ApplicationTypeMoniker = "Welririx.CDR.BusinessLicense.LicenseType";
		const string ProcessStateMoniker = "Welririx.CDR.BusinessLicense.LicenseProcessState";
		const string ReviewDetailTypeCollectionMoniker = "Welririx.CDR.BusinessLicense.ReviewDetailTypeCollection";
		const string ReviewDetailTypeMoniker = "Welririx.CDR.BusinessLicense.ReviewDetailType";
		const string InspectionDetailTypeMoniker = "Welririx.CDR.BusinessLicense.InspectionDetailType";
		const string InspectionDetailTypeCollectionMoniker = "Welririx.CDR.BusinessLicense.InspectionDetailTypeCollection";
		const string ApplicationDetailAppletMoniker = "Welririx.CDR.BusinessLicense.LicenseApplicationDetailApplet";
		const string ReviewDetailAppletMoniker = "Welririx.CDR.BusinessLicense.LicenseReviewDetailApplet";
		const string InspectionDetailAppletMoniker = "Welririx.CDR.BusinessLicense.LicenseInspectionDetailApplet";
		const string EndorsementAppletMoniker = "Welririx.CDR.BusinessLicense.LicenseEndorsementTypeApplet";
		const string ApplicationDetailsATPage = "/LicenseApplicationDetailsAddOn.ascx";
		const string ApplicationDetailsPSPage = "/LicenseApplicationDetails.ascx";
		const string ReviewDetailsATPage = "/LicenseReviewDetailsAddOn.ascx";
		const string ReviewDetailsPSPage = "/LicenseReviewDetailsGrid.ascx";
		const string InspectionDetailsATPage = "/LicenseInspectionDetailsAddOn.ascx";
		const string InspectionDetailsPSPage = "/LicenseInspectionDetailTypes.ascx";
		const string m_DetailsGroupNodePrefix = "DETAILSGROUP_";
		const string m_ApplicationDetailsNodePrefix = "LICENSEDETAILS_";
		const string m_ReviewDetailsNodePrefix = "REVIEWDETAILS_";
		const string m_InspectionDetailsNodePrefix = "INSPECTIONDETAILS_";
		/// <summary>
		/// Node ID endings that distinguish a license type node from a process state node;
		/// OnAddInitialFeeType tests them with EndsWith.
		/// </summary>
		const string m_ApplicationTypeNodeSuffix = "@LICENSETYPE";
		const string m_ProcessStateNodeSuffix = "@PROCESSSTATE";
		const string m_ApplicationDetailsNodeDisplayText = "License";
		const string m_DetailsGroupNodeDisplayText = "Details";
		const string m_ReviewDetailsNodeDisplayText = "Review";
		const string m_InspectionDetailsNodeDisplayText = "Inspection";

		private const String CreateApplicationTypeDisplayText = "Create License Type";
		private const String CreateCategoryDisplayText = "Create Category";
		private const String CreateFeeGroupDisplayText = "Create Fee Group";
		private const String CreateFeeTypeDisplayText = "Create Fee Type";
	
		private const String EditApplicationTypeDisplayText = "Open License Type";
		private const String EditFeeTypeDisplayText = "Open Fee Type";
	    private const String EditProcessStateDisplayText = "Open Milestone";

		private const String DeleteApplicationTypeDisplayText = "Delete License Type";
		private const String DeleteFeeTypeDisplayText = "Delete Fee Type";
		private const String DeleteCategoryDisplayText = "Delete Category";
		private const String DeleteFeeGroupDisplayText = "Delete Fee Group";
	    private const String DeleteProcessStateDisplayText = "Delete Milestone"; 
		
		private const String OpenFeeGroupDisplayText = "Open Fee Group";
		private const String RenameFeeGroupDisplayText = "Rename Fee Group";
	
		private const String UpdateCategoryDisplayText = "Rename Category";

		private const String CreateApplicationTypeHandler = "OnCreateApplicationType";
		private const String CreateCategoryHandler = "OnAddCategory";
		private const String CreateFeeGroupHandler = "OnAddFeeGroup";
		private const String CreateFeeTypeHandler = "OnAddFeeType";

		private const String EditApplicationTypeHandler = "OnOpenApplicationType";
		private const String EditFeeTypeHandler = "OnUpdateFeeType";
		private const string EditProcessStateHandler = "OnEditProcessState";

		private const String DeleteProcessStateHandler = "OnDeleteProcessState";
		private const String DeleteApplicationTypeHandler = "OnDeleteApplicationType";
		private const String DeleteFeeTypeHandler = "OnDeleteFeeType";
		private const String DeleteFeeGroupHandler = "OnDeleteFeeGroup";
		private const String DeleteCategoryHandler = "OnDeleteCategory";

		/// <summary>
		/// Open and rename fee group share the OnUpdateFeeGroup handler.
		/// </summary>
		private const String OpenFeeGroupHandler = "OnUpdateFeeGroup";
		private const String RenameFeeGroupHandler = "OnUpdateFeeGroup";
		private const String UpdateCategoryHandler = "OnUpdateCategory";

		private const int CreateApplicationTypeAccessID = 4983;
		private const int CreateCategoryAccessID = 4898;
		private const int CreateFeeGroupAccessID = 4957;
		private const int CreateFeeTypeAccessID = 4947;

		private const int EditApplicationTypeAccessID = 4894;
		private const int EditFeeTypeAccessID = 4953;
        private const int EditProcessStateAccessID = 5011;

		private const int DeleteApplicationTypeAccessID = 4891;
		private const int DeleteFeeTypeAccessID = 4948;
		private const int DeleteCategoryAccessID = 4899;
		private const int DeleteFeeGroupAccessID = 4958;
        private const int DeleteProcessStateAccessID = 5009;

		private const int OpenFeeGroupAccessID = 4960;
		private const int RenameFeeGroupAccessID = 4959;

		private const int UpdateCategoryAccessID = 4900;

		#endregion

	}
}
