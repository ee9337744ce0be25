/*
 * Sort direction values, with ascending as one and descending as two.
 */
namespace JALDERO.SPL.Enums
{
    public enum OrderType
    {
        ASC=1,
        DESC =2
    }
}
