/*
 * A table of supported languages. Each entry pairs an enum value, an id, a display name, a locale
 * identifier and a flag sprite key. AllLanguages lists them all, and both Get overloads search it
 * front to back. Several regional entries share an enum value and id, so a lookup returns
 * whichever of them AllLanguages lists first.
 */
using CIGEnums;
namespace CIGEnums
{
	public class Language
	{
		public static readonly Language English = new Language(ELanguage.English, "English", "English", "en-US", "lang_en");
		public static readonly Language German = new Language(ELanguage.German, "German", "German", "de-DE", "lang_de");
		public static readonly Language French = new Language(ELanguage.French, "French", "French", "fr-FR", "lang_fr");
		/// <summary>
		/// Shares enum, id and flag with French, so lookups by enum or id return French, which is
		/// listed first.
		/// </summary>
		public static readonly Language FrenchBE = new Language(ELanguage.French, "French", "French", "fr-BE", "lang_fr");
		public static readonly Language Russian = new Language(ELanguage.Russian, "Russian", "Russian", "ru-RU", "lang_ru");
		public static readonly Language Italian = new Language(ELanguage.Italian, "Italian", "Italian", "it-IT", "lang_it");
		public static readonly Language Portugese = new Language(ELanguage.Portugese, "Portugese", "Portugese", "pt-PT", "lang_pt_pt");
		/// <summary>
		/// Has its own enum value and id, so unlike the regional Spanish entries it can be found on
		/// its own.
		/// </summary>
		public static readonly Language PortugeseBrazil = new Language(ELanguage.PortugeseBrasil, "PortugeseBR", "Portugese", "pt-BR", "lang_pt_br");
		public static readonly Language Spanish = new Language(ELanguage.Spanish, "Spanish", "Spanish", "es-ES", "lang_es_es");
		/// <summary>
		/// Every Latin American Spanish entry uses the enum SpanishLA, the id "SpanishLA" and one
		/// flag, and only the locale differs. Get("SpanishLA") and Get(ELanguage.SpanishLA) both
		/// return this entry because it is listed first.
		/// </summary>
		public static readonly Language SpanishAR = new Language(ELanguage.SpanishLA, "SpanishLA", "Spanish", "es-AR", "lang_es_la");
		public static readonly Language SpanishBO = new Language(ELanguage.SpanishLA, "SpanishLA", "Spanish", "es-BO", "lang_es_la");
		public static readonly Language SpanishCL = new Language(ELanguage.SpanishLA, "SpanishLA", "Spanish", "es-CL", "lang_es_la");
		public static readonly Language SpanishCO = new Language(ELanguage.SpanishLA, "SpanishLA", "Spanish", "es-CO", "lang_es_la");
		public static readonly Language SpanishCR = new Language(ELanguage.SpanishLA, "SpanishLA", "Spanish", "es-CR", "lang_es_la");
		public static readonly Language SpanishDO = new Language(ELanguage.SpanishLA, "SpanishLA", "Spanish", "es-DO", "lang_es_la");
		public static readonly Language SpanishEC = new Language(ELanguage.SpanishLA, "SpanishLA", "Spanish", "es-EC", "lang_es_la");
		public static readonly Language SpanishSV = new Language(ELanguage.SpanishLA, "SpanishLA", "Spanish", "es-SV", "lang_es_la");
		public static readonly Language SpanishGT = new Language(ELanguage.SpanishLA, "SpanishLA", "Spanish", "es-GT", "lang_es_la");
		public static readonly Language SpanishHN = new Language(ELanguage.SpanishLA, "SpanishLA", "Spanish", "es-HN", "lang_es_la");
		public static readonly Language SpanishMX = new Language(ELanguage.SpanishLA, "SpanishLA", "Spanish", "es-MX", "lang_es_la");
		public static readonly Language SpanishNI = new Language(ELanguage.SpanishLA, "SpanishLA", "Spanish", "es-NI", "lang_es_la");
		public static readonly Language SpanishPA = new Language(ELanguage.SpanishLA, "SpanishLA", "Spanish", "es-PA", "lang_es_la");
		public static readonly Language SpanishPY = new Language(ELanguage.SpanishLA, "SpanishLA", "Spanish", "es-PY", "lang_es_la");
		public static readonly Language SpanishPE = new Language(ELanguage.SpanishLA, "SpanishLA", "Spanish", "es-PE", "lang_es_la");
		public static readonly Language SpanishPR = new Language(ELanguage.SpanishLA, "SpanishLA", "Spanish", "es-PR", "lang_es_la");
		public static readonly Language SpanishUY = new Language(ELanguage.SpanishLA, "SpanishLA", "Spanish", "es-UY", "lang_es_la");
		public static readonly Language SpanishVE = new Language(ELanguage.SpanishLA, "SpanishLA", "Spanish", "es-VE", "lang_es_la");
		public static readonly Language Turkish = new Language(ELanguage.Turkish, "Turkish", "Turkish", "tr-TR", "lang_tr");
		public static readonly Language Dutch = new Language(ELanguage.Dutch, "Dutch", "Dutch", "nl-NL", "lang_nl");
		public static readonly Language DutchBE = new Language(ELanguage.Dutch, "Dutch", "Dutch", "nl-BE", "lang_nl");
		/// <summary>
		/// Norwegian (nn-NO) and NorwegianBokmal (nb-NO) share enum and id; lookups return
		/// Norwegian.
		/// </summary>
		public static readonly Language Norwegian = new Language(ELanguage.Norwegian, "Norwegian", "Norwegian", "nn-NO", "lang_no");
		public static readonly Language NorwegianBokmal = new Language(ELanguage.Norwegian, "Norwegian", "Norwegian", "nb-NO", "lang_no");
		public static readonly Language Swedish = new Language(ELanguage.Swedish, "Swedish", "Swedish", "sv-SE", "lang_sv");
		public static readonly Language Danish = new Language(ELanguage.Danish, "Danish", "Danish", "da-DK", "lang_da");
		public static readonly Language Japanese = new Language(ELanguage.Japanese, "Japanese", "Japanese", "ja-JP", "lang_ja");
		public static readonly Language Chinese_Simplified = new Language(ELanguage.Chinese_Simplified, "Chinese_Simplified", "Chinese_Simplified", "zh-CN", "lang_zh_cn");
		/// <summary>
		/// The HK entry below shares this enum and id. Chinese_Taiwan has its own enum and id but
		/// reuses the same flag.
		/// </summary>
		public static readonly Language Chinese_Traditional = new Language(ELanguage.Chinese_Traditional, "Chinese_Traditional", "Chinese_Traditional", "zh-Hant", "lang_zh_tw");
		public static readonly Language Chinese_Traditional_HK = new Language(ELanguage.Chinese_Traditional, "Chinese_Traditional", "Chinese_Traditional", "zh-HK", "lang_zh_tw");
		public static readonly Language Chinese_Taiwan = new Language(ELanguage.Chinese_Taiwan, "Chinese_Taiwan", "Chinese_Taiwan", "zh-TW", "lang_zh_tw");
		public static readonly Language Thai = new Language(ELanguage.Thai, "Thai", "Thai", "th-TH", "lang_th");
		public static readonly Language Korean = new Language(ELanguage.Korean, "Korean", "Korean", "ko-KR", "lang_ko");
		public static readonly Language Arabic = new Language(ELanguage.Arabic, "Arabic", "Arabic", "ar-AE", "lang_ar");
		public static readonly Language Farsi = new Language(ELanguage.Farsi, "Farsi", "Farsi", "fa-IR", "lang_fa");
		/// <summary>
		/// Uses the locale en-PH rather than a Filipino-language locale.
		/// </summary>
		public static readonly Language Filipino = new Language(ELanguage.Filipino, "Filipino", "Filipino", "en-PH", "lang_tl");
		public static readonly Language Indonesian = new Language(ELanguage.Indonesian, "Indonesian", "Indonesian", "id-ID", "lang_id");
		public static readonly Language Malay = new Language(ELanguage.Malay, "Malay", "Malay", "ms-MY", "lang_ms");
		public static readonly Language Polish = new Language(ELanguage.Polish, "Polish", "Polish", "pl-PL", "lang_pl");
		public static readonly Language Vietnamese = new Language(ELanguage.Vietnamese, "Vietnamese", "Vietnamese", "vi-VN", "lang_vn");

		/// <summary>
		/// Static initializers run in textual order, so this array must stay below the fields it
		/// lists, or it would hold nulls. Its order decides which shared entry Get returns, and it
		/// differs from the declaration order (for example Korean comes before Thai and
		/// PortugeseBrazil comes after Arabic).
		/// </summary>
		public static readonly Language[] AllLanguages = new Language[]
		{
			Language.English,
			Language.German,
			Language.French,
			Language.FrenchBE,
			Language.Russian,
			Language.Italian,
			Language.Portugese,
			Language.Spanish,
			Language.Turkish,
			Language.Dutch,
			Language.DutchBE,
			Language.Norwegian,
			Language.Swedish,
			Language.Danish,
			Language.Japanese,
			Language.Chinese_Simplified,
			Language.Chinese_Traditional,
			Language.Chinese_Traditional_HK,
			Language.Chinese_Taiwan,
			Language.Korean,
			Language.Thai,
			Language.Arabic,
			Language.PortugeseBrazil,
			Language.NorwegianBokmal,
			Language.SpanishAR,
			Language.SpanishBO,
			Language.SpanishCL,
			Language.SpanishCO,
			Language.SpanishCR,
			Language.SpanishDO,
			Language.SpanishEC,
			Language.SpanishSV,
			Language.SpanishGT,
			Language.SpanishHN,
			Language.SpanishMX,
			Language.SpanishNI,
			Language.SpanishPA,
			Language.SpanishPY,
			Language.SpanishPE,
			Language.SpanishPR,
			Language.SpanishUY,					
			Language.SpanishVE,					
			Language.Farsi,
			Language.Filipino,
			Language.Indonesian,
			Language.Malay,
			Language.Polish,
			Language.Vietnamese
		};

		/// <summary>
		/// All fields are set once in the constructor and exposed only through read-only
		/// properties.
		/// </summary>
		private ELanguage languageEnum;
		private string id;
		private string name;
		private string localeIdentifier;
		private string flagSprite;

		public Language(ELanguage languageEnum, string id, string name, string localeIdentifier, string flagSprite)
		{
			this.languageEnum = languageEnum;
			this.id = id;
			this.name = name;
			this.localeIdentifier = localeIdentifier;
			this.flagSprite = flagSprite;
		}

		/// <summary>
		/// Compares the argument with id, not with the display name, using case-sensitive string
		/// equality. A null or unknown argument returns null.
		/// </summary>
		public static Language Get(string name)
		{
			foreach (Language language in Language.AllLanguages)
			{
				if (language.id.Equals(name)) 
				{
					return language;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the first entry in AllLanguages with this enum value, or null if none matches.
		/// </summary>
		public static Language Get(ELanguage languageEnum)
		{
			foreach (Language language in Language.AllLanguages)
			{
				if (language.languageEnum == languageEnum) 
				{
					return language;
				}
			}

			return null;
		}

		public ELanguage LanguageEnum 
		{
			get { return languageEnum; }
		}

		public string Id
		{
			get { return id; }
		}

		public string Name 
		{
			get { return name; }
		}

		public string LocaleIdentifier 
		{
			get { return localeIdentifier; }
		}

		public string FlagSprite 
		{
			get { return flagSprite; }
		}
	}
}
