/*
 * Localization keys for the option names shown by quality categories. All of them share one key
 * form except HALF, which is a plain phrase.
 */
namespace Quality
{
	public class LocIDs
	{
		public const string VERY_LOW = "QualityCategory88981200";

		public const string LOW = "QualityCategory71080928";

		public const string MEDIUM = "QualityCategory74726552";

		public const string HIGH = "QualityCategory75891280";

		public const string VERY_HIGH = "QualityCategory7256401";

		public const string ON = "QualityCategory24106804";

		public const string OFF = "QualityCategory23602596";

		public const string PERFORMANT = "QualityCategory56969376";

		public const string BALANCED = "QualityCategory43615860";

		public const string QUALITY = "QualityCategory35516144";

		public const string CUSTOM = "QualityCategory8948804";

		public const string HALF = "1/2 Rate";
	}
}
