<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:DropDownBox id="ddbEndorsementType" Bind="EndorsementType.Code" runat="server" />
<wx:CheckBox id="cbInitialEndorseProcessState" runat="server" />
<wx:CheckBox id="cbCompletedEndorseProcessState" runat="server" />
<wx:Grid id="gridEndorsementProcessState" Bind="LicenseProcessState.Endorsements" KeyColumn="gcEndorsementProcessStateKey" OnAdd="OnAddEndorsementTypeProcessState" OnUpdate="OnUpdateEndorsementTypeProcessState" OnDelete="OnDeleteEndorsementTypeProcessState" runat="server">
	<wx:GridColumn id="gcEndorsementProcessStateKey" Bind="EndorsementProcessStateKey" runat="server" />
	<wx:GridColumn id="gcEndorsementKey" Bind="EndorsementType.EndorsementTypeKey" runat="server" />
	<wx:GridColumn id="gcEndorsementType" Bind="EndorsementType.Code" runat="server" />
	<wx:GridColumn id="gcDescription" Bind="EndorsementType.Description" runat="server" />
	<wx:GridColumn id="gcEffective" Bind="EndorsementType.EffectiveDate" runat="server" />
	<wx:GridColumn id="gcExpire" Bind="EndorsementType.ExpireDate" runat="server" />
	<wx:GridColumn id="gcInitialMilestone" Bind="EndorsementType.InitialProcessState.Code" runat="server" />
	<wx:GridColumn id="gcFinalMilestone" Bind="EndorsementType.FinalProcessState.Code" runat="server" />
</wx:Grid>
