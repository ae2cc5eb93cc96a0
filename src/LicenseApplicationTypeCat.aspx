<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:EditBox id="ebCatName" Bind="LicenseTypeCategory.CategoryName" Required="true" runat="server" />
<wx:NavigationBar id="nbCategory" runat="server">
	<wx:Button id="btnSave" PredefinedType="Save" Command="OnSaveCategory" runat="server" />
</wx:NavigationBar>
