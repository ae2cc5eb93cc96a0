<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:NavigationBar id="nbFilterSetup" runat="server">
	<wx:Button id="btnClose" PredefinedType="Close" Command="OnFilterSetupClosed" runat="server" />
</wx:NavigationBar>
<wx:Tree id="trFilterGroupTree" OnExpand="MakeTree" OnSelect="LoadGrid" runat="server" />
<wx:UserControlContainer id="uccFilterCodeType" runat="server" />
