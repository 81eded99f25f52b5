/*
 * Plain data holder for a calendar event, with its calendar and event ids, a sync id, a title, a
 * description, and start and end times.
 */
using System;

namespace WebWrapper.Models
{
    public class Event
    {
        public string CalendarId { get; set; }

        public string EventId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string SyncId { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
    }
}
