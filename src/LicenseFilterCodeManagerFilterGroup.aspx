<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:EditBox id="ebGroupName" Bind="FilterGroup.Name" Required="true" runat="server" />
<wx:CheckBox id="cbShowAllCode" Bind="FilterGroup.ShowAllCode" runat="server" />
<wx:NavigationBar id="nbFilterGroup" runat="server">
	<wx:Button id="btnSave" PredefinedType="Save" Command="OnCreateGroupSave" runat="server" />
</wx:NavigationBar>
