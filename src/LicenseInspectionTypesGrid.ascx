<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="gridInspectionTypes" Bind="InspectionType" KeyColumn="gcKey" OnAdd="OnCreateInspectionType" OnUpdate="OnEditInspectionType" OnDelete="OnDeleteInspectionType" runat="server">
	<wx:GridColumn id="gcKey" Bind="InspectionTypeKey" runat="server" />
	<wx:GridColumn id="gcType" Bind="Code" runat="server" />
	<wx:GridColumn id="gcDescription" Bind="Description" runat="server" />
	<wx:GridColumn id="gcProcessStateKey" Bind="AddOnProcessState.ProcessStateKey" runat="server" />
	<wx:GridColumn id="gcProcessState" Bind="AddOnProcessState.Code" runat="server" />
	<wx:GridColumn id="gcConditionFormula" Bind="AddOnConditionFormula.HandlerDisplayName" runat="server" />
	<wx:GridColumn id="gcConditionKey" Bind="AddOnConditionFormula.HandlerKey" runat="server" />
	<wx:GridColumn id="gcAssignGroupFormula" Bind="AssignmentGroupFormula.HandlerDisplayName" runat="server" />
	<wx:GridColumn id="gcAssignGroupFormulaKey" Bind="AssignmentGroupFormula.HandlerKey" runat="server" />
	<wx:GridColumn id="gcScheduleFormula" Bind="ScheduleConditionFormula.HandlerDisplayName" runat="server" />
	<wx:GridColumn id="gcScheduleFormulaKey" Bind="ScheduleConditionFormula.HandlerKey" runat="server" />
	<wx:GridColumn id="gcMaxInspFormula" Bind="MaximumInspectionFormula.HandlerDisplayName" runat="server" />
	<wx:GridColumn id="gcMaxInspFormulaKey" Bind="MaximumInspectionFormula.HandlerKey" runat="server" />
	<wx:GridColumn id="gcMaxInspFee" Bind="MaximumInspectionFee.FeeDescription" runat="server" />
	<wx:GridColumn id="gcFeeCode" Bind="MaximumInspectionFee.FeeCode" runat="server" />
	<wx:GridColumn id="gcFeeTypeKey" Bind="MaximumInspectionFee.FeeTypeKey" runat="server" />
	<wx:GridColumn id="gcReInspectionFee" Bind="ReInspectionFee.FeeDescription" runat="server" />
	<wx:GridColumn id="gcReInspectionFeeCode" Bind="ReInspectionFee.FeeCode" runat="server" />
	<wx:GridColumn id="gcReInspectionFeeKey" Bind="ReInspectionFee.FeeTypeKey" runat="server" />
	<wx:GridColumn id="gcReInspectionFeeFormula" Bind="ReInspectionFeeFormula.HandlerDisplayName" runat="server" />
	<wx:GridColumn id="gcReInspectionFeeFormulaKey" Bind="ReInspectionFeeFormula.HandlerKey" runat="server" />
	<wx:GridColumn id="gcEffectiveDate" Bind="EffectiveDate" runat="server" />
	<wx:GridColumn id="gcExpireDate" Bind="ExpireDate" runat="server" />
</wx:Grid>
