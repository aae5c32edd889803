using core;
using UnityEngine.UI;

namespace ui {
	/// <summary>
	/// Text set to a key (or to text holding keys) that reads in the current language.
	/// </summary>
	public class TextPlus : Text {
		public override string text {
			get { return TextByLanguage.Get(base.text); }
			set { base.text = value; }
		}
	}
}
