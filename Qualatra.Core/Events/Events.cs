/*
 * Prism event types for the event aggregator; only LicenseValidationEvent carries a payload, a
 * bool.
 */
using Prism.Events;
using Qualatra.Core.Entities;

namespace Qualatra.Core.Events
{
    public class ConfigChangedEvent : PubSubEvent { }

    public class LicenseValidationEvent : PubSubEvent<bool> { }

    public class AfterPieceFastCreatedEvent : PubSubEvent { }

    public class StorageChangedEvent : PubSubEvent { }
}
