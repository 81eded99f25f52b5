/*
 * Forwards calendar calls from the web page to the platform ICalendar service, which is resolved
 * again on each call. It covers permission checks and requests, listing calendars and events in a
 * date range, and adding or deleting events. Results pass back unchanged, except in ListCalendars,
 * which copies the sequence into a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WebWrapper.Calendar;
using WebWrapper.Models;
using Xamarin.Forms;

namespace WebWrapper.Integrations
{
    public class CalendarIntegration : IntegrationBase
    {
        public CalendarIntegration(Func<IIntegration, IJavascriptEvaluator, object> getBridge) : base(getBridge)
        {
        }

        public async Task<bool> IsAccessGranted()
        {
            return await DependencyService.Get<ICalendar>(DependencyFetchTarget.GlobalInstance).IsAccessGrantedAsync();
        }

        public async Task<bool> RequestAccess()
        {
            return await DependencyService.Get<ICalendar>(DependencyFetchTarget.GlobalInstance).RequestAccessAsync();
        }

        public List<CalendarModel> ListCalendars()
        {
            // ToList runs the platform enumeration once here, so the caller gets a fixed snapshot.
            return DependencyService.Get<ICalendar>(DependencyFetchTarget.GlobalInstance).GetCalendars().ToList();
        }

        public object AddEvent(string calendarId, string title, string description, string syncId, DateTime startDate, DateTime endDate)
        {
            // EventId is left unset, so the platform service receives only the fields given here,
            // and its return value is passed through as is.
            return DependencyService.Get<ICalendar>(DependencyFetchTarget.GlobalInstance).AddEvent(new Event
            {
                CalendarId = calendarId,
                Title = title,
                Description = description,
                StartDate = startDate,
                EndDate = endDate,
                SyncId = syncId
            });
        }

        public List<Event> ListEvents(string calenderId, DateTime from, DateTime to)
        {
            return DependencyService.Get<ICalendar>(DependencyFetchTarget.GlobalInstance).GetEvents(calenderId, from, to);
        }

        public object DeleteEvent(string eventId)
        {
            return DependencyService.Get<ICalendar>(DependencyFetchTarget.GlobalInstance).DeleteEvent(eventId);
        }
    }
}
