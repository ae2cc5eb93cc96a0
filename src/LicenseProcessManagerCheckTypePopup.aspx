<%@ Page Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseProcessManagerCheckTypePopup" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="gCheckTypes" KeyColumn="gcCheckTypeId" runat="server">
	<wx:GridColumn id="gcCheckTypeId" runat="server" />
	<wx:GridColumn id="gcCheckType" runat="server" />
	<wx:GridColumn id="gcTableName" runat="server" />
</wx:Grid>
<wx:NavigationBar id="nbCheckType" runat="server">
	<wx:Button id="btnSelect" Command="OnCheckTypeSelect" runat="server" />
</wx:NavigationBar>
