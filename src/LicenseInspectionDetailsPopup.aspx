<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="DetailTypeGrid" KeyColumn="InspectionDetailType.InspectionDetailTypeKey" runat="server">
	<wx:GridColumn id="InspectionDetailType.InspectionDetailTypeKey" runat="server" />
	<wx:GridColumn id="InspectionDetailType.Description" runat="server" />
	<wx:GridColumn id="InspectionDetailType.ClassName" runat="server" />
</wx:Grid>
<wx:NavigationBar id="PageNavBar" runat="server">
	<wx:Button id="NavBarSelectButton" Command="OnSelect" runat="server" />
</wx:NavigationBar>
