/*
 * Holds the application-wide settings in one lazily created shared object: language, logo, serial
 * baud rate, point values per scoring type, judge confirmation count, match and joystick
 * configuration, and the Ovr host, port and id. GetInstance creates it on the first call and
 * returns that same object afterwards, so a change made through one caller is seen by every other
 * caller.
 */
using Domain.Entities;
using Domain.Enums;
using System.Drawing;

namespace CrossCutting.Settings
{

    public class GlobalRules
    {
        /// <summary>
        /// Stays null until the first GetInstance call, which fills it.
        /// </summary>
        private static GlobalRules _globalRules;
        public LanguageEnum Language { get; set; }    
        public Image Logo { get; set; }

        public bool OldVersion { get; set; }
        public int BaudRate { get; set; }

        /// <summary>
        /// These two references are assigned only in the constructor.
        /// </summary>
        public MatchConfiguration GeneralConfiguration { get; }
        public JoystickConfiguration JoystickConfiguration { get; }
        /// <summary>
        /// The constructor does not set the point values or JudgesCountToConfirm, so they read 0
        /// until something assigns them.
        /// </summary>
        public int HeadPoints { get; set; }
        public int HeadTechPoints { get; set; }
        public int BodyPoints { get; set; }
        public int BodyTechPoints { get; set; }
        public int PunchPoints { get; set; }
        public int JudgesCountToConfirm { get; set; }

        public bool OvrHabilitado { get; set; }
        /// <summary>
        /// Defaults apply as soon as the instance is created: a loopback host, port 6000 and an
        /// empty equipment id.
        /// </summary>
        public string OvrHost { get; set; } = "127.0.0.1";
        public int OvrPorta { get; set; } = 6000;
        public string OvrEquipamentoId { get; set; } = "";

        /// <summary>
        /// Private, so code outside the class reaches the settings only through GetInstance.
        /// </summary>
        private GlobalRules()
        {
            Language = LanguageEnum.Portuguese;
            OldVersion = false;
            BaudRate = 38400;
            // Times are DateTime values counted from DateTime's zero value, so the time-of-day
            // part carries the length. For example, RoundTime becomes 00:01:30, which is 90
            // seconds, while KyeShiTime, RestTime and GoldenRoundTime are each 00:01:00.
            GeneralConfiguration = new MatchConfiguration
            {
                DifferentialScore = 12,
                MaxGamJeom = 5,
                Rounds = 3,
                RoundTime = new System.DateTime().AddMinutes(1).AddSeconds(30),
                KyeShiTime = new System.DateTime().AddMinutes(1).AddSeconds(0),
                RestTime = new System.DateTime().AddMinutes(1).AddSeconds(0),
                GoldenRoundTime = new System.DateTime().AddMinutes(1).AddSeconds(0),
                BodyLevel = 20,
                HeadLevel = 20,
                VictoryCriteria = VictoryCriteriaEnum.Rounds
            };

            JoystickConfiguration = new JoystickConfiguration();
        }

        public static GlobalRules GetInstance()
        {
            if (_globalRules == null)
            {
                _globalRules = new GlobalRules();
            }
            return _globalRules;

        }
    }
}
