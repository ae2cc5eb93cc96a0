<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:EditBox id="ebAccessGroupName" Bind="InspectionDetailType.AccessItem.AccessName" Required="true" runat="server" />
<wx:NavigationBar id="nbDetail" runat="server">
	<wx:Button id="btnSave" PredefinedType="Save" Command="OnSaveDetailAccessGroup" runat="server" />
</wx:NavigationBar>
