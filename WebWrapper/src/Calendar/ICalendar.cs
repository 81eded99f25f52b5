using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WebWrapper.Models;

namespace WebWrapper.Calendar
{
    /// <summary>
    /// Platform calendar service.
    /// </summary>
    public interface ICalendar
    {
        Task<bool> IsAccessGrantedAsync();

        Task<bool> RequestAccessAsync();

        IEnumerable<CalendarModel> GetCalendars();

        /// <summary>
        /// Creates the event and assigns its id; the result says whether it succeeded.
        /// </summary>
        object AddEvent(Event calendarEvent);

        List<Event> GetEvents(string calendarId, DateTime from, DateTime to);

        object DeleteEvent(string eventId);
    }
}
