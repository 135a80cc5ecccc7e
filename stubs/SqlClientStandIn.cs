// SQL Server 的替身 (stand-in): 本机没有 SQL Server, 把 Npgsql 的工厂注册为 System.Data.SqlClient,
// 让测试和示例在本地 PostgreSQL 上运行. 只有测试和示例编译它.
using System.Data.Common;
using System.Runtime.CompilerServices;
using Npgsql;

internal static class SqlClientStandIn
{
    [ModuleInitializer]
    internal static void Register()
    {
        DbProviderFactories.RegisterFactory("System.Data.SqlClient", NpgsqlFactory.Instance);
    }
}
