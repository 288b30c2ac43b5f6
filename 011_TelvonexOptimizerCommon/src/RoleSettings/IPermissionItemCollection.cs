using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Admin;

namespace Telvonex.OptimizerCommon.RoleSettings
{
    /// <summary>
    /// An abstraction over collection of <see cref="VideoOS.Platform.Item"/>s of
    /// same <see cref="VideoOS.Platform.Item.FQID.Kind"/> (<see cref="ItemKind"/> property in
    /// this interface), and same permission check.
    /// </summary>
    public interface IPermissionItemCollection
    {
        /// <summary>
        /// Item kind for this collection
        /// </summary>
        Guid ItemKind { get; }

        /// <summary>
        /// Permission checks for this collection. Actions can be any set of
        /// <see cref="SecurityAction"/>s required for a user to interact in a particular
        /// way with an <see cref="Item"/> in this collection.
        /// </summary>
        IReadOnlyList<SecurityAction> Actions { get; }

        /// <summary>
        /// Get all <see cref="Item"/>s in this collection
        /// </summary>
        /// <returns>all items or empty list if there are no items</returns>
        IReadOnlyList<Item> GetItems();

        /// <summary>
        /// Check if an entitiy has a particular permission.
        /// </summary>
        /// <param name="id">item's ID</param>
        /// <param name="actionId">action ID</param>
        /// <param name="userSid">user or group's SID</param>
        /// <returns><see langword="true"/> if user/group have this permission toward item</returns>
        bool HasPermission(Guid id, string actionId, string userSid = null);

        /// <summary>
        /// Adds an item to this collection.
        /// </summary>
        /// <param name="id">item's ID</param>
        /// <param name="name">item's name</param>
        /// <returns>added item</returns>
        Item Add(Guid id, string name);

        /// <summary>
        /// Removes an item from this collection
        /// </summary>
        /// <param name="id">item's ID</param>
        void Remove(Guid id);

        /// <summary>
        /// Call <see cref="Add(Guid, string)"/> and catch exceptions then return <see langword="false"/>
        /// </summary>
        /// <param name="id">item's ID</param>
        /// <param name="name">item's name</param>
        /// <returns><see langword="true"/> if added</returns>
        bool TryAdd(Guid id, string name);

        /// <summary>
        /// Call <see cref="Remove(Guid)"/> and catch exceptions then return <see langword="false"/>
        /// </summary>
        /// <param name="id">item's ID</param>
        /// <returns><see langword="true"/> if removed</returns>
        bool TryRemove(Guid id);
    }
}
