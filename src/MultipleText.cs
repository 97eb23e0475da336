/*
 * Mirrors one string onto several TextMeshProUGUI labels. Setting text writes every label, reading
 * it returns only the first, and ForceUpdate rebuilds each label's mesh at once.
 */
using TMPro;
using UnityEngine;

public class MultipleText : MonoBehaviour
{
	public void SetText(string value)
	{
		text = value;
	}

	public void ForceUpdate()
	{
		for (int i = 0; i < texts.Length; i++)
		{
			if (texts[i] == null)
			{
				continue;
			}
			texts[i].SetAllDirty();
			texts[i].UpdateVertexData();
			texts[i].UpdateMeshPadding();
			texts[i].ForceMeshUpdate();
		}
	}

	
	public string text
	{
		get
		{
			// A null or empty array reads as an empty string; the setter has no such check.
			if (texts != null && texts.Length != 0)
			{
				return texts[0].text;
			}
			return string.Empty;
		}
		set
		{
			for (int i = 0; i < texts.Length; i++)
			{
				if (texts[i] != null)
				{
					texts[i].SetText(value);
				}
				else
				{
					Debug.LogError("Multi texts in bugged!");
				}
			}
		}
	}

	public TextMeshProUGUI[] texts;
}
