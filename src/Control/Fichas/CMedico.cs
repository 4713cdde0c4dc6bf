/*
 * Looks up one Medico by code through its own buscar method.
 */
using Fichas.Datos.Fichas;

namespace Fichas.Control.Fichas
{
    public class CMedico
    {
        public Medico medico;

        //Constructor
        public CMedico()
        { medico = new Medico(); }

        //Metodo Buscar
        public Medico buscar(int codigo)
        {
            medico.fimeCodigo = codigo;
            // The returned object replaces the field, so later searches run on it.
            medico = medico.buscar(); 
            return medico;
        }
    }
}
