#region NameSpaces
using System;
using FT.BaseUtility;
using FT.BaseManager;
using FT.TradingTypes;
using Microsoft.Practices.EnterpriseLibrary.Data;
#endregion
public partial class PMS_frmAddTransaction : FT.PMS.BasePage
{
    #region PageEvents
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            try
            {
                // The user's portfolios are the first result of the portfolio details.
                User objUser = SessionManager.GetLoggedinUser;
                Database objPMSDB = DatabaseFactory.CreateDatabase(objUser.UserInfo.PMSConString);
                ddlPortfolio.DataSource = objPMSDB.ExecuteDataSet("stp_PMSGetPortfolioDetails", new object[] { objUser.UserUniqueId }).Tables[0];
                ddlPortfolio.DataBind();
            }
            catch (Exception ex)
            {
                LogWriter.WriteLog("PMS/frmAddTransaction.aspx", "Page_Load", ex.ToString(), "PMS");
            }
        }
    }
    #endregion
    #region Controls Events

    /// <summary>
    /// A quantity or price that is not a number, or a scrip that the master does not hold, saves
    /// nothing and shows the message in lblError.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        try
        {
            User objUser = SessionManager.GetLoggedinUser;
            Database objPMSDB = DatabaseFactory.CreateDatabase(objUser.UserInfo.PMSConString);
            objPMSDB.ExecuteNonQuery("stp_PMSAddTransaction", new object[] { Convert.ToInt32(ddlPortfolio.SelectedValue), txtScrip.Text, ddlBuySell.SelectedValue, Convert.ToInt32(txtQty.Text), Convert.ToDecimal(txtPrice.Text) });
            Response.Redirect("frmHoldingSummary.aspx", false);
        }
        catch (Exception ex)
        {
            lblError.Text = ex.Message;
            LogWriter.WriteLog("PMS/frmAddTransaction.aspx", "btnSave_Click", ex.ToString(), "PMS");
        }
    }
    #endregion
}
