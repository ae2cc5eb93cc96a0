<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="gCheckTypeReview" Bind="ProcessStateStatusCheck.ProcessStateReviewStatusChecks" KeyColumn="gcKey" OnDelete="OnCheckTypeGridDelete" runat="server">
	<wx:GridColumn id="gcReviewTypeKey" Bind="ReviewType.ReviewTypeKey" runat="server" />
	<wx:GridColumn id="gcKey" Bind="ProcessStateReviewStatusCheckKey" runat="server" />
	<wx:GridColumn id="gcReviewType" Bind="ReviewType.Code" runat="server" />
	<wx:GridColumn id="gcReviewResult" Bind="ReviewResult.Code" runat="server" />
</wx:Grid>
