/*
 * Plain data holder for one calendar: its name, its id, and the name and type of the account that
 * owns it.
 */
namespace WebWrapper.Models
{
    public class CalendarModel
    {
        public string Name { get; set; }

        public string Id { get; set; }

        public string AccountName { get; set; }

        public string AccountType { get; set; }
    }
}
