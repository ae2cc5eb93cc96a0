<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="gCheckTypeInspection" Bind="ProcessStateStatusCheck.ProcessStateInspectionStatusChecks" KeyColumn="gcKey" OnDelete="OnCheckTypeGridDelete" runat="server">
	<wx:GridColumn id="gcInspectionTypeKey" Bind="InspectionType.InspectionTypeKey" runat="server" />
	<wx:GridColumn id="gcKey" Bind="ProcessStateInspectionStatusCheckKey" runat="server" />
	<wx:GridColumn id="gcInspectionType" Bind="InspectionType.Code" runat="server" />
	<wx:GridColumn id="gcInspectionResult" Bind="InspectionResult.Code" runat="server" />
</wx:Grid>
