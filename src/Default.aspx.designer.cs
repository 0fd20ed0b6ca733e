public partial class Default
{
    protected Telerik.Web.UI.RadStyleSheetManager RadStyleSheetManager1;
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected Telerik.Web.UI.RadScriptManager RadScriptManager1;
    protected Telerik.Web.UI.RadAjaxManager RadAjaxManager1;
    protected Telerik.Web.UI.RadTabStrip RadTabStrip2;
    protected System.Web.UI.HtmlControls.HtmlGenericControl subirDIV;
    protected Telerik.Web.UI.RadAsyncUpload RadAsyncUpload1;
    protected System.Web.UI.WebControls.RadioButton RadioButton7;
    protected System.Web.UI.WebControls.RadioButton RadioButton8;
    protected System.Web.UI.WebControls.Label Label1;
    protected Telerik.Web.UI.RadButton RadButton1;
    protected Telerik.Web.UI.RadButton RadButton4;
    protected System.Web.UI.WebControls.Label Label3;
    protected System.Web.UI.WebControls.Label Label2;
    protected System.Web.UI.HtmlControls.HtmlGenericControl guardarDIV;
    protected Telerik.Web.UI.RadButton RadButton2;
    protected Telerik.Web.UI.RadButton RadButton5;
    protected System.Web.UI.WebControls.RadioButton RadioButton10;
    protected System.Web.UI.WebControls.RadioButton RadioButton9;
    protected System.Web.UI.WebControls.TextBox TextBox3;
    protected Telerik.Web.UI.RadButton RadButton3;
    protected Telerik.Web.UI.RadTreeView RadTreeView1;
    protected System.Web.UI.WebControls.RadioButton RadioButton1;
    protected System.Web.UI.WebControls.RadioButton RadioButton2;
    protected Telerik.Web.UI.RadTreeView RadTreeView2;
    protected System.Web.UI.WebControls.RadioButton RadioButton3;
    protected System.Web.UI.WebControls.RadioButton RadioButton4;
    protected Telerik.Web.UI.RadEditor RadEditor1;
    protected Telerik.Web.UI.RadTreeView RadTreeView3;
    protected System.Web.UI.WebControls.RadioButton RadioButton5;
    protected System.Web.UI.WebControls.RadioButton RadioButton6;
    protected Telerik.Web.UI.RadTreeView RadTreeView4;
}
