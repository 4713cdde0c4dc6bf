namespace Fichas.Presentacion
{
    public partial class frmIniciarSession
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form;

        protected global::System.Web.UI.WebControls.TextBox txtafafiCodigo;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;

        protected global::System.Web.UI.WebControls.TextBox txtafafiMatricula;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;

        protected global::System.Web.UI.WebControls.TextBox dttFecha;

        protected global::System.Web.UI.WebControls.Button btnIngresar;
    }
}
