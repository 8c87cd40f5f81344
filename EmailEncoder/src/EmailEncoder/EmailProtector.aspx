<%@ Page Language="C#" AutoEventWireup="true" Inherits="EmailEncoder.EmailEncoder.EmailProtector" EnableEventValidation="false" %>
<%@ Register TagPrefix="ee" Namespace="EmailEncoder.EmailEncoder" Assembly="EmailEncoder" %>
<asp:Literal ID="doctypeLiteral" runat="server" />
<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <title>Protected Content</title>
    <link rel="stylesheet" href="Styles/eeStyle.css" type="text/css" />
</head>
<body>
    <ee:StrictForm id="form1" runat="server">
        <asp:Literal ID="viewState" runat="server" />
        <div id="eeDialogContent">
            <div class="ee-headline">
                <asp:Literal ID="HeadlineLiteral" runat="server" />
                <asp:Button ID="eeCloseButton" runat="server" Text="X" CssClass="ee-close" title="Close" OnClick="GoBack" OnClientClick="if (window.smwee) { smwee.hideEEDialog(); return false; }" />
            </div>
            <div id="formContent" runat="server"></div>
        </div>
    </ee:StrictForm>
</body>
</html>
