/*
 * One fetus node: type name, FetusIndex as a string, and its child nodes.
 */
using System.Collections.Generic;

namespace MelmeNix.Lorvizo
{
    public class WELSAVOFetusNode
    {
        public string TypeName { get; set; }
        public string FetusIndex { get; set; }
        public List<WELSAVOChildrenFetusNode> Children { get; set; }
    }
}
