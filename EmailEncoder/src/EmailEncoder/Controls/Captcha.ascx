<%@ Control Language="C#" AutoEventWireup="true" Inherits="EmailEncoder.EmailEncoder.Controls.Captcha" %>
<%@ Register TagPrefix="recaptcha" Namespace="Recaptcha" Assembly="Recaptcha" %>
<div class="ee-instruction"><asp:Literal ID="InstructionLiteral" runat="server" /></div>
<recaptcha:RecaptchaControl ID="CaptchaControl" runat="server" />
