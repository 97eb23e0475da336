/*
 * Dialogue step that places a chip prefab on a list of field positions, waiting 0.2 seconds after
 * each placement. It reads and writes its settings as XML attributes. Positions not found in
 * Slot.all are skipped with no wait.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Yurowm.GameCore;

public class ActionAddBomb : ActionInfo
{
	public IChip prefab;

	/// <summary>
	/// Serialize joins these with ';' and Deserialize splits on ';', so Int2's ToString and Parse
	/// must round-trip.
	/// </summary>
	public List<Int2> slots = new List<Int2>();

	public override IEnumerator Logic()
	{
		// Without a prefab the step ends at once and leaves the field untouched.
		if (!prefab)
		{
			yield break;
		}
		foreach (Int2 slot in slots)
		{
			if (Slot.all.ContainsKey(slot))
			{
				MonoBehaviourAssistant<FieldAssistant>.main.Add(prefab, slot, ItemColor.Unknown);
				yield return new WaitForSeconds(0.2f);
			}
		}
	}

	public override void Deserialize(XElement xml)
	{
		XAttribute attribute = xml.Attribute("prefab");
		if (attribute != null)
		{
			prefab = Content.GetPrefab<IChip>(attribute.Value);
		}
		attribute = xml.Attribute("slots");
		if (attribute != null)
		{
			slots = (from x in attribute.Value.Split(';')
				select Int2.Parse(x)).ToList();
		}
	}

	public override void Serialize(XElement xml)
	{
		if (prefab)
		{
			xml.Add(new XAttribute("prefab", prefab.name));
		}
		if (slots.Count > 0)
		{
			xml.Add(new XAttribute("slots", string.Join(";", (from x in slots
				select x.ToString()).ToArray())));
		}
	}

	public override string GetDetails()
	{
		return string.Format("{0} x{1}", prefab ? prefab.name : "N/A", slots.Count);
	}
}
