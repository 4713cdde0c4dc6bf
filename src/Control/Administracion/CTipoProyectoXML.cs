/*
 * Reads named settings through one shared TipoProyectoXML instance. Each public method writes a
 * fixed key into its parametro field and then calls its obtenerTipoProyecto, returning that string
 * unchanged. The lookup always depends on the key written just before it, so those two steps must
 * stay in that order.
 */
using Fichas.Datos.Administracion;

namespace Fichas.Control.Administracion
{
    public class CTipoProyectoXML
    {
        /// <summary>
        /// Shared by every method here; after a call, its parametro still holds the last key that
        /// was requested.
        /// </summary>
        public TipoProyectoXML tipoProyectoXML;

        //Constructor
        public CTipoProyectoXML()
        { tipoProyectoXML = new TipoProyectoXML(); }

        //Metodo obtener tipo de proyecto
        public string obtenerTipoProyecto()
        {
            // The key must be set before the read. The same reader method serves every setting.
            tipoProyectoXML.parametro = "tipoproyecto";
            string tipo = tipoProyectoXML.obtenerTipoProyecto();
            return tipo;
        }

        //Metodo obtener tipo de usuario
        public string obtenerTipoUsuario()
        {
            // Only the key differs here; the reader call is the same one used for the project
            // type.
            tipoProyectoXML.parametro = "tipousuario";
            string tipo = tipoProyectoXML.obtenerTipoProyecto();
            return tipo;
        }

        /// <summary>
        /// Metodo: obtenerTipoClave
        /// </summary>
        public string obtenerTipoClave()
        {
            tipoProyectoXML.parametro = "tipoclave";
            string tipo = tipoProyectoXML.obtenerTipoProyecto();
            return tipo;
        }


        /// <summary>
        /// Metodo: obtenerLogo
        /// </summary>
        public string obtenerLogo()
        {
            tipoProyectoXML.parametro = "logo";
            string logo = tipoProyectoXML.obtenerTipoProyecto();
            return logo;
        }

        /// <summary>
        /// Metodo: obtenerUrlManuales
        /// </summary>
        public string obtenerUrlManuales()
        {
            tipoProyectoXML.parametro = "urlmanuales";
            string ruta = tipoProyectoXML.obtenerTipoProyecto();
            return ruta;
        }
    }
}
