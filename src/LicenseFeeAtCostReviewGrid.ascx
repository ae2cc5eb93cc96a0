<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="gridFeeTypeReview" Bind="FeeType.ReviewTypes" KeyColumn="gcReviewTypeKey" OnAdd="OnFeeReviewTypePopup" runat="server">
	<wx:GridColumn id="gcReviewTypeKey" Bind="ReviewType.ReviewTypeKey" runat="server" />
	<wx:GridColumn id="gcReviewType" Bind="ReviewType.Code" runat="server" />
</wx:Grid>
