<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:SearchGridLayout id="SearchGridLayout1" Moniker="Welririx.CDR.BusinessLicense.ReviewResult" runat="server" />
<wx:EditBox id="ebCode" Bind="ReviewResult.Code" runat="server" />
<wx:EditBox id="ebDesc" Bind="ReviewResult.Description" runat="server" />
<wx:Grid id="gdSearch" KeyColumn="gcCode" runat="server">
	<wx:GridColumn id="gcCode" Bind="ReviewResult.Code" runat="server" />
	<wx:GridColumn id="gcDescription" Bind="ReviewResult.Description" runat="server" />
</wx:Grid>
