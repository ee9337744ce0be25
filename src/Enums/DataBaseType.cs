namespace JALDERO.SPL.Enums
{
    /// <summary>
    /// Values start at 1, so default(DataBaseType) is zero and matches no named database.
    /// </summary>
    public enum DataBaseType
    {
        // 摘要:
        //     Microsoft SQL Server
        SqlServer = 1,
        //
        // 摘要:
        //     Access 数据库。
        MSAccess = 2,
        //
        // 摘要:
        //     Oracle 数据库。
        Oracle = 3,
        //
        // 摘要:
        //     DB2 数据库。
        DB2 = 4,
        //
        // 摘要:
        //     MySql 数据库。
        MySql = 5,
        //
        // 摘要:
        //     Sybase 数据库。
        Sybase = 6,
    }
}
