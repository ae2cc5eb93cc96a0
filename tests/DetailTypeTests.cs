/*
 * Drives the license process manager screen through a scripted Screen and checks both what its
 * grids show and what is stored. Most tests start from WithBakery, which creates one category, one
 * license type and its milestones and expands their tree nodes. The small helpers then add detail
 * types through their grids and dialogs, and StoredDetail and StoredType reload rows by key to
 * check what was saved. Many checks rely on new rows getting keys in creation order, beginning at
 * 2, so the steps inside each test must not be reordered.
 */
using System.Collections.Generic;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CDR.BusinessLicense.Tests
{
	/// <summary>
	/// Node ids such as "TYPE_2@AT" or "LICENSEDETAILS_2@LICENSETYPE" join a node kind and a stored
	/// key, so each test's ids depend on the keys its own setup produced.
	/// </summary>
	public class DetailTypeTests
	{
		/// <summary>
		/// The root node of the license types tree; categories and license types are created from
		/// its context menu.
		/// </summary>
		private const string m_Types = "treeNodeApplicationTypes";
		/// <summary>
		/// Prefix of every access-group path under Bakery; a detail type's group follows it as
		/// kind, name and name again, for example "License Detail/Ovens/Ovens".
		/// </summary>
		private const string m_BakeryGroup = "CDR/Business License/Application Types/Bakery/";

		/// <summary>The screen with license type "Bakery" (key 2) in category "Retail" and its milestones (keys 2, 3...), expanded.</summary>
		private static Screen WithBakery(params string[] milestones)
		{
			// Runs the tree's context-menu entries by their text, so these strings must match the
			// menu texts exactly.
			Screen screen = new Screen("LicenseProcessManagerApplet");
			screen.Tree(m_Types, "Create Category").Submit("ebCatName", "Retail", "OnSaveCategory");
			screen.Tree("2@AT", "Create License Type").Submit("ebApplicationType", "Bakery", "OnSaveApplicationType");
			// A category's node must be expanded before the node of its license type can be found
			// and expanded.
			screen.Tree("2@AT", "expand").Tree("TYPE_2@AT", "expand");
			for (int i = 0; i < milestones.Length; i++)
			{
				// For milestone index i the display order is i + 1, and the stored key, which the
				// node ids below rely on, is i + 2, so "APPLIED" then "ISSUED" get keys 2 and 3.
				screen.Tree("IPS_2@PS", "Create a Milestone");
				screen.Runtime.SetControl("ebDisplayOrder", (i + 1).ToString());
				screen.Submit("ebProcessState", milestones[i], "OnProcessStateSave");
			}
			// Expanding each milestone and then its details group puts their nodes on the screen,
			// so tests can select them without further setup.
			for (int i = 0; i < milestones.Length; i++)
				screen.Tree("PS@" + (i + 2), "expand").Tree("DETAILSGROUP_" + (i + 2) + "@PROCESSSTATE", "expand");
			// Clears what setup reported, so a test's checks on Messages see only the messages
			// from its own steps.
			screen.Runtime.Messages.Clear();
			return screen;
		}

		/// <summary>Adds a license detail type in the open detail grid: its dialog, then its access group's.</summary>
		private static void AddLicenseDetail(Screen screen, string description, string className)
		{
			// The new grid row opens the detail type dialog; saving it opens a second dialog for
			// the access group, which is why two saves are needed.
			screen.Runtime.AddRow("gridApplicationDetails", new Dictionary<string, string>());
			screen.Runtime.SetControl("ebDescription", description);
			screen.Runtime.SetControl("ClassName", className);
			screen.Runtime.Run("OnSaveDetailType");
			screen.Runtime.Run("OnSaveDetailAccessGroup");
		}

		/// <summary>An inspection or review type of Bakery, added in its grid at the node given, with its access group.</summary>
		private static void AddType(Screen screen, string node, string kind, string code)
		{
			// Selecting the node shows its types grid; the added code is later picked by key in
			// the detail lookup, 2 for the first code added and 3 for the second.
			screen.Tree(node, "select");
			screen.Runtime.AddRow("grid" + kind + "Types", Screen.Cells("gcType", code));
		}

		/// <summary>Adds an inspection or review detail type in the open grid, its type picked in the lookup.</summary>
		private static void AddTypeDetail(Screen screen, string kind, string description, string typeKey)
		{
			screen.Runtime.AddRow("grid" + kind + "Details", new Dictionary<string, string>());
			screen.Runtime.SetControl("ebDescription", description);
			// The type box is emptied before the lookup opens; the row picked in "gdSearch" then
			// fills it.
			screen.Runtime.SetControl("eb" + kind + "Type", "");
			screen.Runtime.Run("On" + kind + "TypePopup");
			screen.Runtime.Run("OnSearch");
			screen.Runtime.SelectRows("gdSearch", typeKey);
			screen.Runtime.Run("OnSelect");
			screen.Runtime.Run("OnSaveDetailType");
			screen.Runtime.Run("OnSaveDetailAccessGroup");
		}

		private static LicenseDetailType StoredDetail(int key)
		{
			LicenseDetailType detail = new LicenseDetailType();
			detail.LicenseDetailTypeKey = key;
			// Returns null when no row has this key, so tests can assert that a cancel or delete
			// left nothing stored.
			return detail.LoadByKey().IsNoDataFound ? null : detail;
		}

		private static LicenseType StoredType(int key)
		{
			LicenseType type = new LicenseType();
			type.LicenseTypeKey = key;
			// The load result is not checked, so a missing key yields an object with only its key
			// set.
			type.LoadByKey();
			return type;
		}

		/// <summary>Codes a new handler in the open calculation popup and selects it.</summary>
		private static void PickNewFormula(Screen screen, string name, string key)
		{
			// The handler saved here gets the next key, which must equal the key then picked in
			// "CalcGrid"; the pick puts the handler's name into the box that opened the popup.
			screen.Runtime.Run("CodeNewCalculation");
			screen.Submit("ebHandlerName", name, "OnSave");
			screen.Runtime.SelectRows("CalcGrid", key);
			screen.Runtime.Run("OnNavSelect");
		}

		[Fact]
		public void LicenseDetailTypesAreAddedEditedAndDeletedWithTheirAccessGroups()
		{
			Screen screen = WithBakery();
			screen.Tree("LICENSEDETAILS_2@LICENSETYPE", "select");

			// The two new rows get keys 2 and 3, and the grid shows them in the order they were
			// added.
			AddLicenseDetail(screen, "Ovens", "");
			AddLicenseDetail(screen, "Kitchen", "");
			Assert.Equal(new[] { "Ovens", "Kitchen" }, screen.Column("gridApplicationDetails", "gridColumn2"));
			Assert.Equal(2, StoredDetail(3).LicenseType.LicenseTypeKey);
			Assert.True(Screen.AccessId(m_BakeryGroup + "License Detail/Ovens/Ovens") > 0);
			Assert.True(Screen.AccessId(m_BakeryGroup + "License Detail/Ovens/Edit/Edit") > 0);

			// Edit and cancel are driven by the row key as a string; key 3 is Kitchen.
			screen.Runtime.Run("OnEditApplicationDetailType", "3");
			screen.Submit("ebDescription", "Big Kitchen", "OnSaveDetailType");
			Assert.Equal("Big Kitchen", StoredDetail(3).Description);

			screen.Runtime.AddRow("gridApplicationDetails", new Dictionary<string, string>());
			// Cancelling both a new row and an edit must store nothing, so no row with key 4
			// exists afterwards.
			screen.Submit("ebDescription", "Pantry", "OnRecordResultCancel");
			screen.Runtime.Run("OnEditApplicationDetailType", "3");
			screen.Runtime.Run("OnRecordResultCancel");
			Assert.Null(StoredDetail(4));
			// Deleting Ovens, key 2, must also drop its access group, whose id then reads as 0.
			screen.Runtime.DeleteRow("gridApplicationDetails", "2");
			Assert.Equal(new[] { "Big Kitchen" }, screen.Column("gridApplicationDetails", "gridColumn2"));
			Assert.Null(StoredDetail(2));
			Assert.Equal(0, Screen.AccessId(m_BakeryGroup + "License Detail/Ovens/Ovens"));
			Assert.Empty(screen.Runtime.Messages);
		}

		[Fact]
		public void AnAccessGroupNameIsUsedOnceInALicenseType()
		{
			Screen screen = WithBakery();
			screen.Tree("LICENSEDETAILS_2@LICENSETYPE", "select");
			AddLicenseDetail(screen, "Ovens", "");

			// A second detail with the same description proposes the same access-group name, and
			// the group save rejects it with a validation message.
			AddLicenseDetail(screen, "Ovens", "");

			Assert.Equal(new[] { "Validation ebAccessGroupName: The access group name already exists for another license detail type for this application type." }, screen.Runtime.Messages);
			// Only the group name needs to change; the descriptions, which the grid shows, may
			// stay the same.
			screen.Submit("ebAccessGroupName", "Ovens 2", "OnSaveDetailAccessGroup");
			Assert.Equal(new[] { "Ovens", "Ovens" }, screen.Column("gridApplicationDetails", "gridColumn2"));
			Assert.True(Screen.AccessId(m_BakeryGroup + "License Detail/Ovens 2/Ovens 2") > 0);
		}

		[Fact]
		public void ADetailTypeTakesItsConditionFormulaAndAnotherTypesPageAndKeepsAPageInUse()
		{
			Screen screen = WithBakery();
			screen.Tree("LICENSEDETAILS_2@LICENSETYPE", "select");
			// The class name is given with its namespace; the next test repeats this without one.
			AddLicenseDetail(screen, "Ovens", "Welririx.CDR.BusinessLicense.OvenPage");
			screen.Runtime.AddRow("gridApplicationDetails", new Dictionary<string, string>());
			screen.Runtime.SetControl("ebDescription", "Kitchen");

			screen.Runtime.SetControl("ebConditionFormula", "");
			screen.Runtime.Run("OnDetailConditionFormulaPopup");
			// The calculation popup is opened from an empty formula box, and the new handler
			// "HasKitchen" becomes key 2.
			PickNewFormula(screen, "HasKitchen", "2");
			screen.Runtime.Run("OnPage");
			// Option "3" of the page wizard lists other detail types that have a page; Ovens is
			// row 2 and gives its class name to Kitchen.
			screen.Submit("rbaLicenseDetail1", "3", "OnNext");
			Assert.Equal(new[] { "Ovens" }, screen.Column("DetailTypeGrid", "LicenseDetailType.Description"));
			screen.Runtime.SelectRows("DetailTypeGrid", "2");
			screen.Runtime.Run("OnSelect");
			Assert.Equal("HasKitchen", screen.Control<EditBox>("ebConditionFormula").Value);
			screen.Runtime.Run("OnSaveDetailType");
			screen.Runtime.Run("OnSaveDetailAccessGroup");

			LicenseDetailType kitchen = StoredDetail(3);
			Assert.Equal("Welririx.CDR.BusinessLicense.OvenPage", kitchen.ClassName);
			Assert.Equal(2, kitchen.AddOnConditionFormula.HandlerKey);

			// The handler is added directly, on the same event as Kitchen's formula, so that
			// typing its name later is enough to pick it.
			Welririx.Core.EventHandlers.EventHandler oven = new Welririx.Core.EventHandlers.EventHandler();
			oven.HandlerDisplayName = "HasOven";
			oven.WelririxEvent = kitchen.AddOnConditionFormula.WelririxEvent;
			oven.Add();
			screen.Runtime.Run("OnEditApplicationDetailType", "3");
			screen.Runtime.Run("OnPage");
			// Choosing option "4" for a page that Ovens also uses gives a message naming the
			// license type and detail type using it, and the class name stays unchanged.
			screen.Submit("rbaLicenseDetail1", "4", "OnNext");
			Assert.Equal(new[] { "Message: Page is used by: \r\n\r\nLicense Type:\tBakery\r\nDetail Type:\tOvens\r\n" }, screen.Runtime.Messages);
			// Typing a handler name into the formula box and saving stores that handler's key.
			screen.Submit("ebConditionFormula", "HasOven", "OnSaveDetailType");
			Assert.Equal("Welririx.CDR.BusinessLicense.OvenPage", StoredDetail(3).ClassName);
			Assert.Equal(oven.HandlerKey, StoredDetail(3).AddOnConditionFormula.HandlerKey);
		}

		[Fact]
		public void APageNamedWithoutANamespaceIsNotTakenFromAnotherType()
		{
			Screen screen = WithBakery();
			screen.Tree("LICENSEDETAILS_2@LICENSETYPE", "select");
			// Without a namespace the page is not offered for reuse, so neither select handler
			// copies it.
			AddLicenseDetail(screen, "Ovens", "OvenPage");
			screen.Runtime.AddRow("gridApplicationDetails", new Dictionary<string, string>());
			screen.Runtime.SetControl("ebDescription", "Kitchen");
			screen.Runtime.Run("OnPage");

			// Both ways of confirming the pick are tried, and each must run without a message.
			foreach (string handler in new[] { "OnSelect", "OnGridSelect" })
			{
				screen.Submit("rbaLicenseDetail1", "3", "OnNext");
				screen.Runtime.SelectRows("DetailTypeGrid", "2");
				screen.Runtime.Run(handler);
				Assert.Empty(screen.Runtime.Messages);
			}

			screen.Runtime.Close();
			// After the wizard closes the class name is still empty.
			Assert.Equal("", screen.Control<EditBox>("ClassName").Value);
		}

		[Fact]
		public void AnEndorsementTypesPageLeftUnmadeInTheWizardCanBeMadeAfter()
		{
			Screen screen = WithBakery();
			screen.Tree("ECAT_2@AT", "select");
			// The endorsement type "SIGN" gets key 2.
			screen.Runtime.Run("OnAddEndorsementType");
			screen.Submit("EndorsementTypeEditBox", "SIGN", "OnSaveEndorsementType");
			screen.Runtime.Run("OnEditEndorsementType", "2");
			screen.Runtime.Run("OnPage");

			screen.Submit("rbaLicenseDetail1", "1", "OnNext");
			// Cancelling the wizard's first step gives no message and lets the wizard be run
			// again.
			screen.Runtime.Run("OnCancel");
			Assert.Empty(screen.Runtime.Messages);
			screen.Submit("rbaLicenseDetail1", "1", "OnNext");
			// The typed page name comes back with the namespace prefix
			// "Welririx.CDR.BusinessLicense." added.
			screen.Submit("ebPageName", "SignPage", "OnFinish");

			Assert.Equal("Welririx.CDR.BusinessLicense.SignPage", screen.Control<EditBox>("DetailPageEditBox").Value);
		}

		[Fact]
		public void AMilestonesDetailTypeIsAddedAtItsNodeOrPickedForTheLicenseType()
		{
			Screen screen = WithBakery("APPLIED", "ISSUED");
			int applied = 2;
			int issued = 3;

			// At a milestone node the milestone box is disabled and the new detail is tied to that
			// milestone, key 2.
			screen.Tree("LICENSEDETAILS_" + applied + "@PROCESSSTATE", "select");
			screen.Runtime.AddRow("gridApplicationDetails", new Dictionary<string, string>());
			Assert.False(screen.Control<EditBox>("ebProcessState").Enabled);
			screen.Submit("ebDescription", "Ovens", "OnSaveDetailType");
			screen.Runtime.Run("OnSaveDetailAccessGroup");
			Assert.Equal(new[] { "Ovens" }, screen.Column("gridApplicationDetails", "gridColumn2"));

			screen.Tree("LICENSEDETAILS_2@LICENSETYPE", "select");
			screen.Runtime.AddRow("gridApplicationDetails", new Dictionary<string, string>());
			screen.Runtime.SetControl("ebDescription", "Permit");
			screen.Runtime.SetControl("ebProcessState", "");
			// At the license type node the milestone is instead picked in the search popup, whose
			// rows are keyed by milestone code.
			screen.Runtime.Run("ProcessStatePopup");
			screen.Runtime.Run("OnSearch");
			screen.Runtime.SelectRows("gdSearch", "ISSUED");
			screen.Runtime.Run("OnSelect");
			screen.Runtime.Run("OnSaveDetailType");
			screen.Runtime.Run("OnSaveDetailAccessGroup");

			screen.Tree("LICENSEDETAILS_2@LICENSETYPE", "select");
			// The license-type grid lists details from both routes, with their milestone codes in
			// "gridColumn5".
			Assert.Equal(new[] { "APPLIED", "ISSUED" }, screen.Column("gridApplicationDetails", "gridColumn5"));
			Assert.Equal(applied, StoredDetail(2).AddOnProcessState.ProcessStateKey);
			Assert.Equal(issued, StoredDetail(3).AddOnProcessState.ProcessStateKey);
			screen.Runtime.Run("OnEditApplicationDetailType", "3");
			Assert.Equal("ISSUED", screen.Control<EditBox>("ebProcessState").Value);
			// Typing a milestone code and saving moves the detail to that milestone.
			screen.Submit("ebProcessState", "APPLIED", "OnSaveDetailType");
			Assert.Equal(applied, StoredDetail(3).AddOnProcessState.ProcessStateKey);
		}

		[Fact]
		public void InspectionDetailTypesTakeTheirInspectionTypeAndGoWithTheirAccessGroups()
		{
			Screen screen = WithBakery();
			AddType(screen, "ICAT_2@AT", "Inspection", "FIRE");
			AddType(screen, "ICAT_2@AT", "Inspection", "HEALTH");
			screen.Tree("INSPECTIONDETAILS_2@LICENSETYPE", "select");

			// Lookup keys 2 and 3 are FIRE and HEALTH, so Smoke gets FIRE and Kitchen gets HEALTH.
			AddTypeDetail(screen, "Inspection", "Smoke", "2");
			AddTypeDetail(screen, "Inspection", "Kitchen", "3");
			Assert.Equal(new[] { "Smoke FIRE", "Kitchen HEALTH" }, screen.Rows("gridInspectionDetails").ConvertAll(delegate(Dictionary<string, string> row) { return row["gridColumn2"] + " " + row["gridColumn3"]; }));
			Assert.True(Screen.AccessId(m_BakeryGroup + "Inspection/FIRE/Inspection Detail/Smoke/Smoke") > 0);
			// Access paths for inspection details sit under the inspection type's code, and a
			// "View/View" item is checked as well.
			Assert.True(Screen.AccessId(m_BakeryGroup + "Inspection/HEALTH/Inspection Detail/Kitchen/View/View") > 0);

			screen.Runtime.Run("OnEditInspectionDetailType", "3");
			screen.Submit("ebDescription", "Clean Kitchen", "OnSaveDetailType");
			InspectionDetailType kitchen = new InspectionDetailType();
			kitchen.InspectionDetailTypeKey = 3;
			kitchen.LoadByKey();
			Assert.Equal("Clean Kitchen", kitchen.Description);

			screen.Runtime.DeleteRow("gridInspectionDetails", "2");
			Assert.Equal(new[] { "Clean Kitchen" }, screen.Column("gridInspectionDetails", "gridColumn2"));
			Assert.Equal(0, Screen.AccessId(m_BakeryGroup + "Inspection/FIRE/Inspection Detail/Smoke/Smoke"));
			Assert.Empty(screen.Runtime.Messages);
		}

		[Fact]
		public void AnInspectionDetailTypesPageIsCreatedEditedOrTakenFromAnother()
		{
			Screen screen = WithBakery();
			AddType(screen, "ICAT_2@AT", "Inspection", "FIRE");
			screen.Tree("INSPECTIONDETAILS_2@LICENSETYPE", "select");
			AddTypeDetail(screen, "Inspection", "Smoke", "2");
			screen.Runtime.Run("OnEditInspectionDetailType", "2");
			screen.Runtime.Run("OnPage");
			// With no option chosen, going on from the first step leads to naming a new page.
			screen.Runtime.Run("OnNext");
			screen.Submit("ebPageName", "SmokePage", "OnFinish");
			screen.Runtime.Run("OnSaveDetailType");
			screen.Runtime.Run("OnEditInspectionDetailType", "2");
			screen.Runtime.Run("OnPage");
			// Once a page is set, the wizard opens on option "2" and its next step shows the full
			// class name.
			Assert.Equal("2", screen.Control<DropDownBox>("rbaLicenseDetail1").Value);
			screen.Runtime.Run("OnNext");
			Assert.Equal("Welririx.CDR.BusinessLicense.SmokePage", screen.Control<Label>("lblPageName").Value);
			screen.Runtime.Run("OnClose");
			// The wizard's own close is followed by closing its window before the detail is saved.
			screen.Runtime.Close();
			screen.Runtime.Run("OnSaveDetailType");
			// Alarms, key 3, also uses FIRE and then copies Smoke's page through option "3".
			AddTypeDetail(screen, "Inspection", "Alarms", "2");

			screen.Runtime.Run("OnEditInspectionDetailType", "3");
			screen.Runtime.Run("OnPage");
			screen.Submit("rbaLicenseDetail1", "3", "OnNext");
			screen.Runtime.SelectRows("DetailTypeGrid", "2");
			screen.Runtime.Run("OnSelect");
			Assert.Equal("Welririx.CDR.BusinessLicense.SmokePage", screen.Control<EditBox>("DetailPageEditBox").Value);
			screen.Runtime.Run("OnSaveDetailType");

			InspectionDetailType alarms = new InspectionDetailType();
			alarms.InspectionDetailTypeKey = 3;
			alarms.LoadByKey();
			Assert.Equal("Welririx.CDR.BusinessLicense.SmokePage", alarms.ClassName);
		}

		[Fact]
		public void ReviewDetailTypesAreListedAtTheirReviewTypesMilestoneAndGoWithTheirAccessGroups()
		{
			Screen screen = WithBakery("APPLIED");
			// The review type is created at the node of milestone APPLIED, key 2.
			AddType(screen, "PSR_2@2", "Review", "PLANS");
			screen.Tree("REVIEWDETAILS_2@LICENSETYPE", "select");

			AddTypeDetail(screen, "Review", "Floor Plan", "2");
			// A second "Floor Plan" clashes on its access-group name, so its group is renamed
			// "Site Plan" while its description stays.
			AddTypeDetail(screen, "Review", "Floor Plan", "2");
			Assert.Equal(new[] { "Validation ebAccessGroupName: The access group name already exists for another review detail type for this review type." }, screen.Runtime.Messages);
			screen.Submit("ebAccessGroupName", "Site Plan", "OnSaveDetailAccessGroup");

			// Review details are listed at the node of their review type's milestone.
			screen.Tree("REVIEWDETAILS_2@PROCESSSTATE", "select");
			Assert.Equal(new[] { "PLANS", "PLANS" }, screen.Column("gridReviewDetails", "gridColumn3"));
			Assert.True(Screen.AccessId(m_BakeryGroup + "Review/PLANS/Review Detail/Site Plan/Site Plan") > 0);

			// Deleting row 2 removes both the Floor Plan detail and its access group, and one
			// stored review detail remains.
			screen.Runtime.DeleteRow("gridReviewDetails", "2");
			Assert.Single(screen.Rows("gridReviewDetails"));
			Assert.Equal(0, Screen.AccessId(m_BakeryGroup + "Review/PLANS/Review Detail/Floor Plan/Floor Plan"));
			ReviewDetailTypeCollection stored = new ReviewDetailTypeCollection();
			stored.Load();
			Assert.Single(stored);
		}

		[Fact]
		public void AClonedLicenseTypesDetailTypesGetAccessGroupsOfTheirOwn()
		{
			Screen screen = WithBakery();
			screen.Tree("LICENSEDETAILS_2@LICENSETYPE", "select");
			AddLicenseDetail(screen, "Ovens", "");

			// The clone Cakes gets license type key 3, and its copied Ovens detail gets key 3.
			screen.Tree("TYPE_2@AT", "Create License Type based on Bakery").Submit("ebApplicationType", "Cakes", "OnSaveApplicationType");

			Assert.Empty(screen.Runtime.Messages);
			LicenseDetailType copy = StoredDetail(3);
			Assert.Equal(3, copy.LicenseType.LicenseTypeKey);
			// The copy gets a new access group under the Cakes path, not the one Bakery's Ovens
			// uses.
			Assert.Equal(Screen.AccessId("CDR/Business License/Application Types/Cakes/License Detail/Ovens/Ovens"), copy.AccessItem.AccessId);
			Assert.NotEqual(StoredDetail(2).AccessItem.AccessId, copy.AccessItem.AccessId);
		}

		[Fact]
		public void ADetailTypeIsAddedOnlyFromItsGrid()
		{
			Screen screen = WithBakery();
			screen.Tree("CSAT_2@AT", "select");

			// Run from a node other than the detail grid's node, the handler reports an error and
			// stores nothing.
			screen.Runtime.Run("OnCreateApplicationDetailType");

			Assert.Equal(new[] { "Error: Invalid Node Selection" }, screen.Runtime.Messages);
			Assert.Null(StoredDetail(2));
		}

		[Fact]
		public void AConstraintSettingChangesForTheLicenseTypeAndCascadesToLaterMilestones()
		{
			Screen screen = WithBakery("APPLIED", "ISSUED", "EXPIRED");
			screen.Tree("CSCAT_2@AT", "select");
			Assert.Equal(new[] { "Expiration Date", "Fees", "Inspections" }, screen.Column("gConstraintsGrid", "gcConstraint"));

			// The row keyed "5" shows first, so that row becomes REQUIRED while the others stay
			// AVAILABLE.
			screen.Runtime.ChangeRow("gConstraintsGrid", "5", Screen.Cells("gcSetting", "Required"));
			Assert.Equal(new[] { "REQUIRED", "AVAILABLE", "AVAILABLE" }, screen.Column("gConstraintsGrid", "gcSetting"));

			// The settings at the ISSUED milestone, key 3, still read AVAILABLE; they are not
			// copied from the license-type settings.
			screen.Tree("PSCS_2@3", "select");
			Assert.Equal(new[] { "AVAILABLE", "AVAILABLE", "AVAILABLE" }, screen.Column("gConstraintsGrid", "gcSetting"));
			string fees = screen.Rows("gConstraintsGrid")[1]["gcConstraintKey"];
			screen.Runtime.ChangeRow("gConstraintsGrid", fees, Screen.Cells("gcSetting", "NotPresent"));

			ConstraintCollection later = new ConstraintCollection();
			later.Load();
			List<string> settings = new List<string>();
			foreach (Constraint constraint in later)
			{
				// Gathers the stored Fees constraints as "code=setting"; the first expected entry
				// has an empty code because it is not tied to a milestone.
				if (constraint.ConstraintName == "Fees" && constraint.LicenseTypeKey.LicenseTypeKey == 1)
					settings.Add(constraint.Milestone.Code + "=" + constraint.Setting);
			}
			// Setting Fees at ISSUED also sets it at the later milestone EXPIRED, while APPLIED,
			// which comes earlier, keeps its value.
			Assert.Equal(new[] { "=AVAILABLE", "APPLIED=AVAILABLE", "ISSUED=NOTPRESENT", "EXPIRED=NOTPRESENT" }, settings);
			Assert.Empty(screen.Runtime.Messages);

			screen.Tree("CSAT_2@AT", "select");
			// At a node without the constraints grid the update handler can find no grid and
			// reports an error.
			screen.Runtime.Run("OnUpdateConstraint");
			Assert.Equal(new[] { "Error: Could not find grid or updated rows in control list" }, screen.Runtime.Messages);
		}

		[Fact]
		public void StatusCodesOfALicenseTypeAreRemovedAndAddedBackOnceEach()
		{
			Screen screen = new Screen("LicenseStatusCodeApplet");
			// Codes defined here are the only ones a license type can take; a new type starts with
			// all of them.
			screen.Runtime.AddRow("gStatusCode", Screen.Cells("gcStatus", "ACT"));
			screen.Runtime.AddRow("gStatusCode", Screen.Cells("gcStatus", "SUS"));
			screen.Runtime.Open("LicenseProcessManagerApplet");
			screen.Tree(m_Types, "Create Category").Submit("ebCatName", "Retail", "OnSaveCategory");
			screen.Tree("2@AT", "Create License Type").Submit("ebApplicationType", "Bakery", "OnSaveApplicationType");
			screen.Tree("TYPE_2@AT", "expand").Tree("CSAT_2@AT", "select");
			Assert.Equal(new[] { "ACT", "SUS" }, screen.Column("gStatusCodes", "gcCode"));

			screen.Runtime.DeleteRow("gStatusCodes", "SUS");
			Assert.Equal(new[] { "ACT" }, screen.Column("gStatusCodes", "gcCode"));
			Assert.Single(StoredType(2).StatusCodes);

			screen.Runtime.AddRow("gStatusCodes", Screen.Cells("gcCode", "SUS"));
			// Adding SUS again after it was restored fails as a duplicate, and XYZ fails as an
			// unknown code; the messages come in that order.
			screen.Runtime.AddRow("gStatusCodes", Screen.Cells("gcCode", "SUS"));
			screen.Runtime.AddRow("gStatusCodes", Screen.Cells("gcCode", "XYZ"));
			Assert.Equal(new[] { "ACT", "SUS" }, screen.Column("gStatusCodes", "gcCode"));
			Assert.Equal(2, StoredType(2).StatusCodes.Count);
			Assert.Equal(new[]
			{
				"Validation gStatusCodes!gcCode: The Status Code has already been defined for this License Type",
				"Validation gStatusCodes!gcCode: Invalid Status Code"
			}, screen.Runtime.Messages);
		}

		[Fact]
		public void TheLicenseTypePageSetsItsDateFormulasAndCategoryFromTheirLookups()
		{
			Screen screen = WithBakery();
			screen.Tree(m_Types, "Create Category").Submit("ebCatName", "Food", "OnSaveCategory");
			// Food is category key 3, picked below from the category popup tree.
			screen.Tree("2@AT", "expand").Tree("TYPE_2@AT", "Open License Type");

			screen.Runtime.SetControl("ebExpireDateFormula", "");
			screen.Runtime.Run("OnExpireDateFormulaPopup");
			PickNewFormula(screen, "OneYear", "2");
			screen.Runtime.SetControl("ebNextRenewalDateFormula", "");
			screen.Runtime.Run("OnNextRenewalDateFormulaPopup");
			// The two new handlers get keys 2 and 3, in the order they are coded.
			PickNewFormula(screen, "ElevenMonths", "3");
			screen.Runtime.Run("OnCategoryPopup");
			screen.Tree("Root", "expand").Tree("3@AT", "select");
			screen.Runtime.Run("OnSelect");
			Assert.Equal("OneYear", screen.Control<EditBox>("ebExpireDateFormula").Value);
			Assert.Equal("ElevenMonths", screen.Control<EditBox>("ebNextRenewalDateFormula").Value);
			screen.Runtime.Run("OnSaveApplicationType");

			LicenseType bakery = StoredType(2);
			Assert.Equal(2, bakery.ExpirationDateFormula.HandlerKey);
			Assert.Equal(3, bakery.NextRenewalDateFormula.HandlerKey);
			Assert.Equal(3, bakery.LicenseTypeCategory.LicenseTypeCategoryKey);
		}

		[Fact]
		public void WithTheBillingLicenceTheBillTypeIsPickedAndSaved()
		{
			// Opens the screen with the billing licence as an extra argument, which requires a
			// bill type on save.
			Screen screen = new Screen("LicenseProcessManagerApplet", "CDR Billing");
			// The type is made at the root without a category, so it is stored with key 2.
			screen.Tree(m_Types, "Create License Type").Submit("ebApplicationType", "Bakery", "OnSaveApplicationType");
			Assert.Equal(new[] { "Validation ebBillType: Invalid bill type" }, screen.Runtime.Messages);
			screen.Runtime.Messages.Clear();

			screen.Runtime.Run("OnBillTypePopup");
			// Bill type key 3 shows as "Monthly License", and the save stores key 3.
			screen.Runtime.SelectRows("gdBillType", "3");
			screen.Runtime.Run("OnSelect");
			Assert.Equal("Monthly License", screen.Control<EditBox>("ebBillType").Value);
			screen.Runtime.Run("OnSaveApplicationType");

			Assert.Equal(3, StoredType(2).BillTypeKey);
			Assert.Empty(screen.Runtime.Messages);
		}
	}
}
