// Stand-in for the VMS's Recording Server: loads the driver definitions and carries driver commands sent
// through the VideoOS messaging ("Control.DriverCommand" to a device) to the device: for a camera or speaker
// over HTTP to its hardware's address with the site's credentials; the answer comes back as
// "Control.DriverResponse". The audio a client sends to a speaker of a driver's hardware (push to talk) goes to
// that driver's speaker stream. See the README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.DriverFramework.Data;
using VideoOS.Platform.Messaging;

namespace Telvonex.Stubs.VmsHost
{
    public class RecordingServer
    {
        private readonly LoadedPlugins plugins;
        private object commandReceiver, talkReceiver;
        private readonly Dictionary<Guid, RecorderDrivers.SpeakerTalk> talks = new Dictionary<Guid, RecorderDrivers.SpeakerTalk>();

        public RecordingServer(LoadedPlugins plugins)
        {
            this.plugins = plugins;
            Drivers = new RecorderDrivers(plugins);
            DriverRoute = Drivers.Route;
        }

        /// <summary>The driver framework's part: the containers of the loaded drivers.</summary>
        public RecorderDrivers Drivers { get; }

        /// <summary>
        /// Where a loaded driver (a hardware whose "Driver" property names its definition) takes a command for a
        /// device (or the hardware); the driver framework's part of the host sets it.
        /// </summary>
        public Func<Item, DriverCommandData, DriverResponseData> DriverRoute { get; set; }

        public void Start(bool list)
        {
            commandReceiver = EnvironmentManager.Instance.RegisterReceiver(OnDriverCommand, new MessageIdFilter(MessageId.Control.DriverCommand));
            talkReceiver = EnvironmentManager.Instance.RegisterReceiver(OnSpeakerTalk, new MessageIdFilter(OutgoingSpeakerController.TalkMessageId));
            if (!list)
            {
                return;
            }
            foreach (var driver in plugins.DriverDefinitions)
            {
                Console.WriteLine("Driver definition: " + driver.GetType().FullName);
            }
            foreach (var hardware in SiteFile.Current.AllItems.Where(i => i.FQID.Kind == Kind.Hardware))
            {
                Console.WriteLine("Hardware: " + hardware.Name + " at " + (hardware.Properties.TryGetValue("Address", out var address) ? address : "(no address)")
                                  + (hardware.Properties.TryGetValue("Driver", out var driver) ? " driver " + driver : string.Empty));
            }
            Drivers.ConnectAll();
        }

        private object OnDriverCommand(Message message, FQID destination, FQID sender)
        {
            if (message.Data is DriverCommandData command)
            {
                var response = Send(destination, command);
                EnvironmentManager.Instance.PostMessage(new Message(MessageId.Control.DriverResponse, response), sender, destination);
            }
            return null;
        }

        /// <summary>A client's talk to a speaker: "start" opens the driver's speaker stream, frames go to it, "stop" ends it.</summary>
        private object OnSpeakerTalk(Message message, FQID speaker, FQID sender)
        {
            lock (talks)
            {
                talks.TryGetValue(speaker.ObjectId, out var talk);
                if (message.Data is Tuple<AudioHeader, byte[]> frame)
                {
                    return talk?.Send(frame.Item1, frame.Item2);
                }
                if ((string)message.Data == "stop")
                {
                    talk?.Dispose();
                    talks.Remove(speaker.ObjectId);
                    return null;
                }
                var item = Configuration.Instance.GetItem(speaker);
                if (talk != null || item == null || SiteFile.Current.HardwareOf(item)?.Properties.ContainsKey("Driver") != true)
                {
                    return null;
                }
                talks[speaker.ObjectId] = Drivers.OpenSpeaker(item);
                return true;
            }
        }

        /// <summary>Carries one command ("GET:path" or "POST:path", parameter) to the device and returns its answer.</summary>
        public DriverResponseData Send(FQID destination, DriverCommandData command)
        {
            var response = new DriverResponseData { SyncObject = command.SyncObject };
            var device = Configuration.Instance.GetItem(destination);
            var hardware = SiteFile.Current.HardwareOf(device);
            if (hardware != null && hardware.Properties.ContainsKey("Driver"))
            {
                if (DriverRoute == null)
                {
                    response.ErrorText = "Unsupported by device: no driver loaded for " + hardware.Name;
                    return response;
                }
                return DriverRoute(device, command);
            }
            if (hardware == null || !hardware.Properties.TryGetValue("Address", out var address))
            {
                response.ErrorText = "Unsupported by device";
                return response;
            }

            int colon = (command.Command ?? string.Empty).IndexOf(':');
            var verb = colon < 0 ? "GET" : command.Command.Substring(0, colon).ToUpperInvariant();
            var path = colon < 0 ? command.Command : command.Command.Substring(colon + 1);
            var url = new Uri(new Uri(address), path.TrimStart('/'));
            if (verb == "GET" && !string.IsNullOrEmpty(command.Parameter))
            {
                url = new Uri(url + "?" + command.Parameter.TrimStart('?'));
            }
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = verb;
                request.Credentials = new NetworkCredential(hardware.Properties.TryGetValue("UserName", out var user) ? user : "root",
                    hardware.Properties.TryGetValue("Password", out var password) ? password : string.Empty);
                request.Timeout = 20000;
                if (verb == "POST")
                {
                    // The sender puts the bytes of its text into the parameter as Windows-1252 characters.
                    var body = Encoding.GetEncoding(1252).GetBytes(command.Parameter ?? string.Empty);
                    var start = (command.Parameter ?? string.Empty).TrimStart();
                    request.ContentType = start.StartsWith("{") ? "application/json" : start.StartsWith("<") ? "text/xml" : "application/x-www-form-urlencoded";
                    request.ContentLength = body.Length;
                    using (var stream = request.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }
                using (var answer = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(answer.GetResponseStream(), Encoding.UTF8))
                {
                    response.Response = reader.ReadToEnd();
                    response.Success = response.Response.Length > 0;
                    if (!response.Success)
                    {
                        response.ErrorText = "Empty response from device";
                    }
                }
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse failed)
            {
                response.ErrorText = "Custom command failed. Driver response: " + (int)failed.StatusCode + ": " + failed.StatusDescription;
                failed.Dispose();
            }
            catch (WebException ex) when (ex.Status == WebExceptionStatus.ConnectFailure || ex.Status == WebExceptionStatus.NameResolutionFailure)
            {
                response.ErrorText = "Unable to connect to the remote server";
            }
            catch (WebException ex) when (ex.Status == WebExceptionStatus.ConnectionClosed || ex.Status == WebExceptionStatus.ReceiveFailure)
            {
                response.ErrorText = "The underlying connection was closed: " + ex.Message;
            }
            catch (Exception ex)
            {
                response.ErrorText = "ERROR: " + ex.HResult + ":" + ex.Message;
            }
            return response;
        }

        public void Close()
        {
            EnvironmentManager.Instance.UnRegisterReceiver(commandReceiver);
            EnvironmentManager.Instance.UnRegisterReceiver(talkReceiver);
            Drivers.Close();
        }
    }
}
