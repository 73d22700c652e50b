namespace BELSAZA
{
    /// <summary>
    /// Waarden bij de informatie formulieren
    /// </summary>
    public enum TSoortOnderwijs : int
    {
        Landelijk = 0,
        LandelijkPlus = 1,
        Nvt = 2
    }

    /// <summary>
    /// Gebruikt bij invoerrecord en plugincategorie
    /// </summary>
    public enum TJaNee : int
    {
        Nee = 0,
        Ja = 1
    }
}
