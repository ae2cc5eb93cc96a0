<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="gridFeeTypeInspection" Bind="FeeType.InspectionTypes" KeyColumn="gcInspectionTypeKey" OnAdd="OnFeeInspectionTypePopup" runat="server">
	<wx:GridColumn id="gcInspectionTypeKey" Bind="InspectionType.InspectionTypeKey" runat="server" />
	<wx:GridColumn id="gcInspectionType" Bind="InspectionType.Code" runat="server" />
</wx:Grid>
