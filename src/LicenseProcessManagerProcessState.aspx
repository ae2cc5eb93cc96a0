<%@ Page Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseProcessManagerProcessState" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:EditBox id="ebProcessState" Bind="LicenseProcessState.Code" Required="true" runat="server" />
<wx:EditBox id="ebDescription" Bind="LicenseProcessState.Description" runat="server" />
<wx:EditBox id="ebDisplayOrder" Bind="LicenseProcessState.DisplayOrder" runat="server" />
<wx:EditBox id="ebNextStateFormula" Bind="LicenseProcessState.NextStateFormula.HandlerDisplayName" runat="server" />
<wx:EditBox id="ebDefaultNextState" Bind="LicenseProcessState.DefaultNextState.Code" runat="server" />
<wx:EditBox id="ebApplicationStatus" Bind="LicenseProcessState.BusinessLicenseStatus.Code" runat="server" />
<wx:CheckBox id="cbInitialProcessState" Bind="LicenseProcessState.IsInitialProcessState" runat="server" />
<wx:CheckBox id="cbCompletedProcessState" Bind="LicenseProcessState.IsCompletedProcessState" runat="server" />
<wx:CheckBox id="chkUsedForEndorsement" Bind="LicenseProcessState.IsUsedForEndorsement" runat="server" />
<wx:CheckBox id="cbLicensedPro" Bind="LicenseProcessState.AddsLicensedProfessionalLicense" runat="server" />
<wx:EditBox id="ebLicensedProfessional" runat="server" />
<wx:DropDownBox id="ddbDefaultStatus" Bind="LicenseProcessState.EndorsementStatus" Enabled="false" runat="server">
	<wx:DropDownItem id="ddiProcessing" Text="Processing" Value="Processing" runat="server" />
	<wx:DropDownItem id="ddiValid" Text="Valid" Value="Valid" runat="server" />
	<wx:DropDownItem id="ddiExpired" Text="Expired" Value="Expired" runat="server" />
</wx:DropDownBox>
<wx:DropDownBox id="ddlEndorsementDate" Enabled="false" runat="server" />
<wx:UserControlContainer id="uccMilestoneInfo" runat="server" />
<wx:NavigationBar id="nbLicenseProcessManagerProcessState" runat="server">
	<wx:Button id="btnSave" PredefinedType="Save" Command="OnProcessStateSave" runat="server" />
</wx:NavigationBar>
