/*
 * Wraps one WELSAVOVisual value as a result object.
 */
namespace MelmeNix.Lorvizo
{
    public class WELSAVOCommentResults
    {
        public WELSAVOVisual Visual { get; set; }
    }
}
