/*
 * Page code-behind with an empty load handler; the page runs no custom server-side logic.
 */
namespace Fichas.Scripts.tooltip
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;

    public partial class tooltip_test : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
