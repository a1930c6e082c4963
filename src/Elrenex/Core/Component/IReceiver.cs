/*
 * Configurable component that exposes a settable handler for inbound messages.
 */
namespace Elrenex.Core.Component
{
    public interface IReceiver: IConfigableComponent
    {
        InboundMessageHandler InboundMessageHandler { get; set; }
    }
}
