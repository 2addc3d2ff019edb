/*
 * An empty request class with no fields to send.
 */
namespace LANVAZA
{
    public class c2s_heartbeat
    {
    }
}
