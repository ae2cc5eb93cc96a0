<%@ Page Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseProcessManagerProcessState" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:EditBox id="ebProcessState" Bind="LicenseProcessState.Code" Required="true" runat="server" />
<wx:EditBox id="ebDisplayOrder" Bind="LicenseProcessState.DisplayOrder" runat="server" />
<wx:EditBox id="ebDefaultNextState" Bind="LicenseProcessState.DefaultNextState.Code" runat="server" />
<wx:EditBox id="ebNextStateFormula" runat="server" />
<wx:CheckBox id="chkUsedForEndorsement" Bind="LicenseProcessState.IsUsedForEndorsement" runat="server" />
<wx:UserControlContainer id="uccMilestoneInfo" runat="server" />
<wx:NavigationBar id="nbLicenseProcessManagerProcessState" runat="server">
	<wx:Button id="btnSave" PredefinedType="Save" Command="OnProcessStateSave" runat="server" />
</wx:NavigationBar>
