/*
 * Bundles a tag list with a list of typed string values. Both lists are stored by reference as
 * given, so the properties can't be reassigned but the lists stay mutable, and each value's text
 * is kept unparsed.
 */
using System.Collections.Generic;

namespace MelmeNix.Vid.TransVid {
    public class TransVidExtendedData {
        public List<WELSAVOVidTag> WELSAVOVidTagList { get; }
        public List<TransVidValue> TransVidValueList { get; }

        public TransVidExtendedData(List<WELSAVOVidTag> welsavoVidTagList, List<TransVidValue> transVidValueList) {
            WELSAVOVidTagList = welsavoVidTagList;
            TransVidValueList = transVidValueList;
        }
    }

    public class TransVidValue {
        public WELSAVOValueType Type { get; }
        public string Value { get; }

        public TransVidValue(WELSAVOValueType type, string value) {
            Type = type;
            Value = value;
        }
    }
}
