using System;
using System.Collections.Generic;
using System.Linq;
using Fichas.Datos.Fichas;

namespace Fichas.Control.Fichas
{
    /// <summary>
    /// Works on the held Especialidad. es_pediatria and esGinecologia check its fiespCodigo, so
    /// buscar must run first.
    /// </summary>
    public class CEspecialidad
    {
        public Especialidad especialidad;

        //Constructor
        public CEspecialidad()
        { especialidad = new Especialidad(); }

        //Metodo Buscar
        public Especialidad buscar(int codigo_especialidad)
        {
            especialidad.fiespCodigo = codigo_especialidad;
            especialidad = especialidad.buscar();
            return especialidad;
        }

        //Metodo Listar
        public List<Especialidad> listar()
        {
            List<Especialidad> especialidades = new List<Especialidad>();
            especialidades = especialidad.listar();
            return especialidades;
        }

        //Metodo para verificar que, si la especialidad es pediatria, el afiliado no supere el limite de edad parametrizado
        public bool afiliado_tiene_acceso_apediatria(int codigo_afiliado)
        {
            bool permiso = true;

            // Se obtiene el afiliado
            Datos.Afiliados.Afiliado afiliado = new Datos.Afiliados.Afiliado();
            Afiliados.CAfiliado cafiliado = new Afiliados.CAfiliado();
            afiliado = cafiliado.buscar(codigo_afiliado);

            // Se calcula la edad del afiliado
            int edad = DateTime.Today.Year - afiliado.afafiFechaNacimiento.Year;
            // Age in whole years. Someone born in June and checked in March fourteen years later
            // is 14 - 1 = 13, because the birthday has not come yet.
            if (afiliado.afafiFechaNacimiento.Date > DateTime.Today.AddYears(-edad)) edad--; // aun no cumple este año

            // Se varifica que sea una especialidad de pediatria
            if(this.es_pediatria() == true)
            {
                // Se compara la edad con el limite parametrizado
                CParametros parametros = new CParametros();
                // The parameter is stored as text. After trimming it must parse as an integer, or
                // Convert throws.
                int limite_mayor_edad = Convert.ToInt32(parametros.obtenerValorParametro("LimiteMayorDeEdad").Trim());
                // The limit is inclusive: an affiliate whose age equals the limit still has
                // access.
                if(edad > limite_mayor_edad) return false;
            }
            return permiso;
        }

        //Metodo para verificar que la especialidad sea pediatria
        public bool es_pediatria()
        {
            CParametros parametros = new CParametros();
            // The parameter holds comma-separated codes such as "3, 7". The brackets turn it into
            // the JSON array "[3, 7]". An empty value gives "[]", and then no specialty matches.
            string cadenaEspecialidadesPediatria = "[" + parametros.obtenerValorParametro("EspecialidadesMenoresDeEdad").Trim() + "]";
            int[] array_especialidades = Newtonsoft.Json.JsonConvert.DeserializeObject<int[]>(cadenaEspecialidadesPediatria);
            if (array_especialidades.Contains(this.especialidad.fiespCodigo)) return true;
            else return false;
        }

        //Especialidad es de ginecologia
        public bool esGinecologia()
        {
            bool resultado = false;
            CParametros parametros = new CParametros();
            // Same list format as in es_pediatria.
            string cadenaEspecialidadesGinecologia = "[" + parametros.obtenerValorParametro("EspecialidadesSexoFemenino").Trim() + "]";
            int[] array_especialidades = Newtonsoft.Json.JsonConvert.DeserializeObject<int[]>(cadenaEspecialidadesGinecologia);

            if (array_especialidades.Contains(this.especialidad.fiespCodigo)) return true;
            else return resultado;
        }
    }
}
