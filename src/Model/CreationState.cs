/*
 * Project states; tests count WaitingRedraw as unfinished, CutWaveComplete not.
 */
namespace DramaSnip.Model
{
    /// <summary>
    /// 创作工程状态
    /// </summary>
    public enum CreationState
    {
        WaitingRedraw,
        RedrawInternalError,
        CutWaveComplete,
        MatchBgmComplete
    }
}
