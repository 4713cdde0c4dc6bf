/*
 * Web Forms page class whose Page_Load handler is empty, so loading runs no custom code.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Fichas.Scripts.simpletooltip
{
    public class tooltip: Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
