<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="gLicenseStatusChecks" Bind="LicenseProcessState.ProcessStateStatusChecks" KeyColumn="gcKey" OnAdd="OnLicenseStatusCheckAdd" OnDelete="OnLicenseStatusCheckDelete" runat="server">
	<wx:GridColumn id="gcKey" Bind="ProcessStateStatusCheckKey" runat="server" />
	<wx:GridColumn id="gcCheckType" Bind="CheckType" runat="server" />
</wx:Grid>
