<%@ Page Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseTypeData" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:EditBox id="ebApplicationType" Bind="LicenseType.LicenseType" Required="true" runat="server" />
<wx:EditBox id="ebDescription" Bind="LicenseType.Description" runat="server" />
<wx:EditBox id="ebCategory" Bind="LicenseType.LicenseTypeCategory.CategoryName" Visible="false" runat="server" />
<wx:EditBox id="ebEffectiveDate" Bind="LicenseType.EffectiveDate" runat="server" />
<wx:EditBox id="ebExpireDate" Bind="LicenseType.ExpireDate" runat="server" />
<wx:EditBox id="ebExpireDateFormula" Bind="LicenseType.ExpirationDateFormula.HandlerDisplayName" runat="server" />
<wx:EditBox id="ebNextRenewalDateFormula" Bind="LicenseType.NextRenewalDateFormula.HandlerDisplayName" runat="server" />
<wx:EditBox id="ebBillType" Bind="BillType.Name" Visible="false" runat="server">
	<wx:Button id="btnBillType" Command="OnBillTypePopup" runat="server" />
</wx:EditBox>
<wx:DropDownBox id="ddbRespAccountHolder" runat="server" />
<wx:NavigationBar id="nbCreateLicenseApplType" runat="server">
	<wx:Button id="btnSave" PredefinedType="Save" Command="OnSaveApplicationType" runat="server" />
	<wx:Button id="btnCategory" Command="OnCategoryPopup" runat="server" />
	<wx:Button id="btnExpireDateFormula" Command="OnExpireDateFormulaPopup" runat="server" />
	<wx:Button id="btnNextRenewalDateFormula" Command="OnNextRenewalDateFormulaPopup" runat="server" />
</wx:NavigationBar>
