/*
 * Opens MySQL connections from the "pos" connection string and fills DataTables from SQL text;
 * EstablishConnection returns an open connection for List, and neither method closes it.
 */
using System.Configuration;
using System.Data;
using MySql.Data.MySqlClient;

namespace POSMySQL.POSControl
{
    public class CDBUtil
    {
        public MySqlConnection EstablishConnection()
        {
            MySqlConnection conn = new MySqlConnection(ConfigurationManager.ConnectionStrings["pos"].ConnectionString);
            conn.Open();
            return conn;
        }

        public DataTable List(string sql, MySqlConnection conn)
        {
            DataTable data = new DataTable();
            using (MySqlDataAdapter adapter = new MySqlDataAdapter(sql, conn))
            {
                // Fill leaves an already-open connection open afterward.
                adapter.Fill(data);
            }
            return data;
        }
    }
}
