<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:EditBox id="ebCode" runat="server" />
<wx:Grid id="gAllCheckTypes" runat="server" />
<wx:NavigationBar id="nbAllCheckTypes" runat="server">
	<wx:Button id="btnSearch" Command="OnCheckTypeSearch" runat="server" />
	<wx:Button id="btnClear" Command="OnClearSearchCriteria" runat="server" />
	<wx:Button id="btnSelect" Command="OnCheckTypeSelect" runat="server" />
	<wx:Button id="btnClose" Command="OnCheckTypeClose" runat="server" />
</wx:NavigationBar>
