/*
 * Contracts for role permissions. A collection holds items of one kind with their security
 * actions, checks a permission by item id and action id, and adds or removes items by Guid. A
 * service lists security actions and reports whether a feature is enabled.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Admin;

namespace Telvonex.OptimizerCommon.RoleSettings
{
    internal interface IPermissionItemCollection
    {
        Guid ItemKind { get; }

        IReadOnlyList<SecurityAction> Actions { get; }

        IReadOnlyList<Item> GetItems();

        bool HasPermission(Guid id, string actionId);

        Item Add(Guid id, string name);

        void Remove(Guid id);
    }

    internal interface IRolePermissionService
    {
        List<SecurityAction> GetSecurityActions(bool onlyPermanentActions);
        bool IsFeatureEnabled(Feature feature);
    }
}
