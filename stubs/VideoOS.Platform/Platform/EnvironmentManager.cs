// Stand-in for the VMS SDK (VideoOS.*): the environment a plug-in runs in (program, site, product) and the
// in-process delivery of messages to registered receivers. See the README.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using VideoOS.Platform.License;
using VideoOS.Platform.Messaging;

namespace VideoOS.Platform
{
    public class EnvironmentManager
    {
        private static readonly EnvironmentManager instance = new EnvironmentManager();
        private readonly List<Registration> registrations = new List<Registration>();

        public static EnvironmentManager Instance => instance;

        /// <summary>The VMS program this process plays; the host sets it before it calls the plug-ins' Init.</summary>
        public EnvironmentType EnvironmentType { get; set; } = EnvironmentType.Standalone;

        /// <summary>True once the program has logged on to the site (the host logs on before Init).</summary>
        public bool ApplicationLoggedOn { get; set; } = true;

        public bool SmartClientInOfflineMode { get; set; }

        public LicenseManager LicenseManager { get; } = new LicenseManager();

        /// <summary>The site logged on to: its management server.</summary>
        public FQID MasterSite => SiteFile.Current.ManagementServer.FQID;

        public FQID CurrentSite => MasterSite;

        /// <summary>The product name and version of the site file ("product").</summary>
        public string EnvironmentProduct => SiteFile.Current.Product;

        public Dictionary<string, string> EnvironmentOptions => SiteFile.Current.Options;

        /// <summary>The site (children: its child sites) of a site's FQID.</summary>
        public Item GetSiteItem(FQID fqid)
        {
            var site = SiteFile.Current.SiteItem;
            if (fqid == null || fqid.ObjectId == site.FQID.ObjectId)
            {
                return site;
            }
            return site.GetChildren().FirstOrDefault(c => c.FQID.ObjectId == fqid.ObjectId);
        }

        /// <summary>Registers a receiver of the messages the filter selects; the result unregisters it.</summary>
        public object RegisterReceiver(MessageReceiver receiver, MessageIdFilter filter)
        {
            var registration = new Registration { Receiver = receiver, Filter = filter };
            lock (registrations)
            {
                registrations.Add(registration);
            }
            return registration;
        }

        public void UnRegisterReceiver(object registration)
        {
            lock (registrations)
            {
                registrations.Remove(registration as Registration);
            }
        }

        /// <summary>Delivers the message now to each matching receiver and returns their non-null answers.</summary>
        public Collection<object> SendMessage(Message message)
        {
            return SendMessage(message, null, null);
        }

        public Collection<object> SendMessage(Message message, FQID destination)
        {
            return SendMessage(message, destination, null);
        }

        public Collection<object> SendMessage(Message message, FQID destination, FQID sender)
        {
            var answers = new Collection<object>();
            foreach (var registration in Matching(message))
            {
                var answer = registration.Receiver(message, destination, sender);
                if (answer != null)
                {
                    answers.Add(answer);
                }
            }
            return answers;
        }

        /// <summary>Delivers the message on a worker thread.</summary>
        public void PostMessage(Message message)
        {
            PostMessage(message, null, null);
        }

        public void PostMessage(Message message, FQID destination)
        {
            PostMessage(message, destination, null);
        }

        public void PostMessage(Message message, FQID destination, FQID sender)
        {
            ThreadPool.QueueUserWorkItem(_ =>
            {
                foreach (var registration in Matching(message))
                {
                    try
                    {
                        registration.Receiver(message, destination, sender);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler("PostMessage " + message.MessageId, ex);
                    }
                }
            });
        }

        /// <summary>The VMS shows the error; the stand-in writes it to the trace.</summary>
        public void ExceptionDialog(string source, Exception exception)
        {
            Trace.WriteLine("Error in " + source + ": " + exception);
        }

        /// <summary>The VMS's own log; the stand-in writes to the trace.</summary>
        public void Log(bool error, string source, string text)
        {
            Trace.WriteLine((error ? "ERROR " : "INFO ") + source + ": " + text);
        }

        public void ExceptionHandler(string source, Exception exception)
        {
            Trace.WriteLine("Exception in " + source + ": " + exception);
        }

        private List<Registration> Matching(Message message)
        {
            lock (registrations)
            {
                return registrations.Where(r => r.Filter == null || r.Filter.Matches(message)).ToList();
            }
        }

        private class Registration
        {
            public MessageReceiver Receiver;
            public MessageIdFilter Filter;
        }
    }
}
