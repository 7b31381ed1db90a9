/*
 * Four possible message results, each with an explicit integer value from zero through three.
 */
namespace OkuLink.Base
{
    public enum MessageReturnEnum
    {
        Ok = 0,
        Yes = 1,
        No = 2,
        Back = 3,
    }
}
