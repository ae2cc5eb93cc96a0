<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:SearchGridLayout id="cvDiv" Moniker="Welririx.CDR.BusinessLicense.ConditionType" runat="server" />
<wx:EditBox id="ebCode" Bind="ConditionType.Code" runat="server" />
<wx:Grid id="gdSearch" KeyColumn="ConditionType.ConditionTypeKey" runat="server">
	<wx:GridColumn id="ConditionType.ConditionTypeKey" Bind="ConditionType.ConditionTypeKey" runat="server" />
	<wx:GridColumn id="ConditionType.Code" Bind="ConditionType.Code" runat="server" />
	<wx:GridColumn id="ConditionType.Description" Bind="ConditionType.Description" runat="server" />
</wx:Grid>
