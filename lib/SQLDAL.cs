/*
 * Thin PostgreSQL access through Npgsql. Each call opens its own connection, binds positional
 * arguments as parameters named p0, p1 and so on, runs one statement and then closes the
 * connection.
 */
using System;
using System.Configuration;
using System.Data;
using Npgsql;

namespace EvreTix.SQLDAL
{
    //PostgreSQL数据访问，连接串取自Web.config的Connection
    public static class SqlHelper
    {
        static NpgsqlCommand Command(NpgsqlConnection conn, string sql, object[] args)
        {
            NpgsqlCommand cmd = new NpgsqlCommand(sql, conn);
            for (int i = 0; i < args.Length; i++)
            {
                // Null arguments are sent as SQL NULL through DBNull.Value.
                cmd.Parameters.AddWithValue("p" + i, args[i] ?? DBNull.Value);
            }
            return cmd;
        }

        static NpgsqlConnection Open()
        {
            NpgsqlConnection conn = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["Connection"].ConnectionString);
            conn.Open();
            return conn;
        }

        //SQL中以@p0,@p1...引用参数
        public static DataTable ExecuteTable(string sql, params object[] args)
        {
            using (NpgsqlConnection conn = Open())
            {
                DataTable dt = new DataTable();
                // Load reads every row before the using block closes the connection, so the
                // returned table stays usable.
                dt.Load(Command(conn, sql, args).ExecuteReader());
                return dt;
            }
        }

        public static int ExecuteNonQuery(string sql, params object[] args)
        {
            using (NpgsqlConnection conn = Open())
            {
                // Returns the number of affected rows.
                return Command(conn, sql, args).ExecuteNonQuery();
            }
        }
    }
}
