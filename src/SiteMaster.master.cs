/*
 * Code-behind for the site's master page: it declares the placeholders, script manager, a date
 * text box and its Ajax Control Toolkit calendar and masked-edit extenders, and Page_Load does
 * nothing.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Fichas
{
    public class SiteMaster : MasterPage
    {
        protected ContentPlaceHolder HeadContent;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected ScriptManager ScriptManager1;
        protected ContentPlaceHolder MainContent;
        protected TextBox txtFecha;
        protected AjaxControlToolkit.CalendarExtender txtSalida_CalendarExtender;
        protected ImageButton cmdShowSalida;
        protected AjaxControlToolkit.MaskedEditExtender txtSalida_MaskedEditExtender;

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
