<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:EditBox id="ebDescription" Bind="InspectionDetailType.Description" Required="true" runat="server" />
<wx:EditBox id="ebInspectionType" Bind="InspectionDetailType.InspectionType.Code" Required="true" runat="server" />
<wx:EditBox id="ebConditionFormula" Bind="InspectionDetailType.AddOnConditionFormula.HandlerDisplayName" runat="server" />
<wx:EditBox id="DetailPageEditBox" Bind="InspectionDetailType.ClassName" runat="server" />
<wx:NavigationBar id="nbDetail" runat="server">
	<wx:Button id="btnSave" PredefinedType="Save" Command="OnSaveDetailType" runat="server" />
	<wx:Button id="btnCancel" PredefinedType="Cancel" Command="OnRecordResultCancel" runat="server" />
	<wx:Button id="btnInspectionType" Command="OnInspectionTypePopup" runat="server" />
	<wx:Button id="btnConditionFormula" Command="OnDetailConditionFormulaPopup" runat="server" />
	<wx:Button id="btnPage" Command="OnPage" runat="server" />
</wx:NavigationBar>
