<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Button id="btnInspectionTypePopup" Command="OnInspectionTypePopup" runat="server" />
<wx:Grid id="grInspectionTypeGroupLink" Bind="InspectionTypeGroupLinkCollection" KeyColumn="gcKey" OnDelete="OnDeleteInspectionTypeGroupLink" runat="server">
	<wx:GridColumn id="gcKey" Bind="InspectionType.InspectionTypeKey" runat="server" />
	<wx:GridColumn id="gcInspectionType" Bind="InspectionType.Code" runat="server" />
</wx:Grid>
