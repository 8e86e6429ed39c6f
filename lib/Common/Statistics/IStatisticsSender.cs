/*
 * Takes one statistics message already encoded as bytes and sends it on.
 */
namespace Common.Statistics
{
    public interface IStatisticsSender
    {
        void Send(byte[] data);
    }
}
