/*
 * Stores a term plus right-to-left display options; a string converts implicitly into a term, and
 * the struct converts back to translated text through ToString.
 */
using UnityEngine;

namespace I2.Loc
{
	[System.Serializable]
	public struct LocalizedString
	{
		public string mTerm;
		public bool mRTL_IgnoreArabicFix;
		public int mRTL_MaxLineLength;
		public bool mRTL_ConvertNumbers;

		public static implicit operator string(LocalizedString s){ return s.ToString(); }
		public static implicit operator LocalizedString(string term){ return new LocalizedString{ mTerm = term }; }

		public override string ToString()
		{
            // The flags are inverted on the way in, so mRTL_ConvertNumbers true passes false as
            // the number-ignoring argument.
            string Text = LocalizationManager.GetTermTranslation(mTerm, !mRTL_IgnoreArabicFix, mRTL_MaxLineLength, !mRTL_ConvertNumbers);
            LocalizationManager.ApplyLocalizationParams(ref Text, null);
            return Text;
		}
	}
}
