<%@ Page Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseProcessManagerStatusCheck" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:DropDownBox id="ddbStatusChecks" Bind="ProcessStateStatusCheck.CheckType" runat="server">
	<wx:DropDownItem Text="Condition Approved" Value="ConditionApproved" runat="server" />
	<wx:DropDownItem Text="Condition Unapproved" Value="ConditionUnapproved" runat="server" />
	<wx:DropDownItem Text="Fee" Value="Fee" runat="server" />
	<wx:DropDownItem Text="Open Case" Value="CaseInfo" runat="server" />
	<wx:DropDownItem Text="Endorsement" Value="Endorsement" runat="server" />
	<wx:DropDownItem Text="Inspection" Value="Inspection" runat="server" />
	<wx:DropDownItem Text="Review" Value="Review" runat="server" />
</wx:DropDownBox>
<wx:EditBox id="ebLicenseCheckFormula" Bind="ProcessStateStatusCheck.CheckFormula.HandlerDisplayName" runat="server" />
<wx:UserControlContainer id="uccCheckTypeGridSwap" runat="server" />
<wx:NavigationBar id="nbLicenseProcessStateStatusCheck" runat="server">
	<wx:Button id="btnSave" PredefinedType="Save" Command="OnProcessStateStatusCheckSave" runat="server" />
	<wx:Button id="btnClose" PredefinedType="Close" Command="OnStatusCheckClose" runat="server" />
</wx:NavigationBar>
