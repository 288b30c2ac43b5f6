using System;
using System.Collections.Generic;

namespace CustomTransform.TransformTable
{
    /// <summary>
    /// Where the transform tables of a multi-sensor camera come from: the camera or a saved reply.
    /// </summary>
    public interface ITransformTableService
    {
        bool IsSupported();

        bool IsSupportedVersion(Version version);

        IEnumerable<TableDescription> ListTables();

        byte[] GetTable(TableDescription tableDescription);
    }
}
