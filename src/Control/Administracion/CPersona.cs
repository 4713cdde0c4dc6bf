/*
 * Looks up a Persona by code: buscar writes the code into the held Persona, runs its buscar, and
 * keeps and returns the resulting object.
 */
using Fichas.Datos.Administracion;

namespace Fichas.Control.Administracion
{
    public class CPersona
    {
        public Persona persona;

        public CPersona()
        {
            persona = new Persona();

        }

        public Persona buscar(int codigo)
        {
            persona.adperCodigo = codigo;
            persona = persona.buscar();
            return persona;
        }


    }
}
