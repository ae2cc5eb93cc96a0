<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:EditBox id="ebDescription" Bind="ReviewDetailType.Description" Required="true" runat="server" />
<wx:EditBox id="ebReviewType" Bind="ReviewDetailType.ReviewType.Code" Required="true" runat="server" />
<wx:EditBox id="ebConditionFormula" Bind="ReviewDetailType.AddOnConditionFormula.HandlerDisplayName" runat="server" />
<wx:EditBox id="DetailPageEditBox" Bind="ReviewDetailType.ClassName" runat="server" />
<wx:NavigationBar id="nbDetail" runat="server">
	<wx:Button id="btnSave" PredefinedType="Save" Command="OnSaveDetailType" runat="server" />
	<wx:Button id="btnCancel" PredefinedType="Cancel" Command="OnRecordResultCancel" runat="server" />
	<wx:Button id="btnReviewType" Command="OnReviewTypePopup" runat="server" />
</wx:NavigationBar>
