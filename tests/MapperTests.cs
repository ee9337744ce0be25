/*
 * Tests ObjectMapper, TObject, ReaderMapper and CommonSqlExecute against users rows seeded by
 * Db.ResetUsers, where age is ten times the name's length. They cover converting column values to
 * property types and reading rows into DataTableBaseEntity. They also cover XML export and add,
 * update and delete through ReaderMapper on a plain object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JALDERO.DBModule;
using JALDERO.SPL.ORM;
using Xunit;

namespace JALDERO.SPL.Tests
{
    public class MapperTests
    {
        [Fact]
        public void ObjectMapperReadsRowsIntoEntities()
        {
            Db.ResetUsers("ann", "carol");
            IList<BaseEntity> users = new ObjectMapper(new User(), "select * from users order by id").DatatableToObject();
            // role was never inserted, so each row carries the table default 'guest'.
            Assert.Equal(new[] { "ann 30 guest", "carol 50 guest" }, new List<BaseEntity>(users).ConvertAll(u => ((User)u).name + " " + ((User)u).age + " " + ((User)u).role));

            // Each column arrives as a different SQLite type and must fill a different property
            // type. A null fills int?, an integer 1 fills bool, text fills Guid and DateTime, and
            // a real fills decimal.
            Typed typed = (Typed)new ObjectMapper(new Typed(), "select null as count, 1 as flag, '6f1c0a4e-2b8e-4f7e-9a51-0c2d3e4f5a6b' as code, '2024-05-06 07:08:09' as at, 2.5 as price").DataTableToObject();
            Assert.Null(typed.count);
            Assert.True(typed.flag);
            Assert.Equal(new Guid("6f1c0a4e-2b8e-4f7e-9a51-0c2d3e4f5a6b"), typed.code);
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), typed.at);
            Assert.Equal(2.5m, typed.price);

            // Only carol (age 50) is over 40, so the table holds one row.
            DataTableBaseEntity row = (DataTableBaseEntity)new ObjectMapper(new DataTableBaseEntity { TableName = "users" }, "select id, name from users where age > 40").DataTableToObject();
            Assert.Equal("carol", row.DRow["name"]);
            Assert.Single(row.DTable.Rows);
            // The JSON has the shape Globals.DataRowToJSON produces, with id as a number.
            Assert.Equal("{\"id\":2,\"name\":\"carol\"}", row.EntityJson);
        }

        [Fact]
        public void ObjectMapperQueriesTablesAndWritesXml()
        {
            Db.ResetUsers("ann", "carol");
            ObjectMapper mapper = new ObjectMapper(new User(), "select name from users where age > 40");
            // The mapper's own SQL is ignored here, so both rows come back.
            Assert.Equal(2, mapper.GetDataTableByTableName("users").Rows.Count);
            Assert.Equal("carol", mapper.GetDataTableByTableName("users", "age > 40").Rows[0]["name"]);
            Assert.Empty(mapper.GetDTStrucByTableName("users").Rows);
            // The five columns that Db.ResetUsers creates.
            Assert.Equal(5, mapper.GetDTStrucByTableName("users").Columns.Count);

            // Writes the result of the mapper's SQL, so only carol appears in the file.
            string path = mapper.BuildXmlFile();
            Assert.StartsWith("webroot/", path);
            string xml = File.ReadAllText(path);
            Assert.Contains("<name>carol</name>", xml);
            Assert.DoesNotContain("ann", xml);
        }

        [Fact]
        public void TObjectReadsThroughDefaultContext()
        {
            Db.ResetUsers("ann", "carol");
            TObject<User> query = new TObject<User>("select * from users order by id");
            Assert.Equal(new[] { "ann", "carol" }, new List<User>(query.DatatableToObject<User>()).ConvertAll(u => u.name));
            // Changing SqlComm after construction changes the next read: carol, id 2, age 50.
            query.SqlComm = "select * from users where id = 2";
            Assert.Equal(50, query.DataTableToObject().age);
        }

        [Fact]
        public void ReaderMapperAddsUpdatesAndDeletes()
        {
            // typed has untyped columns, so SQLite keeps each value as it was written.
            new JALDERO.DAL.DbSql().ExecuteSql("drop table if exists notes; create table notes (id integer primary key, text text); drop table if exists typed; create table typed (count, flag, code, at, price)");
            Typed typed = new Typed { flag = true, code = new Guid("6f1c0a4e-2b8e-4f7e-9a51-0c2d3e4f5a6b"), at = new DateTime(2024, 5, 6, 7, 8, 9), price = 3 };
            // Typed has no TableAttribute, so TableName is given here.
            Assert.Equal(1, new ReaderMapper(typed) { TableName = "typed" }.Add());
            // The null count is stored as NULL, true as 1, and the Guid as its string form. The
            // DateTime is stored as text with a space separator and the decimal 3 as 3.
            Assert.Equal("NULL|1|6f1c0a4e-2b8e-4f7e-9a51-0c2d3e4f5a6b|2024-05-06 07:08:09|3", Db.Scalar("select quote(count) || '|' || flag || '|' || code || '|' || at || '|' || price from typed"));

            Note note = new Note { text = "first" };
            ReaderMapper mapper = new ReaderMapper(note) { TableName = "notes", Guid = "id" };
            Assert.Equal(1, mapper.Add());
            // The first row in an integer primary key column got id 1, so the key is set by hand
            // to match it.
            note.id = 1;
            note.text = "it's second";
            Assert.Equal(1, mapper.Update());
            Assert.Equal("it's second", Db.Scalar("select text from notes where id = 1"));
            Assert.Equal(1, mapper.Delete());
            Assert.Equal(0L, Db.Scalar("select count(*) from notes"));
            // A plain object still works with a dialect through its TableAttribute.
            Assert.True(JALDERO.SPL.Factory.DialectFactory.instance(new Note { text = "plain" }).Save());
            Assert.Equal("plain", Db.Scalar("select text from notes"));
        }

        [Fact]
        public void ResultNumCountsAllOrMatchingRows()
        {
            Db.ResetUsers("ann", "bob", "carol");
            Assert.Equal(3, CommonSqlExecute.GetResultNum("users", ""));
            // ann and bob are exactly 30, so only carol matches.
            Assert.Equal(1, CommonSqlExecute.GetResultNum("users", "age > 30"));
        }
    }
}
