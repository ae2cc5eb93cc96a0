using System.Collections.Generic;
using Welririx.Core.AccessControl;
using Xunit;

namespace Welririx.CDR.BusinessLicense.Tests
{
	public class StatusCodeTests
	{
		/// <summary>
		/// Opens the applet on a fresh store and adds one code, with its description and effective
		/// date.
		/// </summary>
		private static Screen WithCode(string code)
		{
			Screen screen = new Screen("LicenseStatusCodeApplet");
			screen.Runtime.AddRow("gStatusCode", Screen.Cells("gcStatus", code, "gcDescription", "Active", "gcEffectiveDate", "2026-01-01"));
			return screen;
		}

		/// <summary>
		/// Keeps the names of loaded access items in one group, in load order.
		/// </summary>
		private static List<string> ItemNames(int group)
		{
			List<string> names = new List<string>();
			AccessItemCollection items = new AccessItemCollection();
			items.Load();
			foreach (AccessItem item in items)
			{
				if (item.AccessGroup.AccessGroupKey == group)
					names.Add(item.AccessName);
			}
			return names;
		}

		[Fact]
		public void AddedCodeIsListedAndGetsAccessItemsInGroup5030AndItsVirtualCopies()
		{
			Screen screen = WithCode("ACT");

			Assert.Equal("ACT", screen.Rows("gStatusCode")[0]["gcStatus"]);
			Assert.Equal("2026-01-01", screen.Rows("gStatusCode")[0]["gcEffectiveDate"]);
			Assert.Equal(new[] { "ACT" }, ItemNames(5030));
			// Group 5031 holds a copy of every item in group 5030.
			Assert.Equal(new[] { "ACT" }, ItemNames(5031));
			Assert.Empty(screen.Runtime.Messages);

			// The grid is empty because the new Screen reset the store, not because the code was
			// deleted.
			Screen reopened = new Screen("LicenseStatusCodeApplet");
			Assert.Empty(reopened.Rows("gStatusCode"));
		}

		[Fact]
		public void ChangingTheDescriptionKeepsTheAccessItems()
		{
			Screen screen = WithCode("ACT");

			screen.Runtime.ChangeRow("gStatusCode", "ACT", Screen.Cells("gcDescription", "Active license", "gcExpireDate", "2027-01-01"));

			Dictionary<string, string> row = screen.Rows("gStatusCode")[0];
			Assert.Equal("Active license", row["gcDescription"]);
			Assert.Equal("2027-01-01", row["gcExpireDate"]);
			Assert.Equal(new[] { "ACT" }, ItemNames(5030));
			StatusCodeCollection stored = new StatusCodeCollection();
			stored.Load();
			Assert.Equal("Active license", stored[0].Description);
		}

		[Fact]
		public void RenamingACodeRenamesItsAccessItem()
		{
			Screen screen = WithCode("ACT");

			screen.Runtime.ChangeRow("gStatusCode", "ACT", Screen.Cells("gcStatus", "ACTIVE"));

			Assert.Equal("ACTIVE", screen.Rows("gStatusCode")[0]["gcStatus"]);
			Assert.Equal(new[] { "ACTIVE" }, ItemNames(5030));
			Assert.Equal(new[] { "ACTIVE" }, ItemNames(5031));
		}

		[Fact]
		public void ARenameWhoseAccessItemIsGoneFailsAndKeepsTheCode()
		{
			Screen screen = WithCode("ACT");
			// Only the 5030 items are removed, so the rename fails on them and must leave both the
			// code and its 5031 copy unchanged.
			AccessItemCollection items = new AccessItemCollection();
			items.Load();
			foreach (AccessItem item in items)
			{
				if (item.AccessGroup.AccessGroupKey == 5030)
					item.Delete();
			}

			screen.Runtime.ChangeRow("gStatusCode", "ACT", Screen.Cells("gcStatus", "ACTIVE"));

			Assert.Equal(new[] { "Error: Record not found." }, screen.Runtime.Messages);
			StatusCodeCollection stored = new StatusCodeCollection();
			stored.Load();
			Assert.Equal("ACT", stored[0].Code);
			Assert.Equal(new[] { "ACT" }, ItemNames(5031));
		}

		[Fact]
		public void DeletingACodeRemovesItAndEveryAccessItemUnlessALicenseTypeUsesIt()
		{
			Screen screen = WithCode("ACT");
			screen.Runtime.AddRow("gStatusCode", Screen.Cells("gcStatus", "SUS"));
			// Linking ACT puts it in use, so its delete must be refused.
			StatusCodeLink link = new StatusCodeLink();
			link.StatusCode = new StatusCode();
			link.StatusCode.Code = "ACT";
			link.StatusCode.Load();
			link.Add();

			screen.Runtime.DeleteRow("gStatusCode", "ACT");
			// The refused delete keeps both rows and every access item.
			Assert.Equal(new[] { "Error: The status code cannot be deleted because it is in use." }, screen.Runtime.Messages);
			Assert.Equal(2, screen.Rows("gStatusCode").Count);
			Assert.Equal(new[] { "ACT", "SUS" }, ItemNames(5030));
			// SUS has no link, so its delete removes its row and its items in both groups.
			screen.Runtime.DeleteRow("gStatusCode", "SUS");

			Assert.Single(screen.Rows("gStatusCode"));
			Assert.Equal(new[] { "ACT" }, ItemNames(5030));
			Assert.Equal(new[] { "ACT" }, ItemNames(5031));
			StatusCodeCollection stored = new StatusCodeCollection();
			stored.Load();
			Assert.Equal(1, stored.Count);
		}

		[Fact]
		public void TooLongAndDuplicateCodesAreRefused()
		{
			Screen screen = WithCode("ACT");

			// This code is 11 characters, one over the limit of 10.
			screen.Runtime.AddRow("gStatusCode", Screen.Cells("gcStatus", "ABCDEFGHIJK"));
			screen.Runtime.AddRow("gStatusCode", Screen.Cells("gcStatus", "ACT"));

			// Each refused add leaves one message, in order, and adds neither a row nor an access
			// item.
			Assert.Equal(new[]
			{
				"Validation gStatusCode!gcStatus: Status code length exceeds maximum length of 10.",
				"Validation gStatusCode!gcStatus: Status Code already exists"
			}, screen.Runtime.Messages);
			Assert.Single(screen.Rows("gStatusCode"));
			Assert.Equal(new[] { "ACT" }, ItemNames(5030));
		}
	}
}
