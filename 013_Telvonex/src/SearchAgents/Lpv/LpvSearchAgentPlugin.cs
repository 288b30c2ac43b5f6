/*
 * Registers the LPV vehicle search with the Smart Client search framework. Init starts application
 * tracking and builds the filter category from the custom LPV filter list. CreateSearchDefinition
 * makes a new LpvAgentSearchDefinition for each search scope. Each step catches its own exceptions
 * and tracks or logs them instead of throwing to the host.
 */
using Telvonex.ApplicationTracking;
using Telvonex.LoggerRegistryConfig;
using Telvonex.OptimizerCommon.Util;
using Telvonex.SearchAgents.Filters;
using Telvonex.SearchAgents.Properties;
using System;
using System.ComponentModel;
using VideoOS.Platform.Admin;
using VideoOS.Platform.Search;
using VideoOS.Platform.Search.FilterCategories;

namespace Telvonex.SearchAgents.Lpv
{
	public class LpvSearchAgentPlugin : SearchAgentPlugin
	{
		// MEMBERS *******************************************************************************

		private SearchFilterCategory searchFilterCategory;

		// PROPERTIES ****************************************************************************

		public override Guid Id { get => new Guid("99ACDCF6-547B-48B7-9E55-EB8E0736A4AD"); protected set { } }

		/// <summary>
		/// Setters here and on the other properties discard the value, so Id, Name and the category
		/// stay as defined.
		/// </summary>
		[Localizable(false)]
		public override string Name { get => "TelvonexSearchAgentPlugin"; protected set { } }

		/// <summary>
		/// Null until Init has built the category, and it stays null if that fails.
		/// </summary>
		public override SearchFilterCategory SearchFilterCategory { get => searchFilterCategory; protected set { } }

		// METHODS *******************************************************************************
		
		public override SearchDefinition CreateSearchDefinition(SearchScope searchScope)
		{
			try
			{
				return new LpvAgentSearchDefinition(searchScope);
			}
			catch (Exception exception)
			{
				Tracker.Instance.TrackException(exception);
				// The host receives null instead of an exception when construction fails.
				return null;
			}
		}

		public override void Init()
		{
			try
			{
				// Tracking is started first so that failures in the filter setup below can be
				// tracked.
				Tracker.Init("LPV", true);
			}
			catch (Exception exception)
			{
				Log.Error("Failed to init application tracking", exception);
			}

			try
			{
				var list = CustomLpvSearchFilterList.GetList();
				// Copies the filter list into an array for the category constructor.
				var otherSearchFilters = new CustomSearchFilter[list.Count];
				for (int x = 0; x < list.Count; x++)
				{
					otherSearchFilters[x] = list[x];
				}

				searchFilterCategory = new OtherSearchFilterCategory(
					Resources.LpvAgentDisplayName, 
					OptimizerCommon.Properties.Resources.Optimizer,
					otherSearchFilters);
			}
			catch (Exception exception)
			{
				Tracker.Instance.TrackException(exception);
			}
		}
	}
}
