<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="frmHoldingSummary.aspx.cs" Inherits="PMS_frmHoldingSummary" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Holding Summary</title>
</head>
<body>
    <form id="form1" runat="server">
        <table id="tblDetails" runat="server">
            <tr>
                <td>
                    <asp:LinkButton ID="lnkAddTrans" runat="server" Text="Add Transaction" OnClick="lnkAddTran_Click" />
                    <asp:ImageButton ID="imgExcel" runat="server" AlternateText="Export to Excel" OnClick="imgbtnExcel_Click" />
                    <asp:Label ID="lblError" runat="server" />
                    <asp:Label ID="lblRemark" runat="server" />
                </td>
            </tr>
            <tr>
                <td>
                    <asp:GridView ID="gvDetails" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="4" ShowFooter="true"
                        OnPageIndexChanging="gvDetails_PageIndexChanging" OnRowDataBound="gvDetails_RowDataBound">
                        <Columns>
                            <asp:BoundField HeaderText="Portfolio" DataField="sPortfolioName" />
                            <asp:BoundField HeaderText="Scrip" DataField="sScripName" />
                            <asp:BoundField HeaderText="Qty" DataField="nQty" />
                            <asp:BoundField HeaderText="Price" DataField="nAvgPrice" DataFormatString="{0:0.00}" />
                            <asp:BoundField HeaderText="Cost" DataField="nTotalCost" DataFormatString="{0:0.00}" />
                            <asp:BoundField HeaderText="Mkt Price" DataField="nLTP" DataFormatString="{0:0.00}" />
                            <asp:BoundField HeaderText="Current Value" DataField="nCurrentCost" DataFormatString="{0:0.00}" />
                            <asp:BoundField HeaderText="Realised" DataField="nRealisedGainValue" />
                            <asp:BoundField HeaderText="Unrealised" DataField="nUnRealisedGainValue" />
                            <asp:BoundField HeaderText="Total Return" DataField="nTotalReturnValue" />
                        </Columns>
                    </asp:GridView>
                </td>
            </tr>
        </table>
        <table id="Table2" runat="server">
            <tr>
                <td id="tdRefresh" runat="server">
                    <asp:Button ID="btnRefresh" runat="server" Text="Refresh" OnClick="btnRefresh_Click" />
                </td>
            </tr>
        </table>
    </form>
</body>
</html>
