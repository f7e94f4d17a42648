/*
 * Pairs a visual area's type name with its list of adorners.
 */
using System.Collections.Generic;

namespace MelmeNix.Lorvizo
{
    public class WELSAVOBaseArea
    {
        public string VisualAreaTypeName { get; set; }
        public List<WELSAVOAdorner> Adorner { get; set; }
    }
}
