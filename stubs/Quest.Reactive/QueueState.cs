// Stands in for an outside telemetry client that no registry serves; transmits to a TextWriter in
// place of the telemetry server.
namespace Quest.Reactive
{
    /// <summary>
    /// The state of the transmit queue: not yet activated, activated, or deactivated.
    /// </summary>
    public enum QueueState
    {
        NotActivated,
        Activated,
        Deactivated
    }
}
