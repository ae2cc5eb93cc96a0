<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:DropDownBox id="rbaLicenseDetail1" runat="server">
	<wx:DropDownItem id="rb1" Text="Create a page" Value="1" runat="server" />
	<wx:DropDownItem id="rb2" Text="Edit the page" Value="2" runat="server" />
	<wx:DropDownItem id="rb3" Text="Select an existing page" Value="3" runat="server" />
	<wx:DropDownItem id="rb4" Text="Remove the page" Value="4" runat="server" />
</wx:DropDownBox>
<wx:NavigationBar id="nbWizard" runat="server">
	<wx:Button id="btnNext" Command="OnNext" runat="server" />
</wx:NavigationBar>
