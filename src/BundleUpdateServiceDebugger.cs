/*
 * Closes the generic debugger over BundleUpdateService, giving testers a concrete component to
 * fetch.
 */
using EvdaFen.WebService;

public class BundleUpdateServiceDebugger : BundleUpdateServiceDebugger<BundleUpdateService>
{
}
