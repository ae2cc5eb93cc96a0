<%@ Control Language="C#" Inherits="System.Web.UI.UserControl" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:EditBox id="ebInspectionQtyCalcID" Bind="FeeType.QuantityFormula.HandlerDisplayName" runat="server" />
