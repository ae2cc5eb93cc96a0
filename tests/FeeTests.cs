/*
 * Exercises fee setup on the license process manager screen from end to end. Each test builds a
 * Screen, drives tree menus, popups and grid handlers through its Runtime, and then checks both
 * what the screen shows and what was stored. Stored records are read back with Stored and Count.
 * WithBakery seeds the shared fixture of one category, the license type Bakery and optional
 * milestones, and the other helpers wrap popup sequences the tests repeat. The tests expect fee
 * type keys to follow save order, so the first fee type saved is read as key 2 and the second as
 * 3. Runtime messages are compared as whole ordered lists, so every message a test raises must be
 * listed.
 */
using System.Collections.Generic;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CDR.BusinessLicense.Tests
{
	/// <summary>
	/// The counts asserted here, such as exactly one fee group, only hold if each test starts from
	/// a store without records made by other tests.
	/// </summary>
	public class FeeTests
	{
		/// <summary>
		/// Id of the fee-schedules root node. Fee groups appear under it as children with ids of
		/// the form CODE@FS.
		/// </summary>
		private const string m_Fees = "treeNodeFeeSchedules";

		/// <summary>The screen with license type "Bakery" (key 2) in category "Retail", with the milestones named (keys from 2), expanded down to its fee classes.</summary>
		private static Screen WithBakery(params string[] milestones)
		{
			Screen screen = new Screen("LicenseProcessManagerApplet");
			screen.Tree("treeNodeApplicationTypes", "Create Category").Submit("ebCatName", "Retail", "OnSaveCategory");
			// Created under node 2@AT; every node id, LicenseTypeKey and AccessId path later in
			// the file uses 2 and the name Bakery for this license type.
			screen.Tree("2@AT", "Create License Type").Submit("ebApplicationType", "Bakery", "OnSaveApplicationType");
			// Milestones are stored through the business object rather than the screen. Per the
			// summary their keys start at 2, so a lone PAY milestone is the key 2 that tests
			// compare against ProcessStateKey.
			foreach (string code in milestones)
			{
				LicenseProcessState milestone = new LicenseProcessState();
				milestone.Code = code;
				milestone.LicenseType.LicenseTypeKey = 2;
				milestone.Add();
			}
			// Expanding happens after the milestones are stored, and it makes the fee-class nodes
			// that tests select available in the tree.
			screen.Tree("TYPE_2@AT", "expand");
			return screen;
		}

		/// <summary>Opens the add page of the fee-class node's grid and picks the fee-library entry.</summary>
		private static void AddFeeType(Screen screen, string node, string handler, string library)
		{
			// Selecting the node first makes the handler add to that node's grid. The library
			// popup and OnSelect then copy the chosen entry into the page. Nothing is saved here:
			// callers run OnSaveFeeType themselves, so they can change fields first. Tests show
			// library entries 2, 3, 4, 5 and 6 carry the codes LIC, APP, DEP, INSP and ADEP.
			screen.Tree(node, "select");
			screen.Runtime.Run(handler);
			screen.Runtime.Run("OnFeeLibraryPopup");
			screen.Runtime.SelectRows("gdFeeLibrary", library);
			screen.Runtime.Run("OnSelect");
		}

		/// <summary>Picks the first row of the popup's grid and runs the popup's select handler.</summary>
		private static void PickFirst(Screen screen, string grid, string handler)
		{
			// Reads the key column value of the grid's first row and selects that row by it. The
			// grid needs at least one row. Tests call this right after creating a single formula
			// so that formula is the row taken.
			screen.Runtime.SelectRows(grid, screen.Rows(grid)[0][screen.Control<Grid>(grid).KeyColumn]);
			screen.Runtime.Run(handler);
		}

		/// <summary>Searches in the search popup and picks the first row found.</summary>
		private static void SearchAndPick(Screen screen)
		{
			// Searches with whatever criteria the popup already holds and takes the first hit;
			// callers clear the lookup field beforehand.
			screen.Runtime.Run("OnSearch");
			PickFirst(screen, "gdSearch", "OnSelect");
		}

		/// <summary>
		/// Reloads by key so assertions see persisted values rather than screen state. It returns
		/// null when no row exists, which the delete test uses to prove removal.
		/// </summary>
		private static FeeType Stored(int key)
		{
			FeeType fee = new FeeType();
			fee.FeeTypeKey = key;
			return fee.LoadByKey().IsNoDataFound ? null : fee;
		}

		/// <summary>
		/// Load runs before Count so the number reflects rows in the store, not a freshly
		/// constructed collection.
		/// </summary>
		private static int Count(Welririx.Core.Business.IComponentCollection collection)
		{
			collection.Load();
			return collection.Count;
		}

		[Fact]
		public void FeeGroupsAreCreatedRenamedAndDeletedInTheTree()
		{
			Screen screen = new Screen("LicenseProcessManagerApplet");
			screen.Tree(m_Fees, "Create Fee Group");
			// The description is set before submitting, so the node reads "LIC - License fees".
			// INS gets none and its node shows the code alone.
			screen.Runtime.SetControl("ebDescription", "License fees");
			screen.Submit("ebFeeGroup", "LIC", "OnSaveFeeGroup");
			screen.Tree(m_Fees, "Create Fee Group").Submit("ebFeeGroup", "INS", "OnSaveFeeGroup");
			Assert.Equal(new[] { "LIC@FS LIC - License fees", "INS@FS INS" }, screen.Children(m_Fees));

			screen.Tree("LIC@FS", "Rename Fee Group");
			// Renaming keeps the code fixed; only the description can change.
			Assert.False(screen.Control<EditBox>("ebFeeGroup").Enabled);
			screen.Submit("ebDescription", "Licence fees", "OnSaveFeeGroup");
			screen.Tree("INS@FS", "Delete Fee Group");

			// The tree is checked again after re-expanding, and the store is counted. This proves
			// the rename and the delete reached the stored data, not just the node texts.
			Assert.Equal(new[] { "LIC@FS LIC - Licence fees" }, screen.Children(m_Fees));
			Assert.Equal(1, Count(new FeeGroupCollection()));
			screen.Tree(m_Fees, "expand");
			Assert.Equal(new[] { "LIC@FS LIC - Licence fees" }, screen.Children(m_Fees));
		}

		[Fact]
		public void AFeeTypeIsCreatedInAFeeGroupOrTakesTheGroupPickedInItsLookup()
		{
			Screen screen = WithBakery();
			screen.Tree(m_Fees, "Create Fee Group").Submit("ebFeeGroup", "LIC", "OnSaveFeeGroup");
			screen.Tree(m_Fees, "Create Fee Group").Submit("ebFeeGroup", "INS", "OnSaveFeeGroup");
			// Adding from a group node prefills that group's code.
			AddFeeType(screen, "LIC@FS", "OnAddFeeType", "2");
			Assert.Equal("LIC", screen.Control<EditBox>("ebFeeGroup").Value);
			screen.Runtime.Run("OnSaveFeeType");
			AddFeeType(screen, "REGULAR_2@LICENSETYPE", "OnAddRegularFeeType", "3");
			// Running OnSelect with no row chosen must raise no message.
			screen.Runtime.SetControl("ebFeeGroup", "");
			screen.Runtime.Run("OnFeeGroupPopup");
			screen.Runtime.Run("OnSelect");
			Assert.Empty(screen.Runtime.Messages);
			screen.Runtime.SetControl("ebFeeGroup", "");
			screen.Runtime.Run("OnFeeGroupPopup");
			// The lookup lists groups in creation order.
			Assert.Equal(new[] { "LIC", "INS" }, screen.Column("gdSearch", "gcKey"));
			screen.Runtime.SelectRows("gdSearch", "INS");
			screen.Runtime.Run("OnSelect");
			screen.Runtime.Run("OnSaveFeeType");

			Assert.Equal("LIC", Stored(2).FeeGroup.Code);
			Assert.Equal("INS", Stored(3).FeeGroup.Code);
			// The regular grid of the license type shows both fee types, including the one added
			// from the LIC group node.
			Assert.Equal(new[] { "LIC", "APP" }, screen.Column("gridFeeTypes", "gcFeeCode"));
		}

		[Fact]
		public void AFeeTypeWithNoFeeGroupOrABlankGroupCodeIsSavedInNoGroup()
		{
			Screen screen = WithBakery();
			screen.Tree(m_Fees, "Create Fee Group").Submit("ebFeeGroup", "LIC", "OnSaveFeeGroup");
			FeeType fee = new FeeType();
			fee.LicenseType.LicenseTypeKey = 2;
			// A fee type saved with no group and then updated with a null group code must both
			// succeed. The stored FeeGroupKey is 0, meaning no group. Add leaves FeeGroup
			// non-null, so the next line can set its Code.
			fee.FeeGroup = null;
			Assert.True(fee.Add().IsSuccess);
			fee.FeeGroup.Code = null;
			Assert.True(fee.Update().IsSuccess);

			Assert.Equal(0, Stored(fee.FeeTypeKey).FeeGroup.FeeGroupKey);
		}

		[Fact]
		public void AFeeGroupCodeIsUniqueAndAGroupStaysWhileItHasFeeTypes()
		{
			Screen screen = WithBakery();
			screen.Tree(m_Fees, "Create Fee Group").Submit("ebFeeGroup", "LIC", "OnSaveFeeGroup");
			// The duplicate LIC save raises "already exists" and leaves its page open, so Close is
			// needed before the next create.
			screen.Tree(m_Fees, "Create Fee Group").Submit("ebFeeGroup", "LIC", "OnSaveFeeGroup");
			screen.Runtime.Close();
			screen.Tree(m_Fees, "Create Fee Group").Submit("ebFeeGroup", "INS", "OnSaveFeeGroup");
			AddFeeType(screen, "LIC@FS", "OnAddFeeType", "2");
			screen.Runtime.Run("OnSaveFeeType");

			// LIC holds a fee type, so opening and deleting it produce the two refusal messages
			// and it stays stored.
			screen.Tree("LIC@FS", "Open Fee Group");
			screen.Tree("LIC@FS", "Delete Fee Group");
			// INS has no fee types, so its rename page opens and its delete succeeds. This leaves
			// a count of one group.
			screen.Tree("INS@FS", "Rename Fee Group");
			Assert.Equal("LicenseFeeGroup.aspx", System.IO.Path.GetFileName(screen.Runtime.Top.Url));
			screen.Runtime.Close();
			screen.Tree("INS@FS", "Delete Fee Group");

			Assert.Equal(new[]
			{
				"Message: Fee Group LIC already exists.",
				"Message: The selected fee group has fee(s).",
				"Message: Remove the child nodes before deleting this fee group."
			}, screen.Runtime.Messages);
			Assert.Equal(1, Count(new FeeGroupCollection()));
			// Reopening the applet rebuilds the tree from the store.
			screen.Runtime.Open("LicenseProcessManagerApplet");
			screen.Tree(m_Fees, "expand");
			Assert.Equal(new[] { "LIC@FS LIC" }, screen.Children(m_Fees));
			// The reloaded node of a group that has fee types offers no Rename Fee Group command.
			Assert.Null(screen.Control<Tree>("trProcessManagerTree").FindNode("LIC@FS").ContextMenu.Find(delegate(MenuCommand command) { return command.Text == "Rename Fee Group"; }));
		}

		[Fact]
		public void AStandardFeeTypeIsMadeFromTheFeeLibraryWithItsAccessGroup()
		{
			Screen screen = WithBakery();
			AddFeeType(screen, "REGULAR_2@LICENSETYPE", "OnAddRegularFeeType", "2");
			// Picking library entry 2 fills in its description.
			Assert.Equal("License Fee", screen.Control<EditBox>("ebFeeDescription").Value);
			screen.Runtime.Run("OnSaveFeeType");

			Assert.Equal(new[] { "LIC" }, screen.Column("gridFeeTypes", "gcFeeCode"));
			Assert.Equal("LIC", Stored(2).FeeLibraryType.FeeCode);
			Assert.Equal(2, Stored(2).LicenseType.LicenseTypeKey);
			// The access group path is the license type name, then Fee, then "code - description"
			// twice. AccessId above 0 means the group exists.
			Assert.True(Screen.AccessId("CDR/Business License/Application Types/Bakery/Fee/LIC - License Fee/LIC - License Fee") > 0);
			// The at-cost grid of the same license type stays empty; a fee type lists only under
			// its own class.
			screen.Tree("ATCOST_2@LICENSETYPE", "select");
			Assert.Empty(screen.Rows("gridFeeTypes"));
		}

		[Fact]
		public void AStandardFeeTypeIsAddedFromTheFeesNodeOfALicenseTypeOrOfAMilestone()
		{
			Screen screen = WithBakery("PAY");
			// Added from the license type's fees node, so no milestone is set and the stored
			// AddOnProcessState key is 0.
			AddFeeType(screen, "AF_2@AT", "OnAddFeeType", "2");
			screen.Runtime.Run("OnSaveFeeType");
			// Expanding the milestone nodes makes PF_2*2@AT available. Fee types added there are
			// prefilled with that milestone, PAY.
			screen.Tree("IPS_2@PS", "expand").Tree("PS@2", "expand");
			AddFeeType(screen, "PF_2*2@AT", "OnAddFeeType", "3");
			Assert.Equal("PAY", screen.Control<EditBox>("ebProcessState").Value);
			screen.Runtime.Run("OnSaveFeeType");

			// The milestone's grid lists only its own fee type, APP, while the regular node lists
			// both.
			Assert.Equal(new[] { "APP" }, screen.Column("gridFeeTypes", "gcFeeCode"));
			Assert.Equal(0, Stored(2).AddOnProcessState.ProcessStateKey);
			Assert.Equal(2, Stored(3).AddOnProcessState.ProcessStateKey);
			screen.Tree("REGULAR_2@LICENSETYPE", "select");
			Assert.Equal(new[] { "LIC", "APP" }, screen.Column("gridFeeTypes", "gcFeeCode"));
		}

		[Fact]
		public void AFeeTypeOpensOnThePageOfItsGridsClass()
		{
			Screen screen = WithBakery();
			AddFeeType(screen, "ATCOST_2@LICENSETYPE", "OnAddAtCostFeeType", "5");
			screen.Runtime.Run("OnSaveFeeType");
			AddFeeType(screen, "ADDITIONALDEPOSIT_2@LICENSETYPE", "OnAddAdditionalFeeType", "6");
			screen.Runtime.Run("OnSaveFeeType");

			// Row key 3 is the additional deposit fee type saved second; updating it opens that
			// class's page.
			screen.Runtime.Run("OnUpdateFeeType", "3");
			Assert.Equal("LicenseFeeAdditionalDeposit.aspx", System.IO.Path.GetFileName(screen.Runtime.Top.Url));
			screen.Runtime.Close();
			// The at-cost node is selected before updating key 2, whose page shows the library
			// code INSP.
			screen.Tree("ATCOST_2@LICENSETYPE", "select");
			screen.Runtime.Run("OnUpdateFeeType", "2");
			Assert.Equal("LicenseFeeAtCost.aspx", System.IO.Path.GetFileName(screen.Runtime.Top.Url));
			Assert.Equal("INSP", screen.Control<EditBox>("ebFeeCode").Value);
		}

		[Fact]
		public void AFeeTypeIsOpenedAndChangedWithItsAccessGroup()
		{
			Screen screen = WithBakery();
			AddFeeType(screen, "REGULAR_2@LICENSETYPE", "OnAddRegularFeeType", "2");
			screen.Runtime.Run("OnSaveFeeType");

			screen.Runtime.Run("OnUpdateFeeType", "2");
			Assert.Equal("LIC", screen.Control<EditBox>("ebFeeCode").Value);
			// Changing the code to APP relinks the library entry, so the description becomes
			// Application Fee. The access group moves to the new path, and the old path's AccessId
			// drops to 0.
			screen.Runtime.SetControl("ebExpireDate", "2027-12-31");
			screen.Submit("ebFeeCode", "APP", "OnSaveFeeType");

			Assert.Equal(new[] { "APP" }, screen.Column("gridFeeTypes", "gcFeeCode"));
			Assert.Equal(new System.DateTime(2027, 12, 31), Stored(2).ExpireDate);
			Assert.Equal("Application Fee", Stored(2).FeeLibraryType.FeeDescription);
			Assert.True(Screen.AccessId("CDR/Business License/Application Types/Bakery/Fee/APP - Application Fee/APP - Application Fee") > 0);
			Assert.Equal(0, Screen.AccessId("CDR/Business License/Application Types/Bakery/Fee/LIC - License Fee/LIC - License Fee"));
		}

		[Fact]
		public void AFeeTypeInUseStaysAndAFreeOneIsDeletedWithItsAccessGroup()
		{
			Screen screen = WithBakery();
			AddFeeType(screen, "REGULAR_2@LICENSETYPE", "OnAddRegularFeeType", "2");
			screen.Runtime.Run("OnSaveFeeType");
			Fee fee = new Fee();
			fee.FeeTypeKey = 2;
			// A Fee record that refers to fee type 2 blocks its deletion; once that Fee is
			// deleted, the row deletes along with its access group.
			fee.Add();

			screen.Runtime.DeleteRow("gridFeeTypes", "2");
			Assert.Equal(new[] { "Message: The fee type cannot be deleted because it is used in Fees." }, screen.Runtime.Messages);
			Assert.NotNull(Stored(2));
			fee.Delete();
			screen.Runtime.DeleteRow("gridFeeTypes", "2");

			Assert.Null(Stored(2));
			Assert.Empty(screen.Rows("gridFeeTypes"));
			Assert.Equal(0, Screen.AccessId("CDR/Business License/Application Types/Bakery/Fee/LIC - License Fee/LIC - License Fee"));
		}

		[Fact]
		public void AFeeTypeIsUniqueAndItsLibraryEntryMustBeOfThePagesClass()
		{
			Screen screen = WithBakery();
			AddFeeType(screen, "REGULAR_2@LICENSETYPE", "OnAddRegularFeeType", "2");
			screen.Runtime.Run("OnSaveFeeType");

			screen.Runtime.Run("OnAddRegularFeeType");
			// The first submit repeats LIC, and the message names the description. The second uses
			// DEP, a library entry of the initial deposit class, and fails validation on
			// ebFeeCode. Only the first fee type remains.
			screen.Runtime.SetControl("ebFeeDescription", "License Fee");
			screen.Submit("ebFeeCode", "LIC", "OnSaveFeeType");
			screen.Submit("ebFeeCode", "DEP", "OnSaveFeeType");

			Assert.Equal(new[] { "Message: Fee Type License Fee already exists.", "Validation ebFeeCode: The fee code is not a fee of this kind in the fee library." }, screen.Runtime.Messages);
			Assert.Equal(1, Count(new FeeTypeCollection()));
		}

		[Fact]
		public void AnInitialDepositFeeTypeOfAMilestoneTakesItsPayFeeMilestone()
		{
			Screen screen = WithBakery("PAY");
			screen.Tree("IPS_2@PS", "expand").Tree("PS@2", "expand");
			AddFeeType(screen, "INITIALDEPOSIT_2*2@PROCESSSTATE", "OnAddInitialFeeType", "4");
			// On a milestone's initial deposit page the milestone box is locked. The pay-fee
			// milestone is chosen separately, here PAY through search.
			Assert.False(screen.Control<EditBox>("ebProcessState").Enabled);
			screen.Runtime.SetControl("ebPayFeeMilestone", "");
			screen.Runtime.Run("OnProcessStateInitialFeePopup");
			SearchAndPick(screen);
			Assert.Equal("PAY", screen.Control<EditBox>("ebPayFeeMilestone").Value);
			screen.Runtime.Run("OnSaveFeeType");

			Assert.Equal(new[] { "DEP" }, screen.Column("gridFeeTypes", "gcFeeCode"));
			Assert.Equal(2, Stored(2).AddOnProcessState.ProcessStateKey);
			Assert.Equal(2, Stored(2).PayFeeMilestone.ProcessStateKey);
			screen.Tree("INITIALDEPOSIT_2@LICENSETYPE", "select");
			// In the license type's initial deposit grid, the gcProcess1 column shows the
			// milestone.
			Assert.Equal(new[] { "PAY" }, screen.Column("gridFeeTypes", "gcProcess1"));
		}

		[Fact]
		public void AnAtCostFeeTypeLinksEachInspectionTypeOnce()
		{
			Screen screen = WithBakery();
			InspectionType fire = new InspectionType();
			fire.Code = "FIRE";
			fire.LicenseType.LicenseTypeKey = 2;
			fire.Add();
			screen.Tree("ATCOST_2@LICENSETYPE", "select");
			screen.Runtime.Run("OnAddAtCostFeeType");
			// Used For is set to Inspection before the library pick, so the inspection grid
			// applies to this page.
			screen.Runtime.SetControl("ddbTestUsedFor", "Inspection");
			screen.Runtime.Run("OnFeeLibraryPopup");
			screen.Runtime.SelectRows("gdFeeLibrary", "5");
			screen.Runtime.Run("OnSelect");
			// Each pass adds a row and picks FIRE, the only inspection type. The second pick adds
			// no row, its duplicate warning is the only message, and the save still stores one
			// link.
			for (int i = 0; i < 2; i++)
			{
				screen.Runtime.AddRow("gridFeeTypeInspection", new Dictionary<string, string>());
				SearchAndPick(screen);
			}
			Assert.Equal(new[] { fire.InspectionTypeKey.ToString() }, screen.Column("gridFeeTypeInspection", "gcInspectionTypeKey"));
			screen.Runtime.Run("OnSaveFeeType");

			Assert.Equal(new[] { "Message: Inspection Type already exists within this Fee Type." }, screen.Runtime.Messages);
			Assert.Equal(FeeTypeUsedFor.Inspection, Stored(2).UsedFor);
			Assert.Equal("FIRE", ((FeeInspectionTypeLink)((FeeInspectionTypeLinkCollection)Stored(2).InspectionTypes)[0]).InspectionType.Code);
			Assert.Equal(new[] { "INSP" }, screen.Column("gridFeeTypes", "gcFeeCode"));
		}

		[Fact]
		public void AnAtCostFeeTypeForReviewsLinksReviewTypesAndTakesReviewFormulas()
		{
			Screen screen = WithBakery();
			ReviewType plans = new ReviewType();
			plans.Code = "PLANS";
			plans.LicenseType.LicenseTypeKey = 2;
			plans.Add();
			AddFeeType(screen, "INITIALDEPOSIT_2@LICENSETYPE", "OnAddInitialFeeType", "4");
			screen.Runtime.Run("OnSaveFeeType");
			AddFeeType(screen, "ATCOST_2@LICENSETYPE", "OnAddAtCostFeeType", "5");
			screen.Runtime.SetControl("ddbTestUsedFor", "Review");
			// Here Used For changes after the library pick, so SwapAtCostSetup is run to switch
			// the page to the review grid.
			screen.Runtime.Run("SwapAtCostSetup");
			screen.Runtime.AddRow("gridFeeTypeReview", new Dictionary<string, string>());
			SearchAndPick(screen);
			screen.Runtime.SetControl("ddbFeeQty", "QtyDecimalValue");
			screen.Runtime.SetControl("ddbFeeValue", "ValCalculationID");
			// A decimal quantity with a formula value makes the swap load the decimal-quantity
			// user control.
			screen.Runtime.Run("OnAtCostFeeQtyValueSwap");
			Assert.Equal("LicenseFeeAtCostQtyDecimal.ascx", System.IO.Path.GetFileName(screen.Control<UserControlContainer>("uccQtySwap").Url));
			screen.Runtime.SetControl("ebReviewValueCalcID", "");
			screen.Runtime.Run("OnFeeReviewValueCalcIDPopup");
			// A new formula is coded and saved in the calculation popup; as the only row,
			// PickFirst selects it.
			screen.Runtime.Run("CodeNewCalculation");
			screen.Submit("ebHandlerName", "Hours spent", "OnSave");
			PickFirst(screen, "CalcGrid", "OnNavSelect");
			screen.Runtime.SetControl("ebInitialDepositFee", "");
			screen.Runtime.Run("OnAtCostFeeTypePopup");
			// The at-cost lookup lists only initial deposit fee types, here the DEP saved earlier.
			Assert.Equal(new[] { "DEP" }, screen.Column("gdSearch", "gcFeeCode"));
			PickFirst(screen, "gdSearch", "OnSelect");
			screen.Runtime.Run("OnSaveFeeType");

			FeeType fee = Stored(3);
			Assert.Equal(FeeTypeUsedFor.Review, fee.UsedFor);
			Assert.Equal("PLANS", ((FeeReviewTypeLinkCollection)fee.ReviewTypes)[0].ReviewType.Code);
			Assert.Equal("Hours spent", fee.ValueFormula.HandlerDisplayName);
			// The link holds key 4 of the DEP library entry, not the fee type key 2.
			Assert.Equal(4, fee.InitialDepositFeeLibraryType.FeeTypeKey);
		}

		[Fact]
		public void AnAdditionalDepositFeeTypeTakesAnInitialDepositFeeOfItsLicenseType()
		{
			Screen screen = WithBakery();
			AddFeeType(screen, "INITIALDEPOSIT_2@LICENSETYPE", "OnAddInitialFeeType", "4");
			screen.Runtime.Run("OnSaveFeeType");
			AddFeeType(screen, "ADDITIONALDEPOSIT_2@LICENSETYPE", "OnAddAdditionalFeeType", "6");
			screen.Runtime.SetControl("ebInitialDepositFee", "");
			screen.Runtime.Run("OnInitialDepositFeeTypePopup");
			SearchAndPick(screen);
			// After the pick, the box shows the initial deposit's description rather than its
			// code.
			Assert.Equal("Initial Deposit", screen.Control<EditBox>("ebInitialDepositFee").Value);
			screen.Runtime.SetControl("ddbFeeQty", "QtyDecimalValue");
			screen.Runtime.SetControl("ddbFeeValue", "ValCalculationID");
			screen.Runtime.Run("OnAdditionalDepositQtyValueSwap");
			// Quantity 2 entered here is stored as the decimal 2.
			screen.Runtime.SetControl("ebQuantity", "2");
			screen.Runtime.SetControl("ebValueCalcID", "");
			screen.Runtime.Run("OnFeeValueCalcIDPopup");
			screen.Runtime.Run("CodeNewCalculation");
			screen.Submit("ebHandlerName", "Top up", "OnSave");
			PickFirst(screen, "CalcGrid", "OnNavSelect");
			screen.Runtime.Run("OnSaveFeeType");

			Assert.Equal(4, Stored(3).InitialDepositFeeLibraryType.FeeTypeKey);
			Assert.Equal(2m, Stored(3).Quantity);
			Assert.Equal("Top up", Stored(3).ValueFormula.HandlerDisplayName);
			Assert.Equal(new[] { "ADEP" }, screen.Column("gridFeeTypes", "gcFeeCode"));
		}

		[Fact]
		public void QuantityAndValueAreDecimalsOrFormulasChosenInTheCalculationPopup()
		{
			Screen screen = WithBakery();
			AddFeeType(screen, "REGULAR_2@LICENSETYPE", "OnAddRegularFeeType", "2");
			// The value is a decimal, 25, while the quantity and the condition are both formulas
			// created and picked in the popup. The condition is stored as AddOnConditionFormula.
			screen.Runtime.SetControl("ddbFeeValue", "ValDecimalValue");
			screen.Runtime.Run("OnFeeValueSelect");
			screen.Runtime.SetControl("ebValue", "25");
			screen.Runtime.SetControl("ddbFeeQty", "QtyCalculationID");
			screen.Runtime.Run("OnFeeQtySelect");
			screen.Runtime.SetControl("ebQtyCalcID", "");
			screen.Runtime.Run("OnFeeQtyCalcIDPopup");
			screen.Runtime.Run("CodeNewCalculation");
			screen.Submit("ebHandlerName", "Per employee", "OnSave");
			PickFirst(screen, "CalcGrid", "OnNavSelect");
			Assert.Equal("Per employee", screen.Control<EditBox>("ebQtyCalcID").Value);
			screen.Runtime.SetControl("ebConditionFormula", "");
			screen.Runtime.Run("OnFeeConditionFormulaPopup");
			screen.Runtime.Run("CodeNewCalculation");
			screen.Submit("ebHandlerName", "Has staff", "OnSave");
			PickFirst(screen, "CalcGrid", "OnNavSelect");
			screen.Runtime.Run("OnSaveFeeType");

			FeeType fee = Stored(2);
			Assert.Equal(25m, fee.Value);
			Assert.Equal("Per employee", fee.QuantityFormula.HandlerDisplayName);
			Assert.Equal("Has staff", fee.AddOnConditionFormula.HandlerDisplayName);
		}

		[Fact]
		public void TheCalculationPopupOpenedWithOrWithoutATitleListsTheFormulas()
		{
			Screen screen = new Screen("LicenseProcessManagerApplet");
			// The popup is opened directly, first without a title and then with one. Both openings
			// list the formula saved in the first, and no message is raised.
			screen.Runtime.Open("LicenseFeeSetupCalcIDPopupApplet", "Welririx.CDR.BusinessLicense.LicenseApplication", "CalcQuantity");
			screen.Runtime.Run("CodeNewCalculation");
			screen.Submit("ebHandlerName", "Per employee", "OnSave");
			screen.Runtime.Close();
			screen.Runtime.Open("LicenseFeeSetupCalcIDPopupApplet", "Welririx.CDR.BusinessLicense.LicenseApplication", "CalcQuantity", "Quantity formula");

			Assert.Equal(new[] { "Per employee" }, screen.Column("CalcGrid", "dispName"));
			Assert.Empty(screen.Runtime.Messages);
		}

		[Fact]
		public void TheMinimumBalanceIsADecimalOrAFormula()
		{
			Screen screen = WithBakery();
			AddFeeType(screen, "INITIALDEPOSIT_2@LICENSETYPE", "OnAddInitialFeeType", "4");
			// The minimum balance is switched to a formula using the QtyCalculationID option, then
			// one is created and picked.
			screen.Runtime.SetControl("ddMinBalance", "QtyCalculationID");
			screen.Runtime.Run("OnFeeMinBalanceSelect");
			screen.Runtime.SetControl("ebMinBalanceCalcID", "");
			screen.Runtime.Run("OnFeeMinBalanceValueCalcIDPopup");
			screen.Runtime.Run("CodeNewCalculation");
			screen.Submit("ebHandlerName", "Half the deposit", "OnSave");
			PickFirst(screen, "CalcGrid", "OnNavSelect");
			screen.Runtime.Run("OnSaveFeeType");

			Assert.Equal("Half the deposit", Stored(2).MinimumBalanceFormula.HandlerDisplayName);
		}

		[Fact]
		public void PenaltyCodeAndDelinquencyAreOfferedOnlyWithTheBillingLicence()
		{
			Screen screen = WithBakery();
			screen.Tree("REGULAR_2@LICENSETYPE", "select");
			screen.Runtime.Run("OnAddRegularFeeType");
			// Without the billing server license, the penalty code and delinquency exemption stay
			// hidden.
			Assert.False(screen.Control<EditBox>("ebPenaltyAssessmentCode").Visible);
			Assert.False(screen.Control<CheckBox>("cbDelinquencyExempt").Visible);

			Screen billing = WithBakery();
			// The license is bought for this second screen's user, so only it shows the two
			// fields.
			billing.Runtime.User.PurchaseServerLicense("CDR Billing");
			billing.Tree("REGULAR_2@LICENSETYPE", "select");
			billing.Runtime.Run("OnAddRegularFeeType");
			Assert.True(billing.Control<EditBox>("ebPenaltyAssessmentCode").Visible);
			Assert.True(billing.Control<CheckBox>("cbDelinquencyExempt").Visible);
			// The typed N is replaced by the first code the penalty popup lists.
			billing.Runtime.SetControl("ebPenaltyAssessmentCode", "N");
			billing.Runtime.Run("OnPenaltyCodePopupOpen");
			PickFirst(billing, "gdPenaltyCodes", "OnSelect");
			Assert.Equal("NSF", billing.Control<EditBox>("ebPenaltyAssessmentCode").Value);
		}
	}
}
