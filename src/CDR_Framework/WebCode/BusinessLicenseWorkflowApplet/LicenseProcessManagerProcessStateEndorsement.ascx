<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:DropDownBox id="ddbEndorsementType" Bind="EndorsementType.Code" runat="server" />
<wx:CheckBox id="cbInitialEndorseProcessState" runat="server" />
<wx:CheckBox id="cbCompletedEndorseProcessState" runat="server" />
<wx:DropDownBox id="ddbDefaultStatus" Bind="LicenseProcessState.EndorsementStatus" runat="server" />
