using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Telvonex.Osc.Api;
using Telvonex.Osc.Data;
using Xunit;

namespace Telvonex.Tests.Osc
{
    public class OscApiServiceTests
    {
        /// <summary>
        /// A device that answers each JSON-RPC method from the JSON it was given and records what
        /// it was sent.
        /// </summary>
        private class JsonRpcDevice : IDeviceDriver
        {
            private readonly Dictionary<string, string> answers;

            public JsonRpcDevice(Dictionary<string, string> answers)
            {
                this.answers = answers;
            }

            public List<string> Posted { get; } = new List<string>();

            public Task<string> SendGetCommandAsync(string path, string query, CancellationToken ct = default(CancellationToken))
            {
                return Task.FromResult(string.Empty);
            }

            public Task<string> SendPostCommandAsync(string path, string postData, CancellationToken ct = default(CancellationToken))
            {
                Posted.Add(path + " " + postData);
                var method = JObject.Parse(postData).Value<string>("method") ?? string.Empty;
                return Task.FromResult(answers.TryGetValue(method, out var answer) ? answer : string.Empty);
            }
        }

        private const string Versions13 = @"{""apiVersion"":""1.0"",""method"":""getSupportedVersions"",""data"":{""apiVersions"":[""1.0"",""1.3""]}}";

        [Fact]
        public async Task RequestFeaturesReadsTheLocalesGroupTreeFromGetAllFeatures()
        {
            var device = new JsonRpcDevice(new Dictionary<string, string>
            {
                ["getSupportedVersions"] = Versions13,
                ["getAllFeatures"] = @"{""apiVersion"":""1.1"",""method"":""getAllFeatures"",""data"":{
                    ""sv-se"":{""name"":""root"",""featureGroups"":[]},
                    ""en-us"":{""name"":""root"",""featureGroups"":[
                        {""name"":""wiper"",""niceName"":""Wiper"",""status"":""disabled"",""features"":[
                            {""name"":""wipe"",""niceName"":""Wipe"",""requestType"":""POST"",""requestPayload"":""JSON"",""requestURL"":""local/wiper.cgi"",
                             ""parameters"":{""speed"":{""type"":""range"",""min"":""1"",""max"":""5""}},""jsonTemplate"":""{1}""}]}]}}}",
            });
            IApiService api = new ApiService();

            var capabilities = await api.GetCapabilitiesAsync(device);
            var root = await api.RequestFeaturesAsync(device, locale: "en-us", tree: true, addLevels: true);

            Assert.Equal(OscCapability.ListDisabledFeatureGroups | OscCapability.DisableFeatureGroup, capabilities);
            Assert.Contains(@"""showDisabled"":true,""featureDescriptionVersion"":3", device.Posted.Last());
            var group = Assert.Single(root.FeatureGroups);
            Assert.Equal(FeatureStatus.Disabled, group.Status);
            var feature = Assert.Single(group.Features);
            Assert.Equal(RequestType.POST, feature.RequestType);
            var parameter = Assert.Single(feature.Parameters);
            Assert.Equal("speed", parameter.Name);
            Assert.Equal("5", parameter.Max);
        }

        [Fact]
        public async Task AnOldDeviceIsAskedForItsLocaleOnlyThroughTheFeaturesMethod()
        {
            var device = new JsonRpcDevice(new Dictionary<string, string>
            {
                ["getSupportedVersions"] = @"{""data"":{""apiVersions"":[""1.0""]}}",
                ["features"] = @"{""data"":{""featureDescription"":{""name"":""root"",""features"":[{""name"":""zoom"",""requestType"":""GET"",""requestURL"":""zoom.cgi?z=1""}]}}}",
            });

            var root = await new ApiService().RequestFeaturesAsync(device, "en-us", includeDisabledFeatures: true);

            Assert.Contains(@"""locale"":""en-us"",""acceptLocaleMismatch"":false", device.Posted.Last());
            Assert.Equal("zoom", Assert.Single(root.Features).Name);
        }

        [Fact]
        public async Task AnErrorAnswerAndAMissingLocaleThrowRequestFeaturesExceptionWithTheCode()
        {
            var failing = new JsonRpcDevice(new Dictionary<string, string>
            {
                ["getSupportedVersions"] = Versions13,
                ["getAllFeatures"] = @"{""method"":""getAllFeatures"",""error"":{""code"":3,""message"":""No such group""}}",
            });
            var noLocale = new JsonRpcDevice(new Dictionary<string, string>
            {
                ["getSupportedVersions"] = Versions13,
                ["getAllFeatures"] = @"{""data"":{""sv-se"":{""name"":""root""}}}",
            });

            var error = await Assert.ThrowsAsync<RequestFeaturesException>(() => new ApiService().RequestFeaturesAsync(failing, "en-us"));
            var missing = await Assert.ThrowsAsync<RequestFeaturesException>(() => new ApiService().RequestFeaturesAsync(noLocale, "en-us"));

            Assert.Equal(ErrorCode.NoSuchGroup, error.ErrorCode);
            Assert.Equal("No such group", error.Message);
            Assert.Equal(ErrorCode.InvalidLocale, missing.ErrorCode);
        }

        [Fact]
        public async Task ExecutingAPostFeatureFillsTheTemplateWithTheUsersValueAndTheFixedOnes()
        {
            var device = new JsonRpcDevice(new Dictionary<string, string> { ["setSpeed"] = "{}" });
            var feature = new Feature
            {
                Name = "speed",
                NiceName = "speed",
                Info = "sets the speed",
                RequestType = RequestType.POST,
                RequestPayload = RequestPayload.JSON,
                RequestURL = "local/speed.cgi",
                JsonTemplate = "{1,2,3:{4}}",
                Parameters = new List<Parameter>
                {
                    new Parameter(ParameterType.Fixed) { Key = "method", Value = "setSpeed" },
                    new Parameter(ParameterType.Context) { Key = "context" },
                    new Parameter(ParameterType.KeyOnly) { Key = "params" },
                    new Parameter(ParameterType.Range) { Key = "speed", JsonVariableFormat = JsonVariableFormat.Integer },
                },
            };
            var api = new ApiService();
            UserInputInfo asked = null;
            api.OnUserInputNeeded += (s, e) => { asked = e.UserInputInfo; e.TaskCompletionSource.SetResult(4); };

            await api.ExecuteFeatureAsync(device, feature);

            Assert.Equal("Speed", asked.NiceName);
            Assert.Equal(@"local/speed.cgi {""method"": ""setSpeed"",""context"": ""GarlaLioClient"",""params"":{""speed"": 4}}", device.Posted.Single());
        }
    }
}
