<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:DropDownBox id="rbaLicenseDetail1" runat="server">
	<wx:DropDownItem id="rbCreate" Text="Create a new page" Value="1" runat="server" />
	<wx:DropDownItem id="rbEdit" Text="Edit the page" Value="2" runat="server" />
	<wx:DropDownItem id="rbSelect" Text="Select an existing page" Value="3" runat="server" />
	<wx:DropDownItem id="rbSave" Text="Save the page" Value="4" runat="server" />
</wx:DropDownBox>
<wx:NavigationBar id="nbLicenseDetail1" runat="server">
	<wx:Button id="btnNext" Command="OnNext" runat="server" />
</wx:NavigationBar>
