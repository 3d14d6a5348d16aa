/*
 * Declares a Prism pub/sub event that carries no payload.
 */
using Prism.Events;

namespace Qualatra.Core.Events
{
	public class AdminConnectionChangedEvent : PubSubEvent
    {
    }
}
