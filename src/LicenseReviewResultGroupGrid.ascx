<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:EditBox id="ebReviewResult" runat="server" />
<wx:Button id="btnReviewResPopup" Command="OnReviewResPopup" runat="server" />
<wx:Grid id="grReviewResultGroupLink" Bind="ReviewResultGroupLinkCollection" KeyColumn="gcReviewResult" OnDelete="OnDeleteReviewResultGroupLink" runat="server">
	<wx:GridColumn id="gcReviewResult" Bind="ReviewResult.Code" runat="server" />
	<wx:GridColumn id="gcDescription" Bind="ReviewResult.Description" runat="server" />
</wx:Grid>
