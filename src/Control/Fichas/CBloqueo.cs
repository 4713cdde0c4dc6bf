/*
 * Passes a doctor code, date and start/end time range to a single held Bloqueo, then delegates
 * either the lookup or the blocked-count query to it. Both methods overwrite the same four fields
 * first. buscarPorMedicoFecha also replaces the held instance with the returned one, so later
 * calls on the same CBloqueo work on that object.
 */
using System;
using Fichas.Datos.Fichas;
using Fichas.Control.Tools;

namespace Fichas.Control.Fichas
{
    public class CBloqueo
    {

        public Bloqueo bloqueo;

        public CBloqueo()
        {
            bloqueo = new Bloqueo();
        }

        public Bloqueo buscarPorMedicoFecha(int codmedico,DateTime fecha,TimeSpan horainicio,TimeSpan horafin)
        {
            bloqueo.fibloMedico = codmedico;
            bloqueo.fibloFecha = fecha;
            bloqueo.fibloHoraInicio = horainicio;
            bloqueo.fibloHorafin = horafin;
            bloqueo = bloqueo.buscarpormedicofecha();
            return bloqueo;
        }

        public int cantidadFichasBloqueadas(int codmedico, DateTime fecha, TimeSpan horainicio, TimeSpan horafin)
        {
            bloqueo.fibloMedico = codmedico;
            bloqueo.fibloFecha = fecha;
            bloqueo.fibloHoraInicio = horainicio;
            bloqueo.fibloHorafin = horafin;
             int cantidadFichasBloqueadas = bloqueo.cantidadfichasbloqueadas();
           return cantidadFichasBloqueadas;
        }

    }
}
