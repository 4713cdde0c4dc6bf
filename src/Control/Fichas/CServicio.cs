/*
 * Copies the titular, patient, doctor, date, timestamp and user onto its single Servicio instance
 * and returns that instance's insert result. Repeated calls overwrite the same instance.
 */
namespace Fichas.Control.Fichas
{
    using global::Fichas.Datos.Fichas;
    using System;

    public class CServicio
    {
        public Servicio servicio;

        public CServicio()
        {
            this.servicio = new Servicio();
        }

        public int insertar(int fiserCodTitular, int fiserCodPaciente, int fiserCodMedico, DateTime fiserFecha, DateTime fhr, string usr)
        {
            this.servicio.fiserCodTitular = fiserCodTitular;
            this.servicio.fiserCodPaciente = fiserCodPaciente;
            // The doctor code is stored in fiserMedico.
            this.servicio.fiserMedico = fiserCodMedico;
            this.servicio.fiserFecha = fiserFecha;
            this.servicio.fhr = fhr;
            this.servicio.usr = usr;
            return this.servicio.insertar();
        }
    }
}
