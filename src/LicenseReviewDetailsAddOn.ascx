<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="gridReviewDetails" Bind="ReviewDetailTypes" KeyColumn="gridColumn1" OnAdd="OnCreateReviewDetailType" OnDelete="OnDeleteReviewDetailType" runat="server">
	<wx:GridColumn id="gridColumn1" Bind="ReviewDetailTypeKey" runat="server" />
	<wx:GridColumn id="gridColumn2" Bind="Description" runat="server" />
	<wx:GridColumn id="gridColumn3" Bind="ReviewType.Code" runat="server" />
	<wx:GridColumn id="gridColumn5" Bind="ReviewType.AddOnProcessState.Code" Visible="true" runat="server" />
	<wx:GridColumn id="gcCondition" Bind="AddOnConditionFormula.HandlerDisplayName" runat="server" />
</wx:Grid>
