<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="grReviewTypeCVGrps" Bind="ReviewTypeCodeViolationGroup" KeyColumn="gcKey" OnAdd="ReviewCVGrpAdd" OnUpdate="ReviewCVGrpUpdate" runat="server">
	<wx:GridColumn id="gcKey" Bind="ReviewTypeCodeViolationGroupKey" runat="server" />
	<wx:GridColumn id="gcReviewType" Bind="ReviewType.Code" runat="server" />
	<wx:GridColumn id="gcCVGrp" Bind="CodeViolationGroup.Code" runat="server" />
	<wx:GridColumn id="gcEffDate" Bind="EffectiveDate" runat="server" />
	<wx:GridColumn id="gcExpDate" Bind="ExpireDate" runat="server" />
</wx:Grid>
