/*
 * Contract for a device link: connect, exchange request and response bytes, save, disconnect.
 */
namespace LORBETIA.Communication
{
    public interface ICommunication
    {
        bool Connect();

        bool Disconnect();

        byte[] SendRequest(byte[] requestPackage);

        void SendSaveRequest();

        bool IsConnected();
    }
}
