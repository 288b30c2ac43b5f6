/*
 * Wraps one upgrade step as a delegate plus the flags its runners read: a description to show or
 * log, whether it needs user input, and whether a failure may be ignored. The step is either a
 * plain delegate taking a cancellation token or one that also takes a context object stored at
 * construction.
 */
using System;
using System.Threading;

namespace MineNo.UpgradeTasks
{
    internal class ActionDefinition
    {
        private readonly Action<CancellationToken> action;
        private readonly Action<CancellationToken, object> contextAction;
        private readonly object context;

        public ActionDefinition(Action<CancellationToken> action, string description, bool requiresUserInput = false, bool ignoreErrors = false)
        {
            this.action = action;
            Description = description;
            RequiresUserInput = requiresUserInput;
            IgnoreErrors = ignoreErrors;
        }

        public ActionDefinition(Action<CancellationToken, object> contextAction, object context, string description, bool requiresUserInput = false, bool ignoreErrors = false)
        {
            this.contextAction = contextAction;
            // A null context throws here, so the context delegate never receives null.
            this.context = context ?? throw new ArgumentNullException(nameof(context));
            Description = description;
            RequiresUserInput = requiresUserInput;
            IgnoreErrors = ignoreErrors;
        }

        public string Description { get; }
        public bool RequiresUserInput { get; }
        public bool IgnoreErrors { get; }

        public void Run(CancellationToken ct)
        {
            // Exactly one delegate is set, depending on the constructor used; the context one is
            // tested first.
            if (contextAction != null)
            {
                contextAction(ct, context);
            }
            else
            {
                action(ct);
            }
        }
    }
}
