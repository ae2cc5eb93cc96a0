<%@ Control Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseProcessManagerCheckTypeGridEmpty" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:EditBox id="ebEmpty" Enabled="false" runat="server" />
