/*
 * Declares a Prism pub/sub event whose payload is a string.
 */
using Prism.Events;

namespace Qualatra.Core.Events
{
	public class EntitySavedEvent:PubSubEvent<string>
    {

    }
}
