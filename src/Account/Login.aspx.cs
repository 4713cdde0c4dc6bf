using System;
using System.Web;

namespace Fichas.Account
{
    public class Login : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.HyperLink RegisterHyperLink;
        protected System.Web.UI.WebControls.Login LoginUser;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The ReturnUrl is URL-encoded so it reaches the register page as a single query
            // value. A missing ReturnUrl gives an empty value after the equals sign.
            RegisterHyperLink.NavigateUrl = "Register.aspx?ReturnUrl=" + HttpUtility.UrlEncode(Request.QueryString["ReturnUrl"]);
        }

        // El control Login de Mono sigue ReturnUrl sin mirar si es de este sitio: si no lo es, se va a DefaultUrl.
        protected void LoginUser_LoggedIn(object sender, EventArgs e)
        {
            string url = Request.QueryString["ReturnUrl"];
            // Only "~/..." and single-slash paths count as this site. A missing ReturnUrl leaves
            // the control's own redirect as it is.
            if (url != null && !(url.StartsWith("~/") || (url.StartsWith("/") && !url.StartsWith("//") && !url.StartsWith("/\\"))))
                Response.Redirect(System.Web.Security.FormsAuthentication.DefaultUrl);
        }
    }
}
