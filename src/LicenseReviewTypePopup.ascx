<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:SearchGridLayout id="cvDiv" Moniker="Welririx.CDR.BusinessLicense.ReviewType" runat="server" />
<wx:EditBox id="ebCode" Bind="ReviewType.Code" runat="server" />
<wx:Grid id="gdSearch" KeyColumn="ReviewType.ReviewTypeKey" runat="server">
	<wx:GridColumn id="ReviewType.ReviewTypeKey" Bind="ReviewType.ReviewTypeKey" runat="server" />
	<wx:GridColumn id="ReviewType.Code" Bind="ReviewType.Code" runat="server" />
	<wx:GridColumn id="ReviewType.Description" Bind="ReviewType.Description" runat="server" />
</wx:Grid>
