/*
 * Talks to a device's on-screen-controls endpoint through an IDeviceDriver by building JSON
 * request strings and parsing the replies. GetCapabilitiesAsync turns the supported API versions
 * into capability flags. RequestFeaturesAsync uses those flags to choose between two request and
 * reply shapes, then returns the feature tree for a locale. Executing a feature fills its
 * parameters, either from the OnUserInputNeeded subscriber, who answers through a
 * TaskCompletionSource, or from a toggle parameter's next state, and then sends a GET or POST.
 * UpdateFeatureStatesAsync polls the toggle state of each feature in a group tree concurrently and
 * raises OnFeatureChanged before and after each poll.
 */
using Telvonex.Osc.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.Osc.Api
{
    [Localizable(false)]
    public class ApiService : IApiService
    {
        /// <summary>
        /// Raised whenever a parameter needs a value from the user. The subscriber must complete
        /// the args' TaskCompletionSource, because the executing call awaits it, and that call
        /// throws if no subscriber is attached.
        /// </summary>
        public event EventHandler<UserInputNeededEventArgs> OnUserInputNeeded;
        /// <summary>
        /// Raised while state polling runs; UpdateFeatureStatesAsync throws before starting
        /// anything if this has no subscriber.
        /// </summary>
        public event EventHandler<FeatureChangedEventArgs> OnFeatureChanged;

        /// <summary>
        /// Relative path that every request built in this class is posted to; feature execution and
        /// state polling use URLs from the feature data instead.
        /// </summary>
        readonly string oscEndPoint = "local/telvonex-onscreencontrols/onscreencontrols.cgi";

        /// <summary>
        /// Fetches capabilities first, because they decide both which request method is sent and
        /// how the reply is parsed. An empty reply gives null.
        /// </summary>
        public async Task<FeatureGroup> RequestFeaturesAsync(
            IDeviceDriver deviceDriver, 
            string locale,
            bool includeDisabledFeatures = false,
            bool acceptToggleStateFeatures = true,
            CancellationToken ct = default(CancellationToken))
        {
            if(deviceDriver == null)
            {
                throw new Exception("No device driver");
            }
            var capabilities = await GetCapabilitiesAsync(deviceDriver, ct);

            string data = GetFeaturesJsonRequestData(capabilities, includeDisabledFeatures, acceptToggleStateFeatures, locale);

            string json = await deviceDriver.SendPostCommandAsync(oscEndPoint, data, ct);

            return GetFeatureGroupFromResponse(capabilities, locale, json);
        }

        /// <summary>
        /// Starts one poll per feature in the whole group tree and awaits them together, so change
        /// events from different features can interleave. One failing poll does not stop the
        /// others, since each poll records its own error on the feature's state.
        /// </summary>
        public async Task UpdateFeatureStatesAsync(IDeviceDriver deviceDriver, FeatureGroup featureGroup)
        {
            if (OnFeatureChanged == null)
            {
                throw new Exception("OnFeatureChanged not assigned");
            }
            if(featureGroup == null)
            {
                throw new ArgumentNullException("featureGroup");
            }

            var tasks = new List<Task>();
            foreach(Feature feature in GetAllFeatures(featureGroup))
            {
                tasks.Add(UpdateFeatureStateAsync(deviceDriver, feature));
            }
            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Maps the highest advertised API version to capability flags. For example, versions [1.0,
        /// 1.2] give a maximum of 1.2, which is at least 1.1 but below 1.3, so only
        /// ListDisabledFeatureGroups is set. An empty reply means None.
        /// </summary>
        public async Task<OscCapability> GetCapabilitiesAsync(IDeviceDriver deviceDriver, CancellationToken ct = default(CancellationToken))
        {
            string json = "{" + "\"apiVersion\": \"1.0\"," + "\"context\": \"OSC SDK\"," + "\"method\": \"getSupportedVersions\"," + "\"params\": {}}";
            var response = await deviceDriver.SendPostCommandAsync(oscEndPoint, json, ct);
            if (string.IsNullOrEmpty(response))
            {
                return OscCapability.None;
            }

            var featureResponse = JsonConvert.DeserializeObject<RequestApiVersionsResponse>(response);
            if (featureResponse?.Error != null)
            {
                throw new RequestFeaturesException(featureResponse.Error);
            }
            else if (featureResponse?.Data?.ApiVersions == null)
            {
                throw new ApiException("Could not find Api version.");
            }

            // System.Version compares major, then minor and later parts. An empty version list
            // makes Max throw InvalidOperationException.
            var maxVersion = featureResponse.Data.ApiVersions.Max(v => v);

            if (maxVersion >= new Version(1, 3))
            {
                return OscCapability.ListDisabledFeatureGroups | OscCapability.DisableFeatureGroup;
            }
            else if (maxVersion >= new Version(1, 1))
            {
                return OscCapability.ListDisabledFeatureGroups;
            }
            else
            {
                return OscCapability.Basic;
            }
        }

        /// <summary>
        /// Both toggle calls send apiVersion 1.3 requests, the version at which
        /// GetCapabilitiesAsync reports DisableFeatureGroup; only the group's name is sent.
        /// </summary>
        public async Task EnableFeatureGroupAsync(IDeviceDriver deviceDriver, FeatureGroup featureGroup, CancellationToken ct = default(CancellationToken))
        {
            string method = "enableFeature";

            string json = GetToggleJsonRequestData(method, featureGroup.Name);

            await SendPostCommandAndThrowOnErrorAsync(deviceDriver, json, method, ct);
        }

        public async Task DisableFeatureGroupAsync(IDeviceDriver deviceDriver, FeatureGroup featureGroup, CancellationToken ct = default(CancellationToken))
        {
            string method = "disableFeature";

            string json = GetToggleJsonRequestData(method, featureGroup.Name);

            await SendPostCommandAndThrowOnErrorAsync(deviceDriver, json, method, ct);
        }

        /// <summary>
        /// Embeds the whole group, serialized by Newtonsoft under its JsonProperty names, as
        /// featureDescription under a fixed en-us locale. The reply must echo addFeatures.
        /// </summary>
        public async Task AddFeatureGroupAsync(IDeviceDriver deviceDriver, FeatureGroup featureGroup, CancellationToken ct = default)
        {
            string featureObj = JsonConvert.SerializeObject(featureGroup);
            string method = "addFeatures";
            string json = @"{" + @"""apiVersion"": ""1.0""," + @"""context"": ""OSC SDK""," + @"""method"": """ + method + @"""," +
                @"""params"": {""locale"": ""en-us"",""language"": ""English"",""featureDescription"": " + featureObj + "}}";
            await SendPostCommandAndThrowOnErrorAsync(deviceDriver, json, method, ct);
        }

        /// <summary>
        /// Identifies the group to remove by its name only, again under the en-us locale.
        /// </summary>
        public async Task RemoveFeatureGroupAsync(IDeviceDriver deviceDriver, FeatureGroup featureGroup, CancellationToken ct = default)
        {
            string method = "removeFeatures";
            string data = @"{" + @"""apiVersion"": ""1.0""," + @"""context"": ""OSC SDK""," + @"""method"": """ + method + @"""," +
                @"""params"": {""locale"": ""en-us"",""name"": """ + featureGroup.Name + @"""}}";

            await SendPostCommandAndThrowOnErrorAsync(deviceDriver, data, method, ct);
        }

        /// <summary>
        /// Dispatches on the feature's request type after filling its parameters, and returns the
        /// device's raw reply text without parsing it.
        /// </summary>
        public async Task<string> ExecuteFeatureAsync(IDeviceDriver deviceDriver, Feature feature, CancellationToken ct = default(CancellationToken))
        {
            if (deviceDriver == null)
            {
                throw new Exception("No device driver");
            }
            if(feature.RequestType == RequestType.GET)
            {
                var command = await CreateGetCommandAsync(feature);
                return await deviceDriver.SendGetCommandAsync(command.Path, command.Query, ct);
            }
            else if(feature.RequestType == RequestType.POST)
            {
                var command = await CreatePostCommandAsync(feature);
                return await deviceDriver.SendPostCommandAsync(command.Path, command.PostData, ct);
            }
            else
            {
                throw new ArgumentException($"Request type not supported: {feature.RequestType}");
            }
        }

        /// <summary>
        /// The reply shape depends on the same capability flag that chose the request. With
        /// ListDisabledFeatureGroups the data is a dictionary of groups keyed by locale; otherwise
        /// it is a single featureDescription. An empty reply yields null, and an error object in
        /// the reply is reported before missing data.
        /// </summary>
        private FeatureGroup GetFeatureGroupFromResponse(OscCapability capabilities, string locale, string json)
        {
            if (json == string.Empty)
            {
                return null;
            }

            if(capabilities.HasFlag(OscCapability.ListDisabledFeatureGroups))
            {
                var featureResponse = JsonConvert.DeserializeObject<RequestAllFeaturesResponse>(json);
                if (featureResponse?.Error != null)
                {
                    throw new RequestFeaturesException(featureResponse.Error);
                }
                else if (featureResponse?.Data == null)
                {
                    throw new ApiException(json);
                }

                // The lookup uses the dictionary's default case-sensitive comparer, so the locale
                // must match the reply's key exactly; for example, "en-us" does not find "en-US".
                if (featureResponse.Data.ContainsKey(locale))
                {
                    return featureResponse.Data[locale];
                }
                else
                {
                    throw new RequestFeaturesException(new Data.Error()
                    {
                        Code = ErrorCode.InvalidLocale,
                        Message = $"The given locale is not supported."
                    });
                }
            }
            else
            {
                var featureResponse = JsonConvert.DeserializeObject<RequestFeaturesResponse>(json);
                if (featureResponse?.Error != null)
                {
                    throw new RequestFeaturesException(featureResponse.Error);
                }
                else if (featureResponse?.Data == null)
                {
                    throw new ApiException(json);
                }
                return featureResponse.Data.FeatureDescription;
            }
        }

        /// <summary>
        /// Requires the reply to echo the request's method name. A missing or different method
        /// raises ApiException with the raw reply before any error object is checked; only after
        /// that is an error turned into RequestFeaturesException.
        /// </summary>
        private async Task SendPostCommandAndThrowOnErrorAsync(
            IDeviceDriver deviceDriver,
            string jsonRequestData,
            string method,
            CancellationToken ct = default(CancellationToken))
        {
            string response = await deviceDriver.SendPostCommandAsync(oscEndPoint, jsonRequestData, ct);
            var baseResponse = JsonConvert.DeserializeObject<BaseResponse>(response);
            if (baseResponse?.Method == null || baseResponse.Method != method)
            {
                throw new ApiException(response);
            }
            else if(baseResponse?.Error != null)
            {
                throw new RequestFeaturesException(baseResponse.Error);
            }
        }

        /// <summary>
        /// Newer devices get getAllFeatures at apiVersion 1.1, which carries no locale because the
        /// reply holds every locale. featureDescriptionVersion 3 is added only when toggle-state
        /// features are accepted. Older devices get the features method with the locale and
        /// acceptLocaleMismatch set to false.
        /// </summary>
        private string GetFeaturesJsonRequestData(OscCapability capabilities, bool includeDisabledFeatures, bool acceptToggleStateFeatures, string locale = "")
        {
            if (capabilities.HasFlag(OscCapability.ListDisabledFeatureGroups))
            {
                string showDisabledJson = includeDisabledFeatures ? "true" : "false";
                string featureDescriptionVersionJson = acceptToggleStateFeatures ? ",\"featureDescriptionVersion\":3" : string.Empty;
                string paramsJson = @"{" + @"""showDisabled"":" + showDisabledJson + featureDescriptionVersionJson + @"}";
                return @"{" + @"""apiVersion"": ""1.1""," + @"""context"": ""OSC SDK""," + @"""method"": ""getAllFeatures""," + @"""params"": " + paramsJson + "}";
            }
            else
            {
                string paramsJson = @"{" + @"""locale"":""" + locale + @""",""acceptLocaleMismatch"":false}";
                return @"{" + @"""apiVersion"": ""1.0""," + @"""context"": ""OSC SDK""," + @"""method"": ""features""," + @"""params"": " + paramsJson + "}";
            }
        }

        /// <summary>
        /// Shared body for enableFeature and disableFeature; the name is inserted as-is between
        /// quotes.
        /// </summary>
        private string GetToggleJsonRequestData(string method, string featureName)
        {
            return @"{" + @"""apiVersion"": ""1.3""," + @"""context"": ""OSC SDK""," + @"""method"": """ + method + @"""," + @"""params"": " + @"{""name"": """ + featureName + "\"}}";
        }

        /// <summary>
        /// Builds the GET path and query by substituting each parameter's value for its "{Name}"
        /// placeholder. This happens in parameter order, awaiting the user for each input-type
        /// parameter before moving on. For example, "/x.cgi?zoom={z}" with z answered as 5 becomes
        /// path "x.cgi" and query "zoom=5".
        /// </summary>
        private async Task<CommandData> CreateGetCommandAsync(Feature feature)
        {
            ThrowIfUnsupported(feature);

            string requestURL = feature.RequestURL;

            //Replace all parameters one by one. Note that we fetch user input for each parameter as we do this.
            foreach (Parameter parameter in feature.Parameters)
            {
                string parameterValue;
                switch (EnumHelper.ParseFromDescription<ParameterType>(parameter.Type))
                {
                    case ParameterType.Range:
                    case ParameterType.MultiOptions:
                    case ParameterType.String:
                    case ParameterType.Coordinate:
                        parameterValue = await GetParameterValueFromUserAsync(feature, parameter);
                        break;
                    case ParameterType.ToggleState:
                        // A toggle parameter sends its NextState, so executing it switches the
                        // device to the state after the last polled one.
                        parameterValue = parameter.CurrentState.NextState.Value;
                        break;
                    default:
                        throw new Exception("Unsupported parameter type: " + parameter.Type);
                }
                requestURL = requestURL.Replace("{" + parameter.Name + "}", parameterValue);
            }

            FindPathAndQuery(requestURL, out string path, out string query);

            return new CommandData(path, query, string.Empty);
        }

        /// <summary>
        /// The first group takes everything before the first question mark, minus one leading
        /// slash, and the second takes the text after it, which is then percent-escaped. For
        /// "/a/b.cgi?x=1 y" that gives path "a/b.cgi" and query "x=1%20y"; with no question mark
        /// the query is empty.
        /// </summary>
        private void FindPathAndQuery(string url, out string path, out string query)
        {
            //Split the url into path and query parts
            Match match = Regex.Match(url, @"/?([^\?]+)\??([^\?]*)?");
            if (!match.Success)
            {
                throw new ArgumentException("Invalid Request URL");
            }
            path = match.Groups[1].Value;
            query = Uri.EscapeUriString(match.Groups[2].Value);
        }

        /// <summary>
        /// Turns every input and toggle parameter into a Fixed parameter holding its final value,
        /// keeping its key and format. Other types are copied unchanged, so list positions still
        /// match the feature's parameter order.
        /// </summary>
        private async Task<CommandData> CreatePostCommandAsync(Feature feature)
        {
            ThrowIfUnsupported(feature);
            var updatedParameterList = new List<Parameter>();

            foreach (Parameter parameter in feature.Parameters)
            {
                ParameterType type = EnumHelper.ParseFromDescription<ParameterType>(parameter.Type);
                switch (type)
                {
                    case ParameterType.Range:
                    case ParameterType.MultiOptions:
                    case ParameterType.String:
                    case ParameterType.Coordinate:
                        updatedParameterList.Add(new Parameter(ParameterType.Fixed)
                        {
                            Key = parameter.Key,
                            Value = await GetParameterValueFromUserAsync(feature, parameter),
                            JsonVariableFormat = parameter.JsonVariableFormat,
                        });
                        break;
                    case ParameterType.ToggleState:
                        updatedParameterList.Add(new Parameter(ParameterType.Fixed)
                        {
                            Key = parameter.Key,
                            Value = parameter.CurrentState.NextState.Value,
                            JsonVariableFormat = parameter.JsonVariableFormat,
                        });
                        break;
                    default:
                        updatedParameterList.Add(parameter);
                        continue;
                }
            }
            Parameter[] finalParametersArray = updatedParameterList.ToArray();

            //Numbers of the type {1} needs to be replaced with actual parameters.
            string finalJson = Regex.Replace(feature.JsonTemplate, @"([1-9])", (match) => BuildJsonParam(finalParametersArray[int.Parse(match.Value) - 1]));

            // POST commands reuse the feature's RequestURL as the path and send no query.
            return new CommandData(feature.RequestURL, string.Empty, finalJson);
        }

        /// <summary>
        /// Capitalizes the first letter of the feature's nice name and info, adds a period to the
        /// info, and awaits until a subscriber completes the TaskCompletionSource. A double array
        /// answer has its first two elements formatted with the invariant culture to three
        /// decimals; for example, {0.5, 1.25} gives "[0.500,1.250]". Any other answer is its
        /// ToString, and a null answer stays null.
        /// </summary>
        private async Task<string> GetParameterValueFromUserAsync(Feature feature, Parameter parameter)
        {
            UserInputInfo userInputInfo = new UserInputInfo(
                $"{char.ToUpper(feature.NiceName[0])}{feature.NiceName.Substring(1)}",
                $"{char.ToUpper(feature.Info[0])}{feature.Info.Substring(1)}.",
                parameter);

            if (OnUserInputNeeded == null)
            {
                throw new Exception("User parameter callback not set");
            }
            UserInputNeededEventArgs eventArgs = new UserInputNeededEventArgs(userInputInfo);
            OnUserInputNeeded(this, eventArgs);
            var userInput = await eventArgs.TaskCompletionSource.Task;

            if (userInput is double[] v)
            {
                return string.Format(
                    CultureInfo.InvariantCulture,
                    "[{0:0.000},{1:0.000}]",
                    v[0],
                    v[1]);
            }
            else
            {
                return userInput?.ToString();
            }
        }

        /// <summary>
        /// Only the first toggle-state parameter of a feature is polled; features without one, or
        /// without current-state info, are skipped.
        /// </summary>
        private async Task UpdateFeatureStateAsync(IDeviceDriver deviceDriver, Feature feature)
        {
            var toggleStateParameter = feature.Parameters.FirstOrDefault(p => EnumHelper.IsEqual(p.Type, ParameterType.ToggleState));
            if (toggleStateParameter?.CurrentState == null)
            {
                return;
            }

            var current = toggleStateParameter?.CurrentState;
            try
            {
                current.ErrorInfo = string.Empty;
                // A state that has already loaded once shows Refreshing while polling again; any
                // other status shows Loading.
                current.LoadingStatus = current.LoadingStatus == LoadingStatus.Ok ? LoadingStatus.Refreshing : LoadingStatus.Loading;
                // Raised before the poll so listeners can show the loading status, and raised
                // again after the result or error is stored.
                OnFeatureChanged(this, new FeatureChangedEventArgs(feature));

                current.LastKnownState = await GetCurrentStateAsync(deviceDriver, current);
                current.LoadingStatus = LoadingStatus.Ok;
                current.NextState = GetNextParameterState(current);
                OnFeatureChanged(this, new FeatureChangedEventArgs(feature));
            }
            catch (Exception e)
            {
                // On any failure the next state falls back to the first listed state, or null if
                // there are none, and the exception message is kept for display.
                current.NextState = current.States.FirstOrDefault();
                current.ErrorInfo = e.Message;
                current.LoadingStatus = LoadingStatus.Error;
                OnFeatureChanged(this, new FeatureChangedEventArgs(feature));
            }
        }

        /// <summary>
        /// POST polling requires a JSON payload, and GET polling splits the URL the same way
        /// feature execution does. A POST with another payload, a null reply, or a reply matching
        /// no state all end in the "Failed to match" exception, which the caller records as an
        /// error.
        /// </summary>
        private async Task<ParameterState> GetCurrentStateAsync(IDeviceDriver deviceDriver, CurrentStateInfo currentStateInfo)
        {
            if (currentStateInfo.RequestType == "POST" && currentStateInfo.RequestPayload == "JSON")
            {
                string response = await deviceDriver.SendPostCommandAsync(currentStateInfo.Url, currentStateInfo.Body);

                if (response != null && FindStateFromResponse(response, currentStateInfo.States, out var foundState))
                {
                    return foundState;
                }
            }
            else if (currentStateInfo.RequestType == "GET")
            {
                FindPathAndQuery(currentStateInfo.Url, out string path, out string query);
                string response = await deviceDriver.SendGetCommandAsync(path, query);

                if (response != null && FindStateFromResponse(response, currentStateInfo.States, out var foundState))
                {
                    return foundState;
                }
            }
            else
            {
                throw new Exception("Unsupported request type to get current state: " + currentStateInfo.RequestType);
            }
            throw new Exception("Failed to match current state from response");
        }
        private bool FindStateFromResponse(string response, List<ParameterState> states, out ParameterState foundState)
        {
            /* Find the state which matches the response from the polled current state endpoint. If all of the states contain 
             * Path (it's a JSON response) parse the JSON to check for the correct property, otherwise just search for the match string.
            */
            if (states.All(s => !string.IsNullOrEmpty(s.Path)))
            {
                var jsonResponse = JObject.Parse(response);
                foreach (ParameterState state in states)
                {
                    // Object Equals compares the boxed values, so the token's type must agree with
                    // Match's. For example, a JSON integer read as a long does not equal a Match
                    // of "1".
                    if (jsonResponse.SelectToken(state.Path) is JValue jValue && jValue.Value.Equals(state.Match))
                    {
                        foundState = state;
                        return true;
                    }
                }
            }
            else
            {
                foreach (ParameterState state in states)
                {
                    // The first state whose Match text occurs anywhere in the reply wins. State
                    // order therefore matters when one match string contains another, such as "on"
                    // inside "online".
                    if (response.Contains(state.Match.ToString()))
                    {
                        foundState = state;
                        return true;
                    }
                }
            }
            foundState = null;
            return false;
        }

        /// <summary>
        /// Advances cyclically: with three states and the last known one at index 2, the next is
        /// index 0. A last known state not in the list gives index -1 and so also the first state.
        /// States are compared by reference, which holds because the last known state is taken from
        /// this same list.
        /// </summary>
        private ParameterState GetNextParameterState(CurrentStateInfo currentStateInfo)
        {
            int lastKnownIndex = currentStateInfo.States.FindIndex(s => s == currentStateInfo.LastKnownState);
            return currentStateInfo.States[(lastKnownIndex + 1) % currentStateInfo.States.Count];
        }

        /// <summary>
        /// Collects features depth-first, with a group's own features before those of its child
        /// groups, in order.
        /// </summary>
        private List<Feature> GetAllFeatures(FeatureGroup featureGroup)
        {
            List<Feature> features = new List<Feature>();
            if (featureGroup?.Features != null)
            {
                features.AddRange(featureGroup.Features);
            }
            if (featureGroup.FeatureGroups != null)
            {
                foreach (var childGroup in featureGroup.FeatureGroups)
                {
                    features.AddRange(GetAllFeatures(childGroup));
                }
            }
            return features;
        }

        /// <summary>
        /// Features that expect a response, and POST features whose payload is not JSON, are
        /// rejected before any user input is requested.
        /// </summary>
        private void ThrowIfUnsupported(Feature feature)
        {
            if (feature.Response)
            {
                throw new NotImplementedException("Response is not supported");
            }
            else if (feature.RequestType == RequestType.POST && feature.RequestPayload != RequestPayload.JSON)
            {
                throw new NotImplementedException("Only JSON payload is supported for POST requests");
            }
        }

        /// <summary>
        /// Renders one "key": value pair. Context parameters get a fixed string value, Fixed ones
        /// their own value, and KeyOnly ones just the quoted key; any other type throws.
        /// </summary>
        private string BuildJsonParam(Parameter parameter)
        {
            string json = $"\"{parameter.Key}\"";
            switch (EnumHelper.ParseFromDescription<ParameterType>(parameter.Type))
            {
                case ParameterType.Context:
                    json += ": \"GarlaLioClient\"";
                    break;
                case ParameterType.Fixed:
                    //If no format is specified it means that the value is a string and thus should be surrounded by "
                    json += BuildValueFromString(parameter.JsonVariableFormat, parameter.Value);
                    break;
                case ParameterType.KeyOnly:
                    break;
                default:
                    throw new NotImplementedException($"Parameter type: '{parameter.Type}' is not supported (POST JSON).");
            }

            return json;
        }

        /// <summary>
        /// An unset or String format quotes the value, giving ": "5"". Any other format inserts the
        /// value raw, giving ": 5", so the value must already be valid JSON of that kind.
        /// </summary>
        private string BuildValueFromString(JsonVariableFormat? format, string value)
        {
            switch (format)
            {
                case JsonVariableFormat.String:
                case null:
                    return $": \"{value}\"";
                default:
                    return $": {value}";
            }
        }
    }

    /// <summary>
    /// Carries a built request: path and query for GET, or path and JSON body for POST.
    /// </summary>
    internal class CommandData
    {
        public CommandData(string path, string query, string postData = null)
        {
            Path = path;
            Query = query;
            PostData = postData;
        }
        public string Path { get; }
        public string Query { get; }
        public string PostData { get; }
    }
}
