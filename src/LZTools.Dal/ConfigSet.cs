/*
 * Plain data carriers for Commands: the provider and connection string a call uses, named
 * parameter values, and a page request.
 */
namespace LZTools.Dal
{
    // 数据库类型
    public enum DataProviderType
    {
        /// <summary>
        /// Its value 0 indexes the provider-name array in Commands, so a new member needs an entry
        /// at the same position there.
        /// </summary>
        SqlServer
    }

    // 数据库连接配置
    public class ConfigSet
    {
        public DataProviderType ProviderType;
        public string ConnectionString;

        public ConfigSet(DataProviderType type, string connectionString)
        {
            ProviderType = type;
            ConnectionString = connectionString;
        }
    }

    // 参数名和参数值
    public class Pair
    {
        public string Name;
        public object Value;

        public Pair(string name, object value)
        {
            Name = name;
            Value = value;
        }
    }

    // 分页信息, 第一页为 1
    public class PagedInfo
    {
        public int PageIndex;
        public int PageSize;

        public PagedInfo(int pageIndex, int pageSize)
        {
            PageIndex = pageIndex;
            PageSize = pageSize;
        }
    }
}
