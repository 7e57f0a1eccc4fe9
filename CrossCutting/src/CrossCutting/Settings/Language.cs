/*
 * Keeps one shared Language object whose stored language decides which label set each property
 * returns. Each property asks its factory on every read and caches nothing, so a language change
 * shows on the next read. GetInstance creates the object on first use and then overwrites the
 * language on every call, so all holders see whichever language was set last.
 */
using CrossCutting.Settings.Labels.Interfaces;
using Domain.Enums;

namespace CrossCutting.Settings
{
    public class Language
    {
        /// <summary>
        /// The single instance handed to every caller. It is created lazily by the first
        /// GetInstance call.
        /// </summary>
        private static Language _instance;
        private LanguageEnum language;
        public ILabelsFinishRound GetLabelsFinishRound
        {
            get
            {
                // The factory is consulted on each access, so a reference kept by a caller still
                // follows later language changes.
                return LabelsFinishRoundFactory.Get(language);
            }

        }
        public ILabelsHardwareTest GetLabelsHardwareTest
        {
            get
            {
                return LabelsHardwareTestFactory.Get(language);
            }

        }
        public ILabelsManager GetLabelsManager
        {
            get
            {
                return LabelsManagerFactory.Get(language);
            }

        }
        public ILabelsMatchManager GetLabelsMatchManager
        {
            get
            {
                return LabelsMatchManagerFactory.Get(language);
            }

        }
        public ILabelsScore GetLabelsScore
        {
            get
            {
                return LabelsScoreFactory.Get(language);
            }

        }
        public ILabelsScoreboard GetLabelsScoreboard
        {
            get
            {
                return LabelsScoreboardFactory.Get(language);
            }

        }
        public ILabelsSettings GetLabelsSettings
        {
            get
            {
                return LabelsSettingsFactory.Get(language);
            }

        }
        public ILabelsWinner GetLabelsWinner
        {
            get
            {
                return LabelsWinnerFactory.Get(language);
            }

        }

        /// <summary>
        /// Private, so the only way to obtain an instance is GetInstance.
        /// </summary>
        private Language(LanguageEnum language)
        {
            SetLanguage(language);
        }

        private void SetLanguage(LanguageEnum language)
        {
            this.language = language;
        }

        public static Language GetInstance(LanguageEnum language)
        {
            if (_instance == null)
            {
                _instance = new Language(language);
            }
            // This runs even right after creation, so every call replaces the language for
            // everyone. For example, GetInstance(A) followed by GetInstance(B) makes the reference
            // from the first call return B's labels too.
            _instance.SetLanguage(language);
            return _instance;
        }
    }
}
