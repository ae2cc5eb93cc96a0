<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="grInspTypeCVGrps" Bind="InspectionTypeCodeViolationGroup" KeyColumn="gcKey" OnAdd="InspCVGrpAdd" OnUpdate="InspCVGrpUpdate" runat="server">
	<wx:GridColumn id="gcKey" Bind="InspectionTypeCodeViolationGroupKey" runat="server" />
	<wx:GridColumn id="gcInspType" Bind="InspectionType.Code" runat="server" />
	<wx:GridColumn id="gcCVGrp" Bind="CodeViolationGroup.Code" runat="server" />
	<wx:GridColumn id="gcEffDate" Bind="EffectiveDate" runat="server" />
	<wx:GridColumn id="gcExpDate" Bind="ExpireDate" runat="server" />
</wx:Grid>
