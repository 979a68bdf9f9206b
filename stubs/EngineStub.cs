// Stand-in for an engine assembly, the input the tool reads: the "moved from" attribute and a few types that carry it.
using UnityEngine.Scripting.APIUpdating;

namespace UnityEngine.Scripting.APIUpdating
{
    public class MovedFromAttribute : System.Attribute
    {
        public MovedFromAttribute(string sourceNamespace) { }
        public MovedFromAttribute(bool autoUpdateAPI, string sourceNamespace) { }
    }
}

namespace EngineStub
{
    [MovedFrom("Old.Widgets")]
    public class Widget { }

    [MovedFrom(true, "Old.Pairs")]
    public class Pair<TFirst, TSecond> { }

    [MovedFrom(true, null)]
    public class Renamed { }

    [MovedFrom(false, "Kept")]
    public class Kept { }
}
