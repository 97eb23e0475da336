/*
 * Dialogue step that destroys every helper registered on its dialogue, taking one frame and
 * storing no settings.
 */
using System.Collections;
using System.Xml.Linq;
using UnityEngine;

public class ActionDestroyHelpers : ActionInfo
{
	public override IEnumerator Logic()
	{
		// Null entries are removed first, so the destroy pass only sees live helpers.
		dialogue.helpers.RemoveAll((DialogueHelper a) => a == null);
		dialogue.helpers.ForEach(delegate(DialogueHelper a)
		{
			DestroyUtil.DestroyIfNotNull(a);
		});
		yield return null;
	}

	public override string GetDetails()
	{
		return "destroy helpers";
	}

	public override void Deserialize(XElement xml)
	{
	}

	public override void Serialize(XElement xml)
	{
	}
}
