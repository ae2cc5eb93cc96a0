<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:EditBox id="ebCode" runat="server" />
<wx:EditBox id="ebDesc" runat="server" />
<wx:CheckBox id="cbEffectiveOnly" Value="true" runat="server" />
<wx:NavigationBar id="nbFilterCode" runat="server">
	<wx:Button id="btnSearch" Command="OnSearch" runat="server" />
	<wx:Button id="btnClear" Command="OnClear" runat="server" />
	<wx:Button id="btnSelect" Command="OnSelect" runat="server" />
</wx:NavigationBar>
<wx:Grid id="gFilterCodePopup" Bind="FilterCodeCollection" KeyColumn="gcCode" OnAdd="OnRowAdd" OnUpdate="OnRowChange" OnDelete="OnRowDelete" runat="server">
	<wx:GridColumn id="gcCode" Bind="Code" runat="server" />
	<wx:GridColumn id="gcDescription" Bind="Description" runat="server" />
	<wx:GridColumn id="gcEffectiveDate" Bind="EffectiveDate" runat="server" />
	<wx:GridColumn id="gcExpireDate" Bind="ExpireDate" runat="server" />
</wx:Grid>
