<%@ Page Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseFeeGroup" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:EditBox id="ebFeeGroup" Bind="FeeGroup.Code" Required="true" runat="server" />
<wx:EditBox id="ebDescription" Bind="FeeGroup.Description" runat="server" />
<wx:NavigationBar id="nbFeeGroup" runat="server">
	<wx:Button id="btnSave" PredefinedType="Save" Command="OnSaveFeeGroup" runat="server" />
</wx:NavigationBar>
