#!/usr/bin/env dotnet
#:package Npgsql@10.0.3
#:project ../src/Cm.SRV
#:include ../stubs/SqlClientStandIn.cs
#:property AppConfig=../App.config
using System.Data;
using Cm.SRV;
using LZTools.Dal;

// Recreating demo gives each run an empty table for the three inserts below.
CommonSrv.ExecuteNonQuery("drop table if exists demo; create table demo (id int, name text)");
// The names bind as the @a, @b and @c parameters by their Pair names.
CommonSrv.ExecuteNonQuery("insert into demo values (1, @a), (2, @b), (3, @c)", new[] { new Pair("@a", "Li"), new Pair("@b", "Wang"), new Pair("@c", "Zhang") });
Console.WriteLine("Zhang: id " + CommonSrv.ExecuteScalarStr("demo", "id", "name", "Zhang"));
// Page 2 of size 2 skips ids 1 and 2, leaving only id 3.
foreach (DataRow row in CommonSrv.ExecuteQuery(new PagedInfo(2, 2), "select * from demo order by id").Rows)
{
    Console.WriteLine("page 2: " + row["id"] + " " + row["name"]);
}
