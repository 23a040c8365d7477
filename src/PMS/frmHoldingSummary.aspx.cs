/*
 * Shows the signed-in user's holdings summary in a grid, with per-row realised, unrealised and
 * total-return figures and a footer of totals, and can export the grid as an Excel attachment. On
 * the first request, RetriveDetails loads the user's portfolio into session. It then sends the
 * scrips from the portfolio's second table as XML to a scrip-details procedure, bulk-copies the
 * returned last traded prices into a dump table, runs an update procedure and binds the summary.
 * Paging and export rebind only the summary. gvDetails_RowDataBound formats each row and computes
 * the footer from dsHoldingDetails, which GetHoldingSummary fills before binding.
 */
#region NameSpaces
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using FT;
using FT.BaseUtility;
using common;
using System.Web.SessionState;
using FT.TradingBL;
using FT.BaseManager;
using FT.ClientManagement;
using FT.OrderManagement;
using FT.TradingTypes;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using System.Xml;
using System.Data.SqlClient;
#endregion
public partial class PMS_frmHoldingSummary : FT.PMS.BasePage, IRequiresSessionState
{
    #region PageMembers
    /// <summary>
    /// The positions of the grid's columns, used by the export and the row binding.
    /// </summary>
    public const int nPortfolioColIndex = 0;
    public const int nScripColIndex = 1;
    public const int nQtyColIndex = 2;
    public const int nPriceColIndex = 3;
    public const int nCostColIndex = 4;
    public const int nMktPriceColIndex = 5;
    public const int nCurrValueColIndex = 6;
    public const int nRealisedValueColIndex = 7;
    public const int nUnRealisedValueColIndex = 8;
    public const int nTotalReturnColIndex = 9;
    /// <summary>
    /// Filled by GetHoldingSummary on each bind. The footer totals read its first table, so it must
    /// be set before DataBind raises the row events.
    /// </summary>
    DataSet dsHoldingDetails;
    /// <summary>
    /// True only during an export. A new page object serves each request, so it starts false, and
    /// GetHoldingSummary turns the footer off while it is set.
    /// </summary>
    bool bExcel;
    
    #endregion
    #region PageEvents
    protected void Page_Load(object sender, EventArgs e)
    {

        // Postbacks skip this load, so prices are refreshed only on the first visit or through the
        // refresh button.
        if (!Page.IsPostBack)
        {
            lblRemark.Visible = false;
            imgExcel.ImageUrl = IMAGESFolder + "excel.gif";
            RetriveDetails();
        }
    }

    #endregion
    #region Controls Events

    protected void lnkAddTran_Click(object sender, EventArgs e)
    {
        Response.Redirect("frmAddTransaction.aspx", false);
    }

    protected void gvDetails_PageIndexChanging(object sender, System.Web.UI.WebControls.GridViewPageEventArgs e)
    {
        try
        {
            gvDetails.PageIndex = e.NewPageIndex;
            // Only the summary procedure runs again here. The price refresh steps of
            // RetriveDetails are not repeated when the user changes page.
            GetHoldingSummary(SessionManager.GetLoggedinUser);
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("PMS/frmHoldingSummary.aspx", "gvDetails_PageIndexChanging", ex.ToString(), "PMS");
        }
    }

    protected void imgbtnExcel_Click(object sender, System.Web.UI.ImageClickEventArgs e)
    {
        try
        {
            // Set before rebinding so that the footer is turned off and all rows are bound on one
            // page for the rendered output.
            bExcel = true;
            gvDetails.AllowPaging = false;
            GetHoldingSummary(SessionManager.GetLoggedinUser);
            string attachment = "HoldingsSummary" + DateTime.Now.ToString("ddMMMyyyy") + ".xls";
            // The dec2 class attached to cells below makes Excel show a number with two decimals,
            // and the text class makes it read a cell as text.
            string style = @"<style> .text { mso-number-format:\@; }; .dec2{ mso-number-format:0\.00; } </style>";
            Response.ClearContent();
            Response.AddHeader("content-disposition", "attachment; filename=" + attachment);
            Response.ContentType = "application/excel";
            System.IO.StringWriter stw = new System.IO.StringWriter();
            HtmlTextWriter htextw = new HtmlTextWriter(stw);

            // Cells 3 to 9 are the price, cost, market price, current value, realised, unrealised
            // and total return columns given by the index constants, so a change in column order
            // must be made here as well.
            foreach (GridViewRow gr in gvDetails.Rows)
            {
                gr.Cells[3].Attributes.Add("class", "dec2");
                gr.Cells[4].Attributes.Add("class", "dec2");
                gr.Cells[5].Attributes.Add("class", "dec2");
                gr.Cells[6].Attributes.Add("class", "dec2");
                gr.Cells[7].Attributes.Add("class", "dec2");
                gr.Cells[8].Attributes.Add("class", "dec2");
                gr.Cells[9].Attributes.Add("class", "dec2");
            }

            // A user with no holdings gets no footer row, and an export with no rows.
            GridViewRow gr1 = gvDetails.FooterRow;
            for (int i = 3; gr1 != null && i <= 9; i++)
            {
                gr1.Cells[3].Attributes.Add("class", "dec2");
                gr1.Cells[4].Attributes.Add("class", "dec2");
                gr1.Cells[5].Attributes.Add("class", "dec2");
                gr1.Cells[6].Attributes.Add("class", "dec2");
                gr1.Cells[7].Attributes.Add("class", "dec2");
                gr1.Cells[8].Attributes.Add("class", "dec2");
                gr1.Cells[9].Attributes.Add("class", "dec2");
            }

            // Hiding the portfolio and total return columns drops them from the rendered file. On
            // screen those columns are hidden by CSS in gvDetails_RowDataBound instead.
            gvDetails.Columns[nPortfolioColIndex].Visible = false;
            gvDetails.Columns[nTotalReturnColIndex].Visible = false;
            // The rendering goes through VerifyRenderingInServerForm, which is overridden empty so
            // that rendering the grid on its own does not throw.
            gvDetails.RenderControl(htextw);
            gvDetails.ShowFooter = false;
            stw.WriteLine("<br/><br/><br/>");
            Response.Write(style);
            Response.Write(stw.ToString());
            // Paging, the hidden columns and the flag are put back before the response ends, so
            // the grid settings are restored after the export.
            gvDetails.AllowPaging = true;
            gvDetails.Columns[nPortfolioColIndex].Visible = true;
            gvDetails.Columns[nTotalReturnColIndex].Visible = true;
            bExcel = false;
            Response.End();
        }
        catch (Exception ex)
        {

            LogWriter.WriteLog("PMS/frmHoldingSummary.aspx", "imgbtnExcel_Click", ex.ToString(), "PMS");
        }

    }
    #endregion

    /// <summary>
    /// Left empty so that the base check, which throws when a control renders outside a server
    /// form, lets imgbtnExcel_Click render the grid by itself.
    /// </summary>
    public override void VerifyRenderingInServerForm(Control control)
    {

    }
    #region Private Methods

    protected void RetriveDetails()
    {
        try
        {
            User objUser = SessionManager.GetLoggedinUser;
            // Stores the portfolio data set in session under PortfolioDetails, and the check below
            // reads it back from there.
            FillPortfolioDetails(objUser);

            // Scrip details come from the database named by OFConString, while the portfolio, the
            // prices dump and the summary all use PMSConString.
            Database objOFDB = DatabaseFactory.CreateDatabase(objUser.UserInfo.OFConString);

            if (Session["PortfolioDetails"] != null)
            {
                DataSet dsTemp = (DataSet)Session["PortfolioDetails"];
                DataSet dsScripDetails = new DataSet();

                // The second table lists the scrips held, with nMarketSegmentId and nToken
                // columns. With fewer tables the price steps are skipped and only the summary is
                // bound.
                if (dsTemp.Tables.Count > 1)
                {
                    DataTable dtScrip = dsTemp.Tables[1];
                    string sScripXml = CreateScripXml(dtScrip);
                    dsScripDetails = objOFDB.ExecuteDataSet("stp_PMSGetScripDetails", new object[] { sScripXml });

                    //Insert Last Traded Rate into table
                    BulkCopy(objUser, dsScripDetails.Tables[0], "tbl_PMSDumpMasterScrip");

                    // Runs after the bulk copy and takes no arguments, so it works only from what
                    // tbl_PMSDumpMasterScrip holds at that point.
                    UpdateScripDetails(objUser);
                }
            }

            // Runs even when the price steps are skipped. An exception from here or from the
            // helpers above is logged and not shown to the user.
            GetHoldingSummary(objUser);
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("PMS/frmHoldingSummary.aspx", "RetriveDetails", ex.ToString(), "PMS");
        }
    }

    protected void BulkCopy(User objUser, DataTable dtTransDetails, string strTableName)
    {
        try
        {
            // An empty table writes nothing and opens no connection.
            if (dtTransDetails.Rows.Count > 0)
            {
                using (SqlBulkCopy bulkcopy = new SqlBulkCopy(objUser.UserInfo.PMSConString))
                {
                    bulkcopy.DestinationTableName = strTableName;
                    bulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("nMarketSegmentId", "nMarketSegmentId"));
                    bulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("nToken", "nToken"));
                    // Only three columns are copied. The source's nLastTradedPrice goes to the
                    // table's nLTP column, and any other source columns are ignored.
                    bulkcopy.ColumnMappings.Add(new SqlBulkCopyColumnMapping("nLastTradedPrice", "nLTP"));
                    bulkcopy.WriteToServer(dtTransDetails);
                    bulkcopy.Close();
                }
            }

        }
        catch (Exception)
        {
            throw;
        }
    }

    private void FillPortfolioDetails(User objUser)
    {
        DataSet dsPortfolioDetails = new DataSet();
        try
        {
            Database objPMSDB = DatabaseFactory.CreateDatabase(objUser.UserInfo.PMSConString);
            // Passes the user's unique id as the only parameter. Session.Add on an existing key
            // overwrites it, so each load replaces the earlier session copy.
            dsPortfolioDetails = objPMSDB.ExecuteDataSet("stp_PMSGetPortfolioDetails", new object[] { objUser.UserUniqueId });
            Session.Add("PortfolioDetails", dsPortfolioDetails);
        }
        catch (Exception ex)
        {
            throw ex;
        }

    }

    private string CreateScripXml(DataTable dtScrips)
    {
        string strReturnVal = string.Empty;
        XmlDocument doc = new XmlDocument();

        // The output starts with an XML declaration, then one ScripDetails root holding one
        // Sequence element per row.
        XmlNode docNode = doc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
        doc.AppendChild(docNode);
        XmlNode productsNode = doc.CreateNode(XmlNodeType.Element, "ScripDetails", string.Empty);
        XmlElement product = null;
        XmlAttribute productAtt = null;
        XmlAttribute productAtt2 = null;
        XmlAttribute productAtt3 = null;
        int i = 1;

        foreach (DataRow dr in dtScrips.Rows)
        {
            product = doc.CreateElement("Sequence");
            productAtt = doc.CreateAttribute("SegmentId");
            productAtt2 = doc.CreateAttribute("Token");
            productAtt3 = doc.CreateAttribute("Num");
            productAtt.Value = Convert.ToString(dr["nMarketSegmentId"]);
            productAtt2.Value = Convert.ToString(dr["nToken"]);
            // Num numbers the rows from 1 in table order. Rows (segment 1, token 100) and (segment
            // 2, token 200) give Sequence elements with SegmentId 1, Token 100, Num 1 and
            // SegmentId 2, Token 200, Num 2.
            productAtt3.Value = Convert.ToString(i);
            product.Attributes.Append(productAtt);
            product.Attributes.Append(productAtt2);
            product.Attributes.Append(productAtt3);
            productsNode.AppendChild(product);
            i = i + 1;

        }

        doc.AppendChild(productsNode);
        strReturnVal = doc.OuterXml;
        return strReturnVal;
    }

    private void UpdateScripDetails(User objUser)
    {
        try
        {
            Database objPMSDB = DatabaseFactory.CreateDatabase(objUser.UserInfo.PMSConString);
            objPMSDB.ExecuteNonQuery("stp_PMSUpdateScripDetails", new object[0]);
        }
        catch (Exception ex)
        {
            throw ex;
        }

    }

    private void GetHoldingSummary(User objUser)
    {
        try
        {
            Database objPMSDB = DatabaseFactory.CreateDatabase(objUser.UserInfo.PMSConString);
            // The id is converted to an int here, so a non-numeric id throws, and the exception
            // reaches the caller's catch.
            dsHoldingDetails = objPMSDB.ExecuteDataSet("stp_PMSGetHoldingSummary", new object[] { Convert.ToInt32(objUser.UserUniqueId) });
            if (dsHoldingDetails != null && (dsHoldingDetails.Tables[0].Rows.Count > 0))
            {
                gvDetails.DataSource = dsHoldingDetails.Tables[0];
                gvDetails.DataBind();
            }
            else
            {
                // With no rows the grid is bound to null, which replaces any rows from an earlier
                // bind.
                gvDetails.DataSource = null;
                gvDetails.DataBind();
            }
            // The footer is shown on screen and hidden during an export.
            gvDetails.ShowFooter = !bExcel;
        }
        catch (Exception)
        {
            throw;
        }
    }

    protected void gvDetails_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        try
        {
            // Portfolio and total return cells are hidden by CSS in header, data and footer rows
            // alike, so the columns stay aligned while their values are still sent to the page.
            if (e.Row.RowType == DataControlRowType.Header)
            {
                e.Row.Cells[nPortfolioColIndex].Style.Add("display", "none");
                e.Row.Cells[nTotalReturnColIndex].Style.Add("display", "none");

            }
            else if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;
                e.Row.Cells[nPortfolioColIndex].Style.Add("display", "none");
                e.Row.Cells[nTotalReturnColIndex].Style.Add("display", "none");

                // Each gain cell shows the value and the percent rounded to two places. For
                // example, value 12.5 and percent 3.456 give "12.50 (3.46%)".
                e.Row.Cells[nRealisedValueColIndex].Text = Convert.ToDouble(drv["nRealisedGainValue"]).ToString("0.00") + " (" + Convert.ToDouble(drv["nRealisedGainPercent"]).ToString("0.00") + "%)";
                e.Row.Cells[nUnRealisedValueColIndex].Text = Convert.ToDouble(drv["nUnRealisedGainValue"]).ToString("0.00") + " (" + Convert.ToDouble(drv["nUnRealisedGainPercent"]).ToString("0.00") + "%)";
                e.Row.Cells[nTotalReturnColIndex].Text = Convert.ToDouble(drv["nTotalReturnValue"]).ToString("0.00") + " (" + Convert.ToDouble(drv["nTotalReturnPercent"]).ToString("0.00") + "%)";
            }
            else if (e.Row.RowType == DataControlRowType.Footer)
            {
                e.Row.Cells[nPortfolioColIndex].Style.Add("display", "none");
                e.Row.Cells[nTotalReturnColIndex].Style.Add("display", "none");

                // Each Compute call with filter 1=1 sums over every row of the first table.
                if (dsHoldingDetails != null)
                {
                    DataTable HoldingTable = dsHoldingDetails.Tables[0];
                    double nTotalCost = Convert.ToDouble(HoldingTable.Compute("Sum([nTotalCost])", "1=1"));
                    e.Row.Cells[nCostColIndex].Text = nTotalCost.ToString("0.00");

                    double nCurValue = Convert.ToDouble(HoldingTable.Compute("Sum([nCurrentCost])", "1=1"));
                    e.Row.Cells[nCurrValueColIndex].Text = nCurValue.ToString("0.00");


                    double nRealizedValue = Convert.ToDouble(HoldingTable.Compute("Sum([nRealisedGainValue])", "1=1"));
                    // Each footer percent is the summed value over the summed base that the rows'
                    // percents use, so every holding weighs by its base.
                    double nSoldCost = Convert.ToDouble(HoldingTable.Compute("Sum([nSoldCost])", "1=1"));
                    // The realised percent divides by the sold cost, and a zero base gives 0
                    // instead of a division by zero. For example, realised 50 over sold cost 200
                    // gives 25.00%.
                    double nRealizedPer = nSoldCost == 0 ? 0 : nRealizedValue * 100 / nSoldCost;
                    e.Row.Cells[nRealisedValueColIndex].Text = nRealizedValue.ToString("0.00") + " <br>(" + nRealizedPer.ToString("0.00") + "%)";

                    double nUnRealValue = Convert.ToDouble(HoldingTable.Compute("Sum([nUnRealisedGainValue])", "1=1"));
                    // The unrealised percent uses the total cost summed above as its base, and a
                    // zero cost likewise gives 0.
                    double nUnRealPer = nTotalCost == 0 ? 0 : nUnRealValue * 100 / nTotalCost;
                    e.Row.Cells[nUnRealisedValueColIndex].Text = nUnRealValue.ToString("0.00") + " <br>(" + nUnRealPer.ToString("0.00") + "%)";


                    double nTotalValue = Convert.ToDouble(HoldingTable.Compute("Sum([nTotalReturnValue])", "1=1"));
                    double nBuyValue = Convert.ToDouble(HoldingTable.Compute("Sum([nBuyValue])", "1=1"));
                    double nTotalPer = nBuyValue == 0 ? 0 : nTotalValue * 100 / nBuyValue;
                    // Unlike the gain cells, the total return footer keeps the value and the
                    // percent on one line, with no line break between them.
                    e.Row.Cells[nTotalReturnColIndex].Text = nTotalValue.ToString("0.00") + " (" + nTotalPer.ToString("0.00") + "%)";
                }

            }
        }
        catch (Exception ex)
        {
            LogWriter.WriteLog("PMS/frmHoldingSummary.aspx", "gvDetails_RowDataBound", ex.ToString(), "PMS");
        }

    }



    /// <summary>
    /// Reruns the whole load, so the portfolio, prices and summary are all fetched again.
    /// </summary>
    protected void btnRefresh_Click(object sender, EventArgs e)
    {
        RetriveDetails();
    }

    #endregion


}
