/*
 * Integration tests for the dialects on the default connection, which the SQL here shows to be
 * SQLite. The MsSqlServer, Access and Oracle statements run on SQLite too. The tests therefore
 * check both the text each dialect builds and that the statements run. Each test rebuilds its
 * tables first.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using JALDERO.DAL;
using JALDERO.DBModule;
using JALDERO.SPL.Factory;
using JALDERO.SPL.Factory.Dialect;
using OracleDialect = JALDERO.SPL.Factory.Dialect.Oracle;
using Xunit;

namespace JALDERO.SPL.Tests
{
    public class DialectTests
    {
        [Fact]
        public void DialectFollowsDbTypeThenSettings()
        {
            User user = new User();
            // Each DbType string must give the same dialect through both factory entry points.
            foreach (var pair in new[] { ("SqlServer", typeof(MsSqlServer)), ("Access", typeof(Access)), ("Sqlite", typeof(Sqlite)), ("Ocrale", typeof(OracleDialect)) })
            {
                user.DataContext.DbType = pair.Item1;
                Assert.IsType(pair.Item2, DialectFactory.instance(user));
                Assert.IsType(pair.Item2, Dialects.GetDialect(user));
            }
            // With an empty DbType the two entry points fall back differently: instance gives
            // Access and GetDialect gives MsSqlServer.
            user.DataContext.DbType = "";
            Assert.IsType<Access>(DialectFactory.instance(user));
            Assert.IsType<MsSqlServer>(Dialects.GetDialect(user));
            // Note is not a BaseEntity and has no DataContext, yet GetDialect is expected to give
            // MsSqlServer.
            Assert.IsType<MsSqlServer>(Dialects.GetDialect(new Note()));
            // With no instance to read, the generic overloads are expected to pick Sqlite from the
            // settings.
            Assert.IsType<Sqlite>(DialectFactory.instance<User>());
            Assert.IsType<Sqlite>(Dialects.GetDialect<User>());
        }

        [Fact]
        public void SqliteSavesUpdatesAndDeletes()
        {
            Db.ResetUsers();
            Assert.True(DialectFactory.instance(new User { name = "ann", age = 30 }).Save());
            Assert.True(DialectFactory.instance(new User { name = "bob", age = 40 }).Save());
            // Autoincrement gave ann id 1, so this entity targets her row.
            DialectFactory dialect = DialectFactory.instance(new User { id = 1, name = "ann", age = 31, role = "admin" });
            Assert.True(dialect.Update());
            // Raw set and where clauses change only bob's age.
            Assert.True(dialect.Update("age = 50", "name = 'bob'"));
            DataTable rows = dialect.ExecSql("select name, age, role from users order by id");
            // bob's role is NULL, which joins as an empty string, hence the trailing space in "bob
            // 50 ".
            Assert.Equal("ann 31 admin|bob 50 ", string.Join("|", Array.ConvertAll(rows.Select(), r => r[0] + " " + r[1] + " " + r[2])));

            Assert.True(dialect.Delete("age = 50"));
            // With no condition, Delete removes the row with the entity's key, id 1.
            Assert.True(dialect.Delete());
            // SQLite returns count(*) as a long, hence 0L.
            Assert.Equal(0L, Db.Scalar("select count(*) from users"));
        }

        [Fact]
        public void MsSqlServerFillsDefaultsAndBuildsUpsert()
        {
            Db.ResetUsers();
            MsSqlServer dialect = new MsSqlServer(new User { name = "ann", age = 30 });
            Assert.True(dialect.Save());
            // role was not set on the entity, so the table's default 'guest' is expected.
            Assert.Equal("guest", Db.Scalar("select role from users where name = 'ann'"));

            // With id set, the expected statement is an upsert. The int key is quoted as '7' and
            // o'neil's apostrophe is doubled. An unset age becomes '0' and a null joined becomes
            // ''.
            string upsert = new MsSqlServer(new User { id = 7, name = "o'neil", role = "x" }).GetSqlCommand();
            Assert.StartsWith(" if exists (select * from users where id = '7')", upsert);
            Assert.Contains("update [users] Set [age] = '0',[joined] = '',[name] = 'o''neil',[role] = 'x' where id='7'", upsert);
            // Newlines are normalized so the check holds whatever Environment.NewLine is.
            Assert.Contains("Else\r\nBegin\r\ninsert into [users]  ([age],[id],[joined],[name],[role])", upsert.Replace(Environment.NewLine, "\r\n"));
            // A delete with an empty condition is expected to throw.
            Assert.Throws<Exception>(() => dialect.BuildDeleteCom(""));

            Assert.True(new MsSqlServer(new User { name = "min", joined = DateTime.MinValue }).Save());
            // DateTime.MinValue is expected to be stored as NULL.
            Assert.Null(Db.Scalar("select joined from users where name = 'min'"));
        }

        [Fact]
        public void TextKeysAreQuotedAndNullsAndDatesKept()
        {
            // Runs the same checks for the Sqlite and the Access dialects.
            foreach (Func<object, DialectFactory> make in new Func<object, DialectFactory>[] { e => new Sqlite(e), e => new Access(e) })
            {
                // Recreated for each dialect. made has a default but no matching property on Tag.
                new DbSql().ExecuteSql("drop table if exists tags; create table tags (code text, label text, made text default 'now'); insert into tags (code, label) values ('o''neil', 'a')");
                // The text key must be quoted with its apostrophe doubled to find the existing
                // row.
                Assert.True(make(new Tag { code = "o'neil", label = "b" }).Update());
                Assert.True(make(new Tag()).Save());
                // quote() shows that the empty Tag stored NULLs and not empty strings. SQLite
                // sorts NULL first, so descending order puts that row last.
                Assert.Equal("'o''neil','b'|NULL,NULL", string.Join("|", Array.ConvertAll(new DbSql().ExecuteQuery("select quote(code) || ',' || quote(label) from tags order by code desc").Select(), r => r[0])));
            }
            Assert.True(new MsSqlServer(new Tag { code = "o'neil", label = "c" }).Update());
            Assert.True(new MsSqlServer(new Tag { label = "d" }).Save());
            Assert.True(new MsSqlServer(new Tag { code = "o'neil" }).Delete());
            // The row was deleted, and the key with an apostrophe must still give valid SQL.
            Assert.Empty(new DbSql().ExecuteQuery(new Sqlite(new Tag()).SelectCommand("o'neil")).Rows);

            Db.ResetUsers("ann");
            Assert.True(new Access(new User { id = 1, name = "ann", joined = new DateTime(2024, 5, 6, 7, 8, 9) }).Update());
            // Access is expected to write the DateTime as ISO 8601 text with a T separator.
            Assert.Equal("2024-05-06T07:08:09", Db.Scalar("select joined from users"));
        }

        [Fact]
        public void AccessAndOracleStatementsRun()
        {
            foreach (Func<object, DialectFactory> make in new Func<object, DialectFactory>[] { e => new Access(e), e => new OracleDialect(e) })
            {
                // ann gets id 1, so the saved bob becomes id 2.
                Db.ResetUsers("ann");
                DateTime joined = new DateTime(2024, 5, 6, 7, 8, 9);
                Assert.True(make(new User { name = "bob", age = 40, joined = joined }).Save());
                User bob = new User { id = 2, name = "bob", age = 41, role = "it's" };
                Assert.True(make(bob).Update());
                // role holds an apostrophe and must come back unchanged.
                Assert.Equal("41 it's", Db.Scalar("select age || ' ' || role from users where id = 2"));
                Assert.True(make(new User { id = 1 }).Delete());
                Assert.Equal("bob", Db.Scalar("select group_concat(name) from users"));
            }
            OracleDialect oracle = new OracleDialect(new User());
            // Oracle names are not bracketed.
            Assert.Equal("update users Set age = 1 where id = 2", oracle.BuildUpdateCom("age = 1", "id = 2"));
            // Columns come in name order, and the key value is quoted.
            Assert.Equal("Select age,id,joined,name,role From users  where id='2'", oracle.SelectCommand("2"));
        }

        [Fact]
        public void BatchLandsWholeOrNotAtAll()
        {
            Db.ResetUsers();
            DialectFactory dialect = DialectFactory.instance(new User());
            Assert.True(dialect.BacthSave("insert into users (name) values ('a'); insert into users (name) values ('b');"));
            string failing = "insert into users (name) values ('c'); insert into missing values (1);";
            // The failing second statement must roll back the first insert, and the exception must
            // carry the SQL, so only the two earlier rows remain.
            Exception ex = Assert.Throws<Exception>(() => dialect.BacthSave(failing));
            Assert.Contains(failing, ex.Message);
            Assert.Equal(2, dialect.ExecSql("select * from users").Rows.Count);
        }

        [Fact]
        public void DataTableEntitySavesUpdatesAndDeletesThroughMsSqlServer()
        {
            Db.ResetUsers("ann");
            DataTable structure = new DbSql().GetDTStrucByTable("users");
            // The structure has columns but no rows; Rows.Add() gives an empty row for SetValue to
            // fill.
            DataTableBaseEntity entity = new DataTableBaseEntity { TableName = "users", TableKeyField = "id", DTable = structure, DRow = structure.Rows.Add() };
            entity.SetValue("name", "bob");
            Assert.True(new MsSqlServer(entity).Save());
            Assert.Equal("guest", Db.Scalar("select role from users where name = 'bob'"));

            // TableKeyField "id" picks the key column, since this DataTable has no primary key
            // defined.
            DataTableBaseEntity loaded = (DataTableBaseEntity)new ORM.ObjectMapper(new DataTableBaseEntity { TableName = "users", TableKeyField = "id" }, "select * from users where name = 'bob'").DataTableToObject();
            loaded.SetValue("age", 44);
            Assert.True(new MsSqlServer(loaded).Update());
            // SQLite returns integers as long, hence 44L.
            Assert.Equal(44L, Db.Scalar("select age from users where name = 'bob'"));
            Assert.True(new MsSqlServer(loaded).Delete());
            Assert.Equal("ann", Db.Scalar("select group_concat(name) from users"));
        }

        [Fact]
        public void TableWithItsOwnConnectionSavesThereAndRefusalIsLogged()
        {
            // A separate SQLite file, used only by this test.
            DbSql orders = new DbSql("Data Source=spl-orders.db", "Sqlite");
            orders.ExecuteSql("drop table if exists orders; create table orders (id integer primary key, add_user text, amount integer check (amount > 0))");
            // The Order is expected to reach this file through the "orders" connection entry that
            // BaseEntity.SetConn looks up by table name.
            Assert.True(DialectFactory.instance(new Order { add_user = "ann", amount = 5 }).Save());
            Assert.Equal(1L, orders.GetSingle("select count(*) from orders"));

            StringWriter log = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(log);
            Trace.Listeners.Add(listener);
            try
            {
                // amount 0 breaks the check constraint.
                Exception ex = Assert.Throws<Exception>(() => DialectFactory.instance(new Order { add_user = "bob", amount = 0 }).Save());
                Assert.Contains("insert into orders  ([add_user],[amount])  values  ('bob','0')", ex.Message);
                listener.Flush();
                Assert.Contains("CHECK constraint failed", log.ToString());
                Assert.Contains("values  ('bob','0')", log.ToString());
                // XTrace writes each argument on its own line, so the user name appears followed
                // by a newline.
                Assert.Contains("bob" + Environment.NewLine, log.ToString());
            }
            finally
            {
                // Removed so that later tests don't write into this log.
                Trace.Listeners.Remove(listener);
            }
        }
    }
}
