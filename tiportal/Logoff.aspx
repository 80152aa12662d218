<%@ Page Language="C#" AutoEventWireup="true" CodeFile="Logoff.aspx.cs" Inherits="Logoff" %>
