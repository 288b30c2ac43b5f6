/*
 * Pairs a cancellable step with the text shown or logged while that step runs or fails.
 */
namespace Telvonex.EventServer.UpgradeTasks
{
	using System;
	using System.Threading;

	internal class ActionDefinition
	{
		public ActionDefinition(Action<CancellationToken> action, string description)
		{
			Action = action;
			Description = description;
		}

		public Action<CancellationToken> Action { get; }

		public string Description { get; }
	}
}
