<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="grLicenseCategoryGroupLink" Bind="LicenseCategoryGroupLinkCollection" KeyColumn="gcLicenseCategory" OnDelete="OnDeleteLicenseCategoryGroupLink" runat="server">
	<wx:GridColumn id="gcLicenseCategory" Bind="LicenseCategory.Code" runat="server" />
	<wx:GridColumn id="gcDescription" Bind="LicenseCategory.Description" runat="server" />
</wx:Grid>
