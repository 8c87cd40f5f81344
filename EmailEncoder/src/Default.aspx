<%@ Page Language="C#" AutoEventWireup="true" Inherits="EmailEncoder.Default" %>
<%@ Register TagPrefix="ee" Namespace="EmailEncoder.EmailEncoder" Assembly="EmailEncoder" %>
<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Strict//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <title>EmailEncoder test page</title>
</head>
<body>
    <ee:StrictForm id="form1" runat="server">
        <h1>EmailEncoder test page</h1>
        <p>Write to info@example.com, or to sales.team@example.org for offers.</p>
        <p><a href="mailto:support@example.com">Mail support</a> |
           <a href="mailto:office@example.net?subject=Hello">office@example.net</a> |
           <a href='mailto:jobs@example.com'>Jobs</a></p>
        <p><a href="callto://echo123">Call us on Skype</a> or dial callto://echo456 </p>
        <p><asp:Button ID="submit" runat="server" Text="Post back" OnClick="submit_click" /></p>
    </ee:StrictForm>
</body>
</html>
