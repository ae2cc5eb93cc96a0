<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:NavigationBar id="nbInspectionSchedules" runat="server">
	<wx:Button id="btnCreate" Command="OnCreateInspectionSchedule" runat="server" />
</wx:NavigationBar>
<wx:Grid id="gridInspectionSchedules" Bind="InspectionSchedules" KeyColumn="gcKey" runat="server">
	<wx:GridColumn id="gcKey" Bind="PeriodicInspectionScheduleSetupKey" runat="server" />
	<wx:GridColumn id="gcInspectionType" Bind="InspectionType.Code" runat="server" />
	<wx:GridColumn id="gcFrequency" Bind="FrequencyMonths" runat="server" />
	<wx:GridColumn id="gcMilestone" Bind="AddOnProcessState.Code" runat="server" />
</wx:Grid>
