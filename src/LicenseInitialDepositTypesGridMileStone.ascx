<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:NavigationBar id="nbFeeTypes" runat="server">
	<wx:Button id="btnAdd" Command="OnAddInitialFeeType" runat="server" />
</wx:NavigationBar>
<wx:Grid id="gridFeeTypes" Bind="LicenseType.FeeTypes.InitialDepositFees" KeyColumn="gcKey" OnDelete="OnDeleteFeeType" runat="server">
	<wx:GridColumn id="gcKey" Bind="FeeTypeKey" runat="server" />
	<wx:GridColumn id="gcFeeCode" Bind="FeeLibraryType.FeeCode" runat="server" />
	<wx:GridColumn id="gcFeeDescription" Bind="FeeLibraryType.FeeDescription" runat="server" />
	<wx:GridColumn id="gcProcess1" Bind="AddOnProcessState.Code" Visible="false" runat="server" />
</wx:Grid>
