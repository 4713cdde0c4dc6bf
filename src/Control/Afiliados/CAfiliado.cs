/*
 * Wraps one Afiliado instance that every lookup reuses. Each search writes a single key onto it
 * (code, matricula or reference code), calls the matching data-layer search, and replaces the
 * stored object with the result. The check methods then read that stored object, so a lookup must
 * run before any check.
 */
namespace Fichas.Control.Afiliados
{
    using global::Fichas.Datos.Afiliados;
    using System;

    public class CAfiliado
    {
        public Afiliado afiliado;

        public CAfiliado()
        {
            this.afiliado = new Afiliado();
        }

        public Afiliado buscar(int codigo)
        {
            this.afiliado.afafiCodigo = codigo;
            this.afiliado = this.afiliado.buscar();
            return this.afiliado;
        }

        public Afiliado buscar_por_matricula(string matricula)
        {
            this.afiliado.afafiMatricula = matricula;
            this.afiliado = this.afiliado.buscar_por_matricula();
            return this.afiliado;
        }

        public Afiliado buscar_por_codigoreferencia(string codigoreferencia)
        {
            this.afiliado.afafiCodigoDeReferencia = codigoreferencia;
            this.afiliado = this.afiliado.buscar_por_codigoreferencia();
            return this.afiliado;
        }

        public bool existe_afiliado(int codigo)
        {
            // True when the object left by the last lookup is non-null.
            return this.afiliado != null;
        }

        public bool es_titular()
        {
            // Only the first character is compared, so "T" or any longer type starting with T
            // counts. An empty type string throws IndexOutOfRangeException.
            return this.afiliado.afafiTipoAfiliado[0] == 'T';
        }

        public bool matricula_es_valido(string matricula, int codigo)
        {
            // Both sides drop hyphens and spaces and ignore case. For example, a stored "ab-12 3"
            // matches an argument of "AB123".
            return this.afiliado.afafiMatricula.Replace("-", "").Replace(" ", "").ToUpper() == matricula.Replace("-", "").Replace(" ", "").ToUpper();
        }

        public bool numeroidentificacion_es_valido(string numeroidentificacion, int codigo)
        {
            // Only the argument is trimmed; the stored identification number must match it
            // exactly, including case and any padding.
            return this.afiliado.adperNumeroIdentificacion == numeroidentificacion.Trim();
        }

        public bool credencial_es_vigente(int codigo, DateTime fecha)
        {
            return this.afiliado.credencial_es_vigente(codigo, fecha);
        }

        public bool es_titular(int codigo)
        {
            // Unlike the parameterless overload, this requires the type to equal exactly "T".
            return this.afiliado.afafiTipoAfiliado == "T";
        }

        public int cantidad_fichas_hoy()
        {
            return 0;
        }

        public int cantidad_fichas_hoy_familiar()
        {
            return 0;
        }
    }
}
