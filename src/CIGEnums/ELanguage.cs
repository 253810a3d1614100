namespace CIGEnums
{
    /// <summary>
    /// A language the game is translated into; Language maps each locale onto one of these.
    /// English comes first, so it is the default value.
    /// </summary>
    public enum ELanguage
    {
        English,
        German,
        French,
        Russian,
        Italian,
        Portugese,
        PortugeseBrasil,
        Spanish,
        SpanishLA,
        Turkish,
        Dutch,
        Norwegian,
        Swedish,
        Danish,
        Japanese,
        Chinese_Simplified,
        Chinese_Traditional,
        Chinese_Taiwan,
        Thai,
        Korean,
        Arabic,
        Farsi,
        Filipino,
        Indonesian,
        Malay,
        Polish,
        Vietnamese
    }
}
