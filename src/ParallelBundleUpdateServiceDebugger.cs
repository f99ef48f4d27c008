using EvdaFen.WebService;

/// <summary>
/// Closes the generic debugger over the parallel service type so it can be attached as a component.
/// </summary>
public class ParallelBundleUpdateServiceDebugger : BundleUpdateServiceDebugger<ParallelBundleUpdateService>
{
}
