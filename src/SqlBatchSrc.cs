/*
 * Copies a SQL Server table into a dBASE file. The constructor first reads one row with its schema
 * and builds a CREATE TABLE statement, which recreates the file through the ODBC dBASE driver. It
 * then streams every server row into that file through FastDBF. Both steps use the one
 * SqlConnection set up in getTableStructure, so that method must run before getData.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using SocialExplorer.IO.FastDBF;
using System.IO;
using System.Windows.Forms;

namespace Import_Export_Wizard
{
    class SqlBatchSrc
    {
        protected SqlDataAdapter bDa;

        protected string fullPath = string.Empty;
        protected string server = string.Empty;
        protected string database = string.Empty;
        protected string table = string.Empty;

        FileInfo f;

        protected SqlConnection bConn = new SqlConnection();

        public SqlBatchSrc(string srvr, string dtbse, string tbl, string fPath)
        {
            fullPath = fPath;
            server = srvr;
            database = dtbse;
            table = tbl;

            f = new FileInfo(fullPath);

            getTableStructure();
            getData();
        }

        private void getTableStructure()
        {
            DataSet bDs = new DataSet();
            // Uses Windows authentication; the timeout value is in seconds.
            bConn.ConnectionString = @"Data Source=" + server + ";Initial Catalog=" + database + ";Integrated Security=SSPI;Connection Timeout=100000";

            // Only column metadata is needed here, so a single row keeps the fill small.
            bDa = new SqlDataAdapter("select top 1 * from " + table, bConn);
            bDa.Fill(bDs);
            // FillSchema supplies the MaxLength that the string mapping below reads.
            bDa.FillSchema(bDs, SchemaType.Mapped);

            StringBuilder sb = new StringBuilder();

            // The dBASE table name is the file name, for example "sales.dbf", so running this
            // statement writes that file.
            sb.Append("CREATE TABLE [" + f.Name + "] (");

            for (int i = 0; i < bDs.Tables[0].Columns.Count; i++)
		    {
                sb.Append(" [" + bDs.Tables[0].Columns[i].ColumnName + "] ");
                if (bDs.Tables[0].Columns[i].DataType == System.Type.GetType("System.String"))
                {
                    // Text width is capped at 254: an nvarchar(500) column becomes VARCHAR(254),
                    // while an nvarchar(40) column stays VARCHAR(40).
                    sb.Append("VARCHAR(" + Math.Min(bDs.Tables[0].Columns[i].MaxLength, 254).ToString() + "),");
                }
                else if ((bDs.Tables[0].Columns[i].DataType == System.Type.GetType("System.Double")) || (bDs.Tables[0].Columns[i].DataType == System.Type.GetType("System.Decimal")))
                {
                    sb.Append("FLOAT,");
                }
                else if (bDs.Tables[0].Columns[i].DataType == System.Type.GetType("System.DateTime"))
                {
                    sb.Append("DATETIME,");
                }
                else if ((bDs.Tables[0].Columns[i].DataType == System.Type.GetType("System.Int16")) || (bDs.Tables[0].Columns[i].DataType == System.Type.GetType("System.Int32")))
                {
                    sb.Append("INT,");
                }
                else if (bDs.Tables[0].Columns[i].DataType == System.Type.GetType("System.Int64"))
                {
                    sb.Append("BIGINT,");
                }
                else if (bDs.Tables[0].Columns[i].DataType == System.Type.GetType("System.Boolean"))
                {
                    sb.Append("BIT,");
                }
                else
                {
                    // Any other type, such as a GUID or binary column, is stored as text.
                    sb.Append("VARCHAR(254),");
                }
            }
            // Drops the comma left after the last column definition.
            sb.Remove(sb.Length - 1, 1);
            sb.Append(")");

            createDbfTable(sb.ToString());
        }

        private void getData()
        {
            try {
                SqlCommand srvrqry = new SqlCommand("select * from " + table, bConn);
                DbfFile dbfDa = new DbfFile();
                // Opens the file that createDbfTable just made. Fields are filled by position, so
                // the server column order must match the created columns.
                dbfDa.Open(this.fullPath, FileMode.Open);
                DbfRecord rec = new DbfRecord(dbfDa.Header);

                bConn.Open();
                SqlDataReader sr = srvrqry.ExecuteReader();

                while (sr.Read())
                {
                    for (int b = 0; b < sr.FieldCount; b++)
                    {
                        // Every value is written as text through ToString.
                        rec[b] = sr[b].ToString();
                        // The check is true when b is 0, so UI messages are pumped at least once
                        // per row.
                        if (b % 10000 == 0) Application.DoEvents();
                    }
                    dbfDa.Write(rec, true);
                }
                sr.Close();
                bConn.Close();
                dbfDa.Close();
            } catch (IOException exc) {
                MessageBox.Show(exc.ToString() + "\n\nUsually this happens when the file size exceeds 2.0 GB.", "IOException Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void createDbfTable(String sql)
        {
            // Dbq names the directory, and the driver treats each .dbf file in it as a table.
            OdbcConnection dbfConn = new OdbcConnection("Driver={Microsoft dBASE Driver (*.dbf)};DriverID=277;Dbq=" + f.DirectoryName + ";");
            dbfConn.ConnectionTimeout = 100000;
            OdbcCommand dbfQry = new OdbcCommand(sql, dbfConn);

            // The existing file is deleted first so that CREATE TABLE does not collide with it.
            f.Delete();
            dbfConn.Open();
            dbfQry.ExecuteNonQuery();
            dbfConn.Close();
        }
    }
}
