namespace QuaraTia
{
    /// <summary>
    /// The host's settings that the property classes read: the language their SQL selects (LanguageID2).
    /// </summary>
    public class ControlEnvironment
    {
        public int LanguageID;
    }
}
