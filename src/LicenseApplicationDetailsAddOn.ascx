<%@ Control Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseApplicationDetailsAddOn" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="gridApplicationDetails" Bind="LicenseDetailTypes" KeyColumn="gridColumn1" OnAdd="OnCreateApplicationDetailType" OnDelete="OnDeleteApplicationDetailType" runat="server">
	<wx:GridColumn id="gridColumn1" Bind="LicenseDetailTypeKey" runat="server" />
	<wx:GridColumn id="gridColumn2" Bind="Description" runat="server" />
	<wx:GridColumn id="gridColumn5" Bind="AddOnProcessState.Code" Visible="true" runat="server" />
	<wx:GridColumn id="gcCondition" Bind="AddOnConditionFormula.HandlerDisplayName" runat="server" />
	<wx:GridColumn id="gridColumn3" Bind="ClassName" runat="server" />
</wx:Grid>
