/*
 * Registration page built around a user-creation wizard. On load it accepts a ReturnUrl query
 * value only when it points inside this site, and stores it as the wizard's continue destination.
 * Once the wizard creates the user, the page signs that user in and redirects to that destination,
 * or to the site root when none was accepted.
 */
namespace Fichas.Account
{
    using System;
    using System.Web;
    using System.Web.Security;

    public partial class Register : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.CreateUserWizard RegisterUser;

        protected System.Web.UI.WebControls.CreateUserWizardStep RegisterUserWizardStep;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Solo se vuelve a una direccion de este sitio ("/..." o "~/..."; no "//otro" ni "/\otro").
            string url = this.Request.QueryString["ReturnUrl"];
            if (url != null && (url.StartsWith("~/") || (url.StartsWith("/") && !url.StartsWith("//") && !url.StartsWith("/\\"))))
                this.RegisterUser.ContinueDestinationPageUrl = url;
        }

        protected void RegisterUser_CreatedUser(object sender, EventArgs e)
        {
            // Passing false makes the forms-authentication cookie last only for the browser
            // session, not persist across restarts.
            FormsAuthentication.SetAuthCookie(this.RegisterUser.UserName, false);
            string url = this.RegisterUser.ContinueDestinationPageUrl;
            // Empty when Page_Load rejected or never received a ReturnUrl, so the user lands on
            // the application root.
            if (string.IsNullOrEmpty(url))
                url = "~/";
            this.Response.Redirect(url);
        }
    }
}
