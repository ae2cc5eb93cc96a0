<%@ Control Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseEndorsementType" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:NavigationBar id="nbEndorsementTypes" runat="server">
	<wx:Button id="btnAdd" Command="OnAddEndorsementType" runat="server" />
</wx:NavigationBar>
<wx:Grid id="gridEndorsementTypes" Bind="EndorsementTypeCollection" KeyColumn="gcKey" OnDelete="OnDeleteEndorsementType" runat="server">
	<wx:GridColumn id="gcKey" Bind="EndorsementTypeKey" runat="server" />
	<wx:GridColumn id="gcCode" Bind="Code" runat="server" />
	<wx:GridColumn id="gcDescription" Bind="Description" runat="server" />
	<wx:GridColumn id="gcAddOnMilestone" Bind="AddOnProcessState.Code" runat="server" />
	<wx:GridColumn id="gcEffectiveDate" Bind="EffectiveDate" runat="server" />
	<wx:GridColumn id="gcExpireDate" Bind="ExpireDate" runat="server" />
</wx:Grid>
