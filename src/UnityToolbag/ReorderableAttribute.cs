using UnityEngine;

namespace UnityToolbag {
	/// <summary>
	/// Lets the editor draw a list as reorderable, with an optional header.
	/// </summary>
	public class ReorderableAttribute : PropertyAttribute {

		/// <summary>
		/// string to be shown as a header for the list
		/// </summary>
		public string ElementHeader { get; protected set; }

		/// <summary>
		/// bool to indicate whether the displayed element indices should start from 0
		/// </summary>
		public bool HeaderZeroIndex { get; protected set; }

		/// <summary>
		/// boll to indicate whether the element is drawn on a single line
		/// </summary>
		public bool ElementSingleLine { get; protected set; }

		/// <summary>
		/// Parameterless constructor to initialize the members
		/// </summary>
		public ReorderableAttribute () {
			// With no arguments the header is empty and numbering starts from 1.
			ElementHeader = string.Empty;
			HeaderZeroIndex = false;
			ElementSingleLine = false;
		}

		/// <summary>
		/// Overloaded constructor for setting a custom header and zero indexation
		/// </summary>
		/// <param name="headerString">Header string shown in editor.</param>
        /// <param name="isZeroIndex">bool to indicate if index numbers start from 0.</param>
        /// <param name="isSingleLine">bool to indicate if element is drawn on single line.</param>
		public ReorderableAttribute (string headerString, bool isZeroIndex = true, bool isSingleLine = false) {
			ElementHeader = headerString;
			HeaderZeroIndex = isZeroIndex;
			ElementSingleLine = isSingleLine;
		}
	}
}
