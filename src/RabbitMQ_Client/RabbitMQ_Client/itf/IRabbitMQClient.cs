/*
 * Declares a client interface with no members, so implementing it requires nothing.
 */
namespace vs.com.galretro.dds.rabbitmq.client.itf
{
    public interface IRabbitMQClient
    {
    }
}
