/*
 * Holds the data for one option of a large choice, with a callback that runs when the option is
 * picked.
 */
using System.Collections.Generic;

namespace DialogueEngine{ 
	public class BigChoiceChoice {
		public int id;
		public string imageName; 
		public string titleKey;
		public int price;
		public string reward;
		public string initiator;
		public System.Action onSelected;

		public BigChoiceChoice( int id, string imageName, string titleKey, string price, string reward, string initiator, System.Action onSelected) {
			this.id = id;
			this.imageName = imageName;
			this.titleKey = titleKey;
			this.reward = reward;

			// When the price text is not a whole number, TryParse leaves price at 0, so "abc"
			// gives 0.
			int.TryParse (price, out this.price);
			this.onSelected = onSelected;
			this.initiator = initiator;
		}

		/// <summary>
		/// Parses the stored reward JSON text into a key-to-value map each time this is called.
		/// </summary>
		public  Dictionary<string, object> GetReward() {
			return Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string,object>> (reward);
		}
	}
}
