// Stand-in for the match-3 engine library's SimpleChip (library not available): the plain coloured
// chip that matches in rows and columns of three or more.
using System.Collections;
using System.Xml.Linq;

namespace Yurowm.GameCore
{
    public class SimpleChip : IChip, IColored, IDestroyable, IDefaultSlotContent
    {
        public ItemColor color { get; set; }

        public int destroyReward { get { return 1; } }

        public virtual IEnumerator Destroying(bool isForced)
        {
            yield return animator.PlayAndWait("Destroying");
        }

        public override void Serialize(XElement xContent)
        {
            xContent.Add(new XAttribute("color", color));
        }

        /// <summary>An optional "color" (a name such as Red, or its number) fixes the chip's colour.</summary>
        public override void Deserialize(XElement xContent, SlotContent slotContent)
        {
            var attribute = xContent.Attribute("color");
            if (attribute != null) slotContent["color"].ItemColor = LevelDesign.ParseColor(attribute.Value);
        }
    }
}
