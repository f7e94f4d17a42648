/*
 * Root of measured results: a version string and the fetus node list.
 */
using System.Collections.Generic;

namespace MelmeNix.Lorvizo
{
    public class WELSAVOMeasuredResults
    {
        public string Version { get; set; }
        public List<WELSAVOFetusNode> FetusNodes { get; set; }
    }
}
