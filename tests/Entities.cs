/*
 * Entities and helpers shared by the tests. User, Order and Tag map to tables through
 * TableAttribute. Typed has no attribute and tests type conversion, and Note is not a BaseEntity.
 * Db recreates users and reads single values on the default connection.
 */
using System;
using JALDERO.DAL;
using JALDERO.DBModule;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JALDERO.SPL.Tests
{
    [Table(TableName = "users", Guid = "id")]
    public class User : BaseEntity
    {
        public int id { get; set; }
        public string name { get; set; }
        public int age { get; set; }
        public string role { get; set; }
        /// <summary>
        /// Nullable, so an unset value stays null.
        /// </summary>
        public DateTime? joined { get; set; }
    }

    [Table(TableName = "orders", Guid = "id")]
    public class Order : BaseEntity
    {
        public int id { get; set; }
        public string add_user { get; set; }
        public int amount { get; set; }
    }

    /// <summary>
    /// A text key, used to test quoting of key values.
    /// </summary>
    [Table(TableName = "tags", Guid = "code")]
    public class Tag : BaseEntity
    {
        public string code { get; set; }
        public string label { get; set; }
    }

    /// <summary>
    /// Has no TableAttribute, so the tests give its table name to the mapper directly.
    /// </summary>
    public class Typed : BaseEntity
    {
        public int? count { get; set; }
        public bool flag { get; set; }
        public Guid code { get; set; }
        public DateTime at { get; set; }
        public decimal price { get; set; }
    }

    /// <summary>A plain object for ReaderMapper, which maps every property, and for the dialects.</summary>
    [Table(TableName = "notes", Guid = "id")]
    public class Note
    {
        public int id { get; set; }
        public string text { get; set; }
    }

    public static class Db
    {
        /// <summary>Makes the users table anew on the default connection (App.config) with the given rows.</summary>
        public static void ResetUsers(params string[] names)
        {
            DbSql db = new DbSql();
            // The role default 'guest' is what the default-filling tests check for.
            db.ExecuteSql("drop table if exists users; create table users (id integer primary key autoincrement, name text, age integer, role text default 'guest', joined text)");
            foreach (string name in names)
            {
                // age is ten times the name's length: ann and bob get 30, carol gets 50.
                db.ExecuteSql("insert into users (name, age) values ('" + name + "', " + name.Length * 10 + ")");
            }
        }

        public static object Scalar(string sql)
        {
            // A NULL or missing value comes back as null.
            return new DbSql().GetSingle(sql);
        }
    }
}
