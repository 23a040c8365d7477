<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="frmAddTransaction.aspx.cs" Inherits="PMS_frmAddTransaction" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Add Transaction</title>
</head>
<body>
    <form id="form1" runat="server">
        Portfolio <asp:DropDownList ID="ddlPortfolio" runat="server" DataTextField="sPortfolioName" DataValueField="nPortfolioId" />
        Scrip <asp:TextBox ID="txtScrip" runat="server" />
        <asp:DropDownList ID="ddlBuySell" runat="server">
            <asp:ListItem Value="B" Text="Buy" />
            <asp:ListItem Value="S" Text="Sell" />
        </asp:DropDownList>
        Quantity <asp:TextBox ID="txtQty" runat="server" />
        Price <asp:TextBox ID="txtPrice" runat="server" />
        <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
        <asp:Label ID="lblError" runat="server" />
    </form>
</body>
</html>
