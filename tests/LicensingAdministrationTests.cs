/*
 * Drives the license process manager screen: its tree of categories and license types, and the
 * records created alongside them. Node ids carry the stored key, so category key 2 is "2@AT" and
 * license type key 2 is "TYPE_2@AT". The tests expect the first record of each kind in a fresh run
 * to get key 2 and the next one key 3. A created type is checked for its category, its status code
 * links and access entries named after it. Refusals are read from the runtime's ordered messages,
 * and questions are answered through Runtime.Answer.
 */
using System.Collections.Generic;
using Welririx.Core.AccessControl;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CDR.BusinessLicense.Tests
{
	public class LicensingAdministrationTests
	{
		/// <summary>
		/// Root node under which categories are created; its children are the categories.
		/// </summary>
		private const string m_Types = "treeNodeApplicationTypes";

		/// <summary>The screen with category "Retail" (node 2@AT) holding license type "Bakery" (node TYPE_2@AT).</summary>
		private static Screen WithBakery()
		{
			// Leaves category "Retail" as key 2 and license type "Bakery" as key 2, without
			// expanding anything.
			Screen screen = new Screen("LicenseProcessManagerApplet");
			screen.Tree(m_Types, "Create Category").Submit("ebCatName", "Retail", "OnSaveCategory");
			screen.Tree("2@AT", "Create License Type").Submit("ebApplicationType", "Bakery", "OnSaveApplicationType");
			return screen;
		}

		private static LicenseType Stored(int key)
		{
			LicenseType type = new LicenseType();
			type.LicenseTypeKey = key;
			// Returns null when no row has the key, so tests can assert that a type is gone.
			return type.LoadByKey().IsNoDataFound ? null : type;
		}

		[Fact]
		public void TheTreeOpensOnItsTopNodesAndExpandsALicenseTypeIntoItsParts()
		{
			Screen screen = WithBakery();

			Assert.Equal(new[] { "treeNodeApplicationTypes License Types", "treeNodeProcessStates Milestones", "treeNodeFeeSchedules Fee Schedules" },
				screen.Children("trProcessManagerTree"));
			// Expanding a type shows its endorsement and milestone nodes. Its inspections sit
			// under the "CAF_2@AT" child rather than directly under the type.
			screen.Tree("TYPE_2@AT", "expand");
			List<string> parts = screen.Children("TYPE_2@AT");
			Assert.Contains("ECAT_2@AT Endorsement", parts);
			Assert.Contains("IPS_2@PS Milestones", parts);
			Assert.Contains("ICAT_2@AT Inspections", screen.Children("CAF_2@AT"));

			// Selecting a category swaps the license types grid into the "uccTypes" container.
			screen.Tree("2@AT", "select");
			Assert.Equal("LicenseApplicationTypesGrid.ascx", System.IO.Path.GetFileName(screen.Control<UserControlContainer>("uccTypes").Url));
		}

		[Fact]
		public void CategoriesAreCreatedRenamedAndDeleted()
		{
			Screen screen = new Screen("LicenseProcessManagerApplet");
			screen.Tree(m_Types, "Create Category").Submit("ebCatName", "Retail", "OnSaveCategory");
			Assert.Equal(new[] { "2@AT Retail" }, screen.Children(m_Types));

			// Renaming reuses the create dialog and save handler, and the node keeps its key-based
			// id.
			screen.Tree("2@AT", "Rename Category").Submit("ebCatName", "Shops", "OnSaveCategory");
			Assert.Equal(new[] { "2@AT Shops" }, screen.Children(m_Types));

			// Delete asks a yes/no question first. Yes removes both the node and the stored
			// category with key 2.
			screen.Tree("2@AT", "Delete Category");
			Assert.Equal(new[] { "Question (YesNo): Are you sure you want to delete this category?" }, screen.Runtime.Messages);
			screen.Runtime.Answer("Yes");
			Assert.Empty(screen.Children(m_Types));
			LicenseTypeCategory shops = new LicenseTypeCategory();
			shops.LicenseTypeCategoryKey = 2;
			Assert.True(shops.LoadByKey().IsNoDataFound);
		}

		[Fact]
		public void ACategoryNameIsUniqueAndACategoryWithLicenseTypesStays()
		{
			Screen screen = WithBakery();

			// Creating "Retail" a second time is refused, and the dialog left open is closed
			// before going on.
			screen.Tree(m_Types, "Create Category").Submit("ebCatName", "Retail", "OnSaveCategory");
			screen.Runtime.Close();
			// A category that still holds a license type is refused outright, without a question,
			// which IsAsking confirms.
			screen.Tree("2@AT", "Delete Category");
			// Empty names for a category and for a license type add no messages, so only two
			// messages are listed.
			screen.Tree(m_Types, "Create Category").Submit("ebCatName", "", "OnSaveCategory");
			screen.Tree("2@AT", "Create License Type").Submit("ebApplicationType", "", "OnSaveApplicationType");

			Assert.Equal(new[] { "Message: Category Retail already exists.", "Message: Remove child nodes before deleting this category." }, screen.Runtime.Messages);
			Assert.False(screen.Runtime.IsAsking);
			Assert.Equal("2@AT Retail", screen.Children(m_Types)[0]);
		}

		[Fact]
		public void TheCategoryPickedIsDeletedWhicheverWasSavedLast()
		{
			Screen screen = new Screen("LicenseProcessManagerApplet");
			screen.Tree(m_Types, "Create Category").Submit("ebCatName", "Retail", "OnSaveCategory");
			screen.Tree(m_Types, "Create Category").Submit("ebCatName", "Food", "OnSaveCategory");

			// With Retail as key 2 and Food as key 3, deleting node 2@AT removes Retail even
			// though Food was saved last.
			screen.Tree("2@AT", "Delete Category");
			screen.Runtime.Answer("Yes");

			Assert.Equal(new[] { "3@AT Food" }, screen.Children(m_Types));
		}

		[Fact]
		public void ACreatedLicenseTypeIsSavedWithItsAccessGroupAndStatusCodes()
		{
			// Status code ACT is stored first. The process manager then opens on the same runtime,
			// so the type created below can link to it.
			Screen codes = new Screen("LicenseStatusCodeApplet");
			codes.Runtime.AddRow("gStatusCode", Screen.Cells("gcStatus", "ACT"));
			codes.Runtime.Open("LicenseProcessManagerApplet");
			Screen screen = codes;
			screen.Tree(m_Types, "Create Category").Submit("ebCatName", "Retail", "OnSaveCategory");
			screen.Tree("2@AT", "Create License Type");
			// The description is set before the save. The node's caption shows "name -
			// description".
			screen.Runtime.SetControl("ebDescription", "Bakeries");
			screen.Submit("ebApplicationType", "Bakery", "OnSaveApplicationType");

			Assert.Equal(new[] { "TYPE_2@AT Bakery - Bakeries" }, screen.Children("2@AT"));
			LicenseType bakery = Stored(2);
			Assert.Equal(2, bakery.LicenseTypeCategory.LicenseTypeCategoryKey);
			// The new type is linked to the status code that already exists, ACT.
			Assert.Equal("ACT", ((StatusCodeLinkCollection)bakery.StatusCodes)[0].StatusCode.Code);
			// Saving a type creates access entries whose path repeats the type name, plus a Review
			// entry under it. AccessId returns 0 when no such entry exists.
			Assert.True(Screen.AccessId("CDR/Business License/Application Types/Bakery/Bakery") > 0);
			Assert.True(Screen.AccessId("CDR/Business License/Application Types/Bakery/Review/Review") > 0);

			// A second type with the same name is refused with its own message.
			screen.Tree("2@AT", "Create License Type").Submit("ebApplicationType", "Bakery", "OnSaveApplicationType");
			Assert.Equal(new[] { "Message: License type Bakery already exists." }, screen.Runtime.Messages);
		}

		[Fact]
		public void AnOpenedLicenseTypeIsRenamedWithItsAccessGroup()
		{
			Screen screen = WithBakery();

			// Renaming an opened type moves its access entry to the new name and removes the old
			// one. An empty description leaves the caption ending in " - ".
			screen.Tree("TYPE_2@AT", "Open License Type").Submit("ebApplicationType", "Pastry", "OnSaveApplicationType");

			Assert.Equal("Pastry", ((ILicenseType)Stored(2)).LicenseType);
			Assert.Equal(new[] { "TYPE_2@AT Pastry - " }, screen.Children("2@AT"));
			Assert.True(Screen.AccessId("CDR/Business License/Application Types/Pastry/Pastry") > 0);
			Assert.Equal(0, Screen.AccessId("CDR/Business License/Application Types/Bakery/Bakery"));
		}

		[Fact]
		public void ALicenseTypeIsClonedUnderANewName()
		{
			Screen screen = WithBakery();
			// The clone dialog refuses the source's own name with a capitalised "License Type"
			// message, and stays open for the next Submit.
			screen.Tree("TYPE_2@AT", "Create License Type based on Bakery").Submit("ebApplicationType", "Bakery", "OnSaveApplicationType");
			Assert.Equal(new[] { "Message: License Type Bakery already exists." }, screen.Runtime.Messages);

			screen.Submit("ebApplicationType", "Cakes", "OnSaveApplicationType");

			// The clone gets key 3 in the same category, and the source keeps its name.
			Assert.Equal(new[] { "TYPE_2@AT Bakery - ", "TYPE_3@AT Cakes - " }, screen.Children("2@AT"));
			Assert.Equal("Bakery", ((ILicenseType)Stored(2)).LicenseType);
			Assert.Equal(2, Stored(3).LicenseTypeCategory.LicenseTypeCategoryKey);
		}

		[Fact]
		public void ALicenseTypeMovesToACategoryPickedInTheLookup()
		{
			Screen screen = WithBakery();
			screen.Tree(m_Types, "Create Category").Submit("ebCatName", "Food", "OnSaveCategory");
			screen.Tree("2@AT", "expand");
			screen.Tree("TYPE_2@AT", "Change License Type Category");
			// The category lookup lists categories in its own tree under a "Root" node.
			screen.Runtime.Run("OnCategoryPopup");

			// Selecting with no node chosen only shows a message. Picking node 3@AT writes "Food"
			// into the dialog's edit box.
			screen.Runtime.Run("OnSelect");
			Assert.Equal(new[] { "Message: Select a Category from the tree." }, screen.Runtime.Messages);
			screen.Tree("Root", "expand").Tree("3@AT", "select");
			screen.Runtime.Run("OnSelect");
			Assert.Equal("Food", screen.Control<EditBox>("ebCatName").Value);
			screen.Runtime.Run("OnSaveChangeLicenseTypeCategory");

			// Saving moves Bakery to category 3, so it no longer appears under Retail.
			Assert.Equal(3, Stored(2).LicenseTypeCategory.LicenseTypeCategoryKey);
			Assert.Empty(screen.Children("2@AT"));
		}

		[Fact]
		public void ALicenseTypeInUseStaysAndAFreeOneIsDeletedWithItsAccessGroup()
		{
			Screen screen = WithBakery();
			InspectionType inspection = new InspectionType();
			inspection.Code = "FIRE";
			inspection.LicenseType.LicenseTypeKey = 2;
			inspection.Add();
			// While an inspection type points at Bakery, delete is refused as having child nodes.
			screen.Tree("TYPE_2@AT", "Delete License Type");
			inspection.Delete();
			LicenseApplication application = new LicenseApplication();
			application.LicenseType.LicenseTypeKey = 2;
			application.Add();
			// While a license application uses Bakery, delete is refused with its own message.
			// Only when neither exists is the question asked.
			screen.Tree("TYPE_2@AT", "Delete License Type");
			application.Delete();
			screen.Tree("TYPE_2@AT", "Delete License Type");
			Assert.Equal(new[]
			{
				"Message: Remove child nodes before deleting this application type.",
				"Message: Unable to delete the record.  BusinessLicense Applications are currently using this type.",
				"Question (YesNo): Are you sure you want to delete this license type?"
			}, screen.Runtime.Messages);
			screen.Runtime.Answer("Yes");

			// After Yes, the stored type, its node and its access entry are all gone.
			Assert.Null(Stored(2));
			Assert.Empty(screen.Children("2@AT"));
			Assert.Equal(0, Screen.AccessId("CDR/Business License/Application Types/Bakery/Bakery"));
		}

		[Fact]
		public void WithoutTheBillingLicenceTheBillTypeIsNotAskedFor()
		{
			Screen screen = new Screen("LicenseProcessManagerApplet");
			// In this setup the bill type box is hidden, and the runtime throws
			// InvalidOperationException when its popup handler is run.
			screen.Tree(m_Types, "Create License Type");
			Assert.False(screen.Control<EditBox>("ebBillType").Visible);
			Assert.Throws<System.InvalidOperationException>(delegate { screen.Runtime.Run("OnBillTypePopup"); });
		}
	}
}
