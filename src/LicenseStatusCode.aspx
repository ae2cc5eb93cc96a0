<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="gStatusCode" runat="server" Bind="StatusCode" KeyColumn="gcKey">
	<wx:GridColumn id="gcKey" runat="server" Bind="AccessItem.AccessName" />
	<wx:GridColumn id="gcStatus" runat="server" Bind="Code" />
	<wx:GridColumn id="gcDescription" runat="server" Bind="Description" />
	<wx:GridColumn id="gcEffectiveDate" runat="server" Bind="EffectiveDate" />
	<wx:GridColumn id="gcExpireDate" runat="server" Bind="ExpireDate" />
</wx:Grid>
