<%@ Control Language="C#" AutoEventWireup="true" Inherits="EmailEncoder.EmailEncoder.Forms.MailForm" %>
<div class="ee-background"><asp:Literal ID="BackgroundLiteral" runat="server" /></div>
<div class="ee-instruction"><asp:Literal ID="InstructionsLiteral" runat="server" /></div>
<div id="mailFormInfoDiv" runat="server"></div>
<div id="mailFormDiv" runat="server" class="ee-mailform">
    <label for="<%= SubjectTextBox.ClientID %>"><asp:Literal runat="server" Text="<%$ Resources:EmailEncoder, Forms_MailForm_SubjectLabel %>" /></label><br />
    <asp:TextBox ID="SubjectTextBox" runat="server" Columns="40" /><br />
    <label for="<%= MessageTextBox.ClientID %>"><asp:Literal runat="server" Text="<%$ Resources:EmailEncoder, Forms_MailForm_MessageLabel %>" /></label><br />
    <textarea id="MessageTextBox" runat="server" cols="40" rows="6"></textarea><br />
    <label for="<%= SenderEmailTextBox.ClientID %>"><asp:Literal runat="server" Text="<%$ Resources:EmailEncoder, Forms_MailForm_SenderLabel %>" /></label><br />
    <asp:TextBox ID="SenderEmailTextBox" runat="server" Columns="40" />
</div>
<div id="eeControlDiv" runat="server"></div>
<div id="eeButtonDiv"></div>
<div class="ee-buttons">
    <asp:Button ID="SendButton" runat="server" Text="<%$ Resources:EmailEncoder, Forms_Buttons_Send %>" CssClass="ee-button" />
    <asp:Button ID="BackButton" runat="server" Text="<%$ Resources:EmailEncoder, Forms_Buttons_Back %>" CssClass="ee-button" OnClick="GoBack" />
</div>
<div id="eeScriptDiv" runat="server"></div>
