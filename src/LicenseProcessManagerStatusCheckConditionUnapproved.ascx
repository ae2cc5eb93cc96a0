<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="gCheckTypeCond" Bind="ProcessStateStatusCheck.ProcessStateConditionStatusChecks" KeyColumn="gcKey" OnDelete="OnCheckTypeGridDelete" runat="server">
	<wx:GridColumn id="gcConditionTypeKey" Bind="ConditionType.ConditionTypeKey" runat="server" />
	<wx:GridColumn id="gcKey" Bind="ProcessStateConditionStatusCheckKey" runat="server" />
	<wx:GridColumn id="gcConditionType" Bind="ConditionType.Code" runat="server" />
</wx:Grid>
