<%@ Control Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseStatusCodesGrid" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="gStatusCodes" Bind="LicenseType.StatusCodes" KeyColumn="gcCode" OnAdd="OnAddStatusCode" OnDelete="OnDeleteStatusCode" runat="server">
	<wx:GridColumn id="gcCode" Bind="StatusCode.Code" runat="server" />
	<wx:GridColumn id="gcDescription" Bind="StatusCode.Description" runat="server" />
</wx:Grid>
