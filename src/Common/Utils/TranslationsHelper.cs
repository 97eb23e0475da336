/*
 * Gathers numbered translations by asking TranslationsManager for key(0), key(1) and so on. It
 * stops at the first lookup that is empty, so callers need no stored count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Managers;
using UnityEngine;

namespace Common.Utils
{
	public static class TranslationsHelper
	{
		public static List<string> GetAllTranslationsWithKey(Func<int, string> key)
		{
			return GetAllTranslationsAndIndicesWithKey(key).Select(kvp => kvp.Value).ToList();
		}

		public static Dictionary<int, string> GetAllTranslationsAndIndicesWithKey(Func<int, string> key)
		{
			var translations = new Dictionary<int, string>();
			int index = 0;
			// The "" fallback turns a missing key into an empty string, which ends the loop.
			string translation = Manager.Get<TranslationsManager>().GetText(key(index), "");
			// Stops at the first gap. If index 2 is missing, indices 3 and later are never read.
			while (!string.IsNullOrEmpty(translation))
			{
				translations.Add(index, translation);
				index++;
				translation = Manager.Get<TranslationsManager>().GetText(key(index), "");
			}

			return translations;
		}
	}
}
