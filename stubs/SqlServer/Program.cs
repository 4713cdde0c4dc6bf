// Stand-in SQL Server (stubs/SqlServer) for development and tests; not a real SQL Server.
// Listens on 127.0.0.1 and speaks the part of TDS 7.4 that SqlClient (Mono's managed client) uses:
// PRELOGIN without encryption, LOGIN7, SQL batches, transaction-manager requests (begin, commit,
// rollback). Every statement is translated (Traductor) and run by SQLite through
// Microsoft.Data.Sqlite on one database file; each TDS connection has its own SQLite connection.
// Uso: SqlServer --port N --db archivo.db [script.sql ...]   (the scripts run once, at start)
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServer
{
    /// <summary>
    /// Prepares the SQLite file first: it turns on WAL journaling, then runs each script given on
    /// the command line, translated, in order on one connection that is closed before listening
    /// starts. It then accepts clients on the loopback port without end and hands each to a Sesion
    /// on its own background thread; the sessions share the connection string and so the database
    /// file.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int puerto = 1433;
            string db = Path.Combine(Path.GetTempPath(), "fichas-sqlserver.db");
            List<string> scripts = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port") puerto = int.Parse(args[++i]);
                else if (args[i] == "--db") db = args[++i];
                else scripts.Add(args[i]);
            }
            string cadena = new SqliteConnectionStringBuilder { DataSource = db, DefaultTimeout = 30 }.ToString();
            using (SqliteConnection con = new SqliteConnection(cadena))
            {
                con.Open();
                Ejecutar(con, "PRAGMA journal_mode=WAL");
                foreach (string script in scripts)
                    foreach (string sentencia in Traductor.Traducir(File.ReadAllText(script)))
                        Ejecutar(con, sentencia);
            }
            TcpListener oyente = new TcpListener(IPAddress.Loopback, puerto);
            oyente.Start();
            Console.WriteLine("SqlServer stand-in: 127.0.0.1:" + puerto + ", base " + db);
            while (true)
            {
                TcpClient cliente = oyente.AcceptTcpClient();
                new Thread(() => new Sesion(cliente, cadena).Atender()) { IsBackground = true }.Start();
            }
        }

        static void Ejecutar(SqliteConnection con, string sql)
        {
            using SqliteCommand cmd = new SqliteCommand(sql, con);
            cmd.ExecuteNonQuery();
        }
    }

    /// <summary>One client connection: reads TDS messages and answers them.</summary>
    public class Sesion
    {
        const byte PaqueteRespuesta = 0x04;
        const int TamanoPaquete = 4096;
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static long ultimaTransaccion;

        readonly TcpClient cliente;
        readonly NetworkStream red;
        readonly SqliteConnection sqlite;
        SqliteTransaction transaccion;
        long idTransaccion;

        public Sesion(TcpClient cliente, string cadena)
        {
            this.cliente = cliente;
            red = cliente.GetStream();
            sqlite = new SqliteConnection(cadena);
        }

        public void Atender()
        {
            try
            {
                sqlite.Open();
                while (LeerMensaje(out byte tipo, out byte estado, out byte[] datos))
                {
                    // When bit 0x10 is also set (reset but keep the transaction), nothing is reset
                    // here, and without it only the transaction is rolled back; SQL Server resets
                    // the rest of the session's state in both cases.
                    if ((estado & 0x08) != 0 && (estado & 0x10) == 0)
                        Deshacer(); // RESETCONNECTION: the session starts again without its transaction
                    switch (tipo)
                    {
                        case 0x12: Enviar(Prelogin()); break;
                        case 0x10: Enviar(Login()); break;
                        case 0x01: Enviar(Lote(Encoding.Unicode.GetString(datos, SaltarEncabezados(datos), datos.Length - SaltarEncabezados(datos)))); break;
                        case 0x0E: Enviar(Transaccion(datos)); break;
                        // RPC requests fall here and get an error. SqlClient sends commands that
                        // have parameters as RPC, and SQL Server runs them, so only text batches
                        // without parameters work.
                        default: Enviar(Error(new Tokens(), "Solicitud TDS no soportada por el stand-in: " + tipo).Bytes()); break;
                    }
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
            finally
            {
                Deshacer();
                sqlite.Dispose();
                cliente.Dispose();
            }
        }

        bool LeerMensaje(out byte tipo, out byte estado, out byte[] datos)
        {
            MemoryStream mensaje = new MemoryStream();
            byte[] encabezado = new byte[8];
            tipo = 0; estado = 0; datos = null;
            byte estadoPaquete;
            do
            {
                if (!LeerExacto(encabezado)) return false;
                if (mensaje.Length == 0) { tipo = encabezado[0]; estado = encabezado[1]; }
                estadoPaquete = encabezado[1];
                byte[] cuerpo = new byte[BinaryPrimitives.ReadUInt16BigEndian(encabezado.AsSpan(2)) - 8];
                if (!LeerExacto(cuerpo)) return false;
                mensaje.Write(cuerpo);
            } while ((estadoPaquete & 0x01) == 0);
            datos = mensaje.ToArray();
            return true;
        }

        bool LeerExacto(byte[] buffer)
        {
            int leidos = 0;
            while (leidos < buffer.Length)
            {
                int n = red.Read(buffer, leidos, buffer.Length - leidos);
                if (n == 0) return false;
                leidos += n;
            }
            return true;
        }

        void Enviar(byte[] datos)
        {
            int enviado = 0;
            byte numero = 1;
            do
            {
                int parte = Math.Min(TamanoPaquete - 8, datos.Length - enviado);
                byte[] paquete = new byte[parte + 8];
                paquete[0] = PaqueteRespuesta;
                paquete[1] = (byte)(enviado + parte == datos.Length ? 0x01 : 0x00);
                BinaryPrimitives.WriteUInt16BigEndian(paquete.AsSpan(2), (ushort)paquete.Length);
                paquete[6] = numero++;
                Array.Copy(datos, enviado, paquete, 8, parte);
                red.Write(paquete, 0, paquete.Length);
                enviado += parte;
            } while (enviado < datos.Length);
        }

        static int SaltarEncabezados(byte[] datos) => (int)BinaryPrimitives.ReadUInt32LittleEndian(datos);

        // PRELOGIN answer: version, encryption not supported, no instance, no MARS.
        static byte[] Prelogin()
        {
            byte[][] opciones = { new byte[] { 11, 0, 0x08, 0x34, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0x00 }, new byte[] { 0x00 } };
            byte[] tokens = { 0x00, 0x01, 0x02, 0x04 };
            MemoryStream m = new MemoryStream();
            int desplazamiento = tokens.Length * 5 + 1;
            foreach (var (token, valor) in tokens.Zip(opciones))
            {
                m.WriteByte(token);
                m.WriteByte((byte)(desplazamiento >> 8)); m.WriteByte((byte)desplazamiento);
                m.WriteByte(0); m.WriteByte((byte)valor.Length);
                desplazamiento += valor.Length;
            }
            m.WriteByte(0xFF);
            foreach (byte[] valor in opciones) m.Write(valor);
            return m.ToArray();
        }

        /// <summary>
        /// The LOGIN7 data is never read, so any user and password are accepted and Fichas is
        /// always reported as the database, whereas SQL Server checks the credentials.
        /// </summary>
        static byte[] Login()
        {
            Tokens t = new Tokens();
            t.EnvCambioTexto(1, "Fichas", "master");
            t.EnvCambioBytes(7, Collation, Array.Empty<byte>());
            t.EnvCambioTexto(4, TamanoPaquete.ToString(), TamanoPaquete.ToString());
            Tokens ack = new Tokens();
            ack.Byte(1);
            ack.Bytes(0x74, 0x00, 0x00, 0x04);
            ack.BVarchar("Microsoft SQL Server");
            ack.Bytes(11, 0, 0x08, 0x34);
            t.Byte(0xAD); t.UShort(ack.Largo); t.Bytes(ack.Bytes());
            return Done(t, 0, 0, 0).Bytes();
        }

        byte[] Transaccion(byte[] datos)
        {
            int pos = SaltarEncabezados(datos);
            ushort pedido = BinaryPrimitives.ReadUInt16LittleEndian(datos.AsSpan(pos));
            Tokens t = new Tokens();
            try
            {
                switch (pedido)
                {
                    case 5: // TM_BEGIN_XACT
                        Deshacer();
                        // The isolation level in the request is not read, so SQLite's immediate
                        // transaction is used whatever level the client asked for.
                        transaccion = sqlite.BeginTransaction(deferred: false);
                        idTransaccion = Interlocked.Increment(ref ultimaTransaccion);
                        t.EnvCambioBytes(8, BitConverter.GetBytes(idTransaccion), Array.Empty<byte>());
                        break;
                    case 7: // TM_COMMIT_XACT
                    case 8: // TM_ROLLBACK_XACT
                        if (transaccion != null)
                        {
                            if (pedido == 7) transaccion.Commit(); else transaccion.Rollback();
                            transaccion.Dispose();
                            transaccion = null;
                        }
                        t.EnvCambioBytes((byte)(pedido == 7 ? 9 : 10), Array.Empty<byte>(), BitConverter.GetBytes(idTransaccion));
                        break;
                    default:
                        return Error(t, "Pedido de transaccion no soportado por el stand-in: " + pedido).Bytes();
                }
            }
            catch (SqliteException ex)
            {
                return Error(t, ex.Message).Bytes();
            }
            return Done(t, 0, 0, 0).Bytes();
        }

        void Deshacer()
        {
            transaccion?.Rollback();
            transaccion?.Dispose();
            transaccion = null;
        }

        byte[] Lote(string tsql)
        {
            Tokens t = new Tokens();
            List<string> sentencias;
            try { sentencias = Traductor.Traducir(tsql); }
            catch (Exception ex) { return Error(t, ex.Message).Bytes(); }
            for (int i = 0; i < sentencias.Count; i++)
            {
                ushort mas = (ushort)(i < sentencias.Count - 1 ? 0x0001 : 0);
                try
                {
                    using SqliteCommand cmd = new SqliteCommand(sentencias[i], sqlite, transaccion);
                    using SqliteDataReader lector = cmd.ExecuteReader();
                    if (lector.FieldCount == 0)
                    {
                        Done(t, (ushort)(0x0010 | mas), 0, lector.RecordsAffected < 0 ? 0 : lector.RecordsAffected);
                        continue;
                    }
                    List<object[]> filas = new List<object[]>();
                    while (lector.Read())
                    {
                        object[] fila = new object[lector.FieldCount];
                        lector.GetValues(fila);
                        filas.Add(fila);
                    }
                    Resultado(t, lector, filas);
                    Done(t, (ushort)(0x0010 | mas), 0xC1, filas.Count);
                }
                catch (SqliteException ex)
                {
                    return Error(t, ex.Message + " [" + sentencias[i] + "]").Bytes();
                }
            }
            if (sentencias.Count == 0) Done(t, 0, 0, 0);
            return t.Bytes();
        }

        // COLMETADATA and ROW tokens: a column whose values are all integers goes as INTN (int, or
        // bigint when one does not fit), any other as NVARCHAR text; every column is nullable.
        static void Resultado(Tokens t, SqliteDataReader lector, List<object[]> filas)
        {
            // Types come from the values in this result rather than from the column, as SQL Server
            // would send them. An empty result sends every column as NVARCHAR, and dates and
            // decimals always arrive as text.
            int columnas = lector.FieldCount;
            int[] largoEntero = new int[columnas];
            for (int c = 0; c < columnas; c++)
            {
                bool enteros = filas.Any(f => f[c] is long) && filas.All(f => f[c] is long || f[c] is DBNull);
                bool grandes = filas.Any(f => f[c] is long v && (v > int.MaxValue || v < int.MinValue));
                largoEntero[c] = enteros ? (grandes ? 8 : 4) : 0;
            }
            t.Byte(0x81); t.UShort(columnas);
            for (int c = 0; c < columnas; c++)
            {
                t.Bytes(0, 0, 0, 0); t.UShort(0x0001);
                if (largoEntero[c] > 0) t.Bytes(0x26, (byte)largoEntero[c]);
                else { t.Byte(0xE7); t.UShort(8000); t.Bytes(Collation); }
                t.BVarchar(lector.GetName(c));
            }
            foreach (object[] fila in filas)
            {
                t.Byte(0xD1);
                for (int c = 0; c < columnas; c++)
                {
                    object v = fila[c];
                    if (largoEntero[c] > 0)
                    {
                        if (v is DBNull) t.Byte(0);
                        else if (largoEntero[c] == 4) { t.Byte(4); t.Bytes(BitConverter.GetBytes((int)(long)v)); }
                        else { t.Byte(8); t.Bytes(BitConverter.GetBytes((long)v)); }
                    }
                    else if (v is DBNull) t.UShort(0xFFFF);
                    else
                    {
                        byte[] bytes = Encoding.Unicode.GetBytes(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
                        t.UShort(bytes.Length); t.Bytes(bytes);
                    }
                }
            }
        }

        static Tokens Done(Tokens t, ushort estado, ushort comando, long filas)
        {
            t.Byte(0xFD); t.UShort(estado); t.UShort(comando); t.Bytes(BitConverter.GetBytes(filas));
            return t;
        }

        // ERROR token (class 16, so SqlClient throws a SqlException with the message) and DONE_ERROR.
        static Tokens Error(Tokens t, string mensaje)
        {
            Tokens e = new Tokens();
            // Every error carries number 50000 and state 1 whatever SQLite reported, unlike SQL
            // Server, which sends the real error number.
            e.Bytes(BitConverter.GetBytes(50000)); e.Byte(1); e.Byte(16);
            byte[] texto = Encoding.Unicode.GetBytes(mensaje);
            e.UShort(mensaje.Length); e.Bytes(texto);
            e.BVarchar("SqlServer"); e.BVarchar(""); e.Bytes(BitConverter.GetBytes(1));
            t.Byte(0xAA); t.UShort(e.Largo); t.Bytes(e.Bytes());
            return Done(t, 0x0002, 0, 0);
        }
    }

    /// <summary>Little-endian writer for TDS tokens.</summary>
    public class Tokens
    {
        readonly MemoryStream m = new MemoryStream();
        public int Largo => (int)m.Length;
        public void Byte(byte b) => m.WriteByte(b);
        public void Bytes(params byte[] b) => m.Write(b, 0, b.Length);
        public void UShort(int v) { m.WriteByte((byte)v); m.WriteByte((byte)(v >> 8)); }
        public void BVarchar(string s) { Byte((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        public byte[] Bytes() => m.ToArray();

        public void EnvCambioTexto(byte tipo, string nuevo, string viejo)
        {
            byte[] n = Encoding.Unicode.GetBytes(nuevo), v = Encoding.Unicode.GetBytes(viejo);
            Byte(0xE3); UShort(3 + n.Length + v.Length); Byte(tipo);
            Byte((byte)nuevo.Length); Bytes(n); Byte((byte)viejo.Length); Bytes(v);
        }

        public void EnvCambioBytes(byte tipo, byte[] nuevo, byte[] viejo)
        {
            Byte(0xE3); UShort(3 + nuevo.Length + viejo.Length); Byte(tipo);
            Byte((byte)nuevo.Length); Bytes(nuevo); Byte((byte)viejo.Length); Bytes(viejo);
        }
    }
}
