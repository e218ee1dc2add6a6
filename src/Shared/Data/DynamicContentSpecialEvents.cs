using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The special events (Halloween...) running today. They ship in
/// Resources/DynamicContent/SpecialEvents.json, each with its bit, its yearly dates and the message
/// shown in the main menu. Players only meet in games of the same events, so the mask of the
/// running events goes into the server info and the server filters.
/// </summary>
public static class DynamicContentSpecialEvents
{
    [Serializable]
    public class SpecialEventData
    {
        public int bit;
        public int startMonth;
        public int startDay;
        public int endMonth;
        public int endDay;

        /// <summary>
        /// A localisation key (or ${{KEY}} text); {0} in it becomes the last day of the event.
        /// </summary>
        public string message;

        public DateTime End(DateTime today)
        {
            int year = today.Year;
            // An event over the new year that started last year ends this year; one that has not
            // ended yet this year ends now.
            if (endMonth < startMonth || (endMonth == startMonth && endDay < startDay))
            {
                if (today.Month > endMonth || (today.Month == endMonth && today.Day > endDay))
                {
                    year++;
                }
            }
            return new DateTime(year, endMonth, endDay);
        }

        public bool IsRunning(DateTime today)
        {
            int day = today.Month * 100 + today.Day;
            int start = startMonth * 100 + startDay;
            int end = endMonth * 100 + endDay;
            return start <= end ? day >= start && day <= end : day >= start || day <= end;
        }

        public string FormattedString
        {
            get
            {
                string text = message.Contains("${{") ? LocalisationUIText.UpdateLocalisation(message) : LocalisationManager.GetLocalisationParsed(message);
                return string.Format(text, End(DateTime.UtcNow.Date).ToString("d MMMM"));
            }
        }
    }

    [Serializable]
    private class SpecialEventsFile
    {
        public SpecialEventData[] events = new SpecialEventData[0];
    }

    private static SpecialEventData[] sAllEvents;

    private static SpecialEventData[] AllEvents
    {
        get
        {
            if (sAllEvents == null)
            {
                TextAsset asset = Resources.Load<TextAsset>("DynamicContent/SpecialEvents");
                sAllEvents = asset != null ? JsonUtility.FromJson<SpecialEventsFile>(asset.text).events : new SpecialEventData[0];
            }
            return sAllEvents;
        }
    }

    public static IEnumerable<SpecialEventData> SpecialEvents
    {
        get
        {
            DateTime today = DateTime.UtcNow.Date;
            foreach (SpecialEventData eventData in AllEvents)
            {
                if (eventData.IsRunning(today))
                {
                    yield return eventData;
                }
            }
        }
    }

    public static int SpecialEventMask
    {
        get
        {
            int mask = 0;
            foreach (SpecialEventData eventData in SpecialEvents)
            {
                mask |= 1 << eventData.bit;
            }
            return mask;
        }
    }
}

/// <summary>
/// A database entry that is true while the special event of its bit runs, so a value such as the dog
/// wave's isHalloween follows the events that the dynamic content reports running.
/// </summary>
public class DatabaseScriptableValueSpecialEvent : DatabaseScriptableValueBool
{
    [SerializeField]
    private int bit;

    public override bool Value
    {
        get { return (DynamicContentSpecialEvents.SpecialEventMask & (1 << bit)) != 0; }
    }
}
