/*
 * Runs a short demo on the default connection. It recreates the users table, saves two User
 * entities through DialectFactory and reads them back with ObjectMapper. It then updates one,
 * counts rows with CommonSqlExecute and deletes the other.
 */
using System;
using System.Collections.Generic;
using JALDERO.DAL;
using JALDERO.DBModule;
using JALDERO.SPL.Factory;
using JALDERO.SPL.ORM;

namespace JALDERO.SPL.Example
{
    /// <summary>
    /// Maps User to the users table with id as its key column.
    /// </summary>
    [Table(TableName = "users", Guid = "id")]
    public class User : BaseEntity
    {
        public int id { get; set; }
        public string name { get; set; }
        public int age { get; set; }
    }

    class Program
    {
        static void Main()
        {
            // The script uses SQLite syntax, so it runs only when the default DbType names a
            // SQLite connection.
            new DbSql().ExecuteSql("drop table if exists users; create table users (id integer primary key autoincrement, name text, age integer)");
            Console.WriteLine("save ann: " + DialectFactory.instance(new User { name = "ann", age = 30 }).Save());
            Console.WriteLine("save bob: " + DialectFactory.instance(new User { name = "bob", age = 25 }).Save());

            IList<BaseEntity> users = new ObjectMapper(new User(), "select * from users order by id").DatatableToObject();
            foreach (User user in users)
            {
                Console.WriteLine("  " + user.id + " " + user.name + " " + user.age);
            }

            // The query orders by id, so index 0 is ann (id 1) and index 1 is bob.
            User ann = (User)users[0];
            ann.age = 31;
            Console.WriteLine("update ann: " + DialectFactory.instance(ann).Update());
            // After the update only ann (age 31) is older than 30, so the second count is 1.
            Console.WriteLine("rows: " + CommonSqlExecute.GetResultNum("users", "") + ", older than 30: " + CommonSqlExecute.GetResultNum("users", "age > 30"));

            Console.WriteLine("delete bob: " + DialectFactory.instance(users[1]).Delete());
            Console.WriteLine("rows: " + CommonSqlExecute.GetResultNum("users", ""));
        }
    }
}
