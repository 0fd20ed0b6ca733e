namespace GestorHtm
{

    public partial class GestorVideos
    {
        protected global::Telerik.Web.UI.RadStyleSheetManager RadStyleSheetManager1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::Telerik.Web.UI.RadScriptManager RadScriptManager1;
        protected global::Telerik.Web.UI.RadAjaxManager RadAjaxManager1;
        protected global::Telerik.Web.UI.RadTabStrip RadTabStrip2;
        protected global::System.Web.UI.WebControls.Label Label3;
        protected global::Telerik.Web.UI.RadTreeView RadTreeView1;
        protected global::System.Web.UI.WebControls.Label Label4;
        protected global::Telerik.Web.UI.RadAsyncUpload RadAsyncUpload1;
        protected global::Telerik.Web.UI.RadProgressArea RadProgressArea1;
        protected global::System.Web.UI.WebControls.Label Label5;
        protected global::Telerik.Web.UI.RadButton Button4;
        protected global::System.Web.UI.WebControls.TextBox TextBox1;
        protected global::Telerik.Web.UI.RadButton RadButton2;
        protected global::System.Web.UI.WebControls.RadioButton RadioButton1;
        protected global::System.Web.UI.WebControls.RadioButton RadioButton2;
        protected global::System.Web.UI.WebControls.Label Label6;
        protected global::System.Web.UI.WebControls.TextBox TextBox3;
        protected global::Telerik.Web.UI.RadButton RadButton1;
        protected global::System.Web.UI.WebControls.TextBox TextBox4;
        protected global::Telerik.Web.UI.RadButton RadButton3;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.WebControls.TextBox TextBox5;
        protected global::System.Web.UI.WebControls.Label Label7;
        protected global::Telerik.Web.UI.RadButton Button3;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::Telerik.Web.UI.RadButton RadButton5;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl FTPMO;
        protected global::Telerik.Web.UI.RadButton RadButton8;
        protected global::System.Web.UI.WebControls.Label Label8;
        protected global::Telerik.Web.UI.RadTextBox RadTextBox2;
        protected global::System.Web.UI.WebControls.Label Label9;
        protected global::Telerik.Web.UI.RadTextBox RadTextBox1;
        protected global::System.Web.UI.WebControls.Label Label10;
        protected global::Telerik.Web.UI.RadTextBox RadTextBox3;
        protected global::Telerik.Web.UI.RadButton RadButton4;
        protected global::Telerik.Web.UI.RadButton RadButton6;
        protected global::System.Web.UI.WebControls.Label Label12;
        protected global::Telerik.Web.UI.RadTreeView RadTreeView2;
        protected global::System.Web.UI.WebControls.Label Label13;
        protected global::Telerik.Web.UI.RadTextBox RadTextBox5;
        protected global::System.Web.UI.WebControls.Label Label14;
        protected global::System.Web.UI.WebControls.TextBox TextBox6;
        protected global::System.Web.UI.WebControls.RadioButton RadioButton3;
        protected global::Telerik.Web.UI.RadTextBox RadTextBox6;
        protected global::Telerik.Web.UI.RadButton RadButton7;
    }
}
