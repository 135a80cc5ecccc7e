// SQL Server 的替身: 把 Npgsql 的工厂注册为 System.Data.SqlClient, 让测试和示例用本地 PostgreSQL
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
