namespace JALDERO.Common
{
    /// <summary>
    /// 字段值及其类型（"DT" 为日期）
    /// </summary>
    public class ClassField
    {
        public object Field { get; set; }
        public string cType { get; set; }
    }
}
