<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="gridReviewTypes" Bind="ReviewType" KeyColumn="gcKey" OnAdd="OnCreateReviewType" OnUpdate="OnEditReviewType" OnDelete="OnDeleteReviewType" runat="server">
	<wx:GridColumn id="gcKey" Bind="ReviewTypeKey" runat="server" />
	<wx:GridColumn id="gcType" Bind="Code" runat="server" />
	<wx:GridColumn id="gcDescription" Bind="Description" runat="server" />
	<wx:GridColumn id="gcProcessStateKey" Bind="AddOnProcessState.ProcessStateKey" runat="server" />
	<wx:GridColumn id="gcProcessState" Bind="AddOnProcessState.Code" runat="server" />
	<wx:GridColumn id="gcConditionFormula" Bind="AddOnConditionFormula.HandlerDisplayName" runat="server" />
	<wx:GridColumn id="gcConditionKey" Bind="AddOnConditionFormula.HandlerKey" runat="server" />
	<wx:GridColumn id="gcAssignGroupFormula" Bind="AssignmentGroupFormula.HandlerDisplayName" runat="server" />
	<wx:GridColumn id="gcAssignGroupFormulaKey" Bind="AssignmentGroupFormula.HandlerKey" runat="server" />
	<wx:GridColumn id="gcEffectiveDate" Bind="EffectiveDate" runat="server" />
	<wx:GridColumn id="gcExpireDate" Bind="ExpireDate" runat="server" />
</wx:Grid>
