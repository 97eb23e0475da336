/*
 * Creates character objects by name from a list of prefabs, and looks up head sprites by name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DialogueEngine{ 
	public class CharacterRepository : MonoBehaviour {
		public List<Character> characters;
		public Character defaultChar;

		public List<Sprite> heads;

		/// <summary>
		/// Uses the first case-insensitive name match, and each call returns a new instance.
		/// </summary>
		public Character GetCharacter(string charName){        
			int ind = characters.FindIndex (a => a.name.Equals(charName, System.StringComparison.OrdinalIgnoreCase));
			if(ind < 0)
				return GetDefault(charName);
			return Instantiate (characters [ind]);
		}

		/// <summary>
		/// For an unknown name, a copy of defaultChar is made and renamed, so it still carries the
		/// requested name.
		/// </summary>
		Character GetDefault(string name){
			var c = Instantiate (defaultChar);
			c.name = name;
			return c;
		}

		public Sprite GetHead(string avatarName)
		{
			// Returns the first sprite whose name matches regardless of case, or null if none
			// does.
			return heads.Find(a => a.name.Equals(avatarName, System.StringComparison.OrdinalIgnoreCase));
		}
	}
}
