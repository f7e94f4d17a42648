/*
 * Data holder for one child entry under a fetus node: type, folder name and description, mode,
 * application id and name, plus child entries kept as plain strings.
 */
using System.Collections.Generic;

namespace MelmeNix.Lorvizo
{
    public class WELSAVOChildrenFetusNode
    {
        public string TypeName { get; set; }
        public string FolderName { get; set; }
        public string FolderDescription { get; set; }
        public string ModeName { get; set; }
        public string ApplicationId { get; set; }
        public string Application { get; set; }
        public List<string> Children { get; set; }
    }
}
