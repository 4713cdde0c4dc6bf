namespace Fichas.Presentacion
{
    public partial class frmDatosFicha
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form;

        protected global::System.Web.UI.WebControls.Button btnEmitirFicha;

        protected global::System.Web.UI.WebControls.Button btnCancelar;
    }
}
