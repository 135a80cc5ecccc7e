/*
 * Runs SQL through ADO.NET provider factories picked by ConfigSet.ProviderType. Every public
 * method goes through CreateCommand, which builds the connection and command, binds the Pair
 * parameters and opens the connection. The caller then owns that open connection and disposes it,
 * or hands it to the reader through CloseConnection. Results come back as a reader, a DataSet
 * (optionally one page), a converted scalar or an affected-row count, and TransactionCommit reuses
 * one command for a statement list under one transaction.
 */
using System;
using System.Data;
using System.Data.Common;

namespace LZTools.Dal
{
    /// <summary>
    /// Every member takes its ConfigSet per call rather than from the instance.
    /// </summary>
    public interface ICommands
    {
        IDataReader ExecuteReader(ConfigSet config, string cmdText);
        DataSet ExecuteQuery(ConfigSet config, string cmdText, Pair[] pairs = null);
        DataSet ExecuteQuery(ConfigSet config, PagedInfo pi, string cmdText, Pair[] pairs = null);
        string ExecuteScalarStr(ConfigSet config, string cmdText, CommandType type);
        int ExecuteScalarInt(ConfigSet config, string cmdText, CommandType type);
        int ExecuteNonQuery(ConfigSet config, string cmdText, CommandType type = CommandType.Text, Pair[] pairs = null);
        int TransactionCommit(ConfigSet config, string[] cmdTexts);
    }

    // 经 ADO.NET 执行命令, 每次调用用一个新连接
    public class Commands : ICommands
    {
        // 各 DataProviderType 的提供程序名, 工厂由使用本库的程序注册
        private static readonly string[] providerNames = { "System.Data.SqlClient" };

        // 配置由每次调用传入
        public Commands(ConfigSet config)
        {
        }

        // 打开连接, 建立带参数的命令
        private DbCommand CreateCommand(ConfigSet config, string cmdText, CommandType type, Pair[] pairs)
        {
            // The enum value indexes providerNames, so SqlServer (0) selects
            // System.Data.SqlClient; GetFactory throws if no factory is registered under that
            // name.
            DbConnection conn = DbProviderFactories.GetFactory(providerNames[(int)config.ProviderType]).CreateConnection();
            conn.ConnectionString = config.ConnectionString;
            DbCommand command = conn.CreateCommand();
            command.CommandText = cmdText;
            command.CommandType = type;
            foreach (Pair pair in pairs ?? new Pair[0])
            {
                DbParameter p = command.CreateParameter();
                p.ParameterName = pair.Name;
                // A null Value is sent as DBNull.Value, that is SQL NULL.
                p.Value = pair.Value ?? DBNull.Value;
                command.Parameters.Add(p);
            }
            conn.Open();
            return command;
        }

        // 关闭读取器时关闭连接
        public IDataReader ExecuteReader(ConfigSet config, string cmdText)
        {
            DbCommand command = CreateCommand(config, cmdText, CommandType.Text, null);
            try
            {
                return command.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                // If execution fails, no reader owns the connection yet, so it is disposed here
                // before rethrowing.
                command.Connection.Dispose();
                throw;
            }
        }

        public DataSet ExecuteQuery(ConfigSet config, string cmdText, Pair[] pairs = null)
        {
            // A null PagedInfo fills the whole result.
            return ExecuteQuery(config, null, cmdText, pairs);
        }

        // 有分页信息时只取该页的行
        public DataSet ExecuteQuery(ConfigSet config, PagedInfo pi, string cmdText, Pair[] pairs = null)
        {
            DataSet ds = new DataSet();
            using (DbCommand command = CreateCommand(config, cmdText, CommandType.Text, pairs))
            using (command.Connection)
            {
                // Taking the factory from the connection keeps the adapter on the same provider.
                DbDataAdapter adapter = DbProviderFactories.GetFactory(command.Connection).CreateDataAdapter();
                adapter.SelectCommand = command;
                // Page n of size s starts at record (n-1)*s, so PagedInfo(2, 2) skips two rows and
                // keeps the next two; the SQL text is not rewritten, the adapter skips the rows
                // itself and names the table Table, as an unpaged Fill does.
                if (pi == null) adapter.Fill(ds);
                else adapter.Fill(ds, (pi.PageIndex - 1) * pi.PageSize, pi.PageSize, "Table");
            }
            return ds;
        }

        /// <summary>
        /// Returns the first column of the first row, or null when there are no rows.
        /// </summary>
        private object ExecuteScalar(ConfigSet config, string cmdText, CommandType type)
        {
            using (DbCommand command = CreateCommand(config, cmdText, type, null))
            using (command.Connection)
            {
                return command.ExecuteScalar();
            }
        }

        public string ExecuteScalarStr(ConfigSet config, string cmdText, CommandType type)
        {
            // Convert.ToString maps both null and DBNull to an empty string.
            return Convert.ToString(ExecuteScalar(config, cmdText, type));
        }

        public int ExecuteScalarInt(ConfigSet config, string cmdText, CommandType type)
        {
            // Null becomes 0 and a long count such as 5L becomes 5, while DBNull throws
            // InvalidCastException.
            return Convert.ToInt32(ExecuteScalar(config, cmdText, type));
        }

        public int ExecuteNonQuery(ConfigSet config, string cmdText, CommandType type = CommandType.Text, Pair[] pairs = null)
        {
            using (DbCommand command = CreateCommand(config, cmdText, type, pairs))
            using (command.Connection)
            {
                return command.ExecuteNonQuery();
            }
        }

        // 在一个事务中执行全部语句, 返回影响的行数之和; 出错时事务未提交即回滚
        public int TransactionCommit(ConfigSet config, string[] cmdTexts)
        {
            int r = 0;
            // The text stays null here, and each statement is then assigned to this same command
            // in turn.
            using (DbCommand command = CreateCommand(config, null, CommandType.Text, null))
            using (command.Connection)
            using (DbTransaction tran = command.Connection.BeginTransaction())
            {
                // ADO.NET requires a command on a connection with a pending transaction to be
                // enlisted in it before it executes.
                command.Transaction = tran;
                foreach (string cmdText in cmdTexts)
                {
                    command.CommandText = cmdText;
                    // Affected rows add up, so one insert plus one delete returns 2; an empty
                    // array commits nothing and returns 0.
                    r += command.ExecuteNonQuery();
                }
                tran.Commit();
            }
            return r;
        }
    }
}
