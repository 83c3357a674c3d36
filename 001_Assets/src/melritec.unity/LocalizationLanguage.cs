namespace melritec.unity
{
    // LocalizationManager.CurrentLanguage values.
    public enum LocalizationLanguage
    {
        Rus = (int)LocalizationManager.Languages.russian
    }
}
