<%@ Control Language="C#" AutoEventWireup="true" Inherits="EmailEncoder.EmailEncoder.Forms.EmptyForm" %>
<div class="ee-background"><asp:Literal ID="BackgroundLiteral" runat="server" /></div>
<div id="infoDiv" runat="server"></div>
<div id="eeControlDiv" runat="server"></div>
<div id="eeButtonDiv"></div>
<div class="ee-buttons">
    <asp:Button ID="OkButton" runat="server" Text="Continue" CssClass="ee-button" />
    <asp:Button ID="CloseButton" runat="server" Text="Close" CssClass="ee-button" OnClick="GoBack" />
    <asp:Button ID="BackButton" runat="server" Text="Back" CssClass="ee-button" OnClick="GoBack" />
</div>
<div id="eeScriptDiv" runat="server"></div>
