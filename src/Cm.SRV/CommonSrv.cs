/*
 * Runs SQL text and stored procedures against one SQL Server database through a shared command
 * object and configuration built once in the static constructor. Query methods reduce each DataSet
 * to its first table, or null. Scalar helpers turn failures into "", -1 or null, while the
 * non-query helpers let exceptions reach the caller.
 */
using System;
using System.Data;
using System.Configuration;
using System.Text;
using LZTools.Dal;

namespace Cm.SRV
{
    [Serializable]
    public class CommonSrv
    {
        public const string USER_DEFAULT_PASS = "xEQc0aj4I9IEIu";		// 用户默认密码
        public static int AppPageSize;     // 系统本地应用使用, 应用应该第一个设置,改变它的值
        public static int RemoteAppPageSize; //处理远程数据时取调用后使用的值

        private static ICommands cmd = null; 
        internal static ConfigSet config = null;
         
        // 定义静态配置文件
        static CommonSrv()
        { 
            // Runs once, before any member is first used, so every method below shares this config
            // and cmd.
            config = new ConfigSet(DataProviderType.SqlServer, ConfigurationManager.AppSettings["MainConnectionString"]);
            cmd = new Commands(config); 
		}

        #region DataSet 赋值操作
		
        // 判断 DataSet 是否为空
        public static bool DataSetIsNullOrEmpty(DataSet ds)
        {
            // A DataSet with no tables counts as empty; one holding empty tables does not.
            return ds == null || ds.Tables.Count == 0;
        }

        // 返回 DataSet 的第一个数据表
        public static DataTable DataSetFirstTable(DataSet ds)
        {
            // Callers of ExecuteQuery get null here rather than an empty DataTable, so they must
            // check for null.
            if (DataSetIsNullOrEmpty(ds)) return null;
            else return ds.Tables[0];
        }

        // 执行 cmdText 查询语句, 并返回一个 IDataReader
        public static IDataReader ExecuteReader(string cmdText)
        {
            return cmd.ExecuteReader(config, cmdText);
        }

        #endregion

        #region 数据转化

        // 执行 cmdText 查询语句, 并返回第一个数据表
        public static DataTable ExecuteQuery(string cmdText)
        {
            DataSet ds = cmd.ExecuteQuery(config, cmdText);
            return DataSetFirstTable(ds);
        }

        // 执行 cmdText 查询语句, 返回第一个数据表 (用存储过程的参数名的值)
        public static DataTable ExecuteQuery(string cmdText, Pair[] pairs)
        {
            DataSet ds = cmd.ExecuteQuery(config, cmdText, pairs);
            return DataSetFirstTable(ds);
        }

        public static DataTable ExecuteQuery(PagedInfo pi, string cmdText)
        {
            // The paging info is passed through unchanged, and only the first result table is
            // kept.
            DataSet ds = cmd.ExecuteQuery(config, pi, cmdText);
            return DataSetFirstTable(ds);
        }

        public static DataTable ExecuteQuery(PagedInfo pi, string cmdText, Pair[] pairs)
        {
            DataSet ds = cmd.ExecuteQuery(config, pi, cmdText, pairs);
            return DataSetFirstTable(ds);
        }

        #endregion

        #region 查询方法

        public static string ExecuteScalarStr(string cmdText)
        {
            
            // Any exception is swallowed and returned as "", so a failure looks the same as an
            // empty value.
            try
            {
                return cmd.ExecuteScalarStr(config, cmdText, CommandType.Text);
            }
            catch
            {
                return "";
            }
        }

        public static int ExecuteScalarInt(string cmdText)
        {
            return cmd.ExecuteScalarInt(config, cmdText, CommandType.Text);
        }

        /// <summary>
        /// 判断某字段是否存在
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="fieldName">字段名</param>
        /// <param name="fieldValue">字段值</param>
        /// <returns></returns>
        public static int ExecuteScalarInt(string tableName, string fieldName, string fieldValue)
        {
            try
            {
                // Counts rows where the field equals the value. For example, a'b becomes the
                // literal 'a''b'. Any exception gives -1, which stays distinct from a real count
                // of 0.
                return ExecuteScalarInt(String.Format("select count(*) from {0} where {1} = '{2}' ", tableName, fieldName, EscapeSqlValue(fieldValue)));
            }
            catch
            {
                return -1;
            }
        }

        #endregion

        #region 执行方法

        public static int ExecuteNonQuery(string cmdText)
        {
            // Null or empty text returns -1 without touching the database. Otherwise the catch
            // rethrows, so errors reach the caller unchanged.
            if (cmdText == null || cmdText.Length == 0) return -1;
            try
            {
                return cmd.ExecuteNonQuery(config, cmdText);
            }
            catch (Exception) {
				throw;
			}
        }
		
        public static int ExecuteNonQuery(string cmdText, Pair[] pairs)
        {
            if (cmdText == null || cmdText.Length == 0) return -1;
            try
            {
                return cmd.ExecuteNonQuery(config, cmdText, CommandType.Text, pairs);
            }
            catch {
				throw;
			}
        }

        public static int ExecuteNonQuery(System.Collections.Generic.List<string> sqlList)
        {
            if (sqlList == null || sqlList.Count == 0) return -1;
            try
            {
                // The statements go to TransactionCommit as one array, in list order.
                return cmd.TransactionCommit(config, sqlList.ToArray());
            }
            catch {
				throw;
			}
        }

        /// <summary>
        /// 执行存储过程方法
        /// </summary>
        /// <param name="procedureName">存储过程名称</param>
        /// <param name="pairs">存储参数</param>
        /// <returns></returns>
        public static int ExecuteProcedure(string procedureName, Pair[] pairs)
        {
            // This is the same call as the parameterised ExecuteNonQuery, but with
            // CommandType.StoredProcedure, so procedureName is a procedure name rather than SQL
            // text.
            return cmd.ExecuteNonQuery(config, procedureName, CommandType.StoredProcedure, pairs);
        }

        #endregion

        #region 系统应用

        public static string ToIdList(string idlist)
        {
            // Only one pipe is trimmed from each end. For example, "|1|2|" becomes "1|2" and then
            // '1','2'. An empty string gives '', and null throws on Length.
            if (idlist.Length > 0 && idlist[idlist.Length - 1] == '|') idlist = idlist.Remove(idlist.Length - 1);
            if (idlist.Length > 0 && idlist[0] == '|') idlist = idlist.Remove(0, 1);
            // Quotes are doubled before the pipes are replaced, so the quotes added below stay
            // unescaped.
            idlist = EscapeSqlValue(idlist);

            StringBuilder sb = new StringBuilder(idlist, idlist.Length + 20);
            sb.Insert(0, "'");
            sb.Replace("|", "','");
            sb.Append("'");

            return sb.ToString();
        }
        
        public static string ExecuteScalarStr(string tableName, string selFieldName, string fieldName, string fieldValue)
        {
            try
            {
                // A query failure already comes back as "" from the one-argument overload rather
                // than reaching this catch.
                return ExecuteScalarStr(String.Format("select {1} from {0} where {2} = '{3}' ", tableName, selFieldName, fieldName, EscapeSqlValue(fieldValue)));
            }
            catch
            {
                return null;
            }
        }

        // 转义 SQL 字符串常量中的单引号
        private static string EscapeSqlValue(string value)
        {
            // Doubles each single quote so the value can sit inside '...' in SQL text; null stays
            // null.
            return value == null ? null : value.Replace("'", "''");
        }

        #endregion

    }
}
