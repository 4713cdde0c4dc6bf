/*
 * A plain code-and-message pair. The schedules page collects these in a list and passes them to a
 * helper that joins them into one alert string.
 */
namespace Fichas.Control
{
    using Newtonsoft.Json;

    public class Error
    {
        private int _codigo;
        private string _mensaje;

        public int codigo
        {
            get
            {
                return this._codigo;
            }
            set
            {
                this._codigo = value;
            }
        }

        public string mensaje
        {
            get
            {
                return this._mensaje;
            }
            set
            {
                this._mensaje = value;
            }
        }
    }
}
