/*
 * Declares a Prism pub/sub event whose payload is one int.
 */
using Prism.Events;

namespace Qualatra.Core.Events
{
	public class BlCreatedEvent: PubSubEvent<int>
    {
        
    }
}
