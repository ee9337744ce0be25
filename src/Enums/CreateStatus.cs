/*
 * Defines a single status value, Success, equal to one.
 */
namespace JALDERO.SPL.Enums
{
    public enum CreateStatus
    {
        Success = 1
    }
}
