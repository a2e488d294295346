/*
 * Decides when the optional Gety handoff promo may appear, storing all of its state in
 * ZenmevelSettings and persisting each change through the injected save action. CanShowPromo
 * checks, in order, the enabled flag, a first-seen date, a seven-day wait after that date, a
 * silence window, and daily and weekly caps. The very first call only records the first-seen date,
 * saves it and returns false. RecordShown feeds the caps, RecordDismissed sets the silence window,
 * and GetOrAssignVariant picks a variant once and keeps it.
 */
using System;
using Zenmevel.Core.Analytics;
using Zenmevel.Localization;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.Gety
{
    // Optional promo gate: respects dismissals and variant assignment.
    public class GetyHandoffGate
    {
        // Minimum delay after the first eligible Zenmevel session before any onboarding moment.
        private static readonly TimeSpan MinimumDelayAfterFirstSeen = TimeSpan.FromDays(7);
        /// <summary>
        /// The first dismissal silences prompts for 7 days; the second and every later one silence
        /// them for 30.
        /// </summary>
        private static readonly TimeSpan TimeoutSuppression = TimeSpan.FromDays(7);
        private static readonly TimeSpan RepeatedDismissSuppression = TimeSpan.FromDays(30);
        private const int MaxMomentsPerDay = 1;
        private const int MaxMomentsPerWeek = 3;
        private readonly Zenmevel.Core.Settings.ZenmevelSettings _settings;
        private readonly Action _save;
        private readonly Func<DateTime> _now;

        /// <summary>
        /// The production path reads the local clock and saves through the settings file manager.
        /// </summary>
        internal GetyHandoffGate(Zenmevel.Core.Settings.ZenmevelSettings settings, Zenmevel.Core.Settings.SettingsFileManager settingsFileManager)
            : this(settings, settingsFileManager.Save, () => DateTime.Now)
        {
        }

        private readonly Random _random = new Random();

        /// <summary>
        /// Clock and save are injected, so every time rule here follows whatever clock is supplied.
        /// </summary>
        internal GetyHandoffGate(Zenmevel.Core.Settings.ZenmevelSettings settings, Action save, Func<DateTime> now)
        {
            _settings = settings;
            _save = save;
            _now = now;
        }

        public int DismissCount => _settings.GetyHandoffDismissCount;

        public bool CanShowPromo()
        {
            if (!_settings.GetyHandoffEnabled)
            {
                return false;
            }

            var now = _now();

            // First eligible session records a date only; nothing is shown in that session.
            if (!_settings.GetyFirstSeenDate.HasValue)
            {
                _settings.GetyFirstSeenDate = now;
                _save();
                return false;
            }

            // Example: first seen on a Monday at 10:00 means no promo until the following Monday
            // at 10:00.
            if (now - _settings.GetyFirstSeenDate.Value < MinimumDelayAfterFirstSeen)
            {
                return false;
            }

            if (_settings.GetyHandoffSilencedUntil.HasValue && now < _settings.GetyHandoffSilencedUntil.Value)
            {
                return false;
            }

            var recent = _settings.GetyHandoffRecentShownTimes;
            // The daily cap compares calendar dates, so a show at 23:59 does not block one at
            // 00:01 the next day. The weekly cap uses a rolling 7 x 24 hour window instead.
            var shownToday = System.Linq.Enumerable.Count(recent, t => t.Date == now.Date);
            var shownThisWeek = System.Linq.Enumerable.Count(recent, t => now - t < TimeSpan.FromDays(7));
            return shownToday < MaxMomentsPerDay && shownThisWeek < MaxMomentsPerWeek;
        }

        public void RecordShown()
        {
            var now = _now();
            // Pruning drops entries outside the weekly window, which is all CanShowPromo counts,
            // so the list stays small.
            _settings.GetyHandoffRecentShownTimes.RemoveAll(t => now - t >= TimeSpan.FromDays(7));
            _settings.GetyHandoffRecentShownTimes.Add(now);
            _save();
        }

        public void RecordDismissed()
        {
            _settings.GetyHandoffDismissCount++;
            // The count is raised first, so the first dismissal sees 1 and gets the 7-day span.
            var duration = _settings.GetyHandoffDismissCount <= 1
                ? TimeoutSuppression
                : RepeatedDismissSuppression;
            _settings.GetyHandoffSilencedUntil = _now() + duration;
            _save();
        }

        public void Disable()
        {
            _settings.GetyHandoffEnabled = false;
            _save();
        }

        public void RestorePrompts()
        {
            _settings.GetyHandoffEnabled = true;
            // Resetting the count makes the next dismissal short again. The first-seen date and
            // shown times stay, so the caps still apply.
            _settings.GetyHandoffDismissCount = 0;
            _settings.GetyHandoffSilencedUntil = null;
            _save();
        }

        public string GetOrAssignVariant()
        {
            if (string.IsNullOrEmpty(_settings.GetyHandoffVariant))
            {
                // Next(2) yields 0 or 1, giving an even split. The result is saved so every later
                // call returns the same value; RestorePrompts does not clear it.
                _settings.GetyHandoffVariant = _random.Next(2) == 0 ? "app" : "browser";
                _save();
            }

            return _settings.GetyHandoffVariant;
        }
    }
}
