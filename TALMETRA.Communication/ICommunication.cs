/*
 * Contract for connecting, disconnecting and exchanging raw byte request and response packages.
 */
namespace TALMETRA.Communication
{
    public interface ICommunication
    {
        bool Connect();
        bool Disconnect();
        byte[] SendRequest(byte[] requestPackage, int readTimeout = -1);
        bool IsConnected();
    }
}
