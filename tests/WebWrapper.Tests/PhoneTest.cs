using System.IO;
using System.Linq;
using WebWrapper.Phone;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebWrapper.Tests
{
    /// <summary>
    /// Starts the app on a phone, as a user does, and reads what the phone printed and the page got.
    /// </summary>
    public abstract class PhoneTest
    {
        protected StringWriter Output { get; private set; }

        protected Phone.Phone Phone { get; private set; }

        protected void Start(params string[] launchCommands)
        {
            Output = new StringWriter();
            Phone = new Phone.Phone(Output);
            Phone.Start(launchCommands);
        }

        /// <summary>
        /// The page's script calls native; returns the JSON result, or "error: " and the message.
        /// </summary>
        protected string Call(string command)
        {
            Phone.Run(command);
            string call = command.Split(' ')[0];
            string answer = Phone.Scripts.Last(script => script.StartsWith($"webWrapper.onResult(\"{call}\"") || script.StartsWith($"webWrapper.onError(\"{call}\""));
            int start = answer.IndexOf("\", ") + 3;
            string value = answer.Substring(start, answer.Length - start - 1);
            return answer.StartsWith("webWrapper.onError") ? "error: " + value : value;
        }

        protected string LastNavigation => Output.ToString().Split('\n').Last(line => line.StartsWith("navigated: ")).Trim();

        protected int Count(string scriptStart)
        {
            return Phone.Scripts.Count(script => script.StartsWith(scriptStart));
        }
    }
}
