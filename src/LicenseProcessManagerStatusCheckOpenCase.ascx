<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="gOpenCheckTypeStatus" Bind="ProcessStateStatusCheck.ProcessStateCaseStatusChecks" KeyColumn="gcKey" OnDelete="OnCheckTypeGridDelete" runat="server">
	<wx:GridColumn id="gcKey" Bind="ProcessStateCaseStatusCheckKey" runat="server" />
	<wx:GridColumn id="gcStatus" Bind="CaseInfoStatus" runat="server" />
</wx:Grid>
