/*
 * Editor-created asset for one event: start and end dates exposed as DateTime at midnight, its
 * icon, representation, name and per-day EventMaps. GetEventMap indexes eventMaps directly, so an
 * out-of-range day throws.
 */
using System;
using UnityEngine;
using Common.Managers;

[CreateAssetMenu(fileName = "Event", menuName = "Events/Event")]
public class EventList : ScriptableObject
{
    [SerializeField]
    private Date eventStartDate;
    [SerializeField]
    private Date eventEndDate;

    public DateTime startDate
    {
        get
        {
            return new DateTime(eventStartDate.year, eventStartDate.month, eventStartDate.day);
        }
    }
    public DateTime endDate
    {
        get
        {
            return new DateTime(eventEndDate.year, eventEndDate.month, eventEndDate.day);
        }
    }
    public Sprite icon;
    public Sprite representation;
    public string eventName;

    public EventMap[] eventMaps;

    public EventMap GetEventMap(int day)
    {
        return eventMaps[day];
    }


    /// <summary>
    /// Unity does not serialize DateTime, so dates are kept as three ints; an impossible
    /// combination such as day 31 of month 2 makes the DateTime constructor throw.
    /// </summary>
    [Serializable]
    private struct Date
    {
        public int day;
        public int month;
        public int year;
    }
}
