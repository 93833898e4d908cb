/*
 * Holds the player's options (graphics quality, language, energy saving, notifications, colour and
 * preferred Photon region) together with app-start bookkeeping. LoadValues and SaveValues move
 * these between ObscuredPrefs and the JSON save game. After a save game loads, the language is
 * reapplied, and a first run picks a starting quality from memory size and core count. Matches
 * then drive a frame-rate test: it starts when a match begins, samples once per second, and at the
 * game result averages the samples to move CurrentQuality one step. Persisted flags decide whether
 * later matches are tested again. Pause and resume update the stored pause time, the start time
 * and the start counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Enums;
using I2.Loc;
using TinyArmies.Tutorial;
using TinyArmies.UI;
using UnityEngine;
using UnityEngine.Assertions;

namespace TinyArmies
{
    public class OptionController : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake; other controllers, such as the push controller, read options through
        /// it.
        /// </summary>
        public static OptionController Instance;

        public Quality CurrentQuality;
        /// <summary>
        /// none means no region has been chosen. The setter reconnects only when the value actually
        /// changes.
        /// </summary>
        CloudRegionCode preferedRegion = CloudRegionCode.none;
        /// <summary>
        /// Awake forces this to true, which makes true the fallback whenever neither prefs nor JSON
        /// hold a value.
        /// </summary>
        public bool IsNotificationActivate;
        [SerializeField]
        int lowFpsValue = 30;
        [SerializeField]
        int highFpsValue = 50;
        [SerializeField]
        bool userMediumQualityForPerfTest = true;

        bool isSaveEnergyMode;

        /// <summary>
        /// Cap on stored samples. At one per second this covers about the first two and a half
        /// minutes of a match.
        /// </summary>
        int maxSecondsToCollectPerformanceData = 150;
        List<float> messuredGameFps = new List<float>();
        bool isDeviceSetup;
        int languageId;
        int playerColorId;
        /// <summary>
        /// Non-null while WaitToSetAppStartTime runs. It prevents a second wait from starting and
        /// lets a pause stop the running one.
        /// </summary>
        Coroutine setAppStartTimeTask;
        /// <summary>
        /// The frame cap saved before a test removes it, restored when the game result is known.
        /// </summary>
        int previousTargetFrameRate;
        Coroutine fpsMessuringCoroutine;

        public bool IsSaveEnergyMode
        {
            get { return isSaveEnergyMode; }
            // Writing the flag also applies the frame cap at once: 30 when saving energy, 60
            // otherwise.
            set
            {
                isSaveEnergyMode = value;
                // to change FPS again:
                Application.targetFrameRate = isSaveEnergyMode ? 30 : 60;
            }
        }

        public int AppStartCounter
        {
            // Kept only in prefs. Start and long resumes increment it, and SaveValues copies it
            // into JSON.
            get { return ObscuredPrefs.GetInt("AppStartCounter", 0); }
            private set { ObscuredPrefs.SetInt("AppStartCounter", value); }
        }

        public DateTime LastUtcAppStartTime
        {
            get
            {
                // A stored zero or negative value returns the current time without overwriting it.
                // A missing key, by contrast, stores the current time, so later reads return the
                // same moment.
                if (ObscuredPrefs.HasKey("LastUtcAppStartTime"))
                {
                    int date = ObscuredPrefs.GetInt("LastUtcAppStartTime", 0);
                    return (date > 0) ? Helpers.TimeFromUnixTimestamp(date) : TimeController.GetServerOrLocalUtcTime();
                }
                DateTime time = TimeController.GetServerOrLocalUtcTime();
                LastUtcAppStartTime = time;
                return time;
            }
            set { ObscuredPrefs.SetInt("LastUtcAppStartTime", Helpers.UnixTimestampFromDateTime(value)); }
        }

        public DateTime LastUtcAppPauseTime
        {
            get
            {
                if (ObscuredPrefs.HasKey("LastUtcAppPauseTime"))
                {
                    int date = ObscuredPrefs.GetInt("LastUtcAppPauseTime", 0);
                    return (date > 0) ? Helpers.TimeFromUnixTimestamp(date) : TimeController.GetServerOrLocalUtcTime();
                }
                // Unlike the start time, a missing pause time is never written back; every read
                // returns the current time.
                return TimeController.GetServerOrLocalUtcTime();
            }
            set { ObscuredPrefs.SetInt("LastUtcAppPauseTime", Helpers.UnixTimestampFromDateTime(value)); }
        }

        public int LanguageId
        {
            get
            {
                // If no language was ever stored, this finds the index of I2's current language,
                // saves it and returns it. If that language is not in the list, the field is
                // returned. Once the key exists only the field is returned, so it must have been
                // set by LoadValues.
                if (!ObscuredPrefs.HasKey("LanguageId"))
                {
                    List<string> languages = LocalizationManager.GetAllLanguages();
                    for (int i = 0; i < languages.Count; i++)
                    {
                        if (languages[i].Equals(LocalizationManager.CurrentLanguage))
                        {
                            ObscuredPrefs.SetInt("LanguageId", i);
                            return i;
                        }
                    }
                }
                return languageId;
            }
            // Updates only the field; the value reaches prefs and JSON in SaveValues.
            private set
            {
                this.languageId = value;
            }
        }

        public int PlayerColorId
        {
            get
            {
                return this.playerColorId;
            }
            // Unlike the language, a colour change is written to prefs immediately.
            private set
            {
                this.playerColorId = value;
                ObscuredPrefs.SetInt("PlayerColorId", value);
            }
        }

        public CloudRegionCode PreferedRegion
        {
            get { return preferedRegion; }
            // LoadValues assigns through this setter, so loading a stored region that differs from
            // the current one reboots the Photon connection during load. Assigning the same value
            // again does nothing.
            private set
            {
                // we use the private setter only in system functions, so we can reconnect
                // if we have no current value stored at the start (CloudRegionCode.none) 
                // or if the regeion setting was changed accidently
                if (this.preferedRegion == value)
                    return;
                else
                    this.preferedRegion = value;

                // reboot network
                NetworkController.Instance.ConnectToPhoton(true);
            }
        }

        /// <summary>
        /// With null input every value comes from ObscuredPrefs. With JSON, each field falls back
        /// to a default, mostly the current value, so missing fields keep what is set. Only the
        /// JSON branch restores the start counter and the start and pause times; the prefs branch
        /// leaves those as already stored.
        /// </summary>
        public void LoadValues(JSONObject jsonOptions)
        {
            if (jsonOptions == null)
            {
                // Medium is used when no quality has ever been stored.
                CurrentQuality = (Quality) ObscuredPrefs.GetInt("QualitySettings", (int)Quality.Medium);

                // Since user can decide on languages instead of system default set it in save game, else use default
                LanguageId = ObscuredPrefs.GetInt("LanguageId", 0);

                // Default save energy mode = false
                IsSaveEnergyMode = ObscuredPrefs.GetInt("IsSaveEnergyMode", 0) != 0;

                // Default notifications = true
                IsNotificationActivate = ObscuredPrefs.GetInt("IsNotificationActivate", (IsNotificationActivate ? 1 : 0)) != 0;

                PlayerColorId = ObscuredPrefs.GetInt("PlayerColorId", 0);
                PreferedRegion = (CloudRegionCode)ObscuredPrefs.GetInt("PreferedRegion", (int)CloudRegionCode.none);
            }
            else
            {
                int quality;
                // The default is the current quality, so a save without this field leaves quality
                // unchanged.
                jsonOptions.GetField(out quality, "QualitySettings", (int)CurrentQuality);
                CurrentQuality = (Quality)quality;

                int languageId;
                // Using LanguageId as the default may, on a fresh install, detect and store the
                // index of the current I2 language.
                jsonOptions.GetField(out languageId, "LanguageId", LanguageId);
                LanguageId = languageId;

                bool isSaveEnergyMode;
                // Unlike most options, energy mode falls back to false rather than to its current
                // value, and the setter applies the matching frame cap.
                jsonOptions.GetField(out isSaveEnergyMode, "IsSaveEnergyMode", false);
                IsSaveEnergyMode = isSaveEnergyMode;

                bool isNotificationActivate;
                jsonOptions.GetField(out isNotificationActivate, "IsNotificationActivate", IsNotificationActivate);
                IsNotificationActivate = isNotificationActivate;

                int playerColor;
                jsonOptions.GetField(out playerColor, "PlayerColorId", PlayerColorId);
                PlayerColorId = playerColor;

                int preferedRegion;
                // The default is none, not the current region. If the current region is set and
                // the JSON lacks the field, it becomes none and the setter reconnects.
                jsonOptions.GetField(out preferedRegion, "PreferedRegion", (int)CloudRegionCode.none);
                PreferedRegion = (CloudRegionCode)preferedRegion;

                int appStartCounter;
                jsonOptions.GetField(out appStartCounter, "AppStartCounter", 0);
                AppStartCounter = appStartCounter;

                int lastAppStartTime;
                jsonOptions.GetField(out lastAppStartTime, "LastUtcAppStartTime", 0);
                // Zero or missing timestamps are skipped, so the values already in prefs survive.
                if (lastAppStartTime > 0)
                    LastUtcAppStartTime = Helpers.TimeFromUnixTimestamp(lastAppStartTime);

                int lastAppPauseTime;
                jsonOptions.GetField(out lastAppPauseTime, "LastUtcAppPauseTime", 0);
                if (lastAppPauseTime > 0)
                    LastUtcAppPauseTime = Helpers.TimeFromUnixTimestamp(lastAppPauseTime);
            }
        }

        /// <summary>
        /// The six options are written to both prefs and the returned JSON. The counter and the two
        /// times go only into JSON, because their setters already keep prefs current. Reading
        /// LastUtcAppStartTime here may store the current time if none was stored yet.
        /// </summary>
        public JSONObject SaveValues()
        {
            JSONObject jsonOptions = new JSONObject();

            ObscuredPrefs.SetInt("QualitySettings", (int) CurrentQuality);
            jsonOptions.AddField("QualitySettings", (int) CurrentQuality);

            ObscuredPrefs.SetInt("LanguageId", LanguageId);
            jsonOptions.AddField("LanguageId", LanguageId);

            ObscuredPrefs.SetInt("IsSaveEnergyMode", (IsSaveEnergyMode ? 1 : 0));
            jsonOptions.AddField("IsSaveEnergyMode", IsSaveEnergyMode);

            ObscuredPrefs.SetInt("IsNotificationActivate", (IsNotificationActivate ? 1 : 0));
            jsonOptions.AddField("IsNotificationActivate", IsNotificationActivate);

            ObscuredPrefs.SetInt("PlayerColorId", PlayerColorId);
            jsonOptions.AddField("PlayerColorId", PlayerColorId);

            ObscuredPrefs.SetInt("PreferedRegion", (int)PreferedRegion);
            jsonOptions.AddField("PreferedRegion", (int)PreferedRegion);

            jsonOptions.AddField("AppStartCounter", AppStartCounter);
            jsonOptions.AddField("LastUtcAppStartTime", Helpers.UnixTimestampFromDateTime(LastUtcAppStartTime));
            jsonOptions.AddField("LastUtcAppPauseTime", Helpers.UnixTimestampFromDateTime(LastUtcAppPauseTime));

            return jsonOptions;
        }

        public void ChangeLanguage(int newLanguageId)
        {
            string currentLang = LocalizationManager.CurrentLanguage;
            List<string> allLanguages = LocalizationManager.GetAllLanguages();
            // Out-of-range ids are clamped; with five languages, 7 becomes 4 and -1 becomes 0.
            newLanguageId = Mathf.Clamp(newLanguageId, 0, allLanguages.Count - 1);
            // The language is applied even when the id is unchanged, which is how OnSaveGameLoaded
            // applies the loaded id.
            LocalizationManager.CurrentLanguage = allLanguages[newLanguageId];

            // The server update runs only when the id differs from the stored one. The id then
            // reaches prefs and JSON on the next SaveValues.
            if (LanguageId != newLanguageId)
            {
                ServerCommunicationController.Instance.UpdateUser(string.Empty);
                LanguageId = newLanguageId;
            }
        }

        public void ChangePlayerColor(int newPlayerColorId)
        {
            PlayerColorId = newPlayerColorId;
        }

        public void ChangePreferedRegion(CloudRegionCode regionCode)
        {
            PreferedRegion = regionCode;
        }

        #region Methods

        void Awake()
        {
            Instance = this;
            // Subscribed here rather than in OnEnable, so the subscription survives disabling and
            // is removed only in OnDestroy.
            SaveController.OnSaveGameLoaded += OnSaveGameLoaded;
            IsNotificationActivate = true;
        }

        void Start()
        {
            // Counts each launch; resumes after long pauses are counted in OnApplicationPause.
            AppStartCounter += 1;
            SetInitialAppStartTime();
        }

        private void SetInitialAppStartTime()
        {
            if (setAppStartTimeTask == null)
            {
                setAppStartTimeTask = StartCoroutine(WaitToSetAppStartTime());
            }
        }

        /// <summary>
        /// Polls once per second until a TimeController exists and reports server time, so the
        /// start time is stamped with server time.
        /// </summary>
        private IEnumerator WaitToSetAppStartTime()
        {
            WaitForSeconds delay = new WaitForSeconds(1f);
            while (TimeController.Instance == null || !TimeController.Instance.ServerTimeIsAvailable)
            {
                yield return delay;
            }
            LastUtcAppStartTime = TimeController.Instance.CurrentServerUTCTime;
            setAppStartTimeTask = null;
        }

        void OnEnable()
        {
            NetworkController.OnMatchStated += HandleOnMatchStated;
            UIUpgradeScreen.OnGameResultKnown += OnGameResultKnown;
        }


        void OnDisable()
        {
            NetworkController.OnMatchStated -= HandleOnMatchStated;
            UIUpgradeScreen.OnGameResultKnown -= OnGameResultKnown;
        }

        void OnDestroy()
        {
            SaveController.OnSaveGameLoaded -= OnSaveGameLoaded;
        }

        private void OnSaveGameLoaded()
        {
            // Pushes the loaded language id into I2, then runs the device check, which can run at
            // most once.
            ChangeLanguage(LanguageId);
            CheckDevicePerformance();
        }

		/// <summary>
		/// A pause stops any pending start-time wait and stamps the pause time. A resume more than
		/// 30 minutes after that stamp counts as a new start: resuming 45 minutes later resets the
		/// start time and raises the counter, 20 minutes later changes nothing. Without a stored
		/// pause time the elapsed time is about zero.
		/// </summary>
		public void OnApplicationPause(bool pause)
		{
			if (pause) {
				if (setAppStartTimeTask != null) {
					StopCoroutine (setAppStartTimeTask);
					setAppStartTimeTask = null;
				}
				LastUtcAppPauseTime = TimeController.GetServerOrLocalUtcTime ();
			}
			else {
				if ((TimeController.GetServerOrLocalUtcTime () - LastUtcAppPauseTime).TotalMinutes > 30f) {
					LastUtcAppStartTime = TimeController.GetServerOrLocalUtcTime ();
					AppStartCounter += 1;
				}
			}
		}

        private void CheckDevicePerformance()
        {
            // Skipped once any frame-rate test has completed, a flag kept across launches, or once
            // this check already ran in the current session.
            if (DidInitialPerformanceCheck || isDeviceSetup)
            {
                return;
            }

            DetectAndroidDevicePerformanceAndSetupDevice();
            isDeviceSetup = true;
        }

        private void DetectAndroidDevicePerformanceAndSetupDevice()
        {
            // A negative memory reading is treated as 2048 MB, which skips both reductions below.
            int systemMemory = SystemInfo.systemMemorySize;
            DebugController.Log("SystemInfo.systemMemorySize = " + systemMemory);
            if (systemMemory < 0)
            {
                systemMemory = 2048;
            }

            // The two tests overlap: below 400 MB Unity's quality level drops twice, and from 400
            // to 599 MB it drops once.
            if (systemMemory < 400)
            {
                QualitySettings.DecreaseLevel();
            }
            if (systemMemory < 600)
            {
                QualitySettings.DecreaseLevel();
            }

            // The game's own quality is set separately from Unity's level: two cores or fewer
            // gives Low, more gives Medium.
            if (SystemInfo.processorCount <= 2)
            {
                CurrentQuality = Quality.Low;
            }
            else
            {
                CurrentQuality = Quality.Medium;
            }
        }

        /// <summary>
        /// True from the start of a test until the game result arrives; it also keeps the sampling
        /// coroutine looping.
        /// </summary>
        public bool IsRunningPerformanceTest { get; private set; }

        /// <summary>
        /// Set after the first valid test in any match, tutorial included.
        /// </summary>
        bool DidInitialPerformanceCheck
        {
            get { return ObscuredPrefs.GetInt("DidInitialPerformanceCheck", 0) > 0; }
            set { ObscuredPrefs.SetInt("DidInitialPerformanceCheck", (value ? 1 : 0)); }
        }

        /// <summary>
        /// Set after the first valid test outside the tutorial.
        /// </summary>
        bool DidRealMatchPerformanceCheck
        {
            get { return ObscuredPrefs.GetInt("DidRealMatchPerformanceCheck", 0) > 0; }
            set { ObscuredPrefs.SetInt("DidRealMatchPerformanceCheck", (value ? 1 : 0)); }
        }

        internal void ReportUserChangedQualitySettings(Quality oldQualitySettings)
        {
            // A lower quality, by enum order, clears the real-match flag so the next non-tutorial
            // match is measured again. Raising quality clears nothing.
            if (CurrentQuality < oldQualitySettings)
            {
                DidRealMatchPerformanceCheck = false;
            }
        }

        private void HandleOnMatchStated()
        {
            // Tests when no valid test has ever finished, or when outside the tutorial no
            // real-match test has finished. Tutorial matches are therefore tested only until the
            // first valid result.
            bool shouldTestPerformance = (!DidInitialPerformanceCheck ||
                (!TutorialController.Instance.IsInTutorial && !DidRealMatchPerformanceCheck));

            if (shouldTestPerformance)
            {
                StartMatchFpsPerformanceTest();
            }
        }

        private void StartMatchFpsPerformanceTest()
        {
            // Returns without changing any state, so a later match start tries again.
            if (IsSaveEnergyMode)
            {
                DebugController.Log("Unable to start Performance Test during SaveEnergyMode!");
                return;
            }

            previousTargetFrameRate = Application.targetFrameRate;
            // -1 removes the frame cap, so the samples are not limited by the configured target
            // rate.
            Application.targetFrameRate = -1;

            if (userMediumQualityForPerfTest)
            {
                CurrentQuality = Quality.Medium;
            }

            IsRunningPerformanceTest = true;
            // A sampler left from an earlier test is stopped and its samples are cleared, so each
            // test starts from zero.
            if (fpsMessuringCoroutine != null)
            {
                StopCoroutine(fpsMessuringCoroutine);
            }
            messuredGameFps.Clear();
            fpsMessuringCoroutine = StartCoroutine(FpsMessuringCoroutine());
        }

        private IEnumerator FpsMessuringCoroutine()
        {
            DebugController.Log("Starting Performance test now!");
            WaitForSeconds delay = new WaitForSeconds(1f);
            do
            {
                // Once 150 samples are held, no more are added, but the loop keeps running until
                // the test flag turns false.
                if (messuredGameFps.Count < maxSecondsToCollectPerformanceData)
                {
                    // Records the FPS value that NetworkController reports, once per second.
                    messuredGameFps.Add(NetworkController.Instance.Fps);
                }
                yield return delay;
            } while (IsRunningPerformanceTest);
        }

        private void OnGameResultKnown(int rank)
        {
            // Only a test still running when the result arrives is evaluated; the flag is cleared
            // either way.
            if (IsRunningPerformanceTest)
            {
                Application.targetFrameRate = previousTargetFrameRate;
                // Fewer than 20 samples discards the test without setting any flag, so the next
                // match tests again. For example, 30 samples summing to 1350 average 45, which
                // lies between 30 and 50, so quality stays.
                if (messuredGameFps.Count >= 20)
                {
                    float avgFps = messuredGameFps.Sum();
                    avgFps /= messuredGameFps.Count;
                    ReportFpsMessuringResult(avgFps, messuredGameFps.Count);
                }
                else
                {
                    DebugController.Log("Performance test ended to early. More than 20 Samples are required for a valid test!");
                }
            }

            IsRunningPerformanceTest = false;
        }

        private void ReportFpsMessuringResult(float avgFps, int samples)
        {
            DebugController.Log("Performance-Test result is an average of " + avgFps + " FPS calculated out of " + samples + " samples");
            if (avgFps < lowFpsValue)
            {
                DebugController.Log("FPS below " + lowFpsValue + ", lower Quality now!");
                LowerQualitySettings();
            }
            else if (avgFps >= highFpsValue)
            {
                DebugController.Log("FPS over " + highFpsValue + ", increase Quality now");
                IncreaseQualitySettings();
            }
            else
            {
                DebugController.Log("FPS within optimal area of " + (lowFpsValue + 1) + " and " + highFpsValue + ", stay at " + CurrentQuality + " Quality!");
            }
            // Any valid test, tutorial or not, marks the initial check as done.
            DidInitialPerformanceCheck = true;

            if (!TutorialController.Instance.IsInTutorial && !DidRealMatchPerformanceCheck)
            {
                DidRealMatchPerformanceCheck = true;
            }

            // Only clears the handle. The sampler ends on its next pass, after OnGameResultKnown
            // clears IsRunningPerformanceTest.
            fpsMessuringCoroutine = null;
        }

        private void IncreaseQualitySettings()
        {
            // Moves one step per test: Low to Medium, Medium to High; High stays.
            switch (CurrentQuality)
            {
                case Quality.Medium:
                    CurrentQuality = Quality.High;
                    break;
                case Quality.Low:
                    CurrentQuality = Quality.Medium;
                    break;
                default:
                    break;
            }
        }

        private void LowerQualitySettings()
        {
            // Moves one step per test: High to Medium, Medium to Low; Low stays.
            switch (CurrentQuality)
            {
                case Quality.High:
                    CurrentQuality = Quality.Medium;
                    break;
                case Quality.Medium:
                    CurrentQuality = Quality.Low;
                    break;
                default:
                    break;
            }
        }

        private void ScaleResolution(float factor)
        {
            Resolution currentResolution = Screen.currentResolution;
            currentResolution.height = Mathf.RoundToInt(currentResolution.height * factor);
            currentResolution.width = Mathf.RoundToInt(currentResolution.width * factor);

            Screen.SetResolution(currentResolution.width, currentResolution.height, true);
            DebugController.Log("iPad detected, set resolution to " + currentResolution.width + "x" + currentResolution.height + ", factor x" + factor);
        }

        #endregion
    }
}
