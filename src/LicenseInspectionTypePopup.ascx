<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:SearchGridLayout id="cvDiv" Moniker="Welririx.CDR.BusinessLicense.InspectionType" runat="server" />
<wx:EditBox id="ebCode" Bind="InspectionType.Code" runat="server" />
<wx:Grid id="gdSearch" KeyColumn="InspectionType.InspectionTypeKey" runat="server">
	<wx:GridColumn id="InspectionType.InspectionTypeKey" Bind="InspectionType.InspectionTypeKey" runat="server" />
	<wx:GridColumn id="InspectionType.Code" Bind="InspectionType.Code" runat="server" />
	<wx:GridColumn id="InspectionType.Description" Bind="InspectionType.Description" runat="server" />
</wx:Grid>
