<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Label id="lblLicenseType" Bind="InspectionSchedule.LicenseType.LicenseType" runat="server" />
<wx:Label id="lblMilestone" Bind="InspectionSchedule.AddOnProcessState.Code" runat="server" />
<wx:EditBox id="ebInspectionType" Bind="InspectionSchedule.InspectionType.Code" Required="true" runat="server" />
<wx:EditBox id="ebFrequency" Bind="InspectionSchedule.FrequencyMonths" Required="true" runat="server" />
<wx:NavigationBar id="nbInspectionSchedule" runat="server">
	<wx:Button id="btnSave" PredefinedType="Save" Command="OnSaveInspectionSchedule" runat="server" />
	<wx:Button id="btnCancel" PredefinedType="Cancel" Command="OnCancelInspectionSchedule" runat="server" />
</wx:NavigationBar>
