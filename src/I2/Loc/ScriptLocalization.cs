/*
 * Static shortcuts for getting a term's translation; the shorter overloads pass no right-to-left
 * fixing and a maximum line length of 0.
 */
using UnityEngine;

namespace I2.Loc
{
	public static class ScriptLocalization
	{
		public static string Get( string Term )
		{
			return Get (Term, false);
		}

		public static string Get( string Term, bool FixForRTL )
		{
			return Get (Term, FixForRTL, 0);
		}

		public static string Get( string Term, bool FixForRTL, int maxLineLengthForRTL )
		{
			return LocalizationManager.GetTermTranslation( Term, FixForRTL, maxLineLengthForRTL );
		}
	}
}
