/*
 * Drives the filter-code manager screen and its code popup through the Screen harness. The
 * manager's tree holds three roots; each root holds named groups, and each group expands into two
 * code lists. Selecting a code list swaps a link grid into a container control. The helpers build
 * an expanded group, store codes and license types directly, and read a stored group back by name.
 * Each test mixes screen actions with direct business-object calls, then asserts on tree children,
 * grid columns, stored rows and the runtime's ordered message list. The popup tests check which
 * codes are offered, based on group links, effective dates and a group's show-all flag.
 */
using System;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CDR.BusinessLicense.Tests
{
	public class FilterCodeTests
	{
		/// <summary>
		/// Applet names handed to new Screen and Runtime.Open; the manager hosts the tree, and the
		/// popup lists and edits the codes of one filter-code kind.
		/// </summary>
		private const string m_Manager = "LicenseFilterCodeTypeManagerApplet";
		private const string m_Popup = "LicenseFilterCodePopupApplet";

		#region Helpers
		/// <summary>The manager with one group of the root ("CAT_LLRoot", "CAT_IRRoot", "CAT_RRRoot"), expanded.</summary>
		private static Screen WithGroup(string root, string name)
		{
			// Builds a fresh manager, adds the group and expands it, so the group's two code-list
			// nodes can be selected straight away.
			Screen screen = new Screen(m_Manager);
			CreateGroup(screen, root, name);
			// Substring(4, 2) takes the two letters after "CAT_". For example, root "CAT_IRRoot"
			// with name "Fire" expands node "GROUP_Fire¯IR", the id the tree gives that group.
			screen.Tree("GROUP_" + name + "¯" + root.Substring(4, 2), "expand");
			return screen;
		}

		private static void CreateGroup(Screen screen, string root, string name)
		{
			// Opens the root's create dialog, types the name and runs the save handler. A refused
			// name shows up in screen.Runtime.Messages, which the duplicate-name test reads.
			screen.Tree(root, "Create a group").Submit("ebGroupName", name, "OnCreateGroupSave");
		}

		private static string Swapped(Screen screen)
		{
			// Reduces the container's Url to its file name, such as
			// "LicenseReviewTypeGroupGrid.ascx". Returns null when the container shows nothing, as
			// after a group node is selected.
			UserControlContainer container = screen.Control<UserControlContainer>("uccFilterCodeType");
			return container.Url == null ? null : System.IO.Path.GetFileName(container.Url);
		}

		private static void Add(Screen screen, string grid, string column, string value)
		{
			// Fills one cell of a new row and leaves the rest to the screen. The link grids check
			// that value against stored codes and existing rows.
			screen.Runtime.AddRow(grid, Screen.Cells(column, value));
		}

		/// <summary>A code in effect from 2020 to 2099 (or expired in 2021).</summary>
		private static T Code<T>(string code, bool expired) where T : FilterCode, new()
		{
			// Stores the code directly, without the popup, with description "<code> code" and
			// effective date 2020-01-01. An expired code ends on 2021-01-01, so the popup's
			// effective-only search drops it, while an unexpired one runs to 2099.
			T stored = new T();
			stored.Code = code;
			stored.Description = code + " code";
			stored.EffectiveDate = new DateTime(2020, 1, 1);
			stored.ExpireDate = expired ? new DateTime(2021, 1, 1) : new DateTime(2099, 1, 1);
			stored.Add();
			return stored;
		}

		private static LicenseType StoredLicenseType(string name)
		{
			// Stores a license type with only a name. The link grid takes that name as the value
			// of gcLicType.
			LicenseType type = new LicenseType();
			type.Name = name;
			type.Add();
			return type;
		}

		private static FilterGroup StoredGroup(string name)
		{
			// Sets only Name before LoadByID, so the tests use this to read back a group under the
			// name it was saved with, for example to check its GroupType or key.
			FilterGroup group = new FilterGroup();
			group.Name = name;
			group.LoadByID();
			return group;
		}
		#endregion

		[Fact]
		public void TheTreeShowsTheThreeRootsTheirGroupsAndEachGroupsTwoCodeLists()
		{
			// Root children are listed as node id plus caption, in the order LL, RR, IR, before
			// any group exists.
			Screen screen = new Screen(m_Manager);
			Assert.Equal(new[] { "CAT_LLRoot License Type - License Category", "CAT_RRRoot Review - Result", "CAT_IRRoot Inspection - Result" },
				screen.Children("trFilterGroupTree"));
			CreateGroup(screen, "CAT_LLRoot", "Retail");
			CreateGroup(screen, "CAT_IRRoot", "Fire");
			CreateGroup(screen, "CAT_RRRoot", "Zoning");

			// Every group has exactly two code lists, and which two depends on its root. The
			// Result list appears under both the IR and RR roots.
			screen.Tree("GROUP_Retail¯LL", "expand").Tree("GROUP_Fire¯IR", "expand").Tree("GROUP_Zoning¯RR", "expand");
			Assert.Equal(new[] { "CODE_Retail¯LicenseTypeLL License Type", "CODE_Retail¯LicenseCategoryLL License Category" }, screen.Children("GROUP_Retail¯LL"));
			Assert.Equal(new[] { "CODE_Fire¯InspectionTypeIR Inspection Type", "CODE_Fire¯ResultIR Result" }, screen.Children("GROUP_Fire¯IR"));
			Assert.Equal(new[] { "CODE_Zoning¯ReviewTypeRR Review Type", "CODE_Zoning¯ResultRR Result" }, screen.Children("GROUP_Zoning¯RR"));

			// Selecting a code node loads that list's grid into the container. Selecting the group
			// node itself empties the container again.
			screen.Tree("CODE_Fire¯ResultIR", "select");
			Assert.Equal("LicenseInspectionResultGroupGrid.ascx", Swapped(screen));
			screen.Tree("CODE_Zoning¯ReviewTypeRR", "select");
			Assert.Equal("LicenseReviewTypeGroupGrid.ascx", Swapped(screen));
			screen.Tree("GROUP_Zoning¯RR", "select");
			Assert.Null(Swapped(screen));
		}

		[Fact]
		public void GroupsAreCreatedRenamedAndDeleted()
		{
			// The group's stored type follows the root it was created under: IR gives
			// InspType_InspRes here, and LL gives LicenseLicCate further down.
			Screen screen = WithGroup("CAT_IRRoot", "Fire");
			Assert.Equal(CDRFilterCodeGroupType.InspType_InspRes, StoredGroup("Fire").GroupType);

			// Modify reuses the create dialog's edit box and save handler. The group's node id
			// then carries the new name while keeping the root suffix.
			screen.Tree("GROUP_Fire¯IR", "Modify Fire").Submit("ebGroupName", "Safety", "OnCreateGroupSave");
			Assert.Equal(new[] { "GROUP_Safety¯IR Safety" }, screen.Children("CAT_IRRoot"));

			// Deleting asks a yes/no question first. Only the Yes answer removes the node and the
			// stored row, leaving the group collection with no data.
			screen.Tree("GROUP_Safety¯IR", "Delete Safety");
			screen.Runtime.Answer("Yes");
			Assert.Empty(screen.Children("CAT_IRRoot"));
			Assert.True(new FilterGroupCollection().Load().IsNoDataFound);
		}

		[Fact]
		public void AGroupNameIsUniqueAndAGroupGoneCannotBeChangedOrDeleted()
		{
			Screen screen = WithGroup("CAT_LLRoot", "Retail");
			// Group names are unique across all three roots: "Retail" under the RR root is refused
			// because an LL group already uses it.
			CreateGroup(screen, "CAT_RRRoot", "Retail");
			Assert.Equal(new[] { "Validation ebGroupName: Duplicate group name found." }, screen.Runtime.Messages);
			screen.Runtime.Close();
			CreateGroup(screen, "CAT_RRRoot", "Zoning");
			// Renaming "Zoning" to "Retail" is refused as well. The stored Retail group keeps its
			// LL type, and a second message is added.
			screen.Tree("CAT_RRRoot", "expand").Tree("GROUP_Zoning¯RR", "Modify Zoning").Submit("ebGroupName", "Retail", "OnCreateGroupSave");
			Assert.Equal(CDRFilterCodeGroupType.LicenseLicCate, StoredGroup("Retail").GroupType);
			Assert.Equal(2, screen.Runtime.Messages.Count);
			screen.Runtime.Close();

			// The group is deleted behind the screen's back, so its node still shows while the
			// record is gone.
			StoredGroup("Zoning").Delete();
			screen.Runtime.Messages.Clear();
			// Modify fails to load the group straight away. Delete still asks its question first
			// and reports the same failure only after Yes.
			screen.Tree("GROUP_Zoning¯RR", "Modify Zoning").Tree("GROUP_Zoning¯RR", "Delete Zoning");
			screen.Runtime.Answer("Yes");
			Assert.Equal(new[] { "Message: Cannot load selected group.", "Question (YesNo): Do you want to remove this group?", "Message: Cannot load selected group." },
				screen.Runtime.Messages);
		}

		[Fact]
		public void LicenseTypesAndCategoriesAreLinkedToAGroupAndUnlinked()
		{
			Screen screen = WithGroup("CAT_LLRoot", "Retail");
			LicenseType bakery = StoredLicenseType("Bakery");
			Code<LicenseCategory>("RET", false);

			screen.Tree("CODE_Retail¯LicenseTypeLL", "select");
			// The second add differs only in case and is still a duplicate, so the duplicate check
			// ignores case. "Florist" is not stored, so it is an invalid type.
			Add(screen, "grLicTypeGroupLink", "gcLicType", "Bakery");
			Add(screen, "grLicTypeGroupLink", "gcLicType", "bakery");
			Add(screen, "grLicTypeGroupLink", "gcLicType", "Florist");
			Assert.Equal(new[] { "Bakery" }, screen.Column("grLicTypeGroupLink", "gcLicType"));
			// Cell validations are prefixed with the container, grid and column ids, e.g.
			// "uccFilterCodeType:grLicTypeGroupLink!gcLicType".
			Assert.Equal(new[] { "Validation uccFilterCodeType:grLicTypeGroupLink!gcLicType: Duplicate found.", "Validation uccFilterCodeType:grLicTypeGroupLink!gcLicType: Invalid application type." },
				screen.Runtime.Messages);
			// A license-type link row is keyed by the license type's numeric key, while a category
			// link row is keyed by the category code.
			screen.Runtime.DeleteRow("grLicTypeGroupLink", bakery.LicenseTypeKey.ToString());
			Assert.Empty(screen.Rows("grLicTypeGroupLink"));

			screen.Tree("CODE_Retail¯LicenseCategoryLL", "select");
			Add(screen, "grLicenseCategoryGroupLink", "gcLicenseCategory", "RET");
			Add(screen, "grLicenseCategoryGroupLink", "gcLicenseCategory", "XYZ");
			Assert.Equal(new[] { "RET" }, screen.Column("grLicenseCategoryGroupLink", "gcLicenseCategory"));
			// "XYZ" was never stored as a category, so only "RET" is linked. Deleting that row
			// also removes the stored link.
			Assert.Contains("Validation uccFilterCodeType:grLicenseCategoryGroupLink!gcLicenseCategory: Invalid work type.", screen.Runtime.Messages);
			screen.Runtime.DeleteRow("grLicenseCategoryGroupLink", "RET");
			Assert.Empty(screen.Rows("grLicenseCategoryGroupLink"));
			Assert.True(new LicenseCategoryGroupLinkCollection().Load().IsNoDataFound);
		}

		[Fact]
		public void ResultsArePickedWithTheirLookupAndLinkedToAGroup()
		{
			Screen screen = WithGroup("CAT_IRRoot", "Fire");
			Code<InspectionResult>("PASS", false);
			Code<InspectionResult>("FAIL", false);
			screen.Tree("CODE_Fire¯ResultIR", "select");

			// The popup's search starts from the text already typed: "FA" lists only FAIL, not
			// PASS. OnSelect then writes the chosen code back into the edit box.
			screen.Runtime.SetControl("ebInspectionResult", "FA");
			screen.Runtime.Run("OnInspectionResPopup");
			Assert.Equal(new[] { "FAIL" }, screen.Column("gdSearch", "gcCode"));
			screen.Runtime.SelectRows("gdSearch", "FAIL");
			screen.Runtime.Run("OnSelect");
			Assert.Equal("FAIL", screen.Control<EditBox>("ebInspectionResult").Value);

			// A repeated result is reported as a duplicate and an unknown one as invalid, leaving
			// a single linked row keyed by its code.
			Add(screen, "grInspectionResultGroupLink", "gcInspectionResult", "FAIL");
			Add(screen, "grInspectionResultGroupLink", "gcInspectionResult", "FAIL");
			Add(screen, "grInspectionResultGroupLink", "gcInspectionResult", "NOPE");
			Assert.Equal(new[] { "FAIL" }, screen.Column("grInspectionResultGroupLink", "gcInspectionResult"));
			Assert.Equal(new[] { "Validation uccFilterCodeType:grInspectionResultGroupLink!gcInspectionResult: Duplicate found.", "Validation uccFilterCodeType:grInspectionResultGroupLink!gcInspectionResult: Invalid inspection result." },
				screen.Runtime.Messages);
			screen.Runtime.DeleteRow("grInspectionResultGroupLink", "FAIL");
			Assert.Empty(screen.Rows("grInspectionResultGroupLink"));

			CreateGroup(screen, "CAT_RRRoot", "Zoning");
			Code<ReviewResult>("OK", false);
			screen.Tree("GROUP_Zoning¯RR", "expand").Tree("CODE_Zoning¯ResultRR", "select");
			// With the edit box cleared, the popup still offers "OK". The value picked flows from
			// the edit box into the review result link grid.
			screen.Runtime.SetControl("ebReviewResult", "");
			screen.Runtime.Run("OnReviewResPopup");
			screen.Runtime.SelectRows("gdSearch", "OK");
			screen.Runtime.Run("OnSelect");
			Add(screen, "grReviewResultGroupLink", "gcReviewResult", screen.Control<EditBox>("ebReviewResult").Value.ToString());
			Assert.Equal(new[] { "OK" }, screen.Column("grReviewResultGroupLink", "gcReviewResult"));
			screen.Runtime.DeleteRow("grReviewResultGroupLink", "OK");
			Assert.Empty(screen.Rows("grReviewResultGroupLink"));
		}

		[Fact]
		public void TypesArePickedWithTheirLookupAndLinkedToAGroup()
		{
			Screen screen = WithGroup("CAT_IRRoot", "Fire");
			InspectionType fire = new InspectionType();
			fire.Code = "FIRE";
			fire.Add();
			InspectionType gas = new InspectionType();
			gas.Code = "GAS";
			gas.Add();
			screen.Tree("CODE_Fire¯InspectionTypeIR", "select");

			// The type popup supports picking several rows by key, and OnSelect links each of them
			// to the group in the order picked.
			screen.Runtime.Run("OnInspectionTypePopup");
			screen.Runtime.Run("OnSearch");
			screen.Runtime.SelectRows("gdSearch", fire.InspectionTypeKey.ToString(), gas.InspectionTypeKey.ToString());
			screen.Runtime.Run("OnSelect");
			Assert.Equal(new[] { "FIRE", "GAS" }, screen.Column("grInspectionTypeGroupLink", "gcInspectionType"));

			screen.Runtime.Run("OnInspectionTypePopup");
			screen.Runtime.Run("OnSearch");
			// Both types are picked again, and GAS is deleted before OnSelect. FIRE is then a
			// duplicate and GAS invalid, reported as plain messages rather than cell validations.
			screen.Runtime.SelectRows("gdSearch", fire.InspectionTypeKey.ToString(), gas.InspectionTypeKey.ToString());
			gas.Delete();
			screen.Runtime.Run("OnSelect");
			Assert.Equal(new[] { "Message: Duplicate found.", "Message: Invalid Inspection type." }, screen.Runtime.Messages);
			// Only FIRE's row from the first pick is removed, so GAS's earlier link is left.
			screen.Runtime.DeleteRow("grInspectionTypeGroupLink", fire.InspectionTypeKey.ToString());
			Assert.Single(screen.Rows("grInspectionTypeGroupLink"));

			CreateGroup(screen, "CAT_RRRoot", "Zoning");
			ReviewType zoning = new ReviewType();
			zoning.Code = "ZONE";
			zoning.Add();
			// The review type popup behaves like the inspection type one, and its link rows are
			// keyed by the review type key.
			screen.Tree("GROUP_Zoning¯RR", "expand").Tree("CODE_Zoning¯ReviewTypeRR", "select");
			screen.Runtime.Run("OnReviewTypePopup");
			screen.Runtime.Run("OnSearch");
			screen.Runtime.SelectRows("gdSearch", zoning.ReviewTypeKey.ToString());
			screen.Runtime.Run("OnSelect");
			Assert.Equal(new[] { "ZONE" }, screen.Column("grReviewTypeGroupLink", "gcReviewType"));
			screen.Runtime.DeleteRow("grReviewTypeGroupLink", zoning.ReviewTypeKey.ToString());
			Assert.Empty(screen.Rows("grReviewTypeGroupLink"));
		}

		[Fact]
		public void CodesOfAGroupNeedAGroupOpen()
		{
			Screen screen = WithGroup("CAT_LLRoot", "Retail");
			// Selecting a code list and then its group node leaves no group for the link grid's
			// delete handler to work on, so it reports a missing group key.
			screen.Tree("CODE_Retail¯LicenseTypeLL", "select").Tree("GROUP_Retail¯LL", "select");
			screen.Runtime.Run("OnDeleteLicTypeGroupLink");
			Assert.Equal(new[] { "Message: Cannot find selected group key" }, screen.Runtime.Messages);
		}

		[Fact]
		public void TheFilterCodePopupOffersTheCodesOfTheGroupsLinkedToTheType()
		{
			Screen screen = WithGroup("CAT_LLRoot", "Retail");
			StoredLicenseType("Bakery");
			Code<LicenseCategory>("RET", false);
			Code<LicenseCategory>("WHO", false);
			Code<LicenseCategory>("OLD", true);
			screen.Tree("CODE_Retail¯LicenseTypeLL", "select");
			Add(screen, "grLicTypeGroupLink", "gcLicType", "Bakery");
			screen.Tree("CODE_Retail¯LicenseCategoryLL", "select");
			Add(screen, "grLicenseCategoryGroupLink", "gcLicenseCategory", "RET");
			Add(screen, "grLicenseCategoryGroupLink", "gcLicenseCategory", "OLD");

			// Bakery is linked to this group, so the category popup offers only the group's codes
			// still in effect: RET. WHO is not linked, and OLD is linked but expired.
			screen.Runtime.Open(m_Popup, "LicenseCategory", "Bakery");
			Assert.Equal(new[] { "RET" }, screen.Column("gFilterCodePopup", "gcCode"));
			// Turning off the effective-only box and searching again brings back the expired OLD
			// as well.
			screen.Runtime.SetControl("cbEffectiveOnly", "false");
			screen.Runtime.Run("OnSearch");
			Assert.Equal(new[] { "RET", "OLD" }, screen.Column("gFilterCodePopup", "gcCode"));
			screen.Runtime.SelectRows("gFilterCodePopup", "OLD");
			// Selecting a code closes the popup, leaving the manager's tree page on top.
			screen.Runtime.Run("OnSelect");
			Assert.Equal("LicenseFilterCodeTypeManagerTree.aspx", System.IO.Path.GetFileName(screen.Runtime.Top.Url));

			// Florist is linked to no group, so the list is not narrowed by links. The fourth
			// argument seeds the code filter, and only WHO matches "W". A description search for
			// "RET" then finds RET.
			screen.Runtime.Open(m_Popup, "LicenseCategory", "Florist", "W");
			Assert.Equal(new[] { "WHO" }, screen.Column("gFilterCodePopup", "gcCode"));
			screen.Runtime.SetControl("ebCode", "");
			screen.Runtime.SetControl("ebDesc", "RET");
			screen.Runtime.Run("OnSearch");
			Assert.Equal(new[] { "RET" }, screen.Column("gFilterCodePopup", "gcCode"));
			screen.Runtime.Close();

			// A second group links Bakery to WHO. The popup then offers the codes of both groups
			// Bakery is linked to, RET before WHO.
			CreateGroup(screen, "CAT_LLRoot", "Markets");
			screen.Tree("GROUP_Markets¯LL", "expand").Tree("CODE_Markets¯LicenseTypeLL", "select");
			Add(screen, "grLicTypeGroupLink", "gcLicType", "Bakery");
			screen.Tree("CODE_Markets¯LicenseCategoryLL", "select");
			Add(screen, "grLicenseCategoryGroupLink", "gcLicenseCategory", "WHO");
			screen.Runtime.Open(m_Popup, "LicenseCategory", "Bakery");
			Assert.Equal(new[] { "RET", "WHO" }, screen.Column("gFilterCodePopup", "gcCode"));
		}

		[Fact]
		public void AGroupThatShowsAllCodesLiftsTheLimit()
		{
			Screen screen = WithGroup("CAT_IRRoot", "Fire");
			InspectionType fire = new InspectionType();
			fire.Code = "FIRE";
			fire.Add();
			Code<InspectionResult>("PASS", false);
			Code<InspectionResult>("FAIL", false);
			// The inspection type is linked to the group directly through the link object, rather
			// than through the grid.
			InspectionTypeGroupLink link = new InspectionTypeGroupLink();
			link.FilterGroup.FilterGroupKey = StoredGroup("Fire").FilterGroupKey;
			link.InspectionType.InspectionTypeKey = fire.InspectionTypeKey;
			link.Add();
			screen.Tree("CODE_Fire¯ResultIR", "select");
			Add(screen, "grInspectionResultGroupLink", "gcInspectionResult", "PASS");

			// For inspection results, the popup takes an inspection type key and offers only the
			// results linked to that type's groups: PASS.
			screen.Runtime.Open(m_Popup, "InspectionResult", fire.InspectionTypeKey.ToString());
			Assert.Equal(new[] { "PASS" }, screen.Column("gFilterCodePopup", "gcCode"));
			screen.Runtime.Close();

			// With ShowAllCode set on the group, the same popup offers every stored result, linked
			// or not.
			FilterGroup group = StoredGroup("Fire");
			group.ShowAllCode = true;
			group.Update();
			screen.Runtime.Open(m_Popup, "InspectionResult", fire.InspectionTypeKey.ToString());
			Assert.Equal(new[] { "PASS", "FAIL" }, screen.Column("gFilterCodePopup", "gcCode"));
		}

		[Fact]
		public void TheFilterCodePopupAddsChangesAndDeletesCodes()
		{
			Screen screen = new Screen(m_Manager);
			// Opened with only the kind, the popup edits the code table itself. Each added row is
			// stored at once.
			screen.Runtime.Open(m_Popup, "ReviewResult");
			screen.Runtime.AddRow("gFilterCodePopup", Screen.Cells("gcCode", "OK", "gcDescription", "Approved", "gcEffectiveDate", "2020-01-01", "gcExpireDate", "2099-01-01"));
			Assert.Equal(new[] { "OK" }, screen.Column("gFilterCodePopup", "gcCode"));
			// A code of only a space counts as empty and is refused. A fresh search shows that
			// nothing was stored for it.
			screen.Runtime.AddRow("gFilterCodePopup", Screen.Cells("gcCode", " ", "gcDescription", "None", "gcEffectiveDate", "2020-01-01", "gcExpireDate", "2099-01-01"));
			Assert.Equal(new[] { "Validation grid!gcCode: Enter a code." }, screen.Runtime.Messages);
			screen.Runtime.Run("OnSearch");
			Assert.Equal(new[] { "OK" }, screen.Column("gFilterCodePopup", "gcCode"));

			// Rows are addressed by code. The change updates the description in place, and the
			// delete leaves the review result table empty.
			screen.Runtime.ChangeRow("gFilterCodePopup", "OK", Screen.Cells("gcDescription", "Accepted"));
			Assert.Equal(new[] { "Accepted" }, screen.Column("gFilterCodePopup", "gcDescription"));
			screen.Runtime.DeleteRow("gFilterCodePopup", "OK");
			Assert.Empty(screen.Rows("gFilterCodePopup"));
			Assert.True(new ReviewResultCollection().Load().IsNoDataFound);
		}

		[Fact]
		public void TheFilterCodePopupSavesCodesWithoutAnExpireDate()
		{
			Screen screen = new Screen(m_Manager);
			screen.Runtime.Open(m_Popup, "LicenseCategory");
			// An empty expire date is accepted both on add and on change, and is stored as
			// DateTime.MinValue.
			screen.Runtime.AddRow("gFilterCodePopup", Screen.Cells("gcCode", "RET", "gcDescription", "Retail", "gcEffectiveDate", "2020-01-01", "gcExpireDate", ""));
			screen.Runtime.AddRow("gFilterCodePopup", Screen.Cells("gcCode", "WHO", "gcDescription", "Wholesale", "gcEffectiveDate", "2020-01-01", "gcExpireDate", "2099-01-01"));
			screen.Runtime.ChangeRow("gFilterCodePopup", "WHO", Screen.Cells("gcExpireDate", ""));

			Assert.Empty(screen.Runtime.Messages);
			LicenseCategoryCollection stored = new LicenseCategoryCollection();
			stored.Load();
			Assert.Equal(2, stored.Count);
			Assert.Equal(DateTime.MinValue, stored[0].ExpireDate);
			Assert.Equal(DateTime.MinValue, stored[1].ExpireDate);
		}

		[Fact]
		public void TheScreenCloses()
		{
			Screen screen = new Screen(m_Manager);
			// The close handler removes the manager, so no window is left on top.
			screen.Runtime.Run("OnFilterSetupClosed");
			Assert.Null(screen.Runtime.Top);
		}
	}
}
