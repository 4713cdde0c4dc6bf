/*
 * A thin SQL Server access layer. It builds command text by joining caller-supplied table names,
 * column lists, values and conditions, and runs it on one connection created in the constructor
 * from the conString setting. insertar, modificar and eliminar close and then dispose that
 * connection, which leaves it unusable, so an instance must not be used again after one of them.
 * consultar only closes the connection, so it can be called repeatedly. Results come back as
 * strings (the new identity or an affected-row count) or as a DataTable copied from a data reader.
 */
namespace Fichas.Datos.ConexionBD
{
    using System;
    using System.Collections;
    using System.Configuration;
    using System.Data;
    using System.Data.SqlClient;

    public class Conexion
    {
        private SqlConnection sqlConnection;
        private SqlCommand sqlCommand;
        private SqlDataReader sqlDataReader;
        private ConnectionStringSettings conString;

        public Conexion()
        {
            this.conString = ConfigurationManager.ConnectionStrings["conString"];
            // With no conString entry the connection stays null, and every later method throws
            // NullReferenceException when it opens it.
            if (this.conString == null)
                return;
            this.sqlConnection = new SqlConnection(this.conString.ConnectionString);
        }

        public string insertar(string strNombreTabla, string strParametros, string strValores)
        {
            string cmdText = " INSERT INTO " + strNombreTabla.Trim();
            cmdText = cmdText + " (" + strParametros.Trim() + ") ";
            // The appended SELECT returns the identity generated by this INSERT, which
            // ExecuteScalar reads; a new row with id 57 yields "57". If there is no identity, the
            // NULL result converts to an empty string. Unlike the table and column list,
            // strValores is not trimmed.
            cmdText = cmdText + " VALUES (" + strValores + ") SELECT CAST(scope_identity() AS int) ;";
            try
            {
                this.sqlConnection.Open();
                this.sqlCommand = new SqlCommand(cmdText, this.sqlConnection);
                return Convert.ToString(this.sqlCommand.ExecuteScalar());
            }
            finally
            {
                // Runs even when the command fails, so the connection never stays open; the
                // following Dispose ends this instance's usefulness.
                this.sqlConnection.Close();
                this.sqlConnection.Dispose();
            }
        }

        public string modificar(string strNombreTabla, string strValores, string strWhere)
        {
            string cmdText = "UPDATE " + strNombreTabla.Trim() + " SET " + strValores.Trim() + " WHERE " + strWhere + ";";
            try
            {
                this.sqlConnection.Open();
                this.sqlCommand = new SqlCommand(cmdText, this.sqlConnection);
                // ExecuteNonQuery reports the number of affected rows, returned as text, for
                // example "3".
                return Convert.ToString(this.sqlCommand.ExecuteNonQuery());
            }
            finally
            {
                this.sqlConnection.Close();
                this.sqlConnection.Dispose();
            }
        }

        public string eliminar(string strNombreTabla, string strWhere)
        {
            string cmdText = " DELETE FROM " + strNombreTabla.Trim() + " WHERE " + strWhere.Trim() + ";";
            try
            {
                this.sqlConnection.Open();
                this.sqlCommand = new SqlCommand(cmdText, this.sqlConnection);
                return Convert.ToString(this.sqlCommand.ExecuteNonQuery());
            }
            finally
            {
                this.sqlConnection.Close();
                this.sqlConnection.Dispose();
            }
        }

        public DataTable consultar(string strQuery, string strWhere)
        {
            string consulta = strQuery.Trim();
            string condicion = strWhere.Trim();
            string cmdText;
            try
            {
                // Query and condition are joined with one space. " SELECT* FROM fiMedico" plus
                // "WHERE fimeCodigo=5" becomes "SELECT* FROM fiMedico WHERE fimeCodigo=5". A null
                // strWhere throws at the Trim above.
                if (condicion == "")
                    cmdText = consulta;
                else
                    cmdText = consulta + " " + condicion;
                this.sqlCommand = new SqlCommand(cmdText, this.sqlConnection);
                this.sqlConnection.Open();
                this.sqlDataReader = this.sqlCommand.ExecuteReader();
                // The schema table has one row per result column, and builds a matching typed
                // DataColumn for each.
                DataTable schemaTable = this.sqlDataReader.GetSchemaTable();
                DataTable dataTable = new DataTable();
                ArrayList arrayList = new ArrayList();
                if (schemaTable != null)
                {
                    foreach (DataRow row in schemaTable.Rows)
                    {
                        DataColumn column = new DataColumn(Convert.ToString(row["ColumnName"]), (Type)row["DataType"]);
                        // Copying the unique and null flags makes the DataTable enforce them, so a
                        // duplicate value in a column reported as unique throws
                        // ConstraintException when its row is added.
                        column.Unique = (bool)row["IsUnique"];
                        column.AllowDBNull = (bool)row["AllowDBNull"];
                        column.AutoIncrement = (bool)row["IsAutoIncrement"];
                        // The list keeps columns in reader ordinal order, so index i below pairs
                        // reader column i with DataColumn i.
                        arrayList.Add(column);
                        dataTable.Columns.Add(column);
                    }
                }
                while (this.sqlDataReader.Read())
                {
                    DataRow row = dataTable.NewRow();
                    for (int index = 0; index < arrayList.Count; ++index)
                        row[(DataColumn)arrayList[index]] = this.sqlDataReader[index];
                    dataTable.Rows.Add(row);
                }
                return dataTable;
            }
            finally
            {
                // Only Close, not Dispose, so the same Conexion can run another query afterwards.
                this.sqlConnection.Close();
            }
        }
    }
}
