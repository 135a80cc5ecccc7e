using System;
using System.Collections.Generic;
using System.Data;
using Cm.SRV;
using LZTools.Dal;
using Xunit;

namespace Cm.SRV.Tests
{
    public class CommonSrvTests
    {
        // 每个测试前重建表和存储过程
        public CommonSrvTests()
        {
            CommonSrv.ExecuteNonQuery(new List<string> {
                "drop table if exists t_user",
                "create table t_user (id int primary key, name text)",
                "insert into t_user values (1, 'a'), (2, 'b'), (3, 'O''Neil'), (4, 'd'), (5, 'e')",
                "create or replace procedure p_add_user(p_id int, p_name text) language sql as $$ insert into t_user values (p_id, p_name) $$" });
        }

        [Fact]
        public void QueryReturnsRows()
        {
            Assert.Equal(5, CommonSrv.ExecuteQuery("select * from t_user").Rows.Count);
            DataTable dt = CommonSrv.ExecuteQuery("select name from t_user where id = @id", new[] { new Pair("@id", 2) });
            Assert.Equal("b", dt.Rows[0]["name"]);
        }

        [Fact]
        public void PagedQueryReturnsOnePage()
        {
            DataTable dt = CommonSrv.ExecuteQuery(new PagedInfo(2, 2), "select id from t_user order by id");
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal(3, dt.Rows[0]["id"]);
            dt = CommonSrv.ExecuteQuery(new PagedInfo(2, 3), "select id from t_user where id > @id order by id", new[] { new Pair("@id", 1) });
            Assert.Equal(5, dt.Rows[0]["id"]);
        }

        [Fact]
        public void ReaderReadsRows()
        {
            int n = 0;
            using (IDataReader r = CommonSrv.ExecuteReader("select name from t_user"))
            {
                while (r.Read()) n++;
            }
            Assert.Equal(5, n);
        }

        [Fact]
        public void ScalarsAndFailingSql()
        {
            Assert.Equal("O'Neil", CommonSrv.ExecuteScalarStr("select name from t_user where id = 3"));
            Assert.Equal(5, CommonSrv.ExecuteScalarInt("select count(*) from t_user"));
            Assert.Equal("", CommonSrv.ExecuteScalarStr("select name from no_table"));
        }

        [Fact]
        public void CountByFieldEscapesQuoteAndMissingTableGivesMinusOne()
        {
            Assert.Equal(1, CommonSrv.ExecuteScalarInt("t_user", "name", "O'Neil"));
            Assert.Equal(-1, CommonSrv.ExecuteScalarInt("no_table", "name", "a"));
        }

        [Fact]
        public void LooksUpFieldByAnother()
        {
            Assert.Equal("3", CommonSrv.ExecuteScalarStr("t_user", "id", "name", "O'Neil"));
        }

        [Fact]
        public void NonQueryReturnsRowsAffected()
        {
            Assert.Equal(2, CommonSrv.ExecuteNonQuery("delete from t_user where id > 3"));
            Assert.Equal(1, CommonSrv.ExecuteNonQuery("update t_user set name = @name where id = @id", new[] { new Pair("@name", "z"), new Pair("@id", 1) }));
            Assert.Equal("z", CommonSrv.ExecuteScalarStr("t_user", "name", "id", "1"));
            Assert.Equal(-1, CommonSrv.ExecuteNonQuery(""));
        }

        [Fact]
        public void BatchIsAllOrNone()
        {
            Assert.Equal(2, CommonSrv.ExecuteNonQuery(new List<string> { "insert into t_user values (6, 'f')", "delete from t_user where id = 1" }));
            Assert.ThrowsAny<Exception>(() => CommonSrv.ExecuteNonQuery(new List<string> { "insert into t_user values (7, 'g')", "insert into t_user values (6, 'f')" }));
            Assert.Equal(0, CommonSrv.ExecuteScalarInt("t_user", "id", "7"));
            Assert.Equal(-1, CommonSrv.ExecuteNonQuery(new List<string>()));
        }

        [Fact]
        public void ProcedureRuns()
        {
            CommonSrv.ExecuteProcedure("p_add_user", new[] { new Pair("@p_id", 8), new Pair("@p_name", "h") });
            Assert.Equal("h", CommonSrv.ExecuteScalarStr("t_user", "name", "id", "8"));
        }

        [Fact]
        public void ToIdListQuotesEachId()
        {
            Assert.Equal("'a','b','O''Neil'", CommonSrv.ToIdList("|a|b|O'Neil|"));
        }
    }
}
