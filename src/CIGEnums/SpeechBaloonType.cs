namespace CIGEnums
{
    /// <summary>
    /// What a vehicle's speech balloon asks for; set by each CIGSpeechBalloon in Start and used by
    /// IconManager to pick the balloon sprite.
    /// </summary>
    public enum SpeechBaloonType
    {
        Cash,
        Gift,
        Smile,
        XP,
        Car,
        Boat,
        Walk,
        Upgrade,
        Education,
        PoliceWanted,
        HospitalWanted,
        FiredepartmentWanted,
        Community,
        Residential,
        Unemployed,
        CashSale,
        GoldSale,
        ExpansionSale
    }
}
