<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="gridInspectionDetails" Bind="InspectionDetailTypes" KeyColumn="gridColumn1" OnAdd="OnCreateInspectionDetailType" OnDelete="OnDeleteInspectionDetailType" runat="server">
	<wx:GridColumn id="gridColumn1" Bind="InspectionDetailTypeKey" runat="server" />
	<wx:GridColumn id="gridColumn2" Bind="Description" runat="server" />
	<wx:GridColumn id="gridColumn3" Bind="InspectionType.Code" runat="server" />
	<wx:GridColumn id="gridColumn5" Bind="InspectionType.AddOnProcessState.Code" Visible="true" runat="server" />
	<wx:GridColumn id="gcCondition" Bind="AddOnConditionFormula.HandlerDisplayName" runat="server" />
</wx:Grid>
