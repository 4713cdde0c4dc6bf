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
            string str = this.Request.QueryString["ReturnUrl"];
            if (str != null && (str.StartsWith("~/") || (str.StartsWith("/") && !str.StartsWith("//") && !str.StartsWith("/\\"))))
                this.RegisterUser.ContinueDestinationPageUrl = str;
        }

        protected void RegisterUser_CreatedUser(object sender, EventArgs e)
        {
            FormsAuthentication.SetAuthCookie(this.RegisterUser.UserName, false);
            string str = this.RegisterUser.ContinueDestinationPageUrl;
            if (string.IsNullOrEmpty(str))
                str = "~/";
            this.Response.Redirect(str);
        }
    }
}
