/*
 * Plain data holder pairing a command type string with a user id.
 */
namespace FenneNex.live.liveClassBean
{
    public class RemoteOperator
    {
        public string cmdType;
        public string userId;
    }
}
