<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:SearchGridLayout id="SearchGridLayout1" Moniker="Welririx.CDR.BusinessLicense.LicenseProcessState" runat="server" />
<wx:EditBox id="ebCode" Bind="LicenseProcessState.Code" runat="server" />
<wx:Grid id="gdSearch" KeyColumn="gcCode" runat="server">
	<wx:GridColumn id="APLICPROCESSSTATEKEY" Bind="LicenseProcessState.ProcessStateKey" runat="server" />
	<wx:GridColumn id="gcCode" Bind="LicenseProcessState.Code" runat="server" />
	<wx:GridColumn id="gcDescription" Bind="LicenseProcessState.Description" runat="server" />
</wx:Grid>
