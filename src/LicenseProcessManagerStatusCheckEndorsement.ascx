<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid id="gCheckTypeEndorsement" Bind="ProcessStateStatusCheck.ProcessStateEndorsementStatusChecks" KeyColumn="gcKey" OnDelete="OnCheckTypeGridDelete" runat="server">
	<wx:GridColumn id="gcEndorsementTypeKey" Bind="EndorsementType.EndorsementTypeKey" runat="server" />
	<wx:GridColumn id="gcKey" Bind="ProcessStateEndorsementStatusCheckKey" runat="server" />
	<wx:GridColumn id="gcEndorsementType" Bind="EndorsementType.Code" runat="server" />
	<wx:GridColumn id="gcEndorsementStatus" Bind="EndorsementStatus" runat="server" />
</wx:Grid>
