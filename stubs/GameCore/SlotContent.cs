// Stand-in for the match-3 engine library's SlotContent (library not available): one content of a slot
// as the level file gives it: the content's prefab, its slot and the values its Deserialize stored.
using System.Collections.Generic;
using Yurowm.GameCore;

public class SlotContent
{
    public class Parameter
    {
        public int Int;
        public bool Bool;
        public ItemColor ItemColor = ItemColor.Unknown;
    }

    public ISlotContent prefab;
    public Int2 position;

    readonly Dictionary<string, Parameter> parameters = new Dictionary<string, Parameter>();

    public Parameter this[string key]
    {
        get
        {
            Parameter p;
            if (!parameters.TryGetValue(key, out p)) parameters[key] = p = new Parameter();
            return p;
        }
    }
}
