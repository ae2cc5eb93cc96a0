<%@ Control Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseProcessManagerAppTypeGrid" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="gApplicationTypes" Bind="LicenseProcessState.LicenseTypeProcessStates" KeyColumn="gcKey" OnDelete="OnLicenseApTypeProcessStateDelete" runat="server">
	<wx:GridColumn id="gcKey" Bind="ProcessStateKey" runat="server" />
	<wx:GridColumn id="gcType" Bind="LicenseType.LicenseType" runat="server" />
	<wx:GridColumn id="gcInitial" Bind="IsInitialProcessState" runat="server" />
</wx:Grid>
