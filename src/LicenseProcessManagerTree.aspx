<%@ Page Language="C#" Inherits="Welririx.CDR.BusinessLicense.LicenseProcessManagerTree" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:NavigationBar id="nbLicenseProcessManager" runat="server">
	<wx:Button id="btnOk" PredefinedType="Close" Command="OnValidate" runat="server" />
</wx:NavigationBar>
<wx:Tree id="trProcessManagerTree" OnExpand="LoadChildNodes" OnSelect="DisplayNodeGrid" runat="server">
	<wx:TreeNodeWeb id="treeNodeApplicationTypes" Text="License Types" runat="server">
		<wx:MenuCommand Text="Create Category" Handler="OnAddCategory" runat="server" />
		<wx:MenuCommand Text="Create License Type" Handler="OnCreateApplicationType" runat="server" />
	</wx:TreeNodeWeb>
	<wx:TreeNodeWeb id="treeNodeProcessStates" Text="Milestones" Loaded="true" runat="server" />
	<wx:TreeNodeWeb id="treeNodeFeeSchedules" Text="Fee Schedules" runat="server">
		<wx:MenuCommand id="mcCreateFeeGroup" Text="Create Fee Group" Handler="OnAddFeeGroup" runat="server" />
	</wx:TreeNodeWeb>
</wx:Tree>
<wx:UserControlContainer id="uccTypes" runat="server" />
