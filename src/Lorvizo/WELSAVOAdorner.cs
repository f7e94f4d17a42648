/*
 * Holds an adorner's type name, top-left point and text content.
 */
namespace MelmeNix.Lorvizo
{
    public class WELSAVOAdorner
    {
        public string AdornerTypeName { get; set; }
        public WELSAVOPoint TopLeft { get; set; }
        public string Content { get; set; }
    }
}
