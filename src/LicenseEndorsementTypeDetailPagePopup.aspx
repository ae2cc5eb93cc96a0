<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="EndorsementTypeGrid" KeyColumn="EndorsementType.EndorsementTypeKey" runat="server">
	<wx:GridColumn id="EndorsementType.EndorsementTypeKey" runat="server" />
	<wx:GridColumn id="EndorsementType.Description" runat="server" />
	<wx:GridColumn id="EndorsementType.DetailPageName" runat="server" />
</wx:Grid>
<wx:NavigationBar id="nbEndorsementTypePages" runat="server">
	<wx:Button id="NavBarSelectButton" Command="OnSelect" runat="server" />
</wx:NavigationBar>
