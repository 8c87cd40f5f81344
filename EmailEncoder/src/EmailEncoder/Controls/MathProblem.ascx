<%@ Control Language="C#" AutoEventWireup="true" Inherits="EmailEncoder.EmailEncoder.Controls.MathProblem" %>
<div class="ee-instruction"><asp:Literal ID="InstructionLiteral" runat="server" /></div>
<div class="ee-math">
    <asp:Literal ID="MathLiteral" runat="server" /> =
    <asp:TextBox ID="MathTextBox" runat="server" Columns="4" autocomplete="off" />
</div>
