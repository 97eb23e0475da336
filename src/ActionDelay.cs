/*
 * Dialogue step that pauses for a set number of seconds, kept as the element's text value instead
 * of an attribute.
 */
using System.Collections;
using System.Xml.Linq;
using UnityEngine;

public class ActionDelay : ActionInfo
{
	public float duration = 1f;

	public override IEnumerator Logic()
	{
		yield return new WaitForSeconds(duration);
	}

	public override void Deserialize(XElement xml)
	{
		duration = float.Parse(xml.Value);
	}

	public override void Serialize(XElement xml)
	{
		xml.Value = duration.ToString();
	}

	public override string GetDetails()
	{
		// Shown with two decimals, so 1.5 reads "1.50 sec.".
		return duration.ToString("F2") + " sec.";
	}
}
