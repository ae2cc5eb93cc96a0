<%@ Page Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseApplicationDetailsPopup" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="DetailTypeGrid" KeyColumn="LicenseDetailType.LicenseDetailTypeKey" runat="server">
	<wx:GridColumn id="LicenseDetailType.LicenseDetailTypeKey" runat="server" />
	<wx:GridColumn id="LicenseDetailType.Description" runat="server" />
	<wx:GridColumn id="LicenseDetailType.ClassName" runat="server" />
</wx:Grid>
<wx:NavigationBar id="PageNavBar" runat="server">
	<wx:Button id="NavBarSelectButton" Command="OnSelect" runat="server" />
</wx:NavigationBar>
