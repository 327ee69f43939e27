/*
 * Creates a fresh encoder for each encrypt request and a fresh decoder for each decrypt request.
 */
namespace DalmeRia.ServiceInterface.MailProcessor
{
    public interface IMailProcessorFactory
    {
        MailEncoder CreateMailEncoder();

        MailDecoder CreateMailDecoder();
    }
}
