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
            this.RegisterUser.ContinueDestinationPageUrl = this.Request.QueryString["ReturnUrl"];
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
