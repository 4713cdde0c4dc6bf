// Stand-in for AjaxControlToolkit (the real package is not served by NuGet here).
// Only the two extenders that Site.Master uses, with the properties its markup sets.
// They do their work in the browser by handing on to npm packages that the build copies
// to ~/Scripts/lib: jquery-ui-dist's datepicker (CalendarExtender) and inputmask (MaskedEditExtender).
using System;
using System.Web.UI;

namespace AjaxControlToolkit
{
    public abstract class ExtenderBase : Control
    {
        public string TargetControlID { get; set; }

        protected string IdCliente(string id)
        {
            Control control = NamingContainer.FindControl(id);
            if (control == null)
                throw new InvalidOperationException("No existe el control '" + id + "' que " + ID + " extiende.");
            return control.ClientID;
        }

        protected void IncluirScript(string archivo)
        {
            Page.ClientScript.RegisterClientScriptInclude(typeof(ExtenderBase), archivo, ResolveUrl("~/Scripts/lib/" + archivo));
        }

        protected string IncluirEstilo(string archivo)
        {
            string url = ResolveUrl("~/Scripts/lib/" + archivo);
            return "if(!$('link[href=\"" + url + "\"]').length)$('head').append('<link rel=\"stylesheet\" href=\"" + url + "\">');";
        }

        protected void Iniciar(string script)
        {
            Page.ClientScript.RegisterStartupScript(typeof(ExtenderBase), ClientID, "jQuery(function($){" + script + "});", true);
        }
    }

    /// <summary>Opens a calendar when PopupButtonID is clicked; the chosen date lands in the target box in Format.</summary>
    public class CalendarExtender : ExtenderBase
    {
        public string PopupButtonID { get; set; }
        public string Format { get; set; }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            IncluirScript("jquery.min.js");
            IncluirScript("jquery-ui.min.js");
            // .NET date format to the datepicker's: yyyy -> yy, MM -> mm.
            string formato = Format.Replace("yyyy", "yy").Replace("MM", "mm");
            string caja = "$('#" + IdCliente(TargetControlID) + "')";
            string script = IncluirEstilo("jquery-ui.min.css") + caja + ".datepicker({dateFormat:'" + formato + "',showOn:'none'});";
            if (!string.IsNullOrEmpty(PopupButtonID))
                script += "$('#" + IdCliente(PopupButtonID) + "').on('click',function(e){e.preventDefault();" + caja + ".datepicker('show');});";
            Iniciar(script);
        }
    }

    /// <summary>Lets the target box take only input that fits Mask (9 = digit).</summary>
    public class MaskedEditExtender : ExtenderBase
    {
        public string Mask { get; set; }
        public string MaskType { get; set; }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            IncluirScript("jquery.min.js");
            IncluirScript("inputmask.min.js");
            Iniciar("Inputmask({mask:'" + Mask + "'}).mask(document.getElementById('" + IdCliente(TargetControlID) + "'));");
        }
    }
}
