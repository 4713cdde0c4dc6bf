namespace Fichas.Presentacion
{
    public partial class frmEmitirFicha
    {
        protected global::System.Web.UI.WebControls.Button btnImprimir;
    }
}
