public partial class PMS_frmAddTransaction
{
    protected global::System.Web.UI.WebControls.DropDownList ddlPortfolio;
    protected global::System.Web.UI.WebControls.TextBox txtScrip;
    protected global::System.Web.UI.WebControls.DropDownList ddlBuySell;
    protected global::System.Web.UI.WebControls.TextBox txtQty;
    protected global::System.Web.UI.WebControls.TextBox txtPrice;
    protected global::System.Web.UI.WebControls.Button btnSave;
    protected global::System.Web.UI.WebControls.Label lblError;
}
