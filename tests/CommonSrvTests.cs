/*
 * Tests the CommonSrv static facade against a live database. xUnit builds a fresh instance per
 * test, so the constructor's rebuild keeps the tests from seeing each other's changes. Beyond
 * plain results, the tests pin the facade's fallbacks, such as -1 for an empty command or batch.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Cm.SRV;
using LZTools.Dal;
using Xunit;

public class CommonSrvTests
{
    // 每个测试前重建表 (id 1 到 5) 和存储过程
    public CommonSrvTests()
    {
        // Row 3 holds an apostrophe, so the lookups and ToIdList are tested on quoting.
        CommonSrv.ExecuteNonQuery(new List<string> { "drop table if exists t_user",
            "create table t_user (id int primary key, name text)",
            "insert into t_user values (1, 'a'), (2, 'b'), (3, 'O''Neil'), (4, 'd'), (5, 'e')",
            "create or replace procedure p_add(p_id int, p_name text) language sql as 'insert into t_user values (p_id, p_name)'" });
    }

    [Fact]
    public void Query()
    {
        Assert.Equal(5, CommonSrv.ExecuteQuery("select * from t_user").Rows.Count);
        Assert.Equal("b", CommonSrv.ExecuteQuery("select name from t_user where id = @id", new[] { new Pair("@id", 2) }).Rows[0][0]);
    }

    [Fact]
    public void PagedQuery()
    {
        DataTable dt = CommonSrv.ExecuteQuery(new PagedInfo(2, 2), "select id from t_user order by id");
        Assert.Equal(2, dt.Rows.Count);
        // Page 2 of size 2 starts at record 2, so ids 3 and 4 come back.
        Assert.Equal(3, dt.Rows[0][0]);
        // With id > 1 the rows are ids 2 to 5, and page 2 of size 3 starts at record 3, leaving
        // only id 5.
        Assert.Equal(5, CommonSrv.ExecuteQuery(new PagedInfo(2, 3), "select id from t_user where id > @id order by id", new[] { new Pair("@id", 1) }).Rows[0][0]);
    }

    [Fact]
    public void Reader()
    {
        DataTable dt = new DataTable();
        dt.Load(CommonSrv.ExecuteReader("select name from t_user"));
        Assert.Equal(5, dt.Rows.Count);
    }

    [Fact]
    public void Scalars()
    {
        Assert.Equal("b", CommonSrv.ExecuteScalarStr("select name from t_user where id = 2"));
        Assert.Equal(5, CommonSrv.ExecuteScalarInt("select count(*) from t_user"));
        // A failing scalar query is expected to yield an empty string, not an exception.
        Assert.Equal("", CommonSrv.ExecuteScalarStr("select name from no_table"));
    }

    [Fact]
    public void CountByField()
    {
        Assert.Equal(1, CommonSrv.ExecuteScalarInt("t_user", "name", "O'Neil"));
        // A missing table is expected to yield -1 rather than an exception.
        Assert.Equal(-1, CommonSrv.ExecuteScalarInt("no_table", "name", "a"));
    }

    [Fact]
    public void LookUpField()
    {
        Assert.Equal("3", CommonSrv.ExecuteScalarStr("t_user", "id", "name", "O'Neil"));
    }

    [Fact]
    public void NonQuery()
    {
        Assert.Equal(2, CommonSrv.ExecuteNonQuery("delete from t_user where id > 3"));
        Assert.Equal(1, CommonSrv.ExecuteNonQuery("update t_user set name = @name where id = @id", new[] { new Pair("@name", "z"), new Pair("@id", 1) }));
        Assert.Equal(-1, CommonSrv.ExecuteNonQuery(""));
    }

    [Fact]
    public void BatchIsAllOrNone()
    {
        Assert.Equal(2, CommonSrv.ExecuteNonQuery(new List<string> { "insert into t_user values (6, 'f')", "delete from t_user where id = 1" }));
        // Id 6 already exists from the previous batch, so the second insert breaks the primary key
        // and the whole batch fails.
        Assert.ThrowsAny<Exception>(() => CommonSrv.ExecuteNonQuery(new List<string> { "insert into t_user values (7, 'g')", "insert into t_user values (6, 'f')" }));
        // Counting id 7 gives 0, so the first insert of the failed batch was rolled back too.
        Assert.Equal(0, CommonSrv.ExecuteScalarInt("t_user", "id", "7"));
        Assert.Equal(-1, CommonSrv.ExecuteNonQuery(new List<string>()));
    }

    [Fact]
    public void Procedure()
    {
        CommonSrv.ExecuteProcedure("p_add", new[] { new Pair("@p_id", 8), new Pair("@p_name", "h") });
        Assert.Equal("h", CommonSrv.ExecuteScalarStr("t_user", "name", "id", "8"));
    }

    [Fact]
    public void ToIdList()
    {
        // Pipe-separated ids become a quoted list, with the empty ends dropped and the inner quote
        // doubled.
        Assert.Equal("'a','b','O''Neil'", CommonSrv.ToIdList("|a|b|O'Neil|"));
    }
}
