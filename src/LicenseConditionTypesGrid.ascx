<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="gridConditionTypes" Bind="ConditionType" KeyColumn="gcKey" OnAdd="OnCreateConditionType" OnUpdate="OnEditConditionType" OnDelete="OnDeleteConditionType" runat="server">
	<wx:GridColumn id="gcKey" Bind="ConditionTypeKey" runat="server" />
	<wx:GridColumn id="gcType" Bind="Code" runat="server" />
	<wx:GridColumn id="gcDescription" Bind="Description" runat="server" />
	<wx:GridColumn id="gcProcessStateKey" Bind="AddOnProcessState.ProcessStateKey" runat="server" />
	<wx:GridColumn id="gcProcessState" Bind="AddOnProcessState.Code" runat="server" />
	<wx:GridColumn id="gcConditionFormula" Bind="AddOnConditionFormula.HandlerDisplayName" runat="server" />
	<wx:GridColumn id="gcConditionKey" Bind="AddOnConditionFormula.HandlerKey" runat="server" />
	<wx:GridColumn id="gcEffectiveDate" Bind="EffectiveDate" runat="server" />
	<wx:GridColumn id="gcExpireDate" Bind="ExpireDate" runat="server" />
</wx:Grid>
