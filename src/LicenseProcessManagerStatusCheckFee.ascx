<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="gCheckTypeFee" Bind="ProcessStateStatusCheck.ProcessStateFeeStatusChecks" KeyColumn="gcKey" OnDelete="OnCheckTypeGridDelete" runat="server">
	<wx:GridColumn id="gcFeeTypeKey" Bind="FeeType.FeeTypeKey" runat="server" />
	<wx:GridColumn id="gcKey" Bind="ProcessStateFeeStatusCheckKey" runat="server" />
	<wx:GridColumn id="gcFeeCode" Bind="FeeType.FeeLibraryType.FeeCode" runat="server" />
	<wx:GridColumn id="gcFeeType" Bind="FeeType.FeeLibraryType.FeeDescription" runat="server" />
	<wx:GridColumn id="gcFeeStatus" Bind="FeeStatus" runat="server" />
</wx:Grid>
