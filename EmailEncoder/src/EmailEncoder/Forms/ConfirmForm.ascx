<%@ Control Language="C#" AutoEventWireup="true" Inherits="EmailEncoder.EmailEncoder.Forms.ConfirmForm" %>
<%@ Register TagPrefix="ee" Namespace="EmailEncoder.EmailEncoder" Assembly="EmailEncoder" %>
<div class="ee-background"><asp:Literal ID="BackgroundLiteral" runat="server" /></div>
<div class="ee-instruction"><asp:Literal ID="InstructionLiteral" runat="server" /></div>
<div id="eeControlDiv" runat="server"></div>
<div class="ee-choice">
    <ee:StrictImageButton ID="FirstChoiceButton" runat="server" CssClass="ee-image-button" OnCommand="ValidatePostBack" />
    <ee:StrictImageButton ID="SecondChoiceButton" runat="server" CssClass="ee-image-button" OnCommand="ValidatePostBack" />
</div>
<div id="eeButtonDiv"></div>
<div class="ee-buttons">
    <asp:Button ID="CloseButton" runat="server" Text="Close" CommandArgument="Close" CssClass="ee-button" OnCommand="ValidatePostBack" />
    <asp:Button ID="BackButton" runat="server" Text="Back" CssClass="ee-button" OnClick="GoBack" />
</div>
<div id="eeScriptDiv" runat="server"></div>
