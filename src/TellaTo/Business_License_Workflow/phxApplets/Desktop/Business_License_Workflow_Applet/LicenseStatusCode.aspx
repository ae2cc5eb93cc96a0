<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="gStatusCode" runat="server" DataSource="StatusCode" KeyColumn="gcKey">
	<wx:GridColumn id="gcKey" runat="server" DataField="AccessItem.AccessName" />
	<wx:GridColumn id="gcStatus" runat="server" DataField="Code" />
	<wx:GridColumn id="gcDescription" runat="server" DataField="Description" />
	<wx:GridColumn id="gcEffectiveDate" runat="server" DataField="EffectiveDate" />
	<wx:GridColumn id="gcExpireDate" runat="server" DataField="ExpireDate" />
</wx:Grid>
