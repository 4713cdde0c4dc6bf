/*
 * Code-behind for the password change page; its load handler does nothing.
 */
using System;
using System.Web;
using System.Web.UI;

namespace Fichas.Account
{
    public partial class ChangePassword : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
