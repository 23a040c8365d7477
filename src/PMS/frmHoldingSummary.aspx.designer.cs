public partial class PMS_frmHoldingSummary
{
    protected global::System.Web.UI.WebControls.LinkButton lnkAddTrans;
    protected global::System.Web.UI.WebControls.Label lblError;
    protected global::System.Web.UI.WebControls.ImageButton imgExcel;
    protected global::System.Web.UI.WebControls.Label lblRemark;
    protected global::System.Web.UI.WebControls.GridView gvDetails;
    protected global::System.Web.UI.HtmlControls.HtmlTable Table2;
    protected global::System.Web.UI.WebControls.Button btnRefresh;
    protected global::System.Web.UI.HtmlControls.HtmlTableCell tdRefresh;
    protected global::System.Web.UI.HtmlControls.HtmlTable tblDetails;
}
