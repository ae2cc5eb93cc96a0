/*
 * Drives the license process manager applet to set up a license type's endorsement, review,
 * inspection and condition types, periodic inspection schedules, code-violation group links and
 * inspection fees. Nearly every test starts from WithBakery, which resets the store through Screen
 * and builds category Retail and license type Bakery. Outcomes are checked in grid columns, in
 * Runtime.Messages for refused input, in records reloaded by key through StoredEndorsement or
 * Stored, and in access items found by path under m_AccessRoot. The tests assume that the first
 * record of each kind after a reset gets key 2, and the tree ids and row keys they use embed these
 * numbers.
 */
using System.Collections.Generic;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CDR.BusinessLicense.Tests
{
	/// <summary>The endorsement, inspection, review and condition types of a license type, and what hangs on them.</summary>
	public class TypeTests
	{
		/// <summary>
		/// Grid on the Endorsement node that lists the license type's endorsement types, read
		/// through its gcCode, gcDescription and gcAddOnMilestone columns.
		/// </summary>
		private const string m_Endorsements = "gridEndorsementTypes";
		/// <summary>
		/// Access-item path prefix for Bakery. A type's access group is looked up by appending
		/// category, code and code, as in "Endorsement/LIQ/LIQ".
		/// </summary>
		private const string m_AccessRoot = "CDR/Business License/Application Types/Bakery/";

		/// <summary>The screen with license type "Bakery" (key 2) under category "Retail", expanded.</summary>
		private static Screen WithBakery()
		{
			// Each new Screen resets the store, so a test that needs data from another applet
			// first cannot start with this helper.
			Screen screen = new Screen("LicenseProcessManagerApplet");
			// The first category gets key 2, which is why its tree node is "2@AT" and the license
			// type node is "TYPE_2@AT".
			screen.Tree("treeNodeApplicationTypes", "Create Category").Submit("ebCatName", "Retail", "OnSaveCategory");
			screen.Tree("2@AT", "Create License Type").Submit("ebApplicationType", "Bakery", "OnSaveApplicationType");
			// Expands the category and the license type so that later Tree calls can reach nodes
			// such as ECAT_2@AT, ICAT_2@AT and IPS_2@PS.
			screen.Tree("2@AT", "expand").Tree("TYPE_2@AT", "expand");
			return screen;
		}

		/// <summary>Adds an endorsement type from the Endorsement node's grid.</summary>
		private static void AddEndorsement(Screen screen, string code, string description)
		{
			// Selects the Endorsement node first so that the add command opens an editor bound to
			// Bakery.
			screen.Tree("ECAT_2@AT", "select");
			screen.Runtime.Run("OnAddEndorsementType");
			// The description is typed before Submit because Submit saves right after it fills in
			// the code.
			screen.Runtime.SetControl("ebDescription", description);
			screen.Submit("EndorsementTypeEditBox", code, "OnSaveEndorsementType");
		}

		private static EndorsementType StoredEndorsement(int key)
		{
			EndorsementType type = new EndorsementType();
			type.EndorsementTypeKey = key;
			// Returns null instead of an empty object when nothing is stored under the key, so
			// tests can assert that a deletion happened.
			return type.LoadByKey().IsNoDataFound ? null : type;
		}

		#region Endorsement types
		[Fact]
		public void EndorsementTypesAreAddedWithTheirAccessGroupsAndAnExistingCodeIsRefused()
		{
			Screen screen = WithBakery();

			AddEndorsement(screen, "LIQ", "Liquor");
			AddEndorsement(screen, "MUS", "Live music");
			// Repeats LIQ under a new description to show that the code alone decides a duplicate
			// within the license type.
			AddEndorsement(screen, "LIQ", "Liquor again");

			Assert.Equal(new[] { "LIQ", "MUS" }, screen.Column(m_Endorsements, "gcCode"));
			// Only the refused add leaves a message. The two accepted adds leave none.
			Assert.Equal(new[] { "Message: Endorsement type LIQ with License type Bakery already exists." }, screen.Runtime.Messages);
			Assert.True(Screen.AccessId(m_AccessRoot + "Endorsement/LIQ/LIQ") > 0);
			// MUS's access group also holds a "Create Endorsement" item, nested the same way as
			// code/code.
			Assert.True(Screen.AccessId(m_AccessRoot + "Endorsement/MUS/Create Endorsement/Create Endorsement") > 0);
		}

		[Fact]
		public void AnEndorsementTypeIsEditedAndDeletedWithItsAccessGroup()
		{
			Screen screen = WithBakery();
			AddEndorsement(screen, "LIQ", "Liquor");
			AddEndorsement(screen, "MUS", "Live music");

			// Key 2 is LIQ and key 3 is MUS, in the order they were added.
			screen.Runtime.Run("OnEditEndorsementType", "2");
			screen.Submit("EndorsementTypeEditBox", "WINE", "OnSaveEndorsementType");
			Assert.Equal(new[] { "WINE", "MUS" }, screen.Column(m_Endorsements, "gcCode"));
			Assert.True(Screen.AccessId(m_AccessRoot + "Endorsement/WINE/WINE") > 0);
			// Renaming the code moves the access group. The new path resolves, and the old one
			// gives 0.
			Assert.Equal(0, Screen.AccessId(m_AccessRoot + "Endorsement/LIQ/LIQ"));

			screen.Runtime.Run("OnEditEndorsementType", "3");
			// Giving MUS the code WINE, which is already taken, raises two messages. The stored
			// code stays MUS.
			screen.Submit("EndorsementTypeEditBox", "WINE", "OnSaveEndorsementType");
			Assert.Equal(new[] { "Message: Endorsement type WINE with License type Bakery already exists.", "Error: Duplicate Endorsement Type" }, screen.Runtime.Messages);
			Assert.Equal("MUS", StoredEndorsement(3).Code);

			// Deleting the row removes the stored type and its access group, which the next checks
			// confirm.
			screen.Runtime.DeleteRow(m_Endorsements, "2");
			Assert.Equal(new[] { "MUS" }, screen.Column(m_Endorsements, "gcCode"));
			Assert.Null(StoredEndorsement(2));
			Assert.Equal(0, Screen.AccessId(m_AccessRoot + "Endorsement/WINE/WINE"));
		}

		[Fact]
		public void AMilestoneEndorsementTypeIsAddedAndEditedAtItsMilestone()
		{
			Screen screen = WithBakery();
			// APP is the first milestone, so it gets key 2 and its node is "PS@2".
			screen.Tree("IPS_2@PS", "Create a Milestone").Submit("ebProcessState", "APP", "OnProcessStateSave");
			// Selects the endorsement node under milestone APP. Types added from there belong to
			// that milestone.
			screen.Tree("PS@2", "expand").Tree("ESI_2@ES2", "select");

			screen.Runtime.Run("OnAddEndorsementTypeAddOn");
			// The milestone comes from the selected node, so its box is disabled in the add-on
			// editor.
			Assert.False(screen.Control<EditBox>("ebAddOnMilestone").Enabled);
			screen.Submit("EndorsementTypeEditBox", "LIQ", "OnSaveEndorsementType");
			Assert.Equal(new[] { "APP" }, screen.Column(m_Endorsements, "gcAddOnMilestone"));

			screen.Runtime.Run("OnEditEndorsementTypeAddOn", "2");
			// Editing only the description keeps the milestone link: the stored add-on process
			// state key is still 2.
			screen.Submit("ebDescription", "Liquor", "OnSaveEndorsementType");
			Assert.Equal(new[] { "Liquor" }, screen.Column(m_Endorsements, "gcDescription"));
			Assert.Equal(2, StoredEndorsement(2).AddOnProcessState.ProcessStateKey);
		}

		[Fact]
		public void TheEndorsementTypePopupOfAMilestoneListsItsLicenseTypesEndorsementTypes()
		{
			Screen screen = WithBakery();
			AddEndorsement(screen, "LIQ", "Liquor");
			screen.Tree("IPS_2@PS", "Create a Milestone").Submit("ebProcessState", "APP", "OnProcessStateSave");
			// A second milestone, ISS, gets key 3. The node ids under "PS@3" carry that key.
			screen.Tree("IPS_2@PS", "Create a Milestone").Submit("ebProcessState", "ISS", "OnProcessStateSave");
			screen.Tree("PS@3", "expand").Tree("PSI_2@PS3", "select").Tree("ESI_2@ES3", "select");

			screen.Runtime.Run("LicenseEndorsmentTypePopup");
			screen.Runtime.Run("OnSearch");
			// The popup at ISS lists Bakery's endorsement type Liquor, even though it was created
			// on the license type rather than at the milestone.
			Assert.Equal(new[] { "Liquor" }, screen.Column("gdSearch", "gcDescription"));
		}

		[Fact]
		public void AnEndorsementTypeGetsItsMilestonesAndPicksItsMilestonesAndFormula()
		{
			Screen screen = WithBakery();
			AddEndorsement(screen, "LIQ", "Liquor");
			screen.Runtime.Run("OnEditEndorsementType", "2");

			// Adds a milestone inside the endorsement type's editor. As the first process state,
			// POL gets key 2.
			screen.Runtime.Run("OnAddMilestone");
			screen.Runtime.SetControl("ebDescription", "Police check");
			screen.Submit("ebProcessState", "POL", "OnProcessStateSave");
			// Reopens POL by key, so the save changes its description instead of adding another
			// milestone.
			screen.Runtime.Run("OnZoomMilestone", "2");
			screen.Submit("ebDescription", "Police review", "OnProcessStateSave");
			Assert.Equal(new[] { "POL Police review" }, Milestones(screen));

			// A partial code "PO" is typed first. The popup then resolves it to POL once its row
			// is picked.
			screen.Runtime.SetControl("ebInitialProcessState", "PO");
			screen.Runtime.Run("ProcessStateEndorsementPopup");
			screen.Runtime.SelectRows("gdSearch", "POL");
			screen.Runtime.Run("OnSelect");
			Assert.Equal("POL", screen.Control<EditBox>("ebInitialProcessState").Value);

			// Clearing the formula box before opening the popup makes it offer every formula
			// rather than filtering by the old text.
			screen.Runtime.SetControl("ebConditionFormula", "");
			screen.Runtime.Run("OnConditionFormulaPopup");
			screen.Runtime.Run("CodeNewCalculation");
			screen.Submit("ebHandlerName", "Adults only", "OnSave");
			// The formula coded in the popup is the first calculation, so its key is 2. Selecting
			// that row and confirming writes its display name into the box.
			screen.Runtime.SelectRows("CalcGrid", "2");
			screen.Runtime.Run("OnNavSelect");
			Assert.Equal("Adults only", screen.Control<EditBox>("ebConditionFormula").Value);

			screen.Runtime.Run("OnSaveEndorsementType");
			EndorsementType stored = StoredEndorsement(2);
			Assert.Equal("POL", stored.InitialProcessState.Code);
			Assert.Equal(2, stored.AddOnConditionFormula.HandlerKey);
			// Exactly one process state is stored for the endorsement type, so the zoom and save
			// of POL did not create a second record.
			Assert.Single(stored.ProcessStates);
		}

		private static List<string> Milestones(Screen screen)
		{
			// Lists each milestone as code, a space, then description. A milestone without a
			// description reads "POL " with a trailing space.
			List<string> milestones = new List<string>();
			foreach (Dictionary<string, string> row in screen.Rows("gdMilestone"))
				milestones.Add(row["gcCode"] + " " + row["gcDescription"]);
			return milestones;
		}

		[Fact]
		public void AnEndorsementMilestonePicksItsNextMilestoneAndItsStatus()
		{
			// Starts on the status code applet, not WithBakery, so the status ACT exists. The
			// Bakery setup is then repeated by hand, because WithBakery would reset the store and
			// lose ACT.
			Screen screen = new Screen("LicenseStatusCodeApplet");
			screen.Runtime.AddRow("gStatusCode", Screen.Cells("gcStatus", "ACT"));
			screen.Runtime.Open("LicenseProcessManagerApplet");
			screen.Tree("treeNodeApplicationTypes", "Create Category").Submit("ebCatName", "Retail", "OnSaveCategory");
			screen.Tree("2@AT", "Create License Type").Submit("ebApplicationType", "Bakery", "OnSaveApplicationType");
			screen.Tree("2@AT", "expand").Tree("TYPE_2@AT", "expand");
			AddEndorsement(screen, "LIQ", "Liquor");
			screen.Runtime.Run("OnEditEndorsementType", "2");
			screen.Runtime.Run("OnAddMilestone");
			screen.Submit("ebProcessState", "POL", "OnProcessStateSave");

			// Adds a second milestone, FIN, whose default next milestone is picked from the popup
			// out of the partial text "PO".
			screen.Runtime.Run("OnAddMilestone");
			screen.Runtime.SetControl("ebProcessState", "FIN");
			screen.Runtime.SetControl("ebDefaultNextState", "PO");
			screen.Runtime.Run("OnApTypePopup");
			screen.Runtime.SelectRows("gdSearch", "POL");
			screen.Runtime.Run("OnSelect");
			Assert.Equal("POL", screen.Control<EditBox>("ebDefaultNextState").Value);
			screen.Runtime.SetControl("ebApplicationStatus", "");
			// The status search lists only ACT, the one status added above. It is cancelled here
			// and picked later when FIN is zoomed by key 3.
			screen.Runtime.Run("OnRuleStatusSearch");
			screen.Runtime.Run("OnSearch");
			Assert.Equal("ACT", Assert.Single(screen.Rows("gdSearch"))["gcCode"]);
			screen.Runtime.Run("OnCancel");
			screen.Runtime.Run("OnProcessStateSave");
			screen.Runtime.Run("OnZoomMilestone", "3");
			screen.Runtime.SetControl("ebApplicationStatus", "");
			screen.Runtime.Run("OnRuleStatusSearch");
			screen.Runtime.Run("OnSearch");
			screen.Runtime.SelectRows("gdSearch", "ACT");
			screen.Runtime.Run("OnSelect");
			screen.Runtime.Run("OnProcessStateSave");
			// Zooms in again after saving to show that the chosen status was stored, not just
			// typed.
			screen.Runtime.Run("OnZoomMilestone", "3");
			Assert.Equal("ACT", screen.Control<EditBox>("ebApplicationStatus").Value);
			// Closes the zoomed dialog before adding another milestone.
			screen.Runtime.Close();
			screen.Runtime.Run("OnAddMilestone");
			screen.Submit("ebProcessState", "POL", "OnProcessStateSave");

			// A second POL in the same endorsement type is refused with a validation message on
			// the code box.
			Assert.Equal(new[] { "Validation ebProcessState: Milestone POL already exists." }, screen.Runtime.Messages);
			screen.Runtime.Close();
			Assert.Equal(new[] { "POL ", "FIN " }, Milestones(screen));
			// FIN (key 3) points to POL (key 2) as its default next state.
			Assert.Equal(2, Stored<LicenseProcessState>(3).DefaultNextState.ProcessStateKey);
		}

		[Fact]
		public void MilestonesAddedToANewEndorsementTypeGoWhenItIsCancelled()
		{
			Screen screen = WithBakery();
			// Starts a new endorsement type but never saves it. Only its milestone is saved.
			screen.Tree("ECAT_2@AT", "select");
			screen.Runtime.Run("OnAddEndorsementType");
			screen.Runtime.Run("OnAddMilestone");
			screen.Submit("ebProcessState", "POL", "OnProcessStateSave");
			Assert.Equal(new[] { "POL " }, Milestones(screen));

			screen.Runtime.Run("OnCloseEndorsementType");

			// Closing the unsaved endorsement type removes the milestone it added, from both
			// process state collections, as well as the type itself.
			Assert.Empty(new LicenseProcessStateCollection());
			Assert.Empty(new EndorsementProcessStateCollection());
			Assert.Empty(screen.Rows(m_Endorsements));
		}

		[Fact]
		public void AnEndorsementTypesDetailPageIsCreatedEditedOrPickedFromAnother()
		{
			Screen screen = WithBakery();
			AddEndorsement(screen, "LIQ", "Liquor");
			AddEndorsement(screen, "MUS", "Live music");

			screen.Runtime.Run("OnEditEndorsementType", "2");
			// Opens the detail page wizard. Stepping on and finishing with a page name creates the
			// page.
			screen.Runtime.Run("OnPage");
			screen.Runtime.Run("OnNext");
			screen.Submit("ebPageName", "LiquorPage", "OnFinish");
			// The page name is stored with the namespace prefix "Welririx.CDR.BusinessLicense.".
			Assert.Equal("Welririx.CDR.BusinessLicense.LiquorPage", screen.Control<EditBox>("DetailPageEditBox").Value);
			screen.Runtime.Run("OnPage");
			// When the type already has a page, the wizard opens on option "2", and its next step
			// shows that page's name.
			Assert.Equal("2", screen.Control<DropDownBox>("rbaLicenseDetail1").Value);
			screen.Runtime.Run("OnNext");
			Assert.Equal("Welririx.CDR.BusinessLicense.LiquorPage", screen.Control<Label>("lblPageName").Value);
			screen.Runtime.Run("OnClose");
			screen.Runtime.Close();
			screen.Runtime.Run("OnSaveEndorsementType");

			screen.Runtime.Run("OnEditEndorsementType", "3");
			screen.Runtime.Run("OnPage");
			// Option "3" leads to a grid of the license type's endorsement types. Picking LIQ (key
			// 2) copies its page to MUS.
			screen.Runtime.SetControl("rbaLicenseDetail1", "3");
			screen.Runtime.Run("OnNext");
			screen.Runtime.SelectRows("EndorsementTypeGrid", "2");
			screen.Runtime.Run("OnSelect");
			screen.Runtime.Run("OnSaveEndorsementType");

			// MUS now stores the same detail page name as LIQ.
			Assert.Equal("Welririx.CDR.BusinessLicense.LiquorPage", StoredEndorsement(3).DetailPageName);
		}
		#endregion

		#region Review, inspection and condition types
		/// <summary>Picks a new formula, coded in the calculation popup, for the cell of the row being edited.</summary>
		private static void PickNewFormula(Screen screen, string cell, string handler, string formula)
		{
			// Clears the cell so the popup opens unfiltered.
			screen.Runtime.SetControl(cell, "");
			screen.Runtime.Run(handler);
			screen.Runtime.Run("CodeNewCalculation");
			screen.Submit("ebHandlerName", formula, "OnSave");
			// Finds the new calculation's key by its display name in CalcGrid, because several
			// formulas coded in one test get different keys.
			string key = screen.Rows("CalcGrid").Find(delegate(Dictionary<string, string> row) { return row["dispName"] == formula; })["intName"];
			screen.Runtime.SelectRows("CalcGrid", key);
			screen.Runtime.Run("OnNavSelect");
		}

		/// <summary>
		/// Loads any component by key through KeyValue. Like StoredEndorsement, it returns null
		/// when nothing is stored.
		/// </summary>
		private static T Stored<T>(int key) where T : Component, new()
		{
			T component = new T();
			component.KeyValue = key;
			return component.LoadByKey().IsNoDataFound ? null : component;
		}

		[Fact]
		public void ReviewTypesAreCreatedWithFormulasEditedAndDeletedWithTheirAccessGroups()
		{
			Screen screen = WithBakery();
			screen.Tree("PCAT_2@AT", "select");

			screen.Runtime.AddRow("gridReviewTypes", Screen.Cells("gcType", "ROOF", "gcDescription", "Roof"));
			// Formulas are picked after ROOF is added, and the checks below find them on FIRE, the
			// row added next. Picked cells stay in the new row until the next AddRow saves it.
			PickNewFormula(screen, "gridReviewTypes!gcConditionFormula", "OnReviewConditionRule", "Big roofs");
			PickNewFormula(screen, "gridReviewTypes!gcAssignGroupFormula", "OnAssignmentGroupFormulaPopup", "Roof team");
			screen.Runtime.AddRow("gridReviewTypes", Screen.Cells("gcType", "FIRE", "gcDescription", "Fire"));
			// A row with an existing type code is refused with a message. The messages are cleared
			// so that later checks see only new ones.
			screen.Runtime.AddRow("gridReviewTypes", Screen.Cells("gcType", "ROOF"));
			Assert.Equal(new[] { "Message: Review type ROOF with License type Bakery already exists." }, screen.Runtime.Messages);
			screen.Runtime.Messages.Clear();
			Assert.Equal(new[] { "ROOF", "FIRE" }, screen.Column("gridReviewTypes", "gcType"));
			ReviewType fire = Stored<ReviewType>(3);
			Assert.Equal("Big roofs", fire.AddOnConditionFormula.HandlerDisplayName);
			Assert.Equal("Roof team", fire.AssignmentGroupFormula.HandlerDisplayName);
			Assert.True(Screen.AccessId(m_AccessRoot + "Review/FIRE/FIRE") > 0);

			// A change to a taken code gives a shorter message than a refused add, and FIRE stays
			// stored under key 3.
			screen.Runtime.ChangeRow("gridReviewTypes", "3", Screen.Cells("gcType", "ROOF"));
			Assert.Equal(new[] { "Message: Review Type already exists" }, screen.Runtime.Messages);
			// Renaming FIRE to FLUE while clearing its condition formula leaves a stored handler
			// key no greater than 1, and moves the access group.
			screen.Runtime.ChangeRow("gridReviewTypes", "3", Screen.Cells("gcType", "FLUE", "gcConditionFormula", ""));
			Assert.Equal(new[] { "ROOF", "FLUE" }, screen.Column("gridReviewTypes", "gcType"));
			Assert.True(Stored<ReviewType>(3).AddOnConditionFormula.HandlerKey <= 1);
			Assert.True(Screen.AccessId(m_AccessRoot + "Review/FLUE/FLUE") > 0);
			Assert.Equal(0, Screen.AccessId(m_AccessRoot + "Review/FIRE/FIRE"));

			// Deleting ROOF (key 2) removes both the record and its access group.
			screen.Runtime.DeleteRow("gridReviewTypes", "2");
			Assert.Equal(new[] { "FLUE" }, screen.Column("gridReviewTypes", "gcType"));
			Assert.Null(Stored<ReviewType>(2));
			Assert.Equal(0, Screen.AccessId(m_AccessRoot + "Review/ROOF/ROOF"));
		}

		[Fact]
		public void AReviewTypeCheckedByAMilestoneStays()
		{
			Screen screen = WithBakery();
			screen.Tree("PCAT_2@AT", "select");
			screen.Runtime.AddRow("gridReviewTypes", Screen.Cells("gcType", "ROOF"));
			// A status check that names review type 2 is stored directly, outside the screen, so
			// ROOF is in use.
			ProcessStateReviewStatusCheck check = new ProcessStateReviewStatusCheck();
			check.ReviewType.ReviewTypeKey = 2;
			check.Add();

			screen.Runtime.DeleteRow("gridReviewTypes", "2");

			Assert.Single(screen.Runtime.Messages);
			// Only the start of the message is checked. The deletion is refused and the record
			// stays.
			Assert.StartsWith("Message: Review Type ROOF is used by a status check", screen.Runtime.Messages[0]);
			Assert.NotNull(Stored<ReviewType>(2));
		}

		[Fact]
		public void InspectionTypesAreCreatedWithFormulasEditedAndDeletedWithTheirAccessGroups()
		{
			Screen screen = WithBakery();
			screen.Tree("ICAT_2@AT", "select");

			// Mirrors the review-type case with five formula cells. All are picked before GAS is
			// added, so GAS (key 3) receives them.
			screen.Runtime.AddRow("gridInspectionTypes", Screen.Cells("gcType", "FIRE", "gcDescription", "Fire"));
			PickNewFormula(screen, "gridInspectionTypes!gcConditionFormula", "OnInspectionConditionRule", "Has kitchen");
			PickNewFormula(screen, "gridInspectionTypes!gcAssignGroupFormula", "OnAssignmentGroupFormulaPopup", "Gas team");
			PickNewFormula(screen, "gridInspectionTypes!gcScheduleFormula", "OnScheduleConditionFormulaPopup", "Yearly");
			PickNewFormula(screen, "gridInspectionTypes!gcMaxInspFormula", "OnMaxInspConditionPopup", "Three");
			PickNewFormula(screen, "gridInspectionTypes!gcReInspectionFeeFormula", "OnReInspectionFeeFormulaPopup", "Double");
			screen.Runtime.AddRow("gridInspectionTypes", Screen.Cells("gcType", "GAS", "gcDescription", "Gas"));
			// A second FIRE is refused. The message names both the type and the license type.
			screen.Runtime.AddRow("gridInspectionTypes", Screen.Cells("gcType", "FIRE"));
			Assert.Equal(new[] { "Message: Inspection type FIRE with License type Bakery already exists." }, screen.Runtime.Messages);
			screen.Runtime.Messages.Clear();
			InspectionType gas = Stored<InspectionType>(3);
			Assert.Equal(new[] { "Has kitchen", "Gas team", "Yearly", "Three", "Double" }, new[]
			{
				gas.AddOnConditionFormula.HandlerDisplayName, gas.AssignmentGroupFormula.HandlerDisplayName, gas.ScheduleConditionFormula.HandlerDisplayName,
				gas.MaximumInspectionFormula.HandlerDisplayName, gas.ReInspectionFeeFormula.HandlerDisplayName
			});
			Assert.True(Screen.AccessId(m_AccessRoot + "Inspection/GAS/GAS") > 0);

			screen.Runtime.ChangeRow("gridInspectionTypes", "3", Screen.Cells("gcType", "FIRE"));
			Assert.Equal(new[] { "Message: Inspection Type already exists" }, screen.Runtime.Messages);
			// Renaming to FLUE clears only the schedule formula, and the access group moves from
			// GAS to FLUE.
			screen.Runtime.ChangeRow("gridInspectionTypes", "3", Screen.Cells("gcType", "FLUE", "gcScheduleFormula", ""));
			Assert.Equal(new[] { "FIRE", "FLUE" }, screen.Column("gridInspectionTypes", "gcType"));
			InspectionType flue = Stored<InspectionType>(3);
			Assert.True(flue.ScheduleConditionFormula.HandlerKey <= 1);
			Assert.True(Screen.AccessId(m_AccessRoot + "Inspection/FLUE/FLUE") > 0);

			// Removing FIRE (key 2) also drops its access group.
			screen.Runtime.DeleteRow("gridInspectionTypes", "2");
			Assert.Equal(new[] { "FLUE" }, screen.Column("gridInspectionTypes", "gcType"));
			Assert.Null(Stored<InspectionType>(2));
			Assert.Equal(0, Screen.AccessId(m_AccessRoot + "Inspection/FIRE/FIRE"));
		}

		[Fact]
		public void TypesCreatedAtAMilestoneBelongToIt()
		{
			Screen screen = WithBakery();
			screen.Tree("IPS_2@PS", "Create a Milestone").Submit("ebProcessState", "APP", "OnProcessStateSave");
			screen.Tree("PS@2", "expand");

			// Each kind of type has its own node under milestone APP, and the three node ids use
			// different forms.
			screen.Tree("PSI_2@PS2", "select");
			screen.Runtime.AddRow("gridInspectionTypes", Screen.Cells("gcType", "FIRE"));
			screen.Tree("PSR_2@2", "select");
			screen.Runtime.AddRow("gridReviewTypes", Screen.Cells("gcType", "ROOF"));
			screen.Tree("PSC_2@PS2", "select");
			screen.Runtime.AddRow("gridConditionTypes", Screen.Cells("gcType", "SIGN"));

			// Each type is the first of its kind, so each gets key 2 and stores APP (key 2) as its
			// milestone.
			Assert.Equal(new[] { "APP" }, screen.Column("gridConditionTypes", "gcProcessState"));
			Assert.Equal(2, Stored<InspectionType>(2).AddOnProcessState.ProcessStateKey);
			Assert.Equal(2, Stored<ReviewType>(2).AddOnProcessState.ProcessStateKey);
			Assert.Equal(2, Stored<ConditionType>(2).AddOnProcessState.ProcessStateKey);
		}

		[Fact]
		public void RowsEditedTogetherAreEachSavedWithTheirOwnCells()
		{
			Screen screen = WithBakery();
			screen.Tree("PCAT_2@AT", "select");
			screen.Runtime.AddRow("gridReviewTypes", Screen.Cells("gcType", "ROOF"));
			screen.Runtime.AddRow("gridReviewTypes", Screen.Cells("gcType", "FIRE"));
			screen.Runtime.AddRow("gridReviewTypes", Screen.Cells("gcType", "GAS"));
			// Changes rows 3 and 4 together with separate cells. Row 3's duplicate ROOF is
			// refused, yet row 4's new description is still saved.
			screen.Runtime.ChangeRows("gridReviewTypes", new[] { "3", "4" }, Screen.Cells("gcType", "ROOF"), Screen.Cells("gcDescription", "Gas lines"));
			Assert.Equal(new[] { "Message: Review Type already exists" }, screen.Runtime.Messages);
			Assert.Equal(new[] { "ROOF", "FIRE", "GAS" }, screen.Column("gridReviewTypes", "gcType"));
			Assert.Equal("Gas lines", Stored<ReviewType>(4).Description);

			screen.Tree("ICAT_2@AT", "select");
			screen.Runtime.AddRow("gridInspectionTypes", Screen.Cells("gcType", "FIRE"));
			// The formula is picked after FIRE is added, so it lands on GAS (key 3). Changing both
			// descriptions afterwards leaves it in place.
			PickNewFormula(screen, "gridInspectionTypes!gcScheduleFormula", "OnScheduleConditionFormulaPopup", "Yearly");
			screen.Runtime.AddRow("gridInspectionTypes", Screen.Cells("gcType", "GAS"));
			screen.Runtime.ChangeRows("gridInspectionTypes", new[] { "2", "3" }, Screen.Cells("gcDescription", "Fire"), Screen.Cells("gcDescription", "Gas"));
			Assert.Equal(new[] { "Fire", "Gas" }, screen.Column("gridInspectionTypes", "gcDescription"));
			Assert.Equal("Yearly", Stored<InspectionType>(3).ScheduleConditionFormula.HandlerDisplayName);

			screen.Tree("CCAT_2@AT", "select");
			screen.Runtime.AddRow("gridConditionTypes", Screen.Cells("gcType", "SIGN"));
			// Same check for condition types: NOISE (key 3) keeps Street front after both
			// descriptions change.
			PickNewFormula(screen, "gridConditionTypes!gcConditionFormula", "OnConditionFormulaRule", "Street front");
			screen.Runtime.AddRow("gridConditionTypes", Screen.Cells("gcType", "NOISE"));
			screen.Runtime.ChangeRows("gridConditionTypes", new[] { "2", "3" }, Screen.Cells("gcDescription", "Signage"), Screen.Cells("gcDescription", "Noise"));
			Assert.Equal(new[] { "Signage", "Noise" }, screen.Column("gridConditionTypes", "gcDescription"));
			Assert.Equal("Street front", Stored<ConditionType>(3).AddOnConditionFormula.HandlerDisplayName);
		}

		[Fact]
		public void ConditionTypesAreCreatedEditedAndDeletedUnlessInUse()
		{
			Screen screen = WithBakery();
			screen.Tree("CCAT_2@AT", "select");

			screen.Runtime.AddRow("gridConditionTypes", Screen.Cells("gcType", "SIGN", "gcDescription", "Signage"));
			PickNewFormula(screen, "gridConditionTypes!gcConditionFormula", "OnConditionFormulaRule", "Street front");
			screen.Runtime.AddRow("gridConditionTypes", Screen.Cells("gcType", "NOISE", "gcDescription", "Noise"));
			Assert.Equal("Street front", Stored<ConditionType>(3).AddOnConditionFormula.HandlerDisplayName);

			// Changing the description and clearing the formula in one edit updates both.
			screen.Runtime.ChangeRow("gridConditionTypes", "3", Screen.Cells("gcDescription", "Noise limits", "gcConditionFormula", ""));
			Assert.Equal(new[] { "Signage", "Noise limits" }, screen.Column("gridConditionTypes", "gcDescription"));
			Assert.True(Stored<ConditionType>(3).AddOnConditionFormula.HandlerKey <= 1);

			// A stored condition of type 2 marks SIGN as in use, so its deletion is refused while
			// NOISE can be deleted.
			Condition condition = new Condition();
			condition.ConditionType.ConditionTypeKey = 2;
			condition.Add();
			screen.Runtime.DeleteRow("gridConditionTypes", "2");
			Assert.Equal(new[] { "Message: SIGN is In Use." }, screen.Runtime.Messages);
			screen.Runtime.DeleteRow("gridConditionTypes", "3");
			Assert.Equal(new[] { "SIGN" }, screen.Column("gridConditionTypes", "gcType"));
			Assert.Null(Stored<ConditionType>(3));
		}
		#endregion

		#region Periodic inspection schedules
		[Fact]
		public void PeriodicInspectionSchedulesAreCreatedAndEditedForALicenseTypeAndAMilestone()
		{
			Screen screen = WithBakery();
			screen.Tree("ICAT_2@AT", "select");
			screen.Runtime.AddRow("gridInspectionTypes", Screen.Cells("gcType", "FIRE"));
			// Schedules hang off the license type's schedule node. The inspection type must
			// already exist.
			screen.Tree("SCAT_2@AT", "select");

			screen.Runtime.Run("OnCreateInspectionSchedule");
			screen.Runtime.SetControl("ebFrequency", "12");
			// GAS is not one of Bakery's inspection types, so the save is refused. The dialog
			// stays open with frequency 12 and is retried with FIRE.
			screen.Submit("ebInspectionType", "GAS", "OnSaveInspectionSchedule");
			Assert.Equal(new[] { "Validation ebInspectionType: Inspection type GAS is not an inspection type of License type Bakery." }, screen.Runtime.Messages);
			screen.Submit("ebInspectionType", "FIRE", "OnSaveInspectionSchedule");
			// The first schedule has key 2. Editing it changes the frequency in place.
			screen.Runtime.Run("OnEditInspectionSchedule", "2");
			screen.Submit("ebFrequency", "6", "OnSaveInspectionSchedule");
			// A schedule made on the license type has an empty milestone column, hence the
			// trailing space.
			Assert.Equal(new[] { "FIRE 6 " }, Schedules(screen));

			screen.Tree("IPS_2@PS", "Create a Milestone").Submit("ebProcessState", "APP", "OnProcessStateSave");
			screen.Tree("PS@2", "expand").Tree("SSL_2@2", "select");
			// The milestone's schedule node starts empty, so the license type's schedule is not
			// listed there.
			Assert.Empty(Schedules(screen));
			screen.Runtime.Run("OnCreateInspectionSchedule");
			// A milestone label appears only when the schedule is created under a milestone.
			Assert.True(screen.Control<Label>("lblMilestone").Visible);
			screen.Runtime.SetControl("ebFrequency", "3");
			screen.Submit("ebInspectionType", "FIRE", "OnSaveInspectionSchedule");

			Assert.Equal(new[] { "FIRE 3 APP" }, Schedules(screen));
			// The second schedule (key 3) is stored with APP (key 2) as its milestone.
			Assert.Equal(2, Stored<PeriodicInspectionScheduleSetup>(3).AddOnProcessState.ProcessStateKey);
		}

		private static List<string> Schedules(Screen screen)
		{
			// Lists each schedule as inspection type, frequency and milestone, separated by
			// spaces.
			List<string> schedules = new List<string>();
			foreach (Dictionary<string, string> row in screen.Rows("gridInspectionSchedules"))
				schedules.Add(row["gcInspectionType"] + " " + row["gcFrequency"] + " " + row["gcMilestone"]);
			return schedules;
		}
		#endregion

		#region Code-violation groups
		/// <summary>Picks a type in the lookup of a cell of the row being edited (the type popups list them).</summary>
		private static void PickType(Screen screen, string cell, string handler, string key)
		{
			// Clears the cell, opens the popup, searches and picks the row by key, which writes
			// that type into the cell.
			screen.Runtime.SetControl(cell, "");
			screen.Runtime.Run(handler);
			screen.Runtime.Run("OnSearch");
			screen.Runtime.SelectRows("gdSearch", key);
			screen.Runtime.Run("OnSelect");
		}

		private static List<string> Links(Screen screen, string grid, string typeColumn)
		{
			// Lists each link as type, code-violation group and expiry date. An empty date leaves
			// a trailing space.
			List<string> links = new List<string>();
			foreach (Dictionary<string, string> row in screen.Rows(grid))
				links.Add(row[typeColumn] + " " + row["gcCVGrp"] + " " + row["gcExpDate"]);
			return links;
		}

		[Fact]
		public void InspectionTypesAreLinkedToCodeViolationGroupsAndTheLinksChanged()
		{
			Screen screen = WithBakery();
			screen.Tree("ICAT_2@AT", "select");
			screen.Runtime.AddRow("gridInspectionTypes", Screen.Cells("gcType", "FIRE"));
			screen.Runtime.AddRow("gridInspectionTypes", Screen.Cells("gcType", "GAS"));
			screen.Tree("GRP_2@AT", "expand");
			// Children returns "id text" pairs. The group node holds an inspections node and a
			// reviews node.
			Assert.Equal(new[] { "VCAT_2@AT Inspections", "RCAT_2@AT Reviews" }, screen.Children("GRP_2@AT"));
			screen.Tree("VCAT_2@AT", "select");

			// Picks FIRE (key 2) from the popup. The next added row uses it with group HEALTH.
			PickType(screen, "grInspTypeCVGrps!gcInspType", "CVInspTypePopup", "2");
			screen.Runtime.AddRow("grInspTypeCVGrps", Screen.Cells("gcCVGrp", "HEALTH"));
			// NONE is not a code-violation group, and WATER is not one of Bakery's inspection
			// types. Both adds are refused.
			screen.Runtime.AddRow("grInspTypeCVGrps", Screen.Cells("gcInspType", "GAS", "gcCVGrp", "NONE"));
			screen.Runtime.AddRow("grInspTypeCVGrps", Screen.Cells("gcInspType", "WATER", "gcCVGrp", "HEALTH"));
			screen.Runtime.AddRow("grInspTypeCVGrps", Screen.Cells("gcInspType", "GAS", "gcCVGrp", "HEALTH"));
			// A repeat of GAS with HEALTH is refused. The accepted GAS/HEALTH link is row 3,
			// because refused adds are assumed to take no key.
			screen.Runtime.AddRow("grInspTypeCVGrps", Screen.Cells("gcInspType", "GAS", "gcCVGrp", "HEALTH"));
			// Moving row 3 to FIRE would repeat FIRE in HEALTH and is refused. The next change, of
			// group and date, is accepted.
			screen.Runtime.ChangeRow("grInspTypeCVGrps", "3", Screen.Cells("gcInspType", "FIRE"));
			screen.Runtime.ChangeRow("grInspTypeCVGrps", "3", Screen.Cells("gcCVGrp", "SAFETY", "gcExpDate", "2030-01-01"));

			Assert.Equal(new[]
			{
				"Message: Unable to find Code Violation Group NONE.",
				"Message: Unable to find WATER Inspection type in this License type or Inspection type has expired.",
				"Message: Unable to add Inspsection Type. The Inspection Type GAS already exist in Code Violation Group HEALTH.",
				"Message: Unable to update Inspsection Type. The Inspection Type FIRE already exist in Code Violation Group HEALTH."
			}, screen.Runtime.Messages);
			Assert.Equal(new[] { "FIRE HEALTH ", "GAS SAFETY 2030-01-01" }, Links(screen, "grInspTypeCVGrps", "gcInspType"));
		}

		[Fact]
		public void ReviewTypesAreLinkedToCodeViolationGroupsAndTheLinksChanged()
		{
			Screen screen = WithBakery();
			screen.Tree("PCAT_2@AT", "select");
			screen.Runtime.AddRow("gridReviewTypes", Screen.Cells("gcType", "ROOF"));
			screen.Runtime.AddRow("gridReviewTypes", Screen.Cells("gcType", "FLUE"));
			screen.Tree("GRP_2@AT", "expand").Tree("RCAT_2@AT", "select");

			// Picks ROOF (key 2) and links it to SAFETY. A later ROOF/SAFETY add, and a change of
			// the FLUE row to ROOF, are both refused.
			PickType(screen, "grReviewTypeCVGrps!gcReviewType", "CVReviewTypePopup", "2");
			screen.Runtime.AddRow("grReviewTypeCVGrps", Screen.Cells("gcCVGrp", "SAFETY"));
			screen.Runtime.AddRow("grReviewTypeCVGrps", Screen.Cells("gcReviewType", "FLUE", "gcCVGrp", "SAFETY"));
			screen.Runtime.AddRow("grReviewTypeCVGrps", Screen.Cells("gcReviewType", "ROOF", "gcCVGrp", "SAFETY"));
			screen.Runtime.ChangeRow("grReviewTypeCVGrps", "3", Screen.Cells("gcReviewType", "ROOF"));
			screen.Runtime.ChangeRow("grReviewTypeCVGrps", "3", Screen.Cells("gcCVGrp", "HEALTH"));

			Assert.Equal(new[]
			{
				"Message: Unable to add Review Type. The Review Type ROOF already exist in Code Violation Group SAFETY.",
				"Message: Unable to update Review Type. The Review Type ROOF already exist in Code Violation Group SAFETY."
			}, screen.Runtime.Messages);
			// Row 3 keeps FLUE, and only its group change to HEALTH is accepted.
			Assert.Equal(new[] { "ROOF SAFETY ", "FLUE HEALTH " }, Links(screen, "grReviewTypeCVGrps", "gcReviewType"));
		}
		#endregion

		#region Fees of an inspection type
		[Fact]
		public void AnInspectionTypeGetsItsMaximumInspectionAndReInspectionFeesFromTheLicenseTypesFees()
		{
			Screen screen = WithBakery();
			// The fully qualified FeeType is the fee library entry. The unqualified FeeType below
			// is a different type that ties the fee to license type 2.
			Welririx.CDR.FeeType library = new Welririx.CDR.FeeType();
			library.FeeCode = "REINSP";
			library.FeeDescription = "Re-inspection";
			library.Add();
			FeeType fee = new FeeType();
			fee.LicenseType.LicenseTypeKey = 2;
			fee.FeeLibraryType = library;
			fee.FeeCode = "REINSP";
			fee.FeeDescription = "Re-inspection";
			fee.Add();
			screen.Tree("ICAT_2@AT", "select");

			// Picks the license type's fee (key 2) in both fee popups before FIRE is added, so the
			// new row takes both fees.
			foreach (string handler in new[] { "OnMaxInspFeePopup", "ReInspectionFeePopup" })
			{
				screen.Runtime.Run(handler);
				screen.Runtime.Run("OnSearch");
				screen.Runtime.SelectRows("gdSearch", "2");
				screen.Runtime.Run("OnSelect");
			}
			screen.Runtime.AddRow("gridInspectionTypes", Screen.Cells("gcType", "FIRE"));

			InspectionType fire = Stored<InspectionType>(2);
			Assert.Equal(2, fire.MaximumInspectionFee.FeeTypeKey);
			Assert.Equal(2, fire.ReInspectionFee.FeeTypeKey);
			// The grid shows the re-inspection fee by its description, not its key.
			Assert.Equal(new[] { "Re-inspection" }, screen.Column("gridInspectionTypes", "gcReInspectionFee"));
		}
		#endregion
	}
}
