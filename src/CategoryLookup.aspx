<%@ Page Language="C#" Inherits="Welririx.CDR.BusinessLicense.CategoryLookup" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Tree id="trCategoryTree" OnExpand="LoadChildNodes" runat="server">
	<wx:TreeNodeWeb id="Root" Text="Categories" runat="server" />
</wx:Tree>
<wx:NavigationBar id="nbNavigationBar" runat="server">
	<wx:Button id="btnSelect" Command="OnSelect" runat="server" />
	<wx:Button id="btnClose" PredefinedType="Close" Command="OnCloseChildWin" runat="server" />
</wx:NavigationBar>
