// Stand-in for DigitalRuby.FastLineRenderer: only the types FastLineRendererProperties.cs names.
using System;

namespace DigitalRuby.FastLineRenderer {
    public enum FastLineRendererLineJoin { AdjustPosition, Round }

    public enum FastLineRendererLineSegmentType { Full }

    [Serializable]
    public class ReorderableList_Vector3 { }
}
