<%@ Page Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseChangeLicenseTypeCategory" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:EditBox id="ebCatName" Bind="LicenseType.LicenseTypeCategory.CategoryName" Enabled="false" runat="server" />
<wx:NavigationBar id="nbNavigationBar" runat="server">
	<wx:Button id="btnCategory" Command="OnCategoryPopup" runat="server" />
	<wx:Button id="btnSave" PredefinedType="Save" Command="OnSaveChangeLicenseTypeCategory" runat="server" />
</wx:NavigationBar>
