<%@ Control Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseBlankMsg" %>
