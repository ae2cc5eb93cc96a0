<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:EditBox id="ebApplicationStatus" Bind="LicenseProcessState.BusinessLicenseStatus.Code" runat="server" />
<wx:CheckBox id="cbInitialProcessState" Bind="LicenseProcessState.IsInitialProcessState" runat="server" />
<wx:CheckBox id="cbCompletedProcessState" Bind="LicenseProcessState.IsCompletedProcessState" runat="server" />
