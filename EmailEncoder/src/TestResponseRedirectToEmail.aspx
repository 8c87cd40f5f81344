<%@ Page Language="C#" AutoEventWireup="true" Inherits="EmailEncoder.TestResponseRedirectToEmail" %>
<!DOCTYPE html PUBLIC "-//W3C//DTD XHTML 1.0 Strict//EN" "http://www.w3.org/TR/xhtml1/DTD/xhtml1-strict.dtd">
<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <title>Redirect to an e-mail address</title>
</head>
<body>
    <form id="form1" runat="server">
        <p>Add ?redirectTo=address to be redirected to mailto:address.</p>
    </form>
</body>
</html>
