/*
 * Lists three operation states, init, start and close, valued 0 to 2.
 */
namespace FenneNex.live
{
    public enum OperateStatus
    {
        init, start, close
    }
}
