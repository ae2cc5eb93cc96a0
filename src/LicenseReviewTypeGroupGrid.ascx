<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Button id="btnReviewTypePopup" Command="OnReviewTypePopup" runat="server" />
<wx:Grid id="grReviewTypeGroupLink" Bind="ReviewTypeGroupLinkCollection" KeyColumn="gcKey" OnDelete="OnDeleteReviewTypeGroupLink" runat="server">
	<wx:GridColumn id="gcKey" Bind="ReviewType.ReviewTypeKey" runat="server" />
	<wx:GridColumn id="gcReviewType" Bind="ReviewType.Code" runat="server" />
</wx:Grid>
