namespace WelneTro.Locale {
    /// <summary>
    /// Grammatical cases as the log's case_ entries number them (see RussianHorror.GetCase).
    /// </summary>
    public static class BextLanguage {
        public enum Case {
            Nominative = 1,
            Genitive,
            Dative,
            Accusative,
            Instrumental,
            Prepositional
        }
    }
}
