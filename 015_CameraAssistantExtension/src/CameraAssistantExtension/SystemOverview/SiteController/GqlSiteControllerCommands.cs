/*
 * Builds JSON request bodies for a GraphQL endpoint, each shaped as {"query": "..."} around a
 * query or mutation. Argument values are first written as GraphQL string literals with
 * JsonConvert.ToString. The assembled argument text is then JSON-escaped again by EscapeString so
 * that those quotes can sit inside the outer JSON "query" string.
 */
using Telvonex.OptimizerCommon.Util;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace CameraAssistantExtension.SystemOverview.SiteController
{
    /// <summary>
    /// SiteController GraphQL queries and mutations
    /// </summary>
    [Localizable(false)]
    internal class GqlSiteControllerCommands
    {
        #region queries
        internal static string DevicesPartOfSite()
        {
            return $@"{{ ""query"": ""query {{ devices(input: {{ selectionPartOfSite: {{}} }}) {{ devices {{ id moniker address }} }} }}"" }}";
        }
        #endregion

        #region mutations
        internal static string AddDevices(IList<Device> notAddedDevices)
        {
            // Each device becomes one "{...}," object, so two devices give "{...},{...},". An
            // empty list yields an empty string and so "listOfDevices: []".
            string content = notAddedDevices
                        .Aggregate(string.Empty, (current, device) =>
                            current + "{" + $@"serialNumber: {JsonConvert.ToString(device.SerialNumber)}ip: {JsonConvert.ToString(device.Host)} username: {JsonConvert.ToString(device.UserName)} password: {JsonConvert.ToString(device.Password)} niceName: {JsonConvert.ToString(device.Name)}" + " },");
            content = content.TrimEnd(',');
            // Without this, the literal quotes around each value would end the outer JSON string
            // early.
            content = EscapeString(content);
            content = $@"{{ ""query"": ""mutation {{ discoverAndAddDevices(input: {{ listOfDevices: [{content}] }} ) {{ groupId }} }}"" }}";
            return content;
        }

        internal static string UpdateDevice(string serialNumber, string name, string comment)
        {
            // The device's id argument is given the serial number.
            string content = $@" id: {JsonConvert.ToString(serialNumber)} name: {JsonConvert.ToString(name)} comment: {JsonConvert.ToString(comment)}";
            content = EscapeString(content);
            content = $@"{{ ""query"": ""mutation {{ updateDevice(input: {{{content}}}) {{ id }} }}"" }}";
            return content;
        }

        internal static string UpdateSite(string name, string comment)
        {
            
            string content = $@" name: {JsonConvert.ToString(name)} comment: {JsonConvert.ToString(comment)}";
            content = EscapeString(content);
            content = $@"{{ ""query"": ""mutation {{ updateSiteV2(input: {{{content}}}) {{ site {{name}} }} }}"" }}";

            return content;
        }

        private static string EscapeString(string param)
        {
            // ToString escapes the text and wraps it in quotes, and Substring then drops those
            // quotes: a"b becomes "a\"b" and then a\"b.
            param = JsonConvert.ToString(param);
            param = param.Substring(1, param.Length - 2);
            return param;

        }
        #endregion
    }
}
