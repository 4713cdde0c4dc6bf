/*
 * Looks up one Consultorio by code through its own buscar method.
 */
using Fichas.Datos.Fichas;

namespace Fichas.Control.Fichas
{
    public class CConsultorio
    {
        public Consultorio consultorio;

        //Constructor
        public CConsultorio()
        { consultorio = new Consultorio(); }

        //Metodo Buscar
        public Consultorio buscar(int codigo)
        {
            consultorio.ficonCodigo = codigo;
            // The field is replaced by the returned object, so later calls start from that
            // instance.
            consultorio = consultorio.buscar();
            return consultorio;
        }
    }
}
