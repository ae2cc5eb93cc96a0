<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:SearchGridLayout id="cvDiv" Moniker="Welririx.CDR.BusinessLicense.EndorsementType" runat="server" />
<wx:EditBox id="ebEndorsementType" Bind="EndorsementType.Code" runat="server" />
<wx:EditBox id="ebDescript" Bind="EndorsementType.Description" runat="server" />
<wx:CheckBox id="ckEffectiveOnly" Value="true" runat="server" />
<wx:Grid id="gdSearch" KeyColumn="gcKey" runat="server">
	<wx:GridColumn id="gcKey" Bind="EndorsementType.EndorsementTypeKey" runat="server" />
	<wx:GridColumn id="ENDRTYPE" Bind="EndorsementType.Code" runat="server" />
	<wx:GridColumn id="EndorsementType.Code" Bind="EndorsementType.Code" runat="server" />
	<wx:GridColumn id="gcDescription" Bind="EndorsementType.Description" runat="server" />
</wx:Grid>
