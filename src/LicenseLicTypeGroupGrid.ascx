<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="grLicTypeGroupLink" Bind="LicTypeGroupLinkCollection" KeyColumn="gcKey" OnDelete="OnDeleteLicTypeGroupLink" runat="server">
	<wx:GridColumn id="gcKey" Bind="LicenseType.LicenseTypeKey" runat="server" />
	<wx:GridColumn id="gcLicType" Bind="LicenseType.LicenseType" runat="server" />
</wx:Grid>
