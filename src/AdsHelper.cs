/*
 * Advert switches. skipAds is set before a dialog of another app (the Facebook ones) opens, so
 * the return from it is not taken for a new session that shows an advert.
 */

public static class AdsHelper
{
#pragma warning disable 414 // no advert is shown on resume in this build, so nothing reads it
	private static bool _skipAds;
#pragma warning restore 414

	public static bool skipAds { set { _skipAds = value; } }
}
