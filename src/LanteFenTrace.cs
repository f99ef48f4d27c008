using Cirrious.CrossCore.Platform;
using EvdaFen;
using System;

/// <summary>
/// Routes MvvmCross trace output into the game's debug trace.
/// </summary>
public class LanteFenTrace : IMvxTrace
{

    public LanteFenTrace()
    {
    }

    #region IMvxTrace implementation
    public void Trace(Cirrious.CrossCore.Platform.MvxTraceLevel level, string tag, Func<string> message)
    {
        // The level is cast by its numeric value, so EvdaFenDebugTraceLevel must use the same
        // numbering as MvxTraceLevel.
        EvdaFenDebugTrace.Trace( (EvdaFenDebugTraceLevel) level, tag, message);
    }

    public void Trace(Cirrious.CrossCore.Platform.MvxTraceLevel level, string tag, string message)
    {
        EvdaFenDebugTrace.Trace( (EvdaFenDebugTraceLevel)level, tag, message);
    }

    public void Trace(Cirrious.CrossCore.Platform.MvxTraceLevel level, string tag, string message, params object[] args)
    {
        EvdaFenDebugTrace.Trace( (EvdaFenDebugTraceLevel)level, tag, message, args);
    }
    #endregion
}
