/*
 * Keeps one Parametros instance between calls. Each lookup writes its key, either a description or
 * a name, onto it and asks it for the data.
 */
namespace Fichas.Control.Fichas
{
    using global::Fichas.Datos.Fichas;

    public class CParametros
    {
        public Parametros parametro;

        public CParametros()
        {
            this.parametro = new Parametros();
        }

        public Parametros obtener_parametro(string descripcion)
        {
            this.parametro.fipaDescripcion = descripcion;
            // The stored instance is replaced by the returned one, so a later call writes its key
            // onto that returned object.
            this.parametro = this.parametro.obtener_parametro();
            return this.parametro;
        }

        public string obtenerValorParametro(string nombre)
        {
            this.parametro.fipaNombre = nombre;
            return this.parametro.obtenerValorParametro();
        }
    }
}
