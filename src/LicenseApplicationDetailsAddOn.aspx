<%@ Page Language="C#" Inherits="Welririx.CDR.Building.LicenseApplicationDetailsEditor" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:EditBox id="ebDescription" Bind="LicenseDetailType.Description" Required="true" runat="server" />
<wx:EditBox id="ebProcessState" Bind="LicenseDetailType.AddOnProcessState.Code" runat="server" />
<wx:EditBox id="ebConditionFormula" Bind="LicenseDetailType.AddOnConditionFormula.HandlerDisplayName" runat="server" />
<wx:EditBox id="ClassName" Bind="LicenseDetailType.ClassName" runat="server" />
<wx:EditBox id="ebEffectiveDate" Bind="LicenseDetailType.EffectiveDate" runat="server" />
<wx:EditBox id="ebExpireDate" Bind="LicenseDetailType.ExpireDate" runat="server" />
<wx:NavigationBar id="nbDetail" runat="server">
	<wx:Button id="btnSave" PredefinedType="Save" Command="OnSaveDetailType" runat="server" />
	<wx:Button id="btnCancel" PredefinedType="Cancel" Command="OnRecordResultCancel" runat="server" />
	<wx:Button id="btnProcessState" Command="ProcessStatePopup" runat="server" />
	<wx:Button id="btnConditionFormula" Command="OnDetailConditionFormulaPopup" runat="server" />
	<wx:Button id="btnPage" Command="OnPage" runat="server" />
</wx:NavigationBar>
