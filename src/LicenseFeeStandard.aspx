<%@ Page Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseFeeStandard" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:EditBox id="ebFeeCode" Bind="FeeType.FeeLibraryType.FeeCode" Required="true" runat="server" />
<wx:EditBox id="ebFeeDescription" Bind="FeeType.FeeLibraryType.FeeDescription" runat="server" />
<wx:EditBox id="ebFeeGroup" Bind="FeeType.FeeGroup.Code" runat="server">
	<wx:Button id="btnFeeGroup" Command="OnFeeGroupPopup" runat="server" />
</wx:EditBox>
<wx:EditBox id="ebProcessState" Bind="FeeType.AddOnProcessState.Code" runat="server" />
<wx:EditBox id="ebConditionFormula" Bind="FeeType.AddOnConditionFormula.HandlerDisplayName" runat="server" />
<wx:EditBox id="ebEffectiveDate" Bind="FeeType.EffectiveDate" runat="server" />
<wx:EditBox id="ebExpireDate" Bind="FeeType.ExpireDate" runat="server" />
<wx:EditBox id="ebPenaltyAssessmentCode" Visible="false" runat="server" />
<wx:CheckBox id="cbDelinquencyExempt" Visible="false" runat="server" />
<wx:DropDownBox id="ddbFeeQty" runat="server">
	<wx:DropDownItem Text="Decimal" Value="QtyDecimalValue" runat="server" />
	<wx:DropDownItem Text="Formula" Value="QtyCalculationID" runat="server" />
</wx:DropDownBox>
<wx:UserControlContainer id="uccQtySwap" runat="server" />
<wx:DropDownBox id="ddbFeeValue" runat="server">
	<wx:DropDownItem Text="Decimal" Value="ValDecimalValue" runat="server" />
	<wx:DropDownItem Text="Formula" Value="ValCalculationID" runat="server" />
</wx:DropDownBox>
<wx:UserControlContainer id="uccValueSwap" runat="server" />
<wx:NavigationBar id="Navigationbar1" runat="server">
	<wx:Button id="btn1" PredefinedType="Save" Command="OnSaveFeeType" runat="server" />
</wx:NavigationBar>
