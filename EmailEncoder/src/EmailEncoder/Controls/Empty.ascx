<%@ Control Language="C#" AutoEventWireup="true" Inherits="EmailEncoder.EmailEncoder.Controls.Empty" %>
