<%@ Page Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseEndorsementEdit" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:EditBox id="EndorsementTypeEditBox" Bind="EndorsementType.Code" Required="true" runat="server" />
<wx:EditBox id="ebDescription" Bind="EndorsementType.Description" runat="server" />
<wx:EditBox id="ebEffectiveDate" Bind="EndorsementType.EffectiveDate" runat="server" />
<wx:EditBox id="ebExpireDate" Bind="EndorsementType.ExpireDate" runat="server" />
<wx:DropDownBox id="ddbDefaultStatus" runat="server" />
<wx:EditBox id="ebAddOnMilestone" Bind="EndorsementType.AddOnProcessState.Code" runat="server" />
<wx:EditBox id="ebInitialProcessState" Bind="EndorsementType.InitialProcessState.Code" runat="server" />
<wx:EditBox id="ebFinalMilestone" Bind="EndorsementType.FinalProcessState.Code" runat="server" />
<wx:EditBox id="ebConditionFormula" Bind="EndorsementType.AddOnConditionFormula.HandlerDisplayName" runat="server" />
<wx:EditBox id="DetailPageEditBox" Bind="EndorsementType.DetailPageName" runat="server" />
<wx:Grid id="gdMilestone" Bind="EndorsementType.ProcessStates" KeyColumn="gcKey" runat="server">
	<wx:GridColumn id="gcKey" Bind="ProcessState.ProcessStateKey" runat="server" />
	<wx:GridColumn id="gcCode" Bind="ProcessState.Code" runat="server" />
	<wx:GridColumn id="gcDescription" Bind="ProcessState.Description" runat="server" />
</wx:Grid>
<wx:NavigationBar id="nbDetail" runat="server">
	<wx:Button id="btnSave" PredefinedType="Save" Command="OnSaveEndorsementType" runat="server" />
	<wx:Button id="btnCancel" PredefinedType="Cancel" Command="OnCloseEndorsementType" runat="server" />
</wx:NavigationBar>
