<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:SearchGridLayout id="cvDiv" Moniker="Welririx.CDR.BusinessLicense.FeeType" runat="server" />
<wx:EditBox id="ebFeeCode" Bind="FeeType.FeeLibraryType.FeeCode" runat="server" />
<wx:EditBox id="ebFeeDescription" Bind="FeeType.FeeLibraryType.FeeDescription" runat="server" />
<wx:Grid id="gdSearch" KeyColumn="gcKey" runat="server">
	<wx:GridColumn id="gcKey" Bind="FeeType.FeeTypeKey" runat="server" />
	<wx:GridColumn id="gcFeeCode" Bind="FeeType.FeeLibraryType.FeeCode" runat="server" />
	<wx:GridColumn id="gcFeeDescription" Bind="FeeType.FeeLibraryType.FeeDescription" runat="server" />
</wx:Grid>
