<%@ Control Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseConstraintsGrid" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="gConstraintsGrid" KeyColumn="gcConstraintKey" OnUpdate="OnUpdateConstraint" runat="server">
	<wx:GridColumn id="gcConstraint" runat="server" />
	<wx:GridColumn id="gcSetting" runat="server" />
	<wx:GridColumn id="gcConstraintKey" Visible="false" runat="server" />
	<wx:GridColumn id="gcApplTypeKey" Visible="false" runat="server" />
	<wx:GridColumn id="gcMilestoneKey" Visible="false" runat="server" />
</wx:Grid>
