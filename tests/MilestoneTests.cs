using System.Collections.Generic;
using Xunit;

namespace Welririx.CDR.BusinessLicense.Tests
{
	public class MilestoneTests
	{
		private const string m_Milestones = "IPS_2@PS";

		/// <summary>License type "Bakery" (key 2), expanded down to its milestones node.</summary>
		private static Screen WithBakery()
		{
			Screen screen = new Screen("LicenseProcessManagerApplet");
			screen.Tree("treeNodeApplicationTypes", "Create Category").Submit("ebCatName", "Retail", "OnSaveCategory");
			screen.Tree("2@AT", "Create License Type").Submit("ebApplicationType", "Bakery", "OnSaveApplicationType");
			screen.Tree("TYPE_2@AT", "expand");
			return screen;
		}

		/// <summary>Creates a milestone through its dialog; a flag handler ticks the initial or final box first.</summary>
		private static Screen Create(Screen screen, string code, string flagHandler)
		{
			screen.Tree(m_Milestones, "Create a Milestone");
			screen.Runtime.SetControl("ebProcessState", code);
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
			return state.LoadByKey().IsNoDataFound ? null : state;
		}

		[Fact]
		public void MilestonesAreCreatedEditedAndDeletedUnderTheirLicenseType()
		{
			Screen screen = Create(WithBakery(), "APPLIED", "OnSelectInitialMilestone");
			Create(screen, "ISSUED", null);

			Assert.Equal(new[] { "PS@2 APPLIED", "PS@3 ISSUED" }, screen.Children(m_Milestones));
			Assert.True(Stored(2).IsInitialProcessState);
			Assert.Equal(2, Stored(3).LicenseType.LicenseTypeKey);

			screen.Tree("PS@3", "Open Milestone");
			Assert.Equal("ISSUED", screen.Control<Welririx.UI.Web.Controls.EditBox>("ebProcessState").Value);
			screen.Runtime.SetControl("ebProcessState", "LICENSED");
			screen.Runtime.SetControl("ebDefaultNextState", "APPLIED");
			screen.Runtime.Run("OnProcessStateSave");
			Assert.Equal(new[] { "PS@2 APPLIED", "PS@3 LICENSED" }, screen.Children(m_Milestones));
			Assert.Equal(2, Stored(3).DefaultNextState.ProcessStateKey);

			screen.Tree("PS@3", "Delete Milestone");
			Assert.Equal(new[] { "PS@2 APPLIED" }, screen.Children(m_Milestones));
			Assert.Null(Stored(3));
			Assert.Empty(screen.Runtime.Messages);
		}

		[Fact]
		public void ADuplicateCodeOrASecondInitialOrFinalMilestoneIsRefusedAndTheDialogStays()
		{
			Screen screen = Create(Create(WithBakery(), "APPLIED", "OnSelectInitialMilestone"), "ISSUED", "OnSelectFinalMilestone");

			Create(screen, "APPLIED", null);
			screen.Runtime.Close();
			Create(screen, "RENEWED", "OnSelectInitialMilestone");
			screen.Runtime.Close();
			Create(screen, "CLOSED", "OnSelectFinalMilestone");

			Assert.Equal(new[] { "Message: Milestone APPLIED already exists.", "Message: License Type already has an Initial Milestone",
				"Message: License Type already has a Completed Milestone" }, screen.Runtime.Messages);
			Assert.Equal("LicenseProcessManagerProcessState.aspx", System.IO.Path.GetFileName(screen.Runtime.Top.Url));
			Assert.Equal(new[] { "PS@2 APPLIED", "PS@3 ISSUED" }, screen.Children(m_Milestones));
		}

		[Fact]
		public void AMilestoneThatIsAnotherOnesDefaultNextMilestoneIsNotDeleted()
		{
			Screen screen = Create(WithBakery(), "APPLIED", null);
			screen.Tree(m_Milestones, "Create a Milestone");
			screen.Runtime.SetControl("ebProcessState", "ISSUED");
			screen.Runtime.SetControl("ebDefaultNextState", "APPLIED");
			screen.Runtime.Run("OnProcessStateSave");

			screen.Tree("PS@2", "Delete Milestone");

			Assert.Equal(new[] { "Message: Milestone is being used as a default milestone." }, screen.Runtime.Messages);
			Assert.NotNull(Stored(2));
		}
	}
}
