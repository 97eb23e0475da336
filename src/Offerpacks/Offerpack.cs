/*
 * Describes one offer pack and turns its entries into purchasable packages. The Content struct
 * holds ordered name-to-amount pairs; the longer Offerpack constructor turns each Content into a
 * dictionary with object values, one per entry of the content property. Offerpack picks IAP
 * identifiers by platform, parses its HTML colour strings with red as the default, and translates
 * its title. It hands thumbnail, button icon and timer text to the OfferpackManager found through
 * Manager.Get. Identity rests only on uiq, and OfferpackRuntime pairs a uiq with a start time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Managers;
using UnityEngine;

namespace Offerpacks
{
	
	public struct Content
	{
		public List<KeyValuePair<string, int>> content;
		/// <summary>
		/// Reads and writes the underlying list directly, so content must be assigned and i must be
		/// within its count.
		/// </summary>
		public KeyValuePair<string, int> this[int i]
		{
			get { return content[i]; }
			set { content[i] = value; }
		}
		
		/// <summary>
		/// Builds the dictionary by passing each pair to AddToValueOrCreate in list order. A null
		/// list returns null rather than an empty dictionary, and the constructor's ?. then stores
		/// a null entry for that slot.
		/// </summary>
		public Dictionary<string, int> GetDict()
		{
			if (content == null)
			{
				return null;
			}
			
			Dictionary<string, int> dict = new Dictionary<string, int>();
			for (int i = 0; i < content.Count; i++)
			{
				dict.AddToValueOrCreate(content[i].Key, content[i].Value);
			}
			return dict;
		}
	}
	
	public class Offerpack
	{
		public string uiq { get; set; }
		public DateTime startDate { get; set; }
		public DateTime endDate { get; set; }
		public int duration { get; set; }
		public int cooldown { get; set; }
		public int layoutType { get; set; }
		/// <summary>
		/// On Android, or when no iOS list is set, this returns iapIdentifier; otherwise it returns
		/// iapIdentifierIOS. The long constructor sets only iapIdentifier, so packs built with it
		/// use that list on every platform.
		/// </summary>
		public string[] iapId
		{
			get { return (Application.platform == RuntimePlatform.Android || iapIdentifierIOS == null) ? iapIdentifier : iapIdentifierIOS; }
		}
		public string[] iapIdentifier { get; set; }
		public string[] iapIdentifierIOS { get; set; }
		public string[] fakeiapIdentifier { get; set; }
		public string mainGraphic { get; set; }
		public string thumbnailGraphic { get; set; }
		/// <summary>
		/// Both this and gameobjectName lower-case layoutPrefabAndroid, so that property must be
		/// set before either is read; layoutPrefabIOS is not read in this class.
		/// </summary>
		public string layoutPrefab { get{return layoutPrefabAndroid.ToLower();} }
		public string gameobjectName { get{return layoutPrefabAndroid.ToLower();} }
		public string layoutPrefabAndroid { get; set; }
		public string layoutPrefabIOS { get; set; }
		public Dictionary<string, object>[] content { get; set; }
		public bool isActive { get; set; }
		public bool isGeneric { get; set; }
		public int priority { get; set; }
		public string topTitle { get; set; }
		public string[] contentTitles { get; set; }
		public string notificationKey { get; set; }
		public string ribbonColor { get; set; }
		public string limitedColor { get; set; }
		public string timerColor { get; set; }

		public override string ToString()
		{
			return string.Format("[Offerpack: uiq={0}", uiq);
		}

		public Offerpack()
		{
			
		}
		
		public Offerpack(string uiq, DateTime startDate, DateTime endDate, int duration, int cooldown, int layoutType, string[] iapIdentifier, string mainGraphic, string thumbnailGraphic, string layoutPrefab, Content[] content, bool isActive, bool isGeneric, int priority, string topTitle, string[] contentTitles, string notificationKey)
		{
			this.uiq = uiq;
			this.startDate = startDate;
			this.endDate = endDate;
			this.duration = duration;
			this.cooldown = cooldown;
			this.layoutType = layoutType;
			this.iapIdentifier = iapIdentifier;
			this.mainGraphic = mainGraphic;
			this.thumbnailGraphic = thumbnailGraphic;
			this.layoutPrefabAndroid = layoutPrefab;
			// Each Content becomes a Dictionary<string, object> whose values are the boxed ints.
			// Slot i here lines up with iapId[i] in CreatePackage.
			this.content = Array.ConvertAll(content, c => c.GetDict()?.ToDictionary(pair => pair.Key, pair => (object)pair.Value));
			this.isActive = isActive;
			this.isGeneric = isGeneric;
			this.priority = priority;
			this.topTitle = topTitle;
			this.contentTitles = contentTitles;
			this.notificationKey = notificationKey;
		}
		
		/// <summary>
		/// Two packs are equal when their uiq strings are equal, matching GetHashCode. Packs with
		/// the same uiq therefore collapse into one key in hash sets and dictionaries.
		/// </summary>
		public override bool Equals(object obj)
		{
			var item = obj as Offerpack;

			if (item == null)
			{
				return false;
			}

			return this.uiq.Equals(item.uiq);
		}
		
		public float GetDuration()
		{
			return duration;
		}
		
		public void TryToGetThumbnailIcon(Action<Sprite> action)
		{
			Manager.Get<OfferpackManager>().offerpackDownloader.TryToGetThumbnail(this, action);
		}

		public void TryToGetButtonIcon(Action<Sprite> action)
		{
			Manager.Get<OfferpackManager>().offerpackDownloader.TryToGetButton(this, action);
		}
		
		public string EndTimerString()
		{
			return Manager.Get<OfferpackManager>().GetTimeString(uiq);
		}
		
		public override int GetHashCode()
		{
			return uiq.GetHashCode();
		}

		/// <summary>
		/// Returns null once i reaches the number of content entries. For example, with 3 entries,
		/// i = 3 gives null, while i = 2 builds a package from iapId[2] and content[2].
		/// </summary>
		public IAPModel.Package CreatePackage(int i)
		{
			if (i >= content.Length)
			{
				return null;
			}
			
			return new IAPModel.Package(iapId[i], false, content[i])
			{
				fakeIapIdentifier = GetFakeIdentifier(i)
			};
		}
		
		/// <summary>
		/// Falls back to an empty string when there is no fake list or it is shorter than i + 1. A
		/// list of 2 with i = 2 gives "".
		/// </summary>
		private string GetFakeIdentifier(int i)
        {
			if (fakeiapIdentifier == null || fakeiapIdentifier.Length <= i)
			{
				return "";
			}
			
			return fakeiapIdentifier[i];
        }
		
		/// <summary>
		/// Red is kept when the string is null or empty; otherwise the colour comes from
		/// TryParseHtmlString, whose success flag is not checked. The timer and ribbon getters
		/// below follow the same pattern.
		/// </summary>
		public Color GetLimitedColor()
		{
			Color color = Color.red;
			if (!string.IsNullOrEmpty(limitedColor))
			{
				ColorUtility.TryParseHtmlString(limitedColor, out color);
			}

			return color;
		}
		
		public Color GetTimerColor()
		{
			Color color = Color.red;
			if (!string.IsNullOrEmpty(timerColor))
			{
				ColorUtility.TryParseHtmlString(timerColor, out color);
			}

			return color;
		}
		
		public Color GetRibbonColor()
		{
			Color color = Color.red;
			if (!string.IsNullOrEmpty(ribbonColor))
			{
				ColorUtility.TryParseHtmlString(ribbonColor, out color);
			}

			return color;
		}
		
		/// <summary>
		/// A non-empty topTitle wins over uiq, and the chosen string serves as both the translation
		/// key and the fallback text.
		/// </summary>
		public string GetTitle()
		{
			string title = uiq;
			if (!string.IsNullOrEmpty(topTitle))
			{
				title = topTitle;
			}
			return Manager.Get<TranslationsManager>().GetText(title, title);
		}
	}

	public class OfferpackRuntime
	{
		public string uiq { get; set; }
		public double timeStarted;

		public OfferpackRuntime(double timeStarted, string uiq)
		{
			this.timeStarted = timeStarted;
			this.uiq = uiq;
		}
	}
}
