/*
 * Registers a report-creation toolbar plugin for the vehicle, container and forensic search
 * agents, and creates a CreateReportToolbarPluginInstance for each request. Failures are sent to
 * Tracker.Instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using Telvonex.SearchAgents.Container;
using Telvonex.SearchAgents.Lpv;
using VideoOS.Platform.Client;
using VideoOS.Platform.Search;

namespace Telvonex.SearchAgents.Toolbar
{
    public class CreateReportToolbarPlugin : SearchToolbarPlugin
    {

        public override Guid Id { get; protected set; } = new Guid("C7D72C80-B4F2-4C8B-B0F9-8561DA135208");
        [Localizable(false)]
        public override string Name { get; protected set; } = "CreateReportToolbarPlugin";

        public override void Init()
        {
            try
            {
                // New agent plugin objects are built here only to read their Id values. If any
                // constructor throws, neither property is assigned, and the exception is tracked
                // rather than rethrown.
                SupportedSearchAgentPluginIds = new List<Guid> { new Lpv.LpvSearchAgentPlugin().Id,
                    new Container.ContainerSearchAgentPlugin().Id, new ForensicSearch.ForensicSearchAgentPlugin().Id };
                ToolbarPluginOverflowMode = ToolbarPluginOverflowMode.Hidden;
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
            }

        }

        public override SearchToolbarPluginInstance GenerateSearchToolbarPluginInstance()
        {
            try
            {
                return new CreateReportToolbarPluginInstance();
            }
            catch (Exception ex)
            {
                Tracker.Instance.TrackException(ex);
                // Unlike Init, this method rethrows creation errors after tracking them, so the
                // host sees the failure.
                throw;
            }
        }
    }
}
