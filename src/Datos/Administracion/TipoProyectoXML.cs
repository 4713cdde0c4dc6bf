/*
 * Reads one setting from an XML file. parametro names the element to read and must be set before
 * the call.
 */
namespace Fichas.Datos.Administracion
{
    using System;
    using System.Web;
    using System.Xml;

    public class TipoProyectoXML
    {
        protected bool isInstanzed;
        private string _parametro;

        public string parametro
        {
            get
            {
                return this._parametro;
            }
            set
            {
                this._parametro = value;
            }
        }

        public TipoProyectoXML()
        {
            this.isInstanzed = true;
            this.parametro = "";
        }

        public string obtenerTipoProyecto()
        {
            XmlDocument xmlDocument = new XmlDocument();
            // The path is resolved relative to the current request, one folder up, so this works
            // only inside an HTTP request where HttpContext.Current is set.
            xmlDocument.Load(HttpContext.Current.Server.MapPath("../TipoProyecto.xml"));
            // Takes the first element with the tag named by parametro. If none matches, Item(0)
            // returns null and the call throws NullReferenceException.
            return xmlDocument.GetElementsByTagName(this.parametro).Item(0).InnerText.Trim();
        }
    }
}
