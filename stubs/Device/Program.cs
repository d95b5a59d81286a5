// Stand-in for the phone (Android device): the console. Starts the SQL Server, Easypaisa and website
// stand-ins and the phone, keeping the database and the app's files in ~/.norvatec-phone between runs, then
// reads commands and prints the screen after each.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace AndroidDevice
{
    static class Program
    {
        const string Help =
            "tap <name or text> | type <name or placeholder> <text> | enter <name or placeholder> | item <n> [list]\n" +
            "date <yyyy-MM-dd> [picker] | answer <button> | back | network on|off | pick [path] | sms\n" +
            "notifications | open <n> | screen | quit   (quote a name with spaces: type \"Mobile number\" 03001234567)";

        static void Main()
        {
            // The database and the files folder under this directory persist between runs, so the
            // app starts with the state it had at the previous quit.
            string home = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".norvatec-phone");
            Directory.CreateDirectory(home);
            // The seed SQL is read from beside the executable, so a missing sample-data.sql fails
            // here, before any server starts.
            string dataSql = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "sample-data.sql"));
            using (Servers.StartAll(Path.Combine(home, "norvatec.db"), dataSql))
            using (var phone = Phone.Start(Path.Combine(home, "files"), log: line => Console.WriteLine("* " + line)))
            {
                phone.ShowImages = true;
                Console.WriteLine("token: " + phone.Token);
                Console.WriteLine(Help);
                // The first screen is shown only once the launch has settled.
                Console.Write(Settle(phone));
                string line;
                // ReadLine gives null at end of input, which ends the session like quit; the
                // nested usings then dispose the phone first and the servers after it.
                while ((line = Console.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0)
                        continue;
                    // The first space splits the command from the rest, and the rest is trimmed,
                    // so "tap   Save" gives command "tap" and rest "Save".
                    int space = line.IndexOf(' ');
                    string command = space < 0 ? line : line.Substring(0, space);
                    string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
                    if (command == "quit")
                        break;
                    try
                    {
                        // A thrown command prints only its message after "! ", with no screen, and
                        // the next line is read.
                        Console.Write(Run(phone, command, rest));
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("! " + ex.Message);
                    }
                }
            }
        }

        static string Run(Phone phone, string command, string rest)
        {
            var words = Words(rest);
            switch (command)
            {
                case "tap":
                    // Tap, enter and answer take the whole rest as one name, so a name with spaces
                    // works unquoted.
                    phone.Tap(Unquote(rest));
                    break;
                case "type":
                    // The text is rebuilt from the words with single spaces, so runs of spaces
                    // collapse and quotes vanish: type "Mobile number" 0300 123 types "0300 123".
                    // With no words at all, words[0] throws, and Main prints that error.
                    phone.Type(words[0], words.Length > 1 ? string.Join(" ", words.Skip(1)) : "");
                    break;
                case "enter":
                    phone.Enter(Unquote(rest));
                    break;
                case "item":
                    phone.Item(int.Parse(words[0]), words.Length > 1 ? words[1] : null);
                    break;
                case "date":
                    phone.PickDate(DateTime.ParseExact(words[0], "yyyy-MM-dd", CultureInfo.InvariantCulture), words.Length > 1 ? words[1] : null);
                    break;
                case "answer":
                    phone.Answer(Unquote(rest));
                    break;
                case "back":
                    phone.Back();
                    break;
                case "network":
                    // Anything but exactly "on" turns the network off, including "On".
                    phone.Network(rest == "on");
                    break;
                case "pick":
                    // A bare pick passes null, which cancels the pending or next file pick.
                    phone.PickFile(rest.Length == 0 ? null : Unquote(rest));
                    break;
                case "sms":
                    // The sms and notifications listings return without settling, since they do
                    // not act on the app.
                    return string.Concat(phone.Sms.Select(m => m.Number + ": " + m.Text + "\n"));
                case "notifications":
                    return string.Concat(phone.Notifications.Select((n, i) => (i + 1) + ". " + n.Title + ": " + n.Text + "\n"));
                case "open":
                    phone.OpenNotification(int.Parse(words[0]));
                    break;
                case "screen":
                    return phone.Screen();
                default:
                    return Help + "\n";
            }
            // After an action the async work goes on, so the screen is read once it settles rather
            // than at once.
            return Settle(phone);
        }

        // The screen once it has stopped changing and loading or waits for an answer (at most 8 s).
        static string Settle(Phone phone)
        {
            var end = DateTime.UtcNow.AddSeconds(8);
            string screen = phone.Screen();
            int still = 0;
            // The still counter counts consecutive unchanged polls: five in a row (about half a
            // second of the same text) end the wait, and the 8 s deadline caps it either way.
            while (DateTime.UtcNow < end && (still < 5 || screen.Contains("(loading…)") && !screen.Contains("\n== ")))
            {
                Thread.Sleep(100);
                string next = phone.Screen();
                still = next == screen ? still + 1 : 0;
                screen = next;
            }
            return screen;
        }

        // Words, where "a quoted part" is one word.
        static string[] Words(string text)
        {
            // Example: a "b c" d gives a, b c and d; an unclosed quote as in "b c gives "b and c,
            // because the second alternative then takes the quote as part of a word.
            return System.Text.RegularExpressions.Regex.Matches(text, "\"([^\"]*)\"|(\\S+)")
                .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value)
                .ToArray();
        }

        /// <summary>
        /// Only one surrounding pair is stripped, and only when the text both starts and ends with
        /// a quote, so "Save keeps its quote.
        /// </summary>
        static string Unquote(string text) =>
            text.Length >= 2 && text.StartsWith("\"") && text.EndsWith("\"") ? text.Substring(1, text.Length - 2) : text;
    }
}
