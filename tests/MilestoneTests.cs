/*
 * Covers the milestones of license type "Bakery" in the process manager tree. A milestone's dialog
 * sets initial, final, endorsement, status code, default next and formula values. The tests also
 * cover the milestone's license-types grid and its status checks, each with a grid of rows for one
 * kind of check. WithBakery builds the tree; Create, CreateForEndorsement and StatusCheckOf open
 * dialogs on top of it. This gives every test the same keys: Bakery is 2, the first milestone
 * "PS@2" and the first status check 2. Supporting types are stored directly for license type key
 * 2, and assertions read tree children, grid rows, stored objects and the runtime's ordered
 * messages.
 */
using System.Collections.Generic;
using Xunit;

namespace Welririx.CDR.BusinessLicense.Tests
{
	public class MilestoneTests
	{
		/// <summary>
		/// Bakery's milestones node; the milestones node of license type 3 is "IPS_3@PS".
		/// </summary>
		private const string m_Milestones = "IPS_2@PS";

		/// <summary>License type "Bakery" (key 2), expanded down to its milestones node.</summary>
		private static Screen WithBakery()
		{
			Screen screen = new Screen("LicenseProcessManagerApplet");
			screen.Tree("treeNodeApplicationTypes", "Create Category").Submit("ebCatName", "Retail", "OnSaveCategory");
			screen.Tree("2@AT", "Create License Type").Submit("ebApplicationType", "Bakery", "OnSaveApplicationType");
			// Expanding the type makes its milestones node available for the create action.
			screen.Tree("TYPE_2@AT", "expand");
			return screen;
		}

		/// <summary>Creates a milestone through its dialog; a flag handler ticks the initial or final box first.</summary>
		private static Screen Create(Screen screen, string code, string flagHandler)
		{
			screen.Tree(m_Milestones, "Create a Milestone");
			screen.Runtime.SetControl("ebProcessState", code);
			// Only the two named handlers tick a box first. Any non-null handler is then run, so
			// the tick is handled before the save, and null skips straight to saving.
			if (flagHandler == "OnSelectInitialMilestone")
				screen.Runtime.SetControl("cbInitialProcessState", "true");
			if (flagHandler == "OnSelectFinalMilestone")
				screen.Runtime.SetControl("cbCompletedProcessState", "true");
			if (flagHandler != null)
				screen.Runtime.Run(flagHandler);
			screen.Runtime.Run("OnProcessStateSave");
			return screen;
		}

		private static LicenseProcessState Stored(int key)
		{
			LicenseProcessState state = new LicenseProcessState();
			state.ProcessStateKey = key;
			// Returns null when no row has the key, so tests can assert a milestone was deleted or
			// never stored.
			return state.LoadByKey().IsNoDataFound ? null : state;
		}

		[Fact]
		public void MilestonesAreCreatedEditedAndDeletedUnderTheirLicenseType()
		{
			Screen screen = Create(WithBakery(), "APPLIED", "OnSelectInitialMilestone");
			Create(screen, "ISSUED", null);

			// Milestone nodes are "PS@" plus the stored key. The initial flag and license type key
			// 2 are stored with the milestone.
			Assert.Equal(new[] { "PS@2 APPLIED", "PS@3 ISSUED" }, screen.Children(m_Milestones));
			Assert.True(Stored(2).IsInitialProcessState);
			Assert.Equal(2, Stored(3).LicenseType.LicenseTypeKey);

			// Opening loads the stored values into the dialog. The default next milestone is typed
			// as the code "APPLIED" and stored as key 2.
			screen.Tree("PS@3", "Open Milestone");
			Assert.Equal("ISSUED", screen.Control<Welririx.UI.Web.Controls.EditBox>("ebProcessState").Value);
			screen.Runtime.SetControl("ebProcessState", "LICENSED");
			screen.Runtime.SetControl("ebDefaultNextState", "APPLIED");
			screen.Runtime.Run("OnProcessStateSave");
			Assert.Equal(new[] { "PS@2 APPLIED", "PS@3 LICENSED" }, screen.Children(m_Milestones));
			Assert.Equal(2, Stored(3).DefaultNextState.ProcessStateKey);

			// Delete asks no question: the node and the record go at once and no message is shown.
			screen.Tree("PS@3", "Delete Milestone");
			Assert.Equal(new[] { "PS@2 APPLIED" }, screen.Children(m_Milestones));
			Assert.Null(Stored(3));
			Assert.Empty(screen.Runtime.Messages);
		}

		[Fact]
		public void ADuplicateCodeOrASecondInitialOrFinalMilestoneIsRefusedAndTheDialogStays()
		{
			Screen screen = Create(Create(WithBakery(), "APPLIED", "OnSelectInitialMilestone"), "ISSUED", "OnSelectFinalMilestone");

			// The duplicate code, the second initial and the second final milestone are each
			// refused. Close is called between attempts because the refused dialog stays on top.
			Create(screen, "APPLIED", null);
			screen.Runtime.Close();
			Create(screen, "RENEWED", "OnSelectInitialMilestone");
			screen.Runtime.Close();
			Create(screen, "CLOSED", "OnSelectFinalMilestone");

			Assert.Equal(new[] { "Message: Milestone APPLIED already exists.", "Message: License Type already has an Initial Milestone",
				"Message: License Type already has a Completed Milestone" }, screen.Runtime.Messages);
			// The last refusal was not closed, so the process-state dialog is still the top page,
			// and the tree holds only the first two milestones.
			Assert.Equal("LicenseProcessManagerProcessState.aspx", System.IO.Path.GetFileName(screen.Runtime.Top.Url));
			Assert.Equal(new[] { "PS@2 APPLIED", "PS@3 ISSUED" }, screen.Children(m_Milestones));
		}

		[Fact]
		public void AMilestoneThatIsAnotherOnesDefaultNextMilestoneIsNotDeleted()
		{
			// ISSUED names APPLIED as its default next milestone, so APPLIED cannot be deleted and
			// its record stays.
			Screen screen = Create(WithBakery(), "APPLIED", null);
			screen.Tree(m_Milestones, "Create a Milestone");
			screen.Runtime.SetControl("ebProcessState", "ISSUED");
			screen.Runtime.SetControl("ebDefaultNextState", "APPLIED");
			screen.Runtime.Run("OnProcessStateSave");

			screen.Tree("PS@2", "Delete Milestone");

			Assert.Equal(new[] { "Message: Milestone is being used as a default milestone." }, screen.Runtime.Messages);
			Assert.NotNull(Stored(2));
		}

		/// <summary>Endorsement type "SIGN" of Bakery, as its own screen stores it.</summary>
		private static EndorsementType AddSignEndorsementType()
		{
			// Stored directly for license type key 2, Bakery; the first endorsement type gets key
			// 2.
			EndorsementType sign = new EndorsementType();
			sign.Code = "SIGN";
			sign.LicenseType.LicenseTypeKey = 2;
			sign.Add();
			return sign;
		}

		/// <summary>Condition type "FENCE" of Bakery.</summary>
		private static void AddFenceConditionType()
		{
			ConditionType fence = new ConditionType();
			fence.Code = "FENCE";
			fence.LicenseType.LicenseTypeKey = 2;
			fence.Add();
		}

		/// <summary>Inspection type "FIRE" of Bakery.</summary>
		private static void AddFireInspectionType()
		{
			InspectionType fire = new InspectionType();
			fire.Code = "FIRE";
			fire.LicenseType.LicenseTypeKey = 2;
			fire.Add();
		}

		/// <summary>Review type "PLANS" of Bakery.</summary>
		private static void AddPlansReviewType()
		{
			ReviewType plans = new ReviewType();
			plans.Code = "PLANS";
			plans.LicenseType.LicenseTypeKey = 2;
			plans.Add();
		}

		/// <summary>Creates an endorsement milestone of an endorsement type, ticked as its initial milestone.</summary>
		private static Screen CreateForEndorsement(Screen screen, string code, string endorsementType)
		{
			// Ticks the endorsement box and runs its handler before choosing the endorsement type
			// by code, where "" means none. The initial endorsement box is then ticked and handled
			// before the save.
			screen.Tree(m_Milestones, "Create a Milestone");
			screen.Runtime.SetControl("ebProcessState", code);
			screen.Runtime.SetControl("chkUsedForEndorsement", "true");
			screen.Runtime.Run("OnSelectForEndorsement");
			screen.Runtime.SetControl("ddbEndorsementType", endorsementType);
			screen.Runtime.SetControl("cbInitialEndorseProcessState", "true");
			screen.Runtime.Run("OnInitialEndorsementSelect");
			screen.Runtime.Run("OnProcessStateSave");
			return screen;
		}

		[Fact]
		public void AnEndorsementMilestoneBecomesItsEndorsementTypesInitialMilestoneThenAlsoItsFinalOne()
		{
			Screen screen = WithBakery();
			EndorsementType sign = AddSignEndorsementType();

			CreateForEndorsement(screen, "SIGNAPPL", "SIGN");

			Assert.Empty(screen.Runtime.Messages);
			Assert.Equal(new[] { "PS@2 SIGNAPPL" }, screen.Children(m_Milestones));
			// Reloads the endorsement type: the new milestone is now its initial milestone, and
			// each of its endorsement process states points at milestone 2.
			sign.LoadByKey();
			Assert.Equal(2, sign.InitialProcessState.ProcessStateKey);
			foreach (EndorsementProcessState link in sign.ProcessStates)
				Assert.Equal(2, link.ProcessState.ProcessStateKey);

			// Reopening and ticking the completed box makes the same milestone the final one too,
			// and the initial link is kept.
			screen.Tree("PS@2", "Open Milestone");
			screen.Runtime.SetControl("cbCompletedEndorseProcessState", "true");
			screen.Runtime.Run("OnCompleteEndorsementSelect");
			screen.Runtime.Run("OnProcessStateSave");
			Assert.Empty(screen.Runtime.Messages);
			sign.LoadByKey();
			Assert.Equal(2, sign.InitialProcessState.ProcessStateKey);
			Assert.Equal(2, sign.FinalProcessState.ProcessStateKey);
		}

		[Fact]
		public void AnInitialEndorsementMilestoneNeedsAnEndorsementTypeWithoutOne()
		{
			Screen screen = WithBakery();
			AddSignEndorsementType();
			CreateForEndorsement(screen, "SIGNAPPL", "SIGN");

			// A second initial milestone for SIGN is refused, as is an initial milestone with no
			// endorsement type. Neither is stored, and the second dialog is left open.
			CreateForEndorsement(screen, "SIGNAGAIN", "SIGN");
			screen.Runtime.Close();
			CreateForEndorsement(screen, "NOTYPE", "");

			Assert.Equal(new[] { "Message: Endorsement already has an Initial Milestone",
				"Message: Cannot designate an Initial Milestone without an Endorsement Type" }, screen.Runtime.Messages);
			Assert.Equal(new[] { "PS@2 SIGNAPPL" }, screen.Children(m_Milestones));
		}

		[Fact]
		public void TheStatusCodeAndTheDefaultNextMilestoneArePickedFromTheirPopups()
		{
			Screen screen = new Screen("LicenseStatusCodeApplet");
			// Status codes ACT and SUS are stored first so that the status popups have rows to
			// list.
			screen.Runtime.AddRow("gStatusCode", Screen.Cells("gcStatus", "ACT"));
			screen.Runtime.AddRow("gStatusCode", Screen.Cells("gcStatus", "SUS"));
			screen.Runtime.Open("LicenseProcessManagerApplet");
			screen.Tree("treeNodeApplicationTypes", "Create Category").Submit("ebCatName", "Retail", "OnSaveCategory");
			screen.Tree("2@AT", "Create License Type").Submit("ebApplicationType", "Bakery", "OnSaveApplicationType");
			screen.Tree("TYPE_2@AT", "expand");
			Create(screen, "APPLIED", null);
			screen.Tree(m_Milestones, "Create a Milestone");
			screen.Runtime.SetControl("ebProcessState", "ISSUED");

			screen.Runtime.SetControl("ebApplicationStatus", "");
			screen.Runtime.Run("OnStatusCodePopup");
			// Selecting a code the popup does not list throws ArgumentException. OnSelect with
			// nothing picked then leaves the edit box empty.
			Assert.Throws<System.ArgumentException>(delegate { screen.Runtime.SelectRows("gdSearch", "NOPE"); });
			screen.Runtime.Run("OnSelect");
			Assert.Equal("", screen.Control<Welririx.UI.Web.Controls.EditBox>("ebApplicationStatus").Value);
			screen.Runtime.Run("OnStatusCodePopup");
			screen.Runtime.SelectRows("gdSearch", "SUS");
			screen.Runtime.Run("OnSelect");
			Assert.Equal("SUS", screen.Control<Welririx.UI.Web.Controls.EditBox>("ebApplicationStatus").Value);
			screen.Runtime.SetControl("ebApplicationStatus", "");
			// The rule-status search lists every stored status code after OnSearch, ACT before
			// SUS.
			screen.Runtime.Run("OnRuleStatusSearch");
			screen.Runtime.Run("OnSearch");
			Assert.Equal(new[] { "ACT", "SUS" }, new[] { screen.Rows("gdSearch")[0]["gcCode"], screen.Rows("gdSearch")[1]["gcCode"] });
			screen.Runtime.SelectRows("gdSearch", "ACT");
			screen.Runtime.Run("OnSelect");
			screen.Runtime.SetControl("ebDefaultNextState", "");
			// The default-milestone popup lists only APPLIED. The milestone being created is not
			// stored yet, so it is not offered.
			screen.Runtime.Run("OnProcessDefaultMileStone");
			Assert.Single(screen.Rows("gdSearch"));
			screen.Runtime.SelectRows("gdSearch", "APPLIED");
			screen.Runtime.Run("OnSelect");
			Assert.Equal("APPLIED", screen.Control<Welririx.UI.Web.Controls.EditBox>("ebDefaultNextState").Value);
			screen.Runtime.Run("OnProcessStateSave");
			screen.Tree("PS@3", "Open Milestone");
			Assert.Equal("APPLIED", screen.Control<Welririx.UI.Web.Controls.EditBox>("ebDefaultNextState").Value);

			Assert.Empty(screen.Runtime.Messages);
			// The status code chosen is stored as a status object with code ACT, and the default
			// next milestone is stored by key.
			Assert.Equal("ACT", Stored(3).BusinessLicenseStatus.Code);
			Assert.Equal(2, Stored(3).DefaultNextState.ProcessStateKey);
		}

		[Fact]
		public void AStatusCodeThatIsNotTheLicenseTypesKeepsTheDialogOpen()
		{
			Screen screen = WithBakery();
			screen.Tree(m_Milestones, "Create a Milestone");
			screen.Runtime.SetControl("ebProcessState", "APPLIED");
			// NOPE is not a stored status code. The save is refused with one validation message
			// and no milestone is stored.
			screen.Runtime.SetControl("ebApplicationStatus", "NOPE");

			screen.Runtime.Run("OnProcessStateSave");

			Assert.StartsWith("Validation ebApplicationStatus: Status Code NOPE is not a status code", Assert.Single(screen.Runtime.Messages));
			Assert.Null(Stored(2));
		}

		[Fact]
		public void TheNextStateFormulaIsCodedEditedDeletedAndPickedInTheCalculationPopup()
		{
			Screen screen = WithBakery();
			screen.Tree(m_Milestones, "Create a Milestone");
			screen.Runtime.SetControl("ebProcessState", "APPLIED");
			screen.Runtime.SetControl("ebNextStateFormula", "");
			screen.Runtime.Run("OnNextStateFormulaPopup");
			// Each new calculation is saved as a handler keyed in order, 2 and then 3.
			// EditCalculation renames handler 3 in place, the second grid row.
			screen.Runtime.Run("CodeNewCalculation");
			screen.Submit("ebHandlerName", "NextIfPaid", "OnSave");
			screen.Runtime.Run("CodeNewCalculation");
			screen.Submit("ebHandlerName", "Spare", "OnSave");
			screen.Runtime.Run("EditCalculation", "3");
			screen.Submit("ebHandlerName", "Spare2", "OnSave");
			Assert.Equal("Spare2", screen.Rows("CalcGrid")[1]["dispName"]);
			// Deleting row 3 removes that handler from the store, so only one handler is left
			// after the save.
			screen.Runtime.DeleteRow("CalcGrid", "3");
			Assert.Single(screen.Rows("CalcGrid"));

			// Picking handler 2 writes its name into the formula box. Saving stores the formula as
			// that handler's key.
			screen.Runtime.SelectRows("CalcGrid", "2");
			screen.Runtime.Run("OnNavSelect");
			Assert.Equal("NextIfPaid", screen.Control<Welririx.UI.Web.Controls.EditBox>("ebNextStateFormula").Value);
			screen.Runtime.Run("OnProcessStateSave");

			Assert.Equal(2, Stored(2).NextStateFormula.HandlerKey);
			Welririx.Core.EventHandlerCollection handlers = new Welririx.Core.EventHandlerCollection();
			handlers.Load();
			Assert.Equal(1, handlers.Count);
		}

		[Fact]
		public void TheMilestonesLicenseTypesGridRefusesUnknownTakenAndSecondInitialTypes()
		{
			Screen screen = WithBakery();
			// Cafe and Deli become license type keys 3 and 4. Cafe gets an initial milestone OPEN,
			// stored as key 3.
			screen.Tree("2@AT", "Create License Type").Submit("ebApplicationType", "Cafe", "OnSaveApplicationType");
			screen.Tree("2@AT", "Create License Type").Submit("ebApplicationType", "Deli", "OnSaveApplicationType");
			screen.Tree("TYPE_2@AT", "expand").Tree("TYPE_3@AT", "expand");
			Create(screen, "APPLIED", null);
			screen.Tree("IPS_3@PS", "Create a Milestone").Submit("ebProcessState", "OPEN", "OnSelectInitialMilestone");
			screen.Submit("cbInitialProcessState", "true", "OnProcessStateSave");
			// The milestone's license-types node swaps in a grid whose first row is the
			// milestone's own type, Bakery.
			screen.Tree("PS@2", "expand").Tree("PSAPTYPE_PS@2", "select");
			Assert.Equal("Bakery", screen.Rows("gApplicationTypes")[0]["gcType"]);

			// An unknown type, a type already listed, and Cafe marked initial while OPEN is Cafe's
			// initial milestone are each refused. The grid keeps its one row.
			screen.Runtime.AddRow("gApplicationTypes", Screen.Cells("gcType", "Nope"));
			screen.Runtime.AddRow("gApplicationTypes", Screen.Cells("gcType", "Bakery"));
			screen.Runtime.AddRow("gApplicationTypes", Screen.Cells("gcType", "Cafe", "gcInitial", "true"));

			Assert.Equal(new[] { "Validation uccTypes:gApplicationTypes!gcType: Invalid value for License Type",
				"Validation uccTypes:gApplicationTypes!gcType: Found existing License Type",
				"Validation uccTypes:gApplicationTypes!gcType: Another milestone is already an initial state for this License Type" }, screen.Runtime.Messages);
			Assert.Single(screen.Rows("gApplicationTypes"));
			// Adding Cafe stores a new milestone, key 4, with the same code under Cafe and not
			// initial. Each grid row is a milestone record of its own.
			screen.Runtime.AddRow("gApplicationTypes", Screen.Cells("gcType", "Cafe"));
			Assert.Equal("Cafe", screen.Rows("gApplicationTypes")[1]["gcType"]);
			LicenseProcessState linked = Stored(4);
			Assert.Equal("APPLIED", linked.Code);
			Assert.Equal(3, linked.LicenseType.LicenseTypeKey);
			Assert.False(linked.IsInitialProcessState);
			// Deli's row becomes milestone 5, and reselecting the node lists all three types.
			// Adding Deli again is refused as the fourth message.
			screen.Runtime.AddRow("gApplicationTypes", Screen.Cells("gcType", "Deli"));
			screen.Tree("PSAPTYPE_PS@2", "select");
			Assert.Equal(new[] { "Bakery", "Cafe", "Deli" }, screen.Rows("gApplicationTypes").ConvertAll(delegate(Dictionary<string, string> row) { return row["gcType"]; }));
			screen.Runtime.AddRow("gApplicationTypes", Screen.Cells("gcType", "Deli"));
			Assert.Equal("Validation uccTypes:gApplicationTypes!gcType: Found existing License Type", screen.Runtime.Messages[3]);
			// Deli's row is deleted in another window before this one changes it: the change is not saved, and says so.
			Stored(5).Delete();
			// The row is addressed by its milestone key. The change reports the missing record and
			// does not recreate it.
			screen.Runtime.ChangeRow("gApplicationTypes", "5", Screen.Cells("gcInitial", "true"));
			Assert.Equal("Error: Record not found.", screen.Runtime.Messages[screen.Runtime.Messages.Count - 1]);
			Assert.Null(Stored(5));

			// Deleting Cafe's row deletes milestone 4 itself.
			screen.Runtime.DeleteRow("gApplicationTypes", "4");
			Assert.Null(Stored(4));
		}
			/// <summary>Bakery with milestone APPLIED (key 2) and its status-check dialog open on a check of that type.</summary>
		private static Screen StatusCheckOf(string checkType)
		{
			// Adds a status check to APPLIED and picks its kind through the option handler, which
			// decides which row grid the dialog shows. Nothing is stored until
			// OnProcessStateStatusCheckSave; the check then gets key 2.
			Screen screen = Create(WithBakery(), "APPLIED", null);
			screen.Tree("PS@2", "expand").Tree("PSSTACHK_2", "select");
			screen.Runtime.Run("OnLicenseStatusCheckAdd");
			screen.Submit("ddbStatusChecks", checkType, "OnStatusCheckOptionSelect");
			return screen;
		}

		private static ProcessStateStatusCheck StoredCheck(int key)
		{
			ProcessStateStatusCheck check = new ProcessStateStatusCheck();
			check.ProcessStateStatusCheckKey = key;
			// Returns null when no check has the key, so tests can assert a deleted check is gone.
			return check.LoadByKey().IsNoDataFound ? null : check;
		}

		[Fact]
		public void AStatusCheckIsSavedWithItsRowsThenChangedAndDeleted()
		{
			// Saving stores the check together with the OPEN row added beforehand, and lists the
			// check in the milestone's grid.
			Screen screen = StatusCheckOf("CaseInfo");
			screen.Runtime.AddRow("gOpenCheckTypeStatus", Screen.Cells("gcStatus", "OPEN"));
			screen.Runtime.Run("OnProcessStateStatusCheckSave");

			Assert.Equal("CaseInfo", Assert.Single(screen.Rows("gLicenseStatusChecks"))["gcCheckType"]);
			foreach (ProcessStateCaseStatusCheck row in StoredCheck(2).ProcessStateCaseStatusChecks)
				Assert.Equal("OPEN", row.CaseInfoStatus);

			// Reopens check 2. The status popup writes HEARING into the cell editor, and a row
			// added with no cells takes that value.
			screen.Runtime.Run("OnLicenseStatusCheckChange", "2");
			screen.Runtime.SetControl("gOpenCheckTypeStatus!gcStatus", "");
			screen.Runtime.Run("OnCaseInfoStatusPopup");
			screen.Runtime.SelectRows("gdSearch", "HEARING");
			screen.Runtime.Run("OnSelect");
			screen.Runtime.AddRow("gOpenCheckTypeStatus", Screen.Cells());
			Assert.Equal(2, screen.Rows("gOpenCheckTypeStatus").Count);
			// Row 2 is the stored OPEN row, so deleting it leaves only HEARING.
			screen.Runtime.DeleteRow("gOpenCheckTypeStatus", "2");
			Assert.Equal("HEARING", Assert.Single(screen.Rows("gOpenCheckTypeStatus"))["gcStatus"]);
			screen.Runtime.Run("OnStatusCheckClose");
			// Deleting the check's grid row removes the stored check, and no message is shown
			// along the way.
			screen.Runtime.DeleteRow("gLicenseStatusChecks", "2");

			Assert.Empty(screen.Runtime.Messages);
			Assert.Null(StoredCheck(2));
		}

		[Fact]
		public void ConditionCheckRowsArePickedFromTheConditionTypePopupAndCheckedForUnknownAndRepeatedTypes()
		{
			Screen screen = StatusCheckOf("ConditionUnapproved");
			AddFenceConditionType();

			// The condition type popup writes FENCE, key 2, into the cell editor, and the empty
			// AddRow takes it.
			screen.Runtime.SetControl("gCheckTypeCond!gcConditionType", "");
			screen.Runtime.Run("OnBuildingProcessStateCheckTypesPopup");
			screen.Runtime.Run("OnSearch");
			screen.Runtime.SelectRows("gdSearch", "2");
			screen.Runtime.Run("OnSelect");
			screen.Runtime.AddRow("gCheckTypeCond", Screen.Cells());
			// Typing FENCE again is a duplicate and NOPE is unknown. Only the first row is stored,
			// with condition type key 2.
			screen.Runtime.AddRow("gCheckTypeCond", Screen.Cells("gcConditionType", "FENCE"));
			screen.Runtime.AddRow("gCheckTypeCond", Screen.Cells("gcConditionType", "NOPE"));
			screen.Runtime.Run("OnProcessStateStatusCheckSave");

			Assert.Equal(new[] { "Validation uccCheckTypeGridSwap:gCheckTypeCond!gcConditionType: Found existing Condition Type check",
				"Validation uccCheckTypeGridSwap:gCheckTypeCond!gcConditionType: Invalid value for Condition Type" }, screen.Runtime.Messages);
			Assert.Equal(2, ((ProcessStateConditionStatusCheck)Assert.Single(StoredCheck(2).ProcessStateConditionStatusChecks)).ConditionType.ConditionTypeKey);
		}

		[Fact]
		public void ConditionCheckRowsAreDeletedOneByOneBeforeAndAfterTheStatusCheckIsSaved()
		{
			Screen screen = StatusCheckOf("ConditionUnapproved");
			AddFenceConditionType();
			foreach (string code in new[] { "FIRE", "SIGN" })
			{
				ConditionType type = new ConditionType();
				type.Code = code;
				type.LicenseType.LicenseTypeKey = 2;
				type.Add();
			}
			screen.Runtime.AddRow("gCheckTypeCond", Screen.Cells("gcConditionType", "FENCE"));
			// Rows added before the first save are deleted by their grid key. The second row,
			// SIGN, is removed and FENCE remains.
			screen.Runtime.AddRow("gCheckTypeCond", Screen.Cells("gcConditionType", "SIGN"));
			screen.Runtime.DeleteRow("gCheckTypeCond", screen.Rows("gCheckTypeCond")[1]["gcKey"]);
			Assert.Equal("FENCE", Assert.Single(screen.Rows("gCheckTypeCond"))["gcConditionType"]);
			screen.Runtime.Run("OnProcessStateStatusCheckSave");
			screen.Runtime.Run("OnLicenseStatusCheckChange", "2");

			// After save and reopen, FENCE holds row key 2, so the new FIRE row is stored at once
			// as key 3 and can be deleted by that key.
			screen.Runtime.AddRow("gCheckTypeCond", Screen.Cells("gcConditionType", "FIRE"));
			Assert.Equal("3 FIRE", screen.Rows("gCheckTypeCond")[1]["gcKey"] + " " + screen.Rows("gCheckTypeCond")[1]["gcConditionType"]);
			screen.Runtime.DeleteRow("gCheckTypeCond", "3");

			Assert.Empty(screen.Runtime.Messages);
			Assert.Equal("FENCE", ((ProcessStateConditionStatusCheck)Assert.Single(StoredCheck(2).ProcessStateConditionStatusChecks)).ConditionType.Code);
		}

		[Fact]
		public void OpenCaseCheckRowsAddedBeforeTheStatusCheckIsSavedAreDeletedOneByOne()
		{
			Screen screen = StatusCheckOf("CaseInfo");
			screen.Runtime.AddRow("gOpenCheckTypeStatus", Screen.Cells("gcStatus", "OPEN"));
			screen.Runtime.AddRow("gOpenCheckTypeStatus", Screen.Cells("gcStatus", "CLOSED"));
			screen.Runtime.DeleteRow("gOpenCheckTypeStatus", screen.Rows("gOpenCheckTypeStatus")[1]["gcKey"]);
			Assert.Equal("OPEN", Assert.Single(screen.Rows("gOpenCheckTypeStatus"))["gcStatus"]);
		}

		[Fact]
		public void ApprovedConditionCheckRowsNameAnApprovalCodeThePlatformHolds()
		{
			Screen screen = StatusCheckOf("ConditionApproved");
			AddFenceConditionType();

			// WAIVED is accepted as an approval code without any setup here, while NOPE is
			// refused. Only the WAIVED row is stored.
			screen.Runtime.AddRow("gCheckTypeCond", Screen.Cells("gcConditionType", "FENCE", "gcApproval", "WAIVED"));
			screen.Runtime.AddRow("gCheckTypeCond", Screen.Cells("gcConditionType", "FENCE", "gcApproval", "NOPE"));
			screen.Runtime.Run("OnProcessStateStatusCheckSave");

			Assert.Equal(new[] { "Validation uccCheckTypeGridSwap:gCheckTypeCond!gcApproval: Invalid value for Approval Code" }, screen.Runtime.Messages);
			Assert.Equal("WAIVED", ((ProcessStateConditionStatusCheck)Assert.Single(StoredCheck(2).ProcessStateConditionStatusChecks)).ApprovalCode.Code);
		}

		[Fact]
		public void InspectionCheckRowsArePickedFromTheirPopupAndCheckedForUnknownResultsAndRepeats()
		{
			Screen screen = StatusCheckOf("Inspection");
			AddFireInspectionType();
			InspectionResult passed = new InspectionResult();
			passed.Code = "PASS";
			passed.Add();

			// The inspection type popup writes FIRE, key 2, into the cell editor. The first row
			// takes it with PASS, so the typed FIRE/PASS pair is a duplicate.
			screen.Runtime.SetControl("gCheckTypeInspection!gcInspectionType", "");
			screen.Runtime.Run("OnBuildingProcessStateCheckTypesPopup");
			screen.Runtime.Run("OnSearch");
			screen.Runtime.SelectRows("gdSearch", "2");
			screen.Runtime.Run("OnSelect");
			screen.Runtime.AddRow("gCheckTypeInspection", Screen.Cells("gcInspectionResult", "PASS"));
			screen.Runtime.AddRow("gCheckTypeInspection", Screen.Cells("gcInspectionType", "FIRE", "gcInspectionResult", "PASS"));
			// NOPE is not a stored result and is refused. Every stored row is FIRE with PASS.
			screen.Runtime.AddRow("gCheckTypeInspection", Screen.Cells("gcInspectionType", "FIRE", "gcInspectionResult", "NOPE"));
			screen.Runtime.Run("OnProcessStateStatusCheckSave");

			Assert.Equal(new[] { "Validation uccCheckTypeGridSwap:gCheckTypeInspection!gcInspectionType: Found existing Inspection Type and Inspection Result check",
				"Validation uccCheckTypeGridSwap:gCheckTypeInspection!gcInspectionResult: Invalid value for Inspection Result" }, screen.Runtime.Messages);
			foreach (ProcessStateInspectionStatusCheck row in StoredCheck(2).ProcessStateInspectionStatusChecks)
				Assert.Equal("FIRE PASS", row.InspectionType.Code + " " + row.InspectionResult.Code);
		}

		[Fact]
		public void EveryRowAddedBeforeTheStatusCheckIsSavedIsStoredWithIt()
		{
			Screen screen = StatusCheckOf("Inspection");
			foreach (string code in new[] { "FIRE", "HEALTH" })
			{
				InspectionType type = new InspectionType();
				type.Code = code;
				type.LicenseType.LicenseTypeKey = 2;
				type.Add();
			}
			foreach (string code in new[] { "PASS", "FAIL" })
			{
				InspectionResult result = new InspectionResult();
				result.Code = code;
				result.Add();
			}
			// Both rows added before the first save are stored with the check, as keys 2 and 3, in
			// the order added.
			screen.Runtime.AddRow("gCheckTypeInspection", Screen.Cells("gcInspectionType", "FIRE", "gcInspectionResult", "PASS"));
			screen.Runtime.AddRow("gCheckTypeInspection", Screen.Cells("gcInspectionType", "HEALTH", "gcInspectionResult", "FAIL"));
			screen.Runtime.Run("OnProcessStateStatusCheckSave");
			screen.Runtime.Run("OnLicenseStatusCheckChange", "2");

			List<string> shown = new List<string>();
			foreach (Dictionary<string, string> row in screen.Rows("gCheckTypeInspection"))
				shown.Add(row["gcKey"] + " " + row["gcInspectionType"] + " " + row["gcInspectionResult"]);
			Assert.Equal(new[] { "2 FIRE PASS", "3 HEALTH FAIL" }, shown);
			List<string> stored = new List<string>();
			foreach (ProcessStateInspectionStatusCheck row in StoredCheck(2).ProcessStateInspectionStatusChecks)
				stored.Add(row.InspectionType.Code + " " + row.InspectionResult.Code);
			Assert.Equal(new[] { "FIRE PASS", "HEALTH FAIL" }, stored);
			Assert.Empty(screen.Runtime.Messages);
		}

		[Fact]
		public void ReviewCheckRowsAreAddedChangedAndRefusedForUnknownResults()
		{
			Screen screen = StatusCheckOf("Review");
			AddPlansReviewType();
			foreach (string code in new[] { "OK", "REJECT" })
			{
				ReviewResult result = new ReviewResult();
				result.Code = code;
				result.Description = code.ToLower();
				result.Add();
			}
			screen.Runtime.AddRow("gCheckTypeReview", Screen.Cells("gcReviewType", "PLANS", "gcReviewResult", "OK"));
			screen.Runtime.Run("OnProcessStateStatusCheckSave");
			screen.Runtime.Run("OnLicenseStatusCheckChange", "2");

			// Changing stored row 2 to REJECT is saved at once. The unknown result MAYBE is
			// refused, so the grid keeps one row.
			screen.Runtime.ChangeRow("gCheckTypeReview", "2", Screen.Cells("gcReviewResult", "REJECT"));
			screen.Runtime.AddRow("gCheckTypeReview", Screen.Cells("gcReviewType", "PLANS", "gcReviewResult", "MAYBE"));

			Assert.Equal(new[] { "Validation uccCheckTypeGridSwap:gCheckTypeReview!gcReviewResult: Invalid value for Review Result" }, screen.Runtime.Messages);
			ProcessStateReviewStatusCheck stored = new ProcessStateReviewStatusCheck();
			stored.ProcessStateReviewStatusCheckKey = 2;
			stored.LoadByKey();
			Assert.Equal("REJECT", stored.ReviewResult.Code);
			Assert.Equal("REJECT", Assert.Single(screen.Rows("gCheckTypeReview"))["gcReviewResult"]);
		}

		[Fact]
		public void EndorsementCheckRowsArePickedFromTheEndorsementTypePopupAndNeedAStatus()
		{
			Screen screen = StatusCheckOf("Endorsement");
			EndorsementType sign = AddSignEndorsementType();

			// The endorsement type popup writes SIGN, key 2, into the cell editor, and the first
			// row takes it with status Valid.
			screen.Runtime.SetControl("gCheckTypeEndorsement!gcEndorsementType", "");
			screen.Runtime.Run("OnBuildingProcessStateCheckTypesPopup");
			screen.Runtime.Run("OnSearch");
			screen.Runtime.SelectRows("gdSearch", "2");
			screen.Runtime.Run("OnSelect");
			screen.Runtime.AddRow("gCheckTypeEndorsement", Screen.Cells("gcEndorsementStatus", "Valid"));
			// Status None counts as missing and is reported both as a validation and as an error.
			// A second SIGN/Valid is a duplicate, and "9" is not an accepted status.
			screen.Runtime.AddRow("gCheckTypeEndorsement", Screen.Cells("gcEndorsementType", "SIGN", "gcEndorsementStatus", "None"));
			screen.Runtime.AddRow("gCheckTypeEndorsement", Screen.Cells("gcEndorsementType", "SIGN", "gcEndorsementStatus", "Valid"));
			screen.Runtime.AddRow("gCheckTypeEndorsement", Screen.Cells("gcEndorsementType", "SIGN", "gcEndorsementStatus", "9"));
			screen.Runtime.Run("OnProcessStateStatusCheckSave");

			Assert.Equal(new[] { "Validation gCheckTypeEndorsement!gcEndorsementStatus: Endorsement status is required", "Error: Endorsement status is required",
				"Validation uccCheckTypeGridSwap:gCheckTypeEndorsement!gcEndorsementType: Found existing Endorsement Type and Endorsement Result check",
				"Validation uccCheckTypeGridSwap:gCheckTypeEndorsement!gcEndorsementStatus: Invalid value for Endorsement Status" }, screen.Runtime.Messages);
			foreach (ProcessStateEndorsementStatusCheck row in StoredCheck(2).ProcessStateEndorsementStatusChecks)
				Assert.Equal(sign.EndorsementTypeKey + " Valid", row.EndorsementType.EndorsementTypeKey + " " + row.EndorsementStatus);
		}

		[Fact]
		public void FeeCheckRowsArePickedFromTheFeePopupAndNeedAKnownFeeAndAStatus()
		{
			Screen screen = StatusCheckOf("Fee");
			FeeType permit = new FeeType();
			permit.LicenseType.LicenseTypeKey = 2;
			// The fee type is linked to a fee library entry of the business licensing family,
			// saved before the fee type itself.
			permit.FeeLibraryType.CDRProductFamily = CDRProductFamily.CDRBusinessLicensing;
			permit.FeeLibraryType.FeeCode = "PF";
			permit.FeeLibraryType.FeeDescription = "Permit fee";
			permit.FeeLibraryType.Add();
			permit.Add();

			// The fee popup lists only PF, the one fee type of license type 2. Picking it by key
			// fills the cell editor for the next row.
			screen.Runtime.Run("OnFeeTypePopup");
			Assert.Equal("PF", Assert.Single(screen.Rows("gdSearch"))["gcFeeCode"]);
			screen.Runtime.SelectRows("gdSearch", permit.FeeTypeKey.ToString());
			screen.Runtime.Run("OnSelect");
			screen.Runtime.AddRow("gCheckTypeFee", Screen.Cells("gcFeeStatus", "Paid"));
			// An unknown fee code and fee type fail on both cells. A row without a status fails as
			// "None", so only the picked PF/Paid row is stored.
			screen.Runtime.AddRow("gCheckTypeFee", Screen.Cells("gcFeeCode", "XX", "gcFeeType", "Other", "gcFeeStatus", "Paid"));
			screen.Runtime.AddRow("gCheckTypeFee", Screen.Cells("gcFeeCode", "PF", "gcFeeType", "Permit fee"));
			screen.Runtime.Run("OnProcessStateStatusCheckSave");

			Assert.Equal(new[] { "Validation uccCheckTypeGridSwap:gCheckTypeFee!gcFeeCode: Invalid value for Fee Type",
				"Validation uccCheckTypeGridSwap:gCheckTypeFee!gcFeeType: Invalid value for Fee Type",
				"Validation uccCheckTypeGridSwap:gCheckTypeFee!gcFeeStatus: Fee Status cannot be None" }, screen.Runtime.Messages);
			ProcessStateFeeStatusCheck stored = (ProcessStateFeeStatusCheck)Assert.Single(StoredCheck(2).ProcessStateFeeStatusChecks);
			Assert.Equal(permit.FeeTypeKey + " Paid", stored.FeeType.FeeTypeKey + " " + stored.FeeStatus);
		}

		/// <summary>"col=value col=value" as grid cells; an underscore in a value is a blank.</summary>
		private static Dictionary<string, string> CellsOf(string pairs)
		{
			// Splits on spaces and then on "=", so "gcFeeType=Permit_fee" becomes the cell "Permit
			// fee". Underscores are how a value carries a space.
			Dictionary<string, string> cells = new Dictionary<string, string>();
			foreach (string pair in pairs.Split(' '))
				cells[pair.Split('=')[0]] = pair.Split('=')[1].Replace('_', ' ');
			return cells;
		}

		[Theory]
		[InlineData("Endorsement", "gCheckTypeEndorsement", "ProcessStateEndorsementStatusCheck", "gcEndorsementType=SIGN gcEndorsementStatus=Valid", "gcEndorsementStatus=Expired")]
		[InlineData("Inspection", "gCheckTypeInspection", "ProcessStateInspectionStatusCheck", "gcInspectionType=FIRE gcInspectionResult=PASS", "gcInspectionResult=FAIL")]
		[InlineData("Review", "gCheckTypeReview", "ProcessStateReviewStatusCheck", "gcReviewType=PLANS gcReviewResult=OK", "gcReviewResult=REJECT")]
		[InlineData("CaseInfo", "gOpenCheckTypeStatus", "ProcessStateCaseStatusCheck", "gcStatus=OPEN", "gcStatus=CLOSED")]
		[InlineData("ConditionApproved", "gCheckTypeCond", "ProcessStateConditionStatusCheck", "gcConditionType=FENCE gcApproval=WAIVED", "gcApproval=APPROVED")]
		[InlineData("Fee", "gCheckTypeFee", "ProcessStateFeeStatusCheck", "gcFeeCode=PF gcFeeType=Permit_fee gcFeeStatus=Paid", "gcFeeStatus=Paid")]
		public void AChangedOrDeletedCheckRowThatIsNoLongerStoredShowsTheFailure(string checkType, string grid, string rowClass, string added, string changed)
		{
			// Stores every supporting record each kind of row needs, so the added row is stored as
			// key 2 whatever the check type.
			Screen screen = StatusCheckOf(checkType);
			AddSignEndorsementType();
			AddFenceConditionType();
			AddFireInspectionType();
			AddPlansReviewType();
			foreach (string code in new[] { "PASS", "FAIL" })
			{
				InspectionResult result = new InspectionResult();
				result.Code = code;
				result.Add();
			}
			foreach (string code in new[] { "OK", "REJECT" })
			{
				ReviewResult result = new ReviewResult();
				result.Code = code;
				result.Add();
			}
			FeeType permit = new FeeType();
			permit.LicenseType.LicenseTypeKey = 2;
			permit.FeeLibraryType.CDRProductFamily = CDRProductFamily.CDRBusinessLicensing;
			permit.FeeLibraryType.FeeCode = "PF";
			permit.FeeLibraryType.FeeDescription = "Permit fee";
			permit.FeeLibraryType.Add();
			permit.Add();
			screen.Runtime.AddRow(grid, CellsOf(added));
			screen.Runtime.Run("OnProcessStateStatusCheckSave");
			screen.Runtime.Run("OnLicenseStatusCheckChange", "2");
			// Another user deletes the row meanwhile.
			Welririx.Core.Business.IComponent row = (Welririx.Core.Business.IComponent)Welririx.Core.ServerApplication.NewComponent("Welririx.CDR.BusinessLicense." + rowClass, null, null);
			row.PrimaryKey = 2;
			Assert.True(row.Delete().IsSuccess);

			// Both the change and the delete of the missing row report "Record not found.", adding
			// one message each.
			screen.Runtime.ChangeRow(grid, "2", CellsOf(changed));
			Assert.Equal(new[] { "Error: Record not found." }, screen.Runtime.Messages);
			screen.Runtime.DeleteRow(grid, "2");
			Assert.Equal(new[] { "Error: Record not found.", "Error: Record not found." }, screen.Runtime.Messages);
		}

		[Fact]
		public void TheCheckTypePopupListsTheMilestonesTypesOfAKindByCodeOncePerCode()
		{
			Screen screen = Create(WithBakery(), "APPLIED", null);
			// FENCE is stored twice and FLOOR belongs to license type 9. The condition types of
			// Bakery get keys 2 to 5 in this order.
			foreach (string code in new[] { "FENCE", "FENCE", "FIRE", "SIGN" })
			{
				ConditionType type = new ConditionType();
				type.Code = code;
				type.LicenseType.LicenseTypeKey = 2;
				type.Add();
			}
			ConditionType other = new ConditionType();
			other.Code = "FLOOR";
			other.LicenseType.LicenseTypeKey = 9;
			other.Add();

			// The arguments are a code filter, the kind, a title and the license type key. "F"
			// lists FENCE once and FIRE, but neither SIGN nor FLOOR.
			screen.Runtime.Open("LicenseProcessManagerCheckTypePopupApplet", "F", "Condition", "Condition Types", "2");
			Assert.Equal(new[] { "FENCE", "FIRE" }, new[] { screen.Rows("gAllCheckTypes")[0]["gcCode"], screen.Rows("gAllCheckTypes")[1]["gcCode"] });
			Assert.Equal(2, screen.Rows("gAllCheckTypes").Count);
			// "ZZ" matches nothing and "FI" matches FIRE only. Selecting key 4, FIRE, closes the
			// popup back to the tree page.
			screen.Runtime.SetControl("ebCode", "ZZ");
			screen.Runtime.Run("OnCheckTypeSearch");
			Assert.Empty(screen.Rows("gAllCheckTypes"));
			screen.Runtime.SetControl("ebCode", "FI");
			screen.Runtime.Run("OnCheckTypeSearch");
			Assert.Equal("FIRE", Assert.Single(screen.Rows("gAllCheckTypes"))["gcCode"]);
			screen.Runtime.SelectRows("gAllCheckTypes", "4");
			screen.Runtime.Run("OnCheckTypeSelect");
			Assert.Equal("LicenseProcessManagerTree.aspx", System.IO.Path.GetFileName(screen.Runtime.Top.Url));
		}

		[Fact]
		public void TheStatusCheckTypePopupListsTheCheckTypesOfItsDataFile()
		{
			Screen screen = new Screen("LicenseStatusCodeApplet");

			// The popup is opened with the full class name of the status check. It lists seven
			// check types, each with an id, a name and a row table.
			screen.Runtime.Open("LicenseProcessManagerStatusCheckTypePopupApplet", "Welririx.CDR.BusinessLicense.ProcessStateStatusCheck");

			List<Dictionary<string, string>> rows = screen.Rows("gCheckTypes");
			Assert.Equal(7, rows.Count);
			Assert.Equal(Screen.Cells("gcCheckTypeId", "8", "gcCheckType", "Inspection", "gcTableName", "ProcessStateInspectionStatusCheck"), rows[5]);
			screen.Runtime.SelectRows("gCheckTypes", "8");
			screen.Runtime.Run("OnCheckTypeSelect");
			Assert.Equal("LicenseStatusCode.aspx", System.IO.Path.GetFileName(screen.Runtime.Top.Url));
		}

		[Fact]
		public void EndorsementTypesAreLinkedToAnEndorsementMilestoneOnceEachApartFromItsOwnType()
		{
			Screen screen = WithBakery();
			AddSignEndorsementType();
			EndorsementType banner = new EndorsementType();
			banner.Code = "BANNER";
			banner.LicenseType.LicenseTypeKey = 2;
			banner.Add();
			CreateForEndorsement(screen, "SIGNAPPL", "SIGN");
			screen.Tree("PS@2", "Open Milestone");
			Assert.Equal("SIGN", screen.Control<Welririx.UI.Web.Controls.DropDownBox>("ddbEndorsementType").Value);
			// The milestone's own endorsement type is the first row of its endorsement grid and is
			// shown in the drop-down.
			Assert.Equal("SIGN", Assert.Single(screen.Rows("gridEndorsementProcessState"))["gcEndorsementType"]);

			// Adding SIGN, key 2, again is refused with a message, while BANNER, key 3, is added.
			// After save and reopen, BANNER is the second row.
			screen.Runtime.AddRows("gridEndorsementProcessState", Screen.Cells("gcEndorsementKey", "2"), Screen.Cells("gcEndorsementKey", "3"));
			Assert.Equal(new[] { "Message: Endorsement type already exists for this milestone." }, screen.Runtime.Messages);
			screen.Runtime.Messages.Clear();
			screen.Runtime.Run("OnProcessStateSave");
			screen.Tree("PS@2", "Open Milestone");

			Assert.Empty(screen.Runtime.Messages);
			Assert.Equal("SIGN", screen.Control<Welririx.UI.Web.Controls.DropDownBox>("ddbEndorsementType").Value);
			Assert.Equal("BANNER", screen.Rows("gridEndorsementProcessState")[1]["gcEndorsementType"]);
			// Rows are deleted by their link key, which leaves the milestone's own SIGN row.
			screen.Runtime.DeleteRow("gridEndorsementProcessState", screen.Rows("gridEndorsementProcessState")[1]["gcEndorsementProcessStateKey"]);
			Assert.Equal("SIGN", Assert.Single(screen.Rows("gridEndorsementProcessState"))["gcEndorsementType"]);
		}

		[Fact]
		public void ACheckFormulaIsTypedOrPickedAmongTheCheckFormulaHandlersAndLasts()
		{
			Screen screen = StatusCheckOf("CaseInfo");
			// Loads the CheckFormula event of license applications and adds handler IsPaid to it,
			// so the formula popup has a handler to offer.
			Welririx.Core.WelririxEvent checkFormula = new Welririx.Core.WelririxEvent();
			checkFormula.ProductFamilyName = "CDR.BusinessLicense";
			checkFormula.BusinessObjectName = "LicenseApplication";
			checkFormula.Name = "CheckFormula";
			checkFormula.Load();
			Welririx.Core.EventHandlers.EventHandler isPaid = new Welririx.Core.EventHandlers.EventHandler();
			isPaid.HandlerDisplayName = "IsPaid";
			isPaid.WelririxEvent = checkFormula;
			isPaid.Add();

			// The typed "ispaid" is matched to handler IsPaid regardless of case, and the save
			// stores that handler's key.
			screen.Submit("ebLicenseCheckFormula", "ispaid", "OnFormulaTextChange");
			screen.Runtime.Run("OnProcessStateStatusCheckSave");
			Assert.Equal(isPaid.HandlerKey, StoredCheck(2).CheckFormula.HandlerKey);

			screen.Runtime.Run("OnLicenseStatusCheckChange", "2");
			Assert.Equal("IsPaid", screen.Control<Welririx.UI.Web.Controls.EditBox>("ebLicenseCheckFormula").Value);
			screen.Runtime.SetControl("ebLicenseCheckFormula", "");
			// The popup lists only the CheckFormula handlers. The new IsOpen handler gets key 3
			// and is picked with OnNavSelect.
			screen.Runtime.Run("OnNextStateFormulaPopup");
			Assert.Equal("IsPaid", Assert.Single(screen.Rows("CalcGrid"))["dispName"]);
			screen.Runtime.Run("CodeNewCalculation");
			screen.Submit("ebHandlerName", "IsOpen", "OnSave");
			screen.Runtime.SelectRows("CalcGrid", "3");
			screen.Runtime.Run("OnNavSelect");
			screen.Runtime.Run("OnProcessStateStatusCheckSave");
			screen.Runtime.Run("OnLicenseStatusCheckChange", "2");
			Assert.Equal("IsOpen", screen.Control<Welririx.UI.Web.Controls.EditBox>("ebLicenseCheckFormula").Value);
			// Saving again without a change keeps handler 3 as the check formula.
			screen.Runtime.Run("OnProcessStateStatusCheckSave");
			Assert.Equal(3, StoredCheck(2).CheckFormula.HandlerKey);
		}
	}
}
