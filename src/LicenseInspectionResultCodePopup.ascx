<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:SearchGridLayout id="SearchGridLayout1" Moniker="Welririx.CDR.BusinessLicense.InspectionResult" runat="server" />
<wx:EditBox id="ebCode" Bind="InspectionResult.Code" runat="server" />
<wx:EditBox id="ebDesc" Bind="InspectionResult.Description" runat="server" />
<wx:Grid id="gdSearch" KeyColumn="gcCode" runat="server">
	<wx:GridColumn id="gcCode" Bind="InspectionResult.Code" runat="server" />
	<wx:GridColumn id="gcDescription" Bind="InspectionResult.Description" runat="server" />
</wx:Grid>
