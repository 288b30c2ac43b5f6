// Stand-in for the VMS's Smart Client, its search: sets the filter values the user chose (--filter
// "<filter name>=<value>") on a search before it runs, and runs a search toolbar button (--toolbar) on the
// results as a user who accepts each dialog it opens, printing the messages the Smart Client shows. See the README.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterCategories;
using VideoOS.Platform.Search.FilterValues;
using VideoOS.Platform.Search.FilterValues.Standard;

namespace Telvonex.Stubs.VmsHost
{
    public static class SearchRun
    {
        /// <summary>
        /// Sets each "name=value" on the search's criteria. The name is the filter's (its "1. " number may
        /// be left out), or "License plate" for the Smart Client's own plate filter. Options of a list filter
        /// are named by their text, several joined with "|"; a range is "low..high".
        /// </summary>
        public static void SetFilters(SearchAgentPlugin agent, SearchDefinition definition, IEnumerable<string> specs)
        {
            var filters = (agent.SearchFilterCategory?.SearchFilters ?? new List<SearchFilter>())
                .Concat(new[] { VehicleSearchFilterCategory.LicensePlateFilter }).ToList();
            var values = new Dictionary<SearchFilter, List<FilterValueBase>>();
            foreach (var spec in specs)
            {
                int equals = spec.IndexOf('=');
                string name = equals < 0 ? spec : spec.Substring(0, equals).Trim();
                string text = equals < 0 ? string.Empty : spec.Substring(equals + 1).Trim();
                var filter = filters.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase))
                             ?? filters.FirstOrDefault(f => f.Name != null && f.Name.EndsWith(". " + name, StringComparison.OrdinalIgnoreCase));
                if (filter == null)
                {
                    throw new ArgumentException("Search " + agent.Name + " has no filter named " + name + " (it has: " +
                                                string.Join(", ", filters.Select(f => f.Name)) + ")");
                }
                var value = filter.CreateValue();
                SetValue(filter, value, text);
                if (!values.ContainsKey(filter))
                {
                    values[filter] = new List<FilterValueBase>();
                }
                values[filter].Add(value);
                Console.WriteLine("Filter: " + filter.Name + " = " + text);
            }
            foreach (var entry in values)
            {
                definition.SearchCriteria.SetFilterValues(entry.Key, entry.Value);
            }
        }

        private static void SetValue(SearchFilter filter, FilterValueBase value, string text)
        {
            switch (value)
            {
                case StringFilterValue s:
                    s.Text = text;
                    break;
                case LicensePlateFilterValue plate:
                    plate.LicensePlate = text;
                    break;
                case DoubleFilterValue number:
                    number.Value = double.Parse(text, CultureInfo.InvariantCulture);
                    break;
                case DoubleRangeFilterValue range:
                    var bounds = text.Split(new[] { ".." }, StringSplitOptions.None);
                    range.Low = double.Parse(bounds[0], CultureInfo.InvariantCulture);
                    range.High = double.Parse(bounds[bounds.Length - 1], CultureInfo.InvariantCulture);
                    break;
                case SelectionFilterValue selection:
                    var options = Options(filter);
                    var ids = new List<Guid>();
                    foreach (var wanted in text.Split('|').Select(t => t.Trim()))
                    {
                        var option = options.FirstOrDefault(o => string.Equals(o.Value, wanted, StringComparison.OrdinalIgnoreCase));
                        if (option.Value == null)
                        {
                            throw new ArgumentException("Filter " + filter.Name + " has no option " + wanted + " (it has: " + string.Join(", ", options.Select(o => o.Value)) + ")");
                        }
                        ids.Add(option.Key);
                    }
                    selection.SetSelectedIds(ids);
                    break;
                default:
                    throw new ArgumentException("The host can't set a " + value.GetType().Name + " of filter " + filter.Name);
            }
        }

        /// <summary>
        /// The options of a list filter from its configuration: a dictionary of id and text, or a list of
        /// options with Id and Description (the plug-in's own configurations, read as its editor would).
        /// </summary>
        private static List<KeyValuePair<Guid, string>> Options(SearchFilter filter)
        {
            var configuration = filter.GetFilterConfiguration();
            foreach (var property in configuration.GetType().GetProperties())
            {
                if (property.GetValue(configuration) is IDictionary<Guid, string> dictionary)
                {
                    return dictionary.ToList();
                }
                if (property.GetValue(configuration) is IEnumerable list && !(list is string))
                {
                    var options = list.Cast<object>()
                        .Select(o => new { Id = o.GetType().GetProperty("Id")?.GetValue(o), Text = o.GetType().GetProperty("Description")?.GetValue(o) as string })
                        .Where(o => o.Id is Guid && o.Text != null)
                        .Select(o => new KeyValuePair<Guid, string>((Guid)o.Id, o.Text)).ToList();
                    if (options.Any())
                    {
                        return options;
                    }
                }
            }
            return new List<KeyValuePair<Guid, string>>();
        }

        /// <summary>
        /// Runs the toolbar button on the results, accepting every dialog it opens, and waits until the
        /// Smart Client shows a message with a button or an error (the button's work is done), at most a minute.
        /// </summary>
        public static void RunToolbar(SearchToolbarPlugin plugin, List<SearchResultData> results)
        {
            bool done = false;
            var receiver = EnvironmentManager.Instance.RegisterReceiver((message, destination, sender) =>
            {
                if (message.Data is SmartClientMessageData data)
                {
                    Console.WriteLine("Smart Client message (" + data.MessageType + "): " + data.Message);
                    done |= data.ButtonText != null || data.MessageType == SmartClientMessageDataType.Error;
                }
                return null;
            }, new MessageIdFilter(MessageId.SmartClient.SmartClientMessageCommand));
            var accept = new Timer { Interval = 1000 };
            accept.Tick += (s, e) => AcceptDialogs();
            try
            {
                var instance = plugin.GenerateSearchToolbarPluginInstance();
                instance.Init();
                Console.WriteLine("Toolbar " + plugin.Name + " (" + instance.Title + ") on " + results.Count + " result(s)");
                accept.Start();
                instance.Activate(results);
                accept.Stop();
                var until = DateTime.UtcNow.AddMinutes(1);
                while (!done && DateTime.UtcNow < until)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(100);
                }
                instance.Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Toolbar " + plugin.Name + " failed: " + Program.Describe(ex));
            }
            finally
            {
                accept.Dispose();
                EnvironmentManager.Instance.UnRegisterReceiver(receiver);
            }
        }

        /// <summary>Presses the button that goes on in each open dialog: its accept button, an OK button or the cancel button's neighbour.</summary>
        private static void AcceptDialogs()
        {
            foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToList())
            {
                var cancel = form.CancelButton as Control;
                var button = form.AcceptButton as Button
                             ?? All(form).OfType<Button>().FirstOrDefault(b => b.DialogResult == DialogResult.OK)
                             ?? cancel?.Parent?.Controls.OfType<Button>().Where(b => b != cancel).OrderByDescending(b => b.TabIndex).FirstOrDefault();
                if (button != null && button.Enabled)
                {
                    Console.WriteLine("Dialog " + form.Text + ": " + button.Text);
                    button.PerformClick();
                }
            }
        }

        private static IEnumerable<Control> All(Control control) => control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
    }
}
