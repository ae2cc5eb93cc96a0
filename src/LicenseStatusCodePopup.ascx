<%@ Control Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseStatusCodePopup" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:SearchGridLayout id="SearchGridLayout1" Moniker="Welririx.CDR.BusinessLicense.StatusCodeLink" runat="server" />
<wx:EditBox id="ebCode" Bind="StatusCodeLink.StatusCode.Code" runat="server" />
<wx:EditBox id="ebDesc" Bind="StatusCodeLink.StatusCode.Description" runat="server" />
<wx:CheckBox id="cbEffectiveOnly" Value="true" runat="server" />
<wx:Grid id="gdSearch" KeyColumn="gcCode" runat="server">
	<wx:GridColumn id="gcCode" Bind="StatusCodeLink.StatusCode.Code" runat="server" />
	<wx:GridColumn id="gcDescription" Bind="StatusCodeLink.StatusCode.Description" runat="server" />
</wx:Grid>
