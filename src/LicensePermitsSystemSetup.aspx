<%@ Page Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicensePermitsSystemSetup" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:DropDownBox id="dbPropertyOption" runat="server">
	<wx:DropDownItem id="address" runat="server" Text="Address" Value="Addresses" />
	<wx:DropDownItem id="property" runat="server" Text="Asset" Value="Assets" />
</wx:DropDownBox>
<wx:CheckBox id="cbEnableAsset" runat="server" />
<wx:CheckBox id="ebAutoConfirm" Bind="TemplateSetup.AutoConfirm" runat="server" />
