<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:EditBox id="ebInspectionResult" runat="server" />
<wx:Button id="btnInspectionResPopup" Command="OnInspectionResPopup" runat="server" />
<wx:Grid id="grInspectionResultGroupLink" Bind="InspectionResultGroupLinkCollection" KeyColumn="gcInspectionResult" OnDelete="OnDeleteInspectionResultGroupLink" runat="server">
	<wx:GridColumn id="gcInspectionResult" Bind="InspectionResult.Code" runat="server" />
	<wx:GridColumn id="gcDescription" Bind="InspectionResult.Description" runat="server" />
</wx:Grid>
