<%@ Page Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseFeeSetupCalcIDPopup" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="CalcGrid" KeyColumn="intName" OnDelete="OnDeleteCalculation" runat="server">
	<wx:GridColumn id="dispName" runat="server" />
	<wx:GridColumn id="intName" runat="server" />
</wx:Grid>
<wx:NavigationBar id="PageNavBar" runat="server">
	<wx:Button id="button1" Command="OnNavSelect" runat="server" />
	<wx:Button id="button2" Command="CodeNewCalculation" runat="server" />
	<wx:Button id="button3" Command="EditCalculation" runat="server" />
</wx:NavigationBar>
